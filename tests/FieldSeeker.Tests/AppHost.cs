using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // One app for the whole run, started as the program starts it; the tests share it in one collection.
    public sealed class AppHost
    {
        public AppHost()
        {
            // A fresh phone and service for every run.
            Environment.SetEnvironmentVariable("FIELDSEEKER_HOME", Path.Combine(Path.GetTempPath(), "fieldseeker-tests-" + Guid.NewGuid().ToString("N")));
            Window = PhoneHost.CreateWindow();
        }

        public Window Window { get; }
        public NavigationPage Navigation => (NavigationPage)Window.Page;
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppHost>
    {
    }
}
