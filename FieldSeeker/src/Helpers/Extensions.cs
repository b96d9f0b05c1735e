using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Helpers
{
    public static class TaskAndLayoutExtensions
    {
        /// <summary>
        /// Runs the task without waiting for it; a failure is reported.
        /// </summary>
        public static async void NoAwait(this Task task)
        {
            try { await task; } catch (Exception ex) { Crashes.TrackError(ex); }
        }

        /// <summary>
        /// Takes the focus from every input in the layout, which closes the keyboard.
        /// </summary>
        public static void UnFocusEntry(this Layout layout)
        {
            foreach (var view in layout.GetVisualTreeDescendants().OfType<InputView>().Where(x => x.IsFocused))
            {
                view.Unfocus();
            }
        }
    }
}
