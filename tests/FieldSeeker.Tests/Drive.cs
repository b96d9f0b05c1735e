using System.Reflection;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.ZoneAndVehicle;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Views.LoginView;
using MauiPopup;
using MauiPopup.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Tests
{
    // testa's helpers: what a finger does on the app's pages, the waits, and the sign-in that most tests start from.
    static class Drive
    {
        public const string SavedWebMap = "GroupId:fieldseeker-crew,GroupName:FieldSeeker Crew,WebMapId:fieldseeker-webmap,WebMapName:FieldSeeker";

        public static NavigationPage Nav => (NavigationPage)Application.Current.Windows[0].Page;

        public static BasePopupPage Popup => Nav.Navigation.ModalStack.LastOrDefault() as BasePopupPage;

        public static async Task<T> Until<T>(Func<T> probe, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); ; await Task.Delay(50))
            {
                T value = probe();
                if (!EqualityComparer<T>.Default.Equals(value, default) || DateTime.Now > end)
                {
                    return value;
                }
            }
        }

        public static async Task<T> Page<T>() where T : Page =>
            await Until(() => Nav.CurrentPage as T) ?? throw new TimeoutException($"{typeof(T).Name} not shown; top is {Nav.CurrentPage?.GetType().Name}, popup {string.Join("|", All<Label>((Element)Popup ?? new Label()).Select(l => l.Text))}");

        public static IEnumerable<T> All<T>(Element root) => root.GetVisualTreeDescendants().OfType<T>();

        // Presses the button whose automation id, text or image file is `key`.
        public static void Press(Element root, string key)
        {
            var view = All<View>(root).First(v => v.AutomationId == key || (v as Button)?.Text == key || ((v as Button)?.ImageSource as FileImageSource)?.File == key);
            if (view is ImageButton image)
            {
                image.SendClicked();
            }
            else
            {
                ((Button)view).SendClicked();
            }
        }

        // Taps the first element under `view` (itself included) that listens for taps.
        public static void Tap(View view)
        {
            var target = new[] { view }.Concat(All<View>(view)).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            foreach (var tap in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(tap, new object[] { target, null });
            }
        }

        public static void Tap(Element root, Func<View, bool> which) => Tap(All<View>(root).First(which));

        // Answers the popup on top with the button or option that reads `text`.
        public static async Task Answer(string text)
        {
            var popup = await Until(() => Popup) ?? throw new TimeoutException("no popup for " + text);
            var view = await Until(() => All<View>(popup).FirstOrDefault(v => (v as Button)?.Text == text || (v as Label)?.Text == text));
            if (view is Button button)
            {
                button.SendClicked();
            }
            else
            {
                Tap(view);
            }
            await Until(() => Popup != popup);
        }

        public static async Task<string> PopupText() => string.Join("|", All<Label>((Element)await Until(() => Popup) ?? new Label()).Select(l => l.Text));

        // Opens the drop-down of an app picker and chooses `item`.
        public static async Task Pick(CustomPicker picker, string item)
        {
            await Until(() => picker.Items.Contains(item) && picker.IsEnabled);
            for (int i = 0; i < 5 && picker.SelectedItem != item; i++)
            {
                Tap(picker);
                All<CollectionView>(picker).Single().SelectedItem = item;
                await Task.Delay(200);
            }
        }

        public static string Read(string file) => File.Exists(PathOf(file)) ? File.ReadAllText(PathOf(file)) : null;

        public static void Write(string file, string text)
        {
            if (text == null)
            {
                File.Delete(PathOf(file));
            }
            else
            {
                File.WriteAllText(PathOf(file), text);
            }
        }

        static string PathOf(string file) => Path.Combine(FileSystem.AppDataDirectory, file);

        // Closes what a test left open and starts again at a new login page, with online setup files.
        public static async Task<LoginPageView> Login(string webMapFile = SavedWebMap)
        {
            for (int i = 0; i < 20; i++)
            {
                await (Popup != null ? PopupAction.ClosePopup(string.Empty) : Task.Delay(25));
            }
            // Answers a test queued for alerts that never came.
            lock (FieldSeekerHost.PhoneHost.Answers) FieldSeekerHost.PhoneHost.Answers.Clear();
            Write("OfflineStatus.txt", "false,fieldtech");
            Write("MapArea.txt", "");
            Write("WebMapId.txt", webMapFile);
            Write("VehichleAndZone.txt", null);
            // A map left in a drawing mode by a test (as after a start, none is).
            FieldSeeker.ViewModels.WebmapViewModel.GeometryType = null;
            var login = new LoginPageView();
            Application.Current.Windows[0].Page = new NavigationPage(login);
            await Until(() => !AppSetting.IsOffline);
            // The page reads the enterprise settings in the background; a finger comes after they show.
            await Until(() => Read("MapConfiguration.txt") == null || ((FieldSeekerMAUI.ViewModels.LoginPageViewModel)login.BindingContext).TxtPortalURL != "");
            return login;
        }

        // `button` is the login page's "Login" or its "EnterpriseLogin".
        public static async Task<ZoneAndVehicleView> SignIn(string button = "Login")
        {
            Press(await Login(), button);
            return await Page<ZoneAndVehicleView>();
        }

        public static async Task<DashboardView> Dashboard(string button = "Login")
        {
            var zone = await SignIn(button);
            var pickers = All<CustomPicker>(zone).ToList();
            await Until(() => pickers.All(p => p.SelectedIndex > 0));
            Press(zone, "GoMapBtn");
            var dashboard = await Page<DashboardView>();
            await Until(() => All<CollectionView>(dashboard).First().ItemsSource);
            return dashboard;
        }

        // The web map's table or layer table named `name`, after signing in when no map is open.
        public static async Task<ServiceFeatureTable> Table(string name)
        {
            if (await Common.GetWebMapTable(AppSetting.Layers.FieldSeekerConfig) == null)
            {
                await Dashboard();
            }
            return await Common.GetWebMapTable(name) ?? (ServiceFeatureTable)(await Common.GetFeatureLayerByName(name)).FeatureTable;
        }

        // The crew walks to `at` (WGS84): the phone's GPS reports the position, and the map takes it up in its own spatial reference.
        public static async Task WalkTo(MapPoint at, string what)
        {
            FieldSeekerHost.PhoneHost.MoveTo(at.Y, at.X);
            await Ui.WaitFor(() => GeometryEngine.Distance(GeometryEngine.Project(new MapPoint(Common.CurrentXLat, Common.CurrentYLon, SpatialReferences.WebMercator), SpatialReferences.Wgs84), at) < 1e-7, "the GPS at " + what);
        }

        public static async Task<Feature> Add(ServiceFeatureTable table, Dictionary<string, object> attributes, Esri.ArcGISRuntime.Geometry.Geometry geometry = null)
        {
            var feature = table.CreateFeature(attributes, geometry);
            await table.AddFeatureAsync(feature);
            await table.ApplyEditsAsync();
            return feature;
        }

        public static async Task Delete(ServiceFeatureTable table, IEnumerable<Feature> features)
        {
            foreach (var feature in features)
            {
                await table.DeleteFeatureAsync(feature);
            }
            await table.ApplyEditsAsync();
        }
    }
}
