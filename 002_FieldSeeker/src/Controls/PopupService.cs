namespace FieldSeeker.Controls
{
    /// <summary>
    /// Closes the page shown on top: the top modal page, else the top of the window's navigation stack.
    /// </summary>
    public class PopupService
    {
        public static PopupService Current { get; } = new PopupService();

        public Task PopAsync()
        {
            INavigation navigation = Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;
            if (navigation == null)
            {
                return Task.CompletedTask;
            }
            return navigation.ModalStack.Count > 0 ? navigation.PopModalAsync() : navigation.NavigationStack.Count > 1 ? navigation.PopAsync() : Task.CompletedTask;
        }
    }
}
