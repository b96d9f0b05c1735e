// Stand-in for CommunityToolkit.Maui: a popup is shown as a modal page hosting it and answers the result given to Close.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        internal ContentPage Host;
        internal TaskCompletionSource<object> Result;

        /// <summary>
        /// The token is ignored here, while the toolkit's CloseAsync observes it.
        /// </summary>
        public async Task CloseAsync(object result = null, CancellationToken token = default)
        {
            try
            {
                INavigation navigation = Host?.Navigation;
                if (navigation != null && navigation.ModalStack.LastOrDefault() == Host)
                {
                    await navigation.PopModalAsync(false);
                }
            }
            finally
            {
                Result?.TrySetResult(result);
            }
        }

        public void Close(object result = null)
        {
            _ = CloseAsync(result);
        }
    }

    public static class PopupExtensions
    {
        /// <summary>
        /// The options are ignored here; the toolkit applies them to how the popup is shown.
        /// </summary>
        public static async Task<object> ShowPopupAsync(this Page page, View view, PopupOptions options = null, CancellationToken token = default)
        {
            var host = new ContentPage { Content = view };
            var result = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (view is Popup popup)
            {
                popup.Host = host;
                popup.Result = result;
            }
            Page root = Application.Current?.Windows.FirstOrDefault()?.Page ?? Application.Current?.MainPage ?? page;
            await root.Navigation.PushModalAsync(host, false);
            return await result.Task.WaitAsync(token);
        }
    }
}
