using System.Reflection;
using FieldSeeker.Controls;

namespace FieldSeeker.Tests
{
    // testb's helpers (sign-in and pressing come from testa's Drive): the top page, waits with a reason, taps by id, and the app's own handlers.
    static class Ui
    {
        static INavigation Nav => Application.Current.Windows[0].Page.Navigation;

        public static Page Top => Nav.ModalStack.LastOrDefault() ?? Nav.NavigationStack.LastOrDefault();

        public static IEnumerable<Element> All(Element root) => Drive.All<Element>(root).Prepend(root);

        public static async Task<T> WaitFor<T>(Func<T> probe, string what, int seconds = 60)
        {
            var value = await Drive.Until(probe, seconds);
            return EqualityComparer<T>.Default.Equals(value, default) ? throw new TimeoutException("Waited in vain for " + what + "; top page: " + Top?.GetType().Name) : value;
        }

        public static async Task WaitUntil(Func<Task<bool>> probe, string what, int seconds = 60)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !await probe(); await Task.Delay(200))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Waited in vain for " + what + "; top page: " + Top?.GetType().Name);
                }
            }
        }

        public static Task<T> Page<T>(int seconds = 60) where T : Page => WaitFor(() => Top as T, typeof(T).Name, seconds);

        // Taps the element whose ClassId, AutomationId or label text is id, as a finger does: the nearest tap gesture in it or up the tree fires.
        public static void Tap(Element root, string id)
        {
            var target = All(root).FirstOrDefault(e => e.ClassId == id || e.AutomationId == id || (e as Label)?.Text == id)
                ?? throw new InvalidOperationException("Nothing to tap named " + id + " on " + root.GetType().Name);
            for (var e = target; e != null; e = e.Parent)
            {
                if (e is View view && Drive.All<View>(view).Prepend(view).Any(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                {
                    Drive.Tap(view);
                    return;
                }
            }
            throw new InvalidOperationException(id + " has no tap");
        }

        public static Task Pick(CustomPicker picker, string item) => Drive.Pick(picker, item);

        public static async Task Pick(CustomPicker picker, int index)
        {
            await WaitFor(() => picker.Items?.Count > index, "item " + index + " of " + picker.ClassId);
            await Drive.Pick(picker, picker.Items[index]);
        }

        // Runs a handler of the app's own code (rows of lists that no platform draws here) and awaits it when it is a task.
        public static async Task<object> Call(object target, string name, params object[] args)
        {
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            var result = method.Invoke(target, args);
            if (result is Task task)
            {
                await task;
                return task.GetType().GetProperty("Result")?.GetValue(task);
            }
            return result;
        }

        public static T Field<T>(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var type = target.GetType();
            return (T)(type.GetField(name, all)?.GetValue(target) ?? type.GetProperty(name, all)?.GetValue(target));
        }
    }
}
