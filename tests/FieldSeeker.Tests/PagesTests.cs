using System.Reflection;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // Every page and view of the app can be created under the host without a missing-resource error.
    [Collection("app")]
    public class PagesTests
    {
        public PagesTests(AppHost host) { }

        // Pages whose constructor needs what the app sets before it reaches them.
        static readonly Dictionary<Type, string> Skipped = new()
        {
            [typeof(FieldSeeker.Views.Profile.ProfileView)] = "opened from the dashboard after sign-in and the technician's choice (AppSetting.FieldTech)",
            [typeof(FieldSeeker.Views.Search.CustomSearchPage)] = "the app creates it only with the map; the parameterless constructor sets no view model",
        };

        static readonly List<string> Failures = new();

        // Pages start async loads that wait for alerts shown only on a window; this context lets them run without the test
        // waiting for them, and reports their errors.
        class Untracked : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ =>
            {
                SetSynchronizationContext(this);
                try { d(state); } catch (Exception ex) { lock (Failures) Failures.Add("async: " + ex); }
            });
        }

        [Fact]
        public async Task EveryPageAndViewCanBeCreated()
        {
            await PhoneHost.Main;
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Untracked());
            foreach (var type in typeof(FieldSeekerMAUI.MauiProgram).Assembly.GetTypes().Where(t => (typeof(Page).IsAssignableFrom(t) || typeof(ContentView).IsAssignableFrom(t)) && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
                if (ctor == null || Skipped.ContainsKey(type))
                {
                    continue;
                }
                try
                {
                    // The page is dropped at once: it must not answer the app's messages in later tests.
                    CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.UnregisterAll(ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray()));
                }
                catch (Exception ex)
                {
                    lock (Failures) Failures.Add($"{type.FullName}: {(ex as TargetInvocationException)?.InnerException ?? ex}");
                }
            }
            SynchronizationContext.SetSynchronizationContext(context);
            lock (Failures) Assert.True(Failures.Count == 0, string.Join("\n\n", Failures));
        }
    }
}
