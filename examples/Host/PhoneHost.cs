// The phone's part that no platform gives here: a main thread and its dispatcher, the Essentials services that the app calls
// (preferences and files in a folder of this machine, connectivity on, device info, a position from a setting,
// sign-in through the portal stand-in, a file picker and a share sheet), then the app's own start, MauiProgram.CreateMauiApp().
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Reflection.Emit;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;

namespace FieldSeekerHost
{
    public static class PhoneHost
    {
        static bool started;

        // FIELDSEEKER_HOME: the folder that holds the app's files and preferences (default: a folder under the temp path).
        // FIELDSEEKER_POSITION: "latitude,longitude" that the GPS reports (MoveTo changes it while the app runs).
        // FIELDSEEKER_NOTIFICATION_URL: the notification service's base address (default: this machine).
        // FIELDSEEKER_DATA_DIR / FIELDSEEKER_PORTAL_DIR: where the feature service and portal stand-ins keep and find their data.
        public static string Home { get; private set; }

        // The phone's main thread: the app's pages, handlers and awaits run there in turn.
        public static readonly MainLoop Main = new MainLoop();

        public static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            Home = Environment.GetEnvironmentVariable("FIELDSEEKER_HOME") ?? Path.Combine(Path.GetTempPath(), "fieldseeker-home");
            Directory.CreateDirectory(Path.Combine(Home, "cache"));
            if (Environment.GetEnvironmentVariable("FIELDSEEKER_DATA_DIR") == null)
            {
                // The feature service stand-in keeps its tables beside the phone's files unless a setting says otherwise.
                Environment.SetEnvironmentVariable("FIELDSEEKER_DATA_DIR", Path.Combine(Home, "service"));
            }
            if (Environment.GetEnvironmentVariable("FIELDSEEKER_NOTIFICATION_URL") == null)
            {
                // No notification service runs here: its address points at this machine.
                Environment.SetEnvironmentVariable("FIELDSEEKER_NOTIFICATION_URL", "http://127.0.0.1:9/api/");
            }
            DispatcherProvider.SetCurrent(new MainLoopDispatcherProvider());
            Call(typeof(MainThread), "SetCustomImplementation", () => Main.IsCurrent, (Action<Action>)(a => Main.Post(_ => a(), null)));
            Call(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(Home, "preferences.json")));
            Call(typeof(FileSystem), "SetCurrent", new FolderFileSystem(Home));
            Call(typeof(Connectivity), "SetCurrent", new OnlineConnectivity());
            Call(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
            Call(typeof(Geolocation), "SetDefault", Gps);
            Call(typeof(WebAuthenticator), "SetDefault", new PortalWebAuthenticator());
            Call(typeof(FilePicker), "SetDefault", new QueuedFilePicker());
            Call(typeof(Share), "SetDefault", new FolderShare());
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new PhoneFontSizes());
        }

        // Builds the app on the main thread as the platform does and returns its first window.
        public static Window CreateWindow()
        {
            Start();
            if (!Main.IsCurrent)
            {
                var created = new TaskCompletionSource<Window>();
                Main.Post(_ => { try { created.SetResult(CreateWindow()); } catch (Exception e) { created.SetException(e); } }, null);
                return created.Task.GetAwaiter().GetResult();
            }
            var mauiApp = FieldSeekerMAUI.MauiProgram.CreateMauiApp();
            var context = new MauiContext(mauiApp.Services);
            var app = mauiApp.Services.GetService(typeof(IApplication)) as IApplication;
            // The platform gives a view its handler when it is shown; here only the map views need one.
            ((Application)app).DescendantAdded += (sender, e) =>
            {
                if (e.Element is Esri.ArcGISRuntime.Maui.MapView mapView && mapView.Handler == null)
                {
                    mapView.ToHandler(context);
                }
            };
            // The platform gives the app a handler; through it the views find the app's services (the animation manager).
            var appHandler = new AppHandler();
            appHandler.SetMauiContext(context);
            ((Application)app).Handler = appHandler;
            var window = (Window)app.CreateWindow(new ActivationState(context));
            ((IWindow)window).Created();
            AnswerAlerts(window);
            return window;
        }

        // The answers the user gives to the app's alerts, action sheets and prompts, in order; with none queued an alert is
        // accepted, a sheet takes its first choice and a prompt is left empty.
        public static readonly Queue<string> Answers = new();

        static string Next(string fallback) { lock (Answers) return Answers.Count > 0 ? Answers.Dequeue() : fallback; }

        // No platform draws the page's DisplayAlert/DisplayActionSheet here, so the window's alert manager gets a subscription that answers them.
        static void AnswerAlerts(Window window)
        {
            var manager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            var create = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.DelegateAlertSubscription").GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)[0];
            var fallback = create.GetParameters()[3].ParameterType;
            var subscription = create.Invoke(new object[]
            {
                (Func<Page, AlertArguments, Task<bool>>)((page, a) => Task.FromResult(a.Cancel == null || Next(a.Accept) == a.Accept)),
                (Func<Page, ActionSheetArguments, Task<string>>)((page, a) => Task.FromResult(Next(a.Buttons.FirstOrDefault() ?? a.Cancel))),
                (Func<Page, PromptArguments, Task<string>>)((page, a) => Task.FromResult(Next(""))),
                // No busy indicator is drawn either: the fallback subscription takes the page's busy calls and ignores them.
                System.Linq.Expressions.Expression.Lambda(fallback, System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.Constant(DispatchProxy.Create(fallback.GetGenericArguments()[0], typeof(IgnoreCalls))), fallback.GetGenericArguments()[0])).Compile(),
            });
            var field = manager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(manager, subscription);
            // A page only sends its alerts once a platform has taken it up; here every page is taken up as it joins the window
            // (a new root page drops the window's subscription, so it is given back then).
            var enabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            window.DescendantAdded += (s, e) =>
            {
                if (e.Element is Page page)
                {
                    enabled.SetValue(page, true);
                    field.SetValue(manager, subscription);
                }
            };
            foreach (var page in window.GetVisualTreeDescendants().OfType<Page>().Prepend(window.Page))
            {
                enabled.SetValue(page, true);
            }
        }

        static void Call(Type type, string name, params object[] args) =>
            type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);

        public class IgnoreCalls : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        class AppHandler : Microsoft.Maui.Handlers.ElementHandler<IApplication, object>
        {
            public AppHandler() : base(new PropertyMapper<IApplication, AppHandler>()) { }
            protected override object CreatePlatformElement() => new object();
        }

        // One thread that runs what is posted to it in turn, as the platform's main loop does; `await PhoneHost.Main` goes on there.
        public sealed class MainLoop : SynchronizationContext, INotifyCompletion
        {
            readonly BlockingCollection<Action> queue = new();
            readonly Thread thread;

            public MainLoop()
            {
                thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var work in queue.GetConsumingEnumerable())
                    {
                        try { work(); }
                        catch (Exception e) { Console.Error.WriteLine(e); }
                    }
                }) { IsBackground = true, Name = "main" };
                thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == thread;
            public override void Post(SendOrPostCallback work, object state) => queue.Add(() => work(state));
            public override SynchronizationContext CreateCopy() => this;
            public MainLoop GetAwaiter() => this;
            public bool IsCompleted => IsCurrent;
            public void OnCompleted(Action continuation) => Post(_ => continuation(), null);
            public void GetResult() { }
        }

        class MainLoopDispatcherProvider : IDispatcherProvider
        {
            readonly MainLoopDispatcher dispatcher = new MainLoopDispatcher();
            public IDispatcher GetForCurrentThread() => dispatcher;
        }

        class MainLoopDispatcher : IDispatcher
        {
            public bool IsDispatchRequired => !Main.IsCurrent;
            public bool Dispatch(Action action) { Main.Post(_ => action(), null); return true; }
            public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
            public IDispatcherTimer CreateTimer() => new MainLoopTimer();
        }

        class MainLoopTimer : IDispatcherTimer
        {
            System.Threading.Timer timer;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => timer != null;
            public event EventHandler Tick;
            public void Start() => timer ??= new System.Threading.Timer(_ => Main.Post(_ => { if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }, null), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            public void Stop() { timer?.Dispose(); timer = null; }
        }

        class FilePreferences : IPreferences
        {
            readonly string file;
            readonly Dictionary<string, JsonElement> values;
            public FilePreferences(string file)
            {
                this.file = file;
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new();
            }
            static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;
            public bool ContainsKey(string key, string sharedName) { lock (values) return values.ContainsKey(Key(key, sharedName)); }
            public void Remove(string key, string sharedName) { lock (values) { values.Remove(Key(key, sharedName)); Save(); } }
            public void Clear(string sharedName) { lock (values) { values.Clear(); Save(); } }
            public void Set<T>(string key, T value, string sharedName) { lock (values) { values[Key(key, sharedName)] = JsonSerializer.SerializeToElement(value); Save(); } }
            public T Get<T>(string key, T defaultValue, string sharedName)
            {
                lock (values)
                {
                    if (!values.TryGetValue(Key(key, sharedName), out var value))
                    {
                        return defaultValue;
                    }
                    // As on a phone, a date kept as a number is read back as the DateTime it encodes.
                    return typeof(T) == typeof(DateTime) && value.ValueKind == JsonValueKind.Number ? (T)(object)DateTime.FromBinary(value.GetInt64()) : value.Deserialize<T>();
                }
            }
            void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        class FolderFileSystem : IFileSystem
        {
            public FolderFileSystem(string home) { AppDataDirectory = home; CacheDirectory = Path.Combine(home, "cache"); }
            public string CacheDirectory { get; }
            public string AppDataDirectory { get; }
            public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
        }

        // The phone's sizes for the XAML's named font sizes (FontSize="Medium").
        class PhoneFontSizes : IFontNamedSizeService
        {
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Header => 96, _ => 16,
            };
        }

        class OnlineConnectivity : IConnectivity
        {
            public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
            public NetworkAccess NetworkAccess => NetworkAccess.Internet;
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
        }

        class PhoneDeviceInfo : IDeviceInfo
        {
            public string Model => "Host";
            public string Manufacturer => "Host";
            public string Name => Environment.MachineName;
            public string VersionString => Environment.OSVersion.VersionString;
            public Version Version => Environment.OSVersion.Version;
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public DeviceType DeviceType => DeviceType.Virtual;
        }

        // The phone moves: from now on the GPS gives `latitude,longitude` (the FIELDSEEKER_POSITION setting), and tells it at once
        // to those listening, as a phone's GPS reports each new fix.
        public static void MoveTo(double latitude, double longitude)
        {
            Environment.SetEnvironmentVariable("FIELDSEEKER_POSITION", FormattableString.Invariant($"{latitude},{longitude}"));
            Gps.Report();
        }

        static readonly SettingGeolocation Gps = new();

        class SettingGeolocation : IGeolocation
        {
            static Location Position()
            {
                var parts = (Environment.GetEnvironmentVariable("FIELDSEEKER_POSITION") ?? "27.9506,-82.4572").Split(',');
                return new Location(double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)) { Timestamp = DateTimeOffset.Now };
            }
            public void Report()
            {
                if (IsListeningForeground)
                {
                    LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(Position()));
                }
            }
            public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Position());
            public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Position());
            public bool IsListeningForeground { get; private set; }
            public bool IsEnabled => true;
            public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
            public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
            public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
            {
                IsListeningForeground = true;
                Report();
                return Task.FromResult(true);
            }
            public void StopListeningForeground() => IsListeningForeground = false;
        }

        // The files the user picks in the phone's file picker, in order; with none queued the pick is cancelled.
        public static readonly Queue<string> PickedFiles = new();

        class QueuedFilePicker : IFilePicker
        {
            public Task<FileResult> PickAsync(PickOptions options) { lock (PickedFiles) return Task.FromResult(PickedFiles.Count > 0 ? PickedFile(PickedFiles.Dequeue()) : null); }
            public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options) => await PickAsync(options) is FileResult file ? new[] { file } : null;
        }

        // Essentials' portable FileResult can't open its file: its platform read is internal, and a type outside Essentials may
        // override it only when it ignores Essentials' access checks. So the picked file's type is made at run time, with the
        // platform read that a phone's file has (open the path).
        static readonly Func<string, FileResult> PickedFile = MakePickedFile();

        static Func<string, FileResult> MakePickedFile()
        {
            var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PickedFiles"), AssemblyBuilderAccess.Run).DefineDynamicModule("PickedFiles");
            var ignore = module.DefineType("System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute", TypeAttributes.Public, typeof(Attribute));
            var code = ignore.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) }).GetILGenerator();
            code.Emit(OpCodes.Ldarg_0);
            code.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes));
            code.Emit(OpCodes.Ret);
            ((AssemblyBuilder)module.Assembly).SetCustomAttribute(new CustomAttributeBuilder(ignore.CreateType().GetConstructor(new[] { typeof(string) }), new object[] { typeof(FileBase).Assembly.GetName().Name }));
            var type = module.DefineType("PickedFile", TypeAttributes.Public, typeof(FileResult));
            code = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) }).GetILGenerator();
            code.Emit(OpCodes.Ldarg_0);
            code.Emit(OpCodes.Ldarg_1);
            code.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) }));
            code.Emit(OpCodes.Ret);
            var read = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            var open = type.DefineMethod(read.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, read.ReturnType, Type.EmptyTypes);
            code = open.GetILGenerator();
            code.Emit(OpCodes.Ldarg_0);
            code.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath)).GetMethod);
            code.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead)));
            code.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(typeof(Stream)));
            code.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, read);
            var made = type.CreateType();
            return path => (FileResult)Activator.CreateInstance(made, path);
        }

        // The share sheet hands each shared file on to another app; here that app is a folder of this machine.
        public static string SharedFolder => Path.Combine(Home, "shared");

        class FolderShare : IShare
        {
            public Task RequestAsync(ShareTextRequest request) => throw new NotSupportedException("The app shares files only.");
            public Task RequestAsync(ShareFileRequest request) => Keep(new[] { request.File });
            public Task RequestAsync(ShareMultipleFilesRequest request) => Keep(request.Files);
            static Task Keep(IEnumerable<ShareFile> files)
            {
                Directory.CreateDirectory(SharedFolder);
                foreach (var file in files)
                {
                    File.Copy(file.FullPath, Path.Combine(SharedFolder, file.FileName), true);
                }
                return Task.CompletedTask;
            }
        }

        // Sign-in is a plain stand-in: the browser step answers with an authorization code at once.
        class PortalWebAuthenticator : IWebAuthenticator
        {
            public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) => AuthenticateAsync(options, CancellationToken.None);
            public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken) =>
                Task.FromResult(new WebAuthenticatorResult(new Dictionary<string, string> { ["code"] = "host-code" }));
        }
    }
}
