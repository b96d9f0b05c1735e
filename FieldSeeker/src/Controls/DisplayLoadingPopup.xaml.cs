/*
 * Popup that shows a loader with configurable text and exposes a bindable IsBusy flag; its button
 * handler clears the flag and closes the popup.
 */
using MauiPopup;
using MauiPopup.Views;

namespace FieldSeeker.Controls;

public partial class DisplayLoadingPopup : BasePopupPage
{
    private bool _IsBusy;

    public bool IsBusy
    {
        get => _IsBusy;
        set
        {
            // Change notification is raised only when the value actually differs.
            if (_IsBusy != value)
            {
                _IsBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    public DisplayLoadingPopup()
    {
        InitializeComponent();
    }

    public DisplayLoadingPopup(bool ObjIsBusy, string LoaderMessage = "Loading...")
    {
        InitializeComponent();
        CustomLoader.LoaderText = LoaderMessage;
        IsBusy = ObjIsBusy;
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // IsBusy is cleared first so that bindings see it as false when the popup closes.
        IsBusy = false;
        PopupAction.ClosePopup(true);
    }
}
