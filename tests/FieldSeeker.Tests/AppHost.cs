using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // One app for the whole run, started as the program starts it; the tests share it in one collection.
    public sealed class AppHost
    {
        public Window Window { get; } = PhoneHost.CreateWindow();
        public NavigationPage Navigation => (NavigationPage)Window.Page;
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppHost>
    {
    }
}
