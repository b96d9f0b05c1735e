// Stand-in for MauiPopup: a popup page is pushed modally and DisplayPopup awaits the answer given to ClosePopup.
using MauiPopup.Views;

namespace MauiPopup
{
    public static class PopupAction
    {
        private static readonly List<(BasePopupPage Page, TaskCompletionSource<object> Answer)> open = new();

        private static INavigation Navigation => (Application.Current?.Windows.FirstOrDefault()?.Page ?? Application.Current?.MainPage)?.Navigation;

        public static async Task<dynamic> DisplayPopup(BasePopupPage popup)
        {
            var answer = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (open)
            {
                open.Add((popup, answer));
            }
            if (Navigation != null)
            {
                await Navigation.PushModalAsync(popup, false);
            }
            return await answer.Task;
        }

        public static async Task<T> DisplayPopup<T>(BasePopupPage popup)
        {
            object answer = await DisplayPopup(popup);
            return answer is T value ? value : default;
        }

        public static async Task ClosePopup(object result = null)
        {
            (BasePopupPage Page, TaskCompletionSource<object> Answer) top;
            lock (open)
            {
                if (open.Count == 0)
                {
                    return;
                }
                top = open[^1];
                open.RemoveAt(open.Count - 1);
            }
            try
            {
                INavigation navigation = Navigation;
                if (navigation != null && navigation.ModalStack.LastOrDefault() == top.Page)
                {
                    await navigation.PopModalAsync(false);
                }
            }
            finally
            {
                top.Answer.TrySetResult(result);
            }
        }
    }
}
