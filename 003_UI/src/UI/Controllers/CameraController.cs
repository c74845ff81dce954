/*
 * Widens the orthographic camera as heroes are bought and never narrows it.
 */
using System.Collections.Generic;
using UI.Models;
using Data;
using UnityEngine;
using Camera = UnityEngine.Camera;

namespace  UI.Controllers
{
	public class CameraController
	{
		private Camera m_MainCamera;
		private DataContainer m_DataContainer;
		/// <summary>
		/// Largest size applied so far; it starts at 2.5, so a purchase asking for less leaves the
		/// camera at this size.
		/// </summary>
		private float currentSize = 2.5f;
		
		public CameraController(Camera main, DataContainer dataContainer)
		{
			m_MainCamera = main;
			m_DataContainer = dataContainer;
		}

		private List<SidekickModel> m_HeroModelList 
		{
			get { return m_DataContainer.sidekickModelList; }
		}

		private List<SidekickData> m_HeroDataList
		{
			get { return m_DataContainer.sidekickDataList; }
		}

		private CameraData cameraData
		{ 
			get { return m_DataContainer.cameraData;}
		}
		
		public void OnHeroPurchased(int index)
		{
			float newSize = cameraData.GetCameraSize(m_HeroDataList[index].cameraPosition);
			// With currentSize 2.5, a new size of 2.0 keeps 2.5, while 3.0 raises it to 3.0.
			currentSize = newSize > currentSize ? newSize : currentSize;
			m_MainCamera.orthographicSize = currentSize;
		}
	}
}
