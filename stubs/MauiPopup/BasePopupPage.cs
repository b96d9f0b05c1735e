// Stand-in for MauiPopup: the page a popup is built on; shown modally by PopupAction.
namespace MauiPopup.Views
{
    public class BasePopupPage : ContentPage
    {
        /// <summary>
        /// These values are only stored here; in MauiPopup they lay out the popup, and a tap on its
        /// background closes it.
        /// </summary>
        public static readonly BindableProperty IsCloseOnBackgroundClickProperty = BindableProperty.Create(nameof(IsCloseOnBackgroundClick), typeof(bool), typeof(BasePopupPage), true);
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(BasePopupPage), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(BasePopupPage), default(Thickness));

        public bool IsCloseOnBackgroundClick
        {
            get => (bool)GetValue(IsCloseOnBackgroundClickProperty);
            set => SetValue(IsCloseOnBackgroundClickProperty, value);
        }

        public LayoutOptions HorizontalOptions
        {
            get => (LayoutOptions)GetValue(HorizontalOptionsProperty);
            set => SetValue(HorizontalOptionsProperty, value);
        }

        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }
    }
}
