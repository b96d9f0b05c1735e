// Stand-in for Mopups: popup pages are pushed and popped through the current window's modal navigation.
namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Mopups.Interfaces
{
    using Mopups.Pages;

    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Mopups.Services
{
    using Mopups.Interfaces;
    using Mopups.Pages;

    public class MopupService : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new MopupService();

        private static INavigation Navigation => (Application.Current?.Windows.FirstOrDefault()?.Page ?? Application.Current?.MainPage)?.Navigation;

        /// <summary>
        /// The popup goes on the window's modal stack here; Mopups shows popups in its own layer,
        /// outside the modal stack.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Navigation?.PushModalAsync(page, animate) ?? Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            return Navigation?.ModalStack.LastOrDefault() is PopupPage ? Navigation.PopModalAsync(animate) : Task.CompletedTask;
        }
    }
}
