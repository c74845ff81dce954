using UnityEngine;
using GameClient.Localization.UI;
namespace UI.Views
{
	/// <summary>
	/// Scrolls a fixed pool of text lines, recycling each one to the bottom with the next credits
	/// line.
	/// </summary>
	public class CreditsView : PopupBaseView
	{
		//the text objects that will be displayed
		public LocalizedText[] creditLines;
		//the speed a which the text will scroll up
		public float scrollSpeed;
		//height above which a line is recycled to the bottom
		public float threshHoldHeight;
		//How much space there is between the strings rolling by
		public float creditSpacing;

		//resource path of the credits text file
		public string creditsFile;
		int m_CurrentViewLine;
		int m_CurrentDataLine;
		//The raw data being displayed on screen
		string[] m_CreditsArray;
		float[] m_CreditStartHeights;
		float m_StartHeight;
		
		void Update()
		{
			//Every line scrolls up at the ScrollSpeed.
			for (int i = 0; i < creditLines.Length; i++)
			{
				RectTransform t = creditLines[i].rectTransform;
				t.localPosition = t.localPosition + new Vector3(0, (scrollSpeed * Time.deltaTime), 0);
			}

			//checks to see if the currently scrolling line is higher than the maximum height,
			//If it is, then it finds the start of the scrolling text and makes the new line begin its scroll right at the end of the old one, with a little extra space in between
			//Then sets the new just out of view line to be updated with a new string from the raw data
			Vector3 currentPosition = creditLines[m_CurrentViewLine].rectTransform.localPosition;
			// Only the line at m_CurrentViewLine is checked, so lines must be recycled in array
			// order.
			if (currentPosition.y > threshHoldHeight)
			{
				//The new line starts below the previous line
				m_StartHeight = creditLines[(PreviousViewLine())].rectTransform.localPosition.y - creditSpacing;
				
				creditLines[m_CurrentViewLine].rectTransform.localPosition = new Vector3(0f, m_StartHeight, 0); 
				creditLines[m_CurrentViewLine].SetTemplateText(NextDataLine());
				
				m_CurrentViewLine++;
				if (m_CurrentViewLine >= creditLines.Length)
				{
					m_CurrentViewLine = 0;
				}
			}
		}
		
		void OnEnable()
		{	//load the text from the resources
			TextAsset textAsset = (TextAsset)Resources.Load(creditsFile);
			//The text is split into an array so each line can be displayed separately
			m_CreditsArray = textAsset.text.Split('\n');
			//The current view and data lines are reset to the start
			m_CurrentViewLine = 0;
			m_CurrentDataLine = 0;
			//Each line that will be displayed at a time is filled in with the appropriate data line
			m_CreditStartHeights = new float[creditLines.Length];
			for (int i = 0; i < creditLines.Length; i++)
			{
				creditLines[i].SetTemplateText(NextDataLine());
				//Y location of the line in its starting position is recorded
				m_CreditStartHeights[i] = creditLines[i].rectTransform.localPosition.y;
			}
		}

		public void OnDisable()
		{
			//each credit line is set back to its original position recorded in OnEnable
			for (int i = 0; i < creditLines.Length; i++)
			{
				creditLines[i].rectTransform.localPosition = new Vector3(0f, m_CreditStartHeights[i], 0);
			}
			//The loaded text is released
			m_CreditsArray = null;
		}
		
		string NextDataLine()
		{
			
			// The index is incremented before it is read, so entry 0 is skipped the first time
			// through and shown only after wrapping.
			m_CurrentDataLine++;
			//Once the current data line index reaches the end of the array, it resets back to 0
			if(m_CurrentDataLine >= m_CreditsArray.Length)
			{	
				m_CurrentDataLine = 0;				
			}
			return m_CreditsArray[m_CurrentDataLine];
		}

		int PreviousViewLine()
		{
			//returns the index of the previous credit line before the Current Line
			if(m_CurrentViewLine == 0)
			{
				return creditLines.Length-1;
			}
			return m_CurrentViewLine-1 ;
		}
		

	}
}
