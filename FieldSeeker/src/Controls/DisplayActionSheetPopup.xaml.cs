/*
 * Shows a popup with a title, a message and an optional status icon, and closes it with true when
 * confirmed or false when cancelled.
 */
using System;
using MauiPopup;
using MauiPopup.Views;

namespace FieldSeeker.Controls;

public partial class DisplayActionSheetPopup : BasePopupPage
{
    public DisplayActionSheetPopup(Enum Icon, string Title, string Message)
    {
        InitializeComponent();

        icon.IsVisible = true;
        // Matching on the enum member's name means a member named Success, Info or Error from any
        // enum picks that icon, and any other name hides the icon.
        switch (Icon.ToString())
        {
            case "Success":
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.SuccessIcon;
                break;
            case "Info":
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.InfoIcon;
                break;
            case "Error":
                icon.Source = FieldSeekerMAUI.Helpers.AlertIconHelper.ErrorIcon;
                break;
            default:
                icon.Source = string.Empty;
                icon.IsVisible = false;
                break;
        }

        title.Text = Title;
        message.Text = Message;
    }

    private void Confirm_Clicked(object sender, EventArgs e)
    {
        // Closes with true as the result, where Cancel passes false.
        PopupAction.ClosePopup(true);
    }

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        PopupAction.ClosePopup(false);
    }
}
