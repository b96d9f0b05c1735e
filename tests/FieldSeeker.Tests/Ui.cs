using System.Reflection;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.GroupAndWebmap;
using FieldSeeker.Views.ZoneAndVehicle;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.ViewModels;
using FieldSeekerMAUI.Views.LoginView;

namespace FieldSeeker.Tests
{
    // What a user does on the screen: look at the top page, tap, pick, and wait for the app to answer.
    public static class Ui
    {
        static INavigation Nav => Application.Current.MainPage.Navigation;

        public static Page Top => Nav.ModalStack.LastOrDefault() ?? Nav.NavigationStack.LastOrDefault();

        public static async Task<T> WaitFor<T>(Func<T> probe, string what, int seconds = 60)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; await Task.Delay(100))
            {
                var value = probe();
                if (value is bool b ? b : value != null)
                {
                    return value;
                }
            }
            throw new TimeoutException("Waited in vain for " + what + "; top page: " + Top?.GetType().Name);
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

        public static IEnumerable<Element> All(Element root) => root.GetVisualTreeDescendants().OfType<Element>().Prepend(root);

        // Taps the element whose ClassId, AutomationId or label text is id, as a finger does: the nearest tap gesture fires.
        public static void Tap(Element root, string id)
        {
            var target = All(root).FirstOrDefault(e => e.ClassId == id || e.AutomationId == id || (e as Label)?.Text == id)
                ?? throw new InvalidOperationException("Nothing to tap named " + id + " on " + root.GetType().Name);
            for (var e = target; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                {
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tap, new object[] { view, null });
                    return;
                }
            }
            throw new InvalidOperationException(id + " has no tap");
        }

        // Presses the visible button with this text.
        public static void Press(Element root, string text) =>
            ((IButtonController)All(root).OfType<Button>().First(b => b.Text == text && b.IsVisible)).SendClicked();

        // Chooses an entry from the app's drop-down picker the way its list does.
        public static void Pick(CustomPicker picker, string item) => picker.FindByName<CollectionView>("CollectionView").SelectedItem = item;

        public static async Task Pick(CustomPicker picker, int index)
        {
            await WaitFor(() => picker.Items?.Count > index, "items of " + picker.ClassId);
            Pick(picker, picker.Items[index]);
        }

        // Runs a handler of the app's own code (for rows of lists that no platform draws here) and awaits it when it is a task.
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

        public static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(target)
            ?? (T)target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(target);

        // Signs in through the login, web map and zone/vehicle pages once, then starts each test from the dashboard as the Home menu does.
        public static async Task<DashboardView> Dashboard()
        {
            if (WebMapModel.Webmap == null || string.IsNullOrEmpty(AppSetting.VehicleName))
            {
                if (Top is not LoginPageView)
                {
                    Application.Current.MainPage = new NavigationPage(new LoginPageView());
                }
                ((LoginPageViewModel)Top.BindingContext).LoginCommand.Execute(null);
                var next = await WaitFor(() => Top is GroupAndWebmapPage or ZoneAndVehicleView or DisplaySelectionSheetPopup ? Top : null, "the page after login");
                if (next is DisplaySelectionSheetPopup)
                {
                    Tap(next, "Online");
                    next = await WaitFor(() => Top is GroupAndWebmapPage or ZoneAndVehicleView ? Top : null, "the page after login");
                }
                if (next is GroupAndWebmapPage groups)
                {
                    await Pick(groups.FindByName<CustomPicker>("groupPicker"), 1);
                    await Pick(groups.FindByName<CustomPicker>("webmapPicker"), 1);
                    ((GroupAndWebmapViewModel)groups.BindingContext).SubmitCommand.Execute(null);
                }
                var zone = await Page<ZoneAndVehicleView>(120);
                foreach (var name in new[] { "zonePicker", "vehiclePicker" })
                {
                    var picker = zone.FindByName<CustomPicker>(name);
                    await WaitFor(() => picker.Items?.Count > 1, name);
                    if (picker.SelectedIndex < 1)
                    {
                        Pick(picker, picker.Items[1]);
                    }
                }
                ((ZoneAndVehicleViewModel)zone.BindingContext).GoToMapCommand.Execute(null);
                var after = await WaitFor(() => Top is DashboardView or DisplayActionSheetPopup ? Top : null, "the dashboard");
                if (after is DisplayActionSheetPopup warning)
                {
                    await Call(warning, "Confirm_Clicked", null, EventArgs.Empty);
                }
                await Page<DashboardView>();
            }
            Application.Current.MainPage = new NavigationPage(new DashboardView(true));
            return await Page<DashboardView>();
        }
    }
}
