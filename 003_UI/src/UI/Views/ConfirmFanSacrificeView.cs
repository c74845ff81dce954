/*
 * Confirmation popup whose body is built from the purchase or the upgrade template after its
 * localization placeholders are expanded, with the perk name filling {0} and the cost filling {1}.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using HfxLocalization.UI;

namespace UI.Views
{
	public class ConfirmFanSacrificeView : PopupBaseView
	{
		public LocalizedText bodyText;

		public Button confirmButton;
		public Button cancelButton;

		[MultilineAttribute]
		public string purchaseMessage;

		[MultilineAttribute]
		public string upgradeMessage;

		public void SetPurchaseMessage(string perkName, string cost)
		{
			// string.Format throws if the expanded template refers to an index above {1}.
			bodyText.SetTemplateText( string.Format (TextLocalizationHelper.ExpandLocPlaceholders (purchaseMessage), perkName, cost) );
		}

		public void SetUpgradeMessage(string perkName, string cost)
		{
			bodyText.SetTemplateText( string.Format (TextLocalizationHelper.ExpandLocPlaceholders (upgradeMessage), perkName, cost) );
		}
	}
}
