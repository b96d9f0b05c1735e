using System.Reflection;

namespace FieldSeeker.Tests
{
    // Issue 10: every page and view of the app can be created under the host without a missing-resource error.
    class CountCtx : SynchronizationContext
    {
        public int N; public string Err;
        public override void OperationStarted() => Interlocked.Increment(ref N);
        public override void OperationCompleted() => Interlocked.Decrement(ref N);
        public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => { var o = Current; SetSynchronizationContext(this); try { d(state); } catch (Exception ex) { Err += ex.GetType().Name + ":" + ex.Message.Split('\n')[0] + ";"; } SetSynchronizationContext(o); });
    }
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

        [Fact]
        public void EveryPageAndViewCanBeCreated()
        {
            var failures = new List<string>();
            foreach (var type in typeof(FieldSeekerMAUI.MauiProgram).Assembly.GetTypes().Where(t => (typeof(Page).IsAssignableFrom(t) || typeof(ContentView).IsAssignableFrom(t)) && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
                if (ctor == null || Skipped.ContainsKey(type))
                {
                    continue;
                }
                var ctx = new CountCtx(); var old = SynchronizationContext.Current; SynchronizationContext.SetSynchronizationContext(ctx);
                try
                {
                    ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray());
                    Thread.Sleep(3000);
                    File.AppendAllText("/tmp/pages/trace.txt", type.FullName + " " + ctx.N + " " + ctx.Err + "\n");
                }
                catch (Exception ex)
                {
                    failures.Add($"{type.FullName}: {(ex as TargetInvocationException)?.InnerException ?? ex}");
                }
            }
            SynchronizationContext.SetSynchronizationContext(null);
            Assert.True(failures.Count == 0, string.Join("\n\n", failures));
        }
    }
}
