namespace UI.Views
{
    /// <summary>
    /// The "no rewarded ad available" dialog; the game only opens it, its OK button is wired in the scene.
    /// </summary>
    public class AdUnavailablePopupDialogView : PopupBaseView
    {
    }
}
