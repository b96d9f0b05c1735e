/*
 * Modal alert: the icon and title are picked from an enum value's name, the message is shown as
 * given, and the OK handler closes the popup.
 */
using MauiPopup;
using MauiPopup.Views;

namespace FieldSeeker.Controls;

public partial class DisplayAlertPopup : BasePopupPage
{
    public DisplayAlertPopup(Enum Icon, string Message)
    {
        InitializeComponent();

        // Matching is by member name, so any enum type works; a name other than Success or Info,
        // such as Warning, falls through to the error icon and title.
        switch (Icon.ToString())
        {
            case "Success":
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.SuccessIcon;
                title.Text = "Success";
                break;
            case "Info":
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.InfoIcon;
                title.Text = "Info!";
                break;
            case "Error":
            default:
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.ErrorIcon;
                title.Text = "Error";
                break;
        }

        message.Text = Message;
    }

    private void Ok_Clicked(object sender, EventArgs e)
    {
        PopupAction.ClosePopup(true);
    }
}
