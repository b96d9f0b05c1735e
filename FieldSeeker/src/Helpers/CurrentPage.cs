namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One page shared by the app. Its action sheets show on the page the user sees: the top modal page,
    /// else the top of the navigation stack of the app's window.
    /// </summary>
    public class CurrentPage : ContentPage
    {
        private static CurrentPage instance;

        public static CurrentPage Instance => instance ??= new CurrentPage();

        public static Page Top
        {
            get
            {
                Page root = Application.Current?.Windows.FirstOrDefault()?.Page;
                INavigation navigation = root?.Navigation;
                return navigation?.ModalStack.LastOrDefault() ?? navigation?.NavigationStack.LastOrDefault() ?? root;
            }
        }

        public new Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            Page page = Top;
            return page == null || page == this ? base.DisplayActionSheet(title, cancel, destruction, buttons) : page.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
