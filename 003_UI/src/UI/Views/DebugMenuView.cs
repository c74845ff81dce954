/*
 * Debug panel with a slider, label and increase and decrease buttons for soft currency, hard
 * currency, stage and fans, plus a daily dungeons done counter and reset, tournament and back
 * buttons. UpdateView copies one ViewData snapshot into every label and slider and wires no button
 * handlers.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class DebugMenuView : MonoBehaviour
	{
		/*
		 * Soft Currency
		 */
		public Text softCurrencyText;

		public Slider softCurrencySlider;

		public Button increaseSCButton;

		public Button decreaseSCButton;

		/*
         * Hard Currency
         */
		public Slider hardCurrencySlider;

		public Text hardCurrencyText;

		public Button increaseHCButton;

		public Button decreaseHCButton;

		/*
         * Stage 
         */
		public Slider stageSlider;

		public Text stageText;

		public Button increaseStageButton;

		public Button decreaseStageButton;

		/*
         * Fans
         */
		public Slider fansSlider;

		public Text fansText;

		public Button increaseFansButton;

		public Button decreaseFansButton;

		/*
        * Daily Dungeons Done
        */
		public Slider dailyDungeonsDoneSlider;

		public Text dailyDungeonsText;

		/*
         * Buttons
         */

		public Button resetDailyDungeonButton;

		public Button resetTournamentButton;

        public Button startNewTournamentButton;

        public Button backButton;

		public void UpdateView(ViewData viewData)
		{
			// Soft currency alone goes through NumberStringGenerator; the other labels use plain
			// ToString.
			softCurrencyText.text = NumberStringGenerator.GetString(viewData.scAmount);
			hardCurrencyText.text = viewData.hcAmount.ToString();
			stageText.text = viewData.stage.ToString();
			fansText.text = viewData.fans.ToString();
			dailyDungeonsText.text = viewData.dailyDungeonsDone.ToString();

			// Slider values are float, so the double is cast and large amounts lose precision;
			// each slider also clamps to its own min and max.
			softCurrencySlider.value = (float)viewData.scAmount;
			hardCurrencySlider.value = viewData.hcAmount;
			stageSlider.value = viewData.stage;
			fansSlider.value = viewData.fans;
			dailyDungeonsDoneSlider.value = viewData.dailyDungeonsDone;
		}

		/// <summary>
		/// A value type, so each UpdateView call gets its own copy of the numbers.
		/// </summary>
		public struct ViewData
		{
			public double scAmount;
			public int hcAmount;
			public int stage;
			public int fans;
			public int dailyDungeonsDone;
		}
	}
}
