/*
 * Checks that the app host shared by tests in the "app" collection starts with the login page as
 * its root page.
 */
using FieldSeekerMAUI.Views.LoginView;

namespace FieldSeeker.Tests
{
    [Collection("app")]
    public class StartTests
    {
        readonly AppHost host;
        public StartTests(AppHost host) => this.host = host;

        [Fact]
        public void StartShowsTheLoginPage()
        {
            Assert.IsType<LoginPageView>(host.Navigation.RootPage);
        }
    }
}
