/*
 * Holds lists of background sprites grouped into collections and cycles an index through the
 * collections. NextBackground wraps the index back to zero after the last collection and passes it
 * to OnNumRabbidsChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProgressionSetManager : MonoBehaviour {
	public List<BackgroundCollection> m_BackgroundCollections; 
	private int m_CurrentProgression = 0;
	public SpriteRenderer m_BackgroundRenderer;
	public List<int> m_Thresholds;
	
	void Start() {
	}

	public void NextBackground()
	{
		// The pre-increment means the value passed on is the new index: with three collections it
		// goes 1, 2, then 0 again.
		if (++m_CurrentProgression >= m_BackgroundCollections.Count)
		{
			m_CurrentProgression = 0;
		}

		OnNumRabbidsChanged(m_CurrentProgression);
	}

	public void OnNumRabbidsChanged(int highestLevelRabbid)
	{
	}

	[Serializable]
	public class BackgroundCollection
	{
		public List<Sprite> m_Backgrounds;

		public Sprite GetSprite(int progressionLevel)
		{
			// Only indices outside the list are rejected.
			if (progressionLevel >= 0 && progressionLevel < m_Backgrounds.Count)
			{
				return m_Backgrounds[progressionLevel];
			}
			else
			{
				throw new IndexOutOfRangeException();
			}
		}
	}
}
