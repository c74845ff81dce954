/*
 * Routes crowd model events to the crowd view: size changes go to ShowCrowd, color changes go to
 * SetColor, and the model's init event calls the view's Init.
 */
using UnityEngine;
using UI.Models;
using UI.Views;
using Gameplay.Models;
using Gameplay.Views;

namespace Gameplay.Controllers
{
	public class CrowdController
	{
		private DataContainer m_DataContainer;
		private CrowdView m_CrowdView;
		
		public CrowdController(DataContainer dc, CrowdView view) 
		{
			this.m_DataContainer = dc;
			this.m_CrowdView = view;
			
			// The subscriptions are made on the model the container holds at construction time, so
			// the view must exist before the model raises any of these events.
			m_CrowdModel.onSetCrowdSize += m_CrowdView.ShowCrowd;
			m_CrowdModel.onInit += new CrowdModel.OnInit(InitView);
			m_CrowdModel.onCrowdColorChange += m_CrowdView.SetColor;
		}

		/// <summary>
		/// Gets the crowd model.
		/// </summary>
		/// <value>The crowd model.</value>
		private CrowdModel m_CrowdModel
		{
			get { return m_DataContainer.crowdModel; }
		}
		
		private ProgressionModel m_ProgressionModel
		{
			get { return m_DataContainer.progressionModel; }
		}
		
		private void InitView()
		{
			m_CrowdView.Init ();
		}
	}
}
