/*
 * Shows a whole number on the required localized text that moves from startAmount toward endAmount
 * as progress goes from 0 to 1, rewritten every LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(GameClient.Localization.UI.LocalizedText))]
public class CountUpView : MonoBehaviour
{
	public int startAmount;
	public int endAmount;

	[Range(0f, 1f)]
	public float progress;
	
	private GameClient.Localization.UI.LocalizedText m_TextComponent;
	
	protected void OnEnable()
	{
		m_TextComponent = GetComponent<GameClient.Localization.UI.LocalizedText>();
	}
	
	protected void OnDisable()
	{
		m_TextComponent = null;
	}
	
	protected void LateUpdate()
	{
		float clampedProgress = Mathf.Clamp01(progress);

		// Each term is rounded on its own, so with 3, 8 and progress 0.5 the text shows
		// RoundToInt(1.5) + RoundToInt(4) = 2 + 4 = 6.
		int amount = Mathf.RoundToInt(startAmount * (1f - clampedProgress)) + Mathf.RoundToInt(endAmount * clampedProgress);

		m_TextComponent.SetTemplateText(amount.ToString());
	}
}
