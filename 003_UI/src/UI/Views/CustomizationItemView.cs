/*
 * Row for one customization item: it shows the upper-cased name, switches between the equipped
 * marker and the action button, swaps the background sprite, and disables and recolors the action
 * button when it cannot be afforded.
 */
using UnityEngine;
using GameClient.Localization.UI;
using UnityEngine.UI;
using UI.Style;

namespace UI.Views
{
	[RequireComponent(typeof(Image))]
	public class CustomizationItemView : MonoBehaviour
	{
		public LocalizedText itemNameText;
		public LocalizedText itemInfoTextEquiped;
		public LocalizedText itemInfoTextUnequiped;
		public Image itemIcon;
		public Image notifyIcon;
		public Button actionButton;
		public LocalizedText actionButtonText;
		public ButtonColorizer actionButtonColorizer;
		public LocalizedText actionButtonCost;
		public GameObject costLabelParent;
		public GameObject equipedParent;
		public Sprite normalBkg, equipedBkg;
		public GameObject facebookIndicator;

		[System.NonSerialized]
		public bool isUnlocked;

		private Image m_BackgroundImage;

		public string itemName
		{
			// Write-only; the name is upper-cased before display.
			set { itemNameText.SetTemplateText(value.ToUpper()); }
		}

		private Image background
		{
			get
			{
				// The Image is fetched on first use and cached, so SetEquiped needs no setup call;
				// RequireComponent ensures it is present.
				if (m_BackgroundImage == null)
				{
					m_BackgroundImage = GetComponent<Image>();
				}

				return m_BackgroundImage;
			}
		}

		public void SetEquiped(bool equiped)
		{
			equipedParent.SetActive(equiped);
			actionButton.gameObject.SetActive(!equiped);
			// overrideSprite changes what is drawn without replacing the Image's own sprite.
			background.overrideSprite = (equiped) ? equipedBkg : normalBkg;
		}

		public void SetEnabled(bool canAfford)
		{
			actionButton.interactable = canAfford;
			// The colorizer key follows interactable so the button's colors match whether it can
			// be pressed.
			actionButtonColorizer.palletKey = (canAfford) ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
		}

		public void SetNotify(bool show)
		{
			notifyIcon.gameObject.SetActive(show);
		}
	}
}
