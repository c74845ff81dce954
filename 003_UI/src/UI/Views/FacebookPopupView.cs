/*
 * Fills a popup that presents three reward items, a bandana, a shirt and a guitar, each taken from
 * an assigned variation data asset. UpdateInfo copies each item's name template, menu sprite and
 * formatted effect text into the matching UI elements, so it has to run after the three data
 * fields are set and again whenever they change.
 */
using HfxLocalization.UI;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace UI.Views{
	public class FacebookPopupView : PopupBaseView{

		public Button confirmButton;
		public Button cancelButton;
		public string facebookLink;
		public LocalizedText bandanaNameText;
		public LocalizedText shirtNameText;
		public LocalizedText guitarNameText;
		public Image bandanaImage;
		public Image shirtImage;
		public Image guitarImage;
		public LocalizedText bandanaEffectText;
		public LocalizedText shirtEffectText;
		public LocalizedText guitarEffectText;
		public BandanaVariationData facebookBandana;
		public BodyVariationData facebookShirt;
		public GuitarVariationData facebookGuitar;
		public LocalizedText HCValueText;

		/// <summary>
		/// All three data fields and all nine text and image references are used without null
		/// checks, so any unassigned one throws here.
		/// </summary>
		public void UpdateInfo(){

			bandanaNameText.SetTemplateText (facebookBandana.variationName);
			shirtNameText.SetTemplateText (facebookShirt.variationName);
			guitarNameText.SetTemplateText (facebookGuitar.variationName);

			bandanaImage.sprite = facebookBandana.menuSprite;
			shirtImage.sprite = facebookShirt.menuSprite;
			guitarImage.sprite = facebookGuitar.menuSprite;

			// Each effect string has its loc placeholders expanded first and is then used as a
			// format string with buffAmount as a percentage as argument {0}, so a literal brace in
			// it would make string.Format throw.
			bandanaEffectText.SetTemplateText (string.Format (TextLocalizationHelper.ExpandLocPlaceholders (facebookBandana.effectString), 100d * facebookBandana.buffAmount));
			shirtEffectText.SetTemplateText (string.Format (HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders (facebookShirt.effectString), 100d * facebookShirt.buffAmount));
			guitarEffectText.SetTemplateText (string.Format (TextLocalizationHelper.ExpandLocPlaceholders (facebookGuitar.effectString), 100d * facebookGuitar.buffAmount));
		}
	}
}
