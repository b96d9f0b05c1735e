using System.Text.Json;
using FieldSeekerMAUI.Views.LoginView;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.CloudMessaging.EventArgs;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using FieldSeeker.Views.ServiceRequestManager;

namespace FieldSeekerMAUI
{
    public partial class App : Application
    {
        public static bool ShowProcessingUI = false;
        public static bool AllLayerLoading = false;
        public static Dictionary<string, ResourceDictionary> ResourceDictionary;
        public Dictionary<string, object> PolygonDictionary = new Dictionary<string, object>();
        public Dictionary<string, object> MosquitoDisctionary = new();

        public static bool IsAppinForegroud = false;
        public static string SrNumber = string.Empty;
        public static int HandlerCount = 0;
        public App()
        {
            this.InitializeComponent();
            CrossFirebaseCloudMessaging.Current.NotificationTapped += Current_NotificationTapped;

            ResourceDictionary = new Dictionary<string, ResourceDictionary>();
            
            // Runs after InitializeComponent so the merged dictionaries from App.xaml are already
            // loaded. The inline dictionary has no Source and is skipped.
            foreach (ResourceDictionary dictItem in Current.Resources.MergedDictionaries)
            { 
                if (dictItem.Source != null)
                {
                    // Keeps only the file name without extension as the key, dropping any text
                    // after ";". For example, "Resources/Styles/Colors.xaml" becomes "Colors". Two
                    // merged files with the same name would make Add throw.
                    var path = dictItem.Source.OriginalString.Split(";")[0].Split("/").Last().Split(".").First();
                    ResourceDictionary.Add(path, dictItem);
                }
            }
#if ANDROID
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Entry", (handler, view) =>
        {
            handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
        });

            Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping("Editor", (handler, view) =>
         {
             handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
         });
#endif
            MainPage = new NavigationPage(new LoginPageView()); ;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Clears sign-in and any pending tap on every start, because preferences persist
            // between runs.
            Microsoft.Maui.Storage.Preferences.Set("LOGINSUCCESS", false);
            Microsoft.Maui.Storage.Preferences.Set("NotificationTapped", false);
            IsAppinForegroud = true;

            Console.WriteLine("App Started");
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            IsAppinForegroud = false;
            Console.WriteLine("App Sleeping");
        }

        protected override void OnResume()
        {
            base.OnResume();

            IsAppinForegroud = true;
            Console.WriteLine("App Resumed");
        }

        private async void Current_NotificationTapped(object sender, FCMNotificationTappedEventArgs e)
        {
            try
            {
                var srNumberKeyExist = e.Notification.Data.ContainsKey("SRNumber");
                var srNumber = srNumberKeyExist ? e.Notification.Data["SRNumber"] : null;
                // Overwritten on every tap, even when the notification has no number.
                SrNumber = srNumber;
                if(string.IsNullOrEmpty(srNumber))
                {
                    return;
                } 
                // If the key was never written, the tap is ignored and not remembered. OnStart
                // writes it, so this only happens before start.
                if (Microsoft.Maui.Storage.Preferences.ContainsKey("LOGINSUCCESS"))
                {
                    // The request opens only when signed in and in the foreground. Otherwise the
                    // tap is flagged, and SrNumber still holds the number.
                    if (Microsoft.Maui.Storage.Preferences.Get("LOGINSUCCESS", false) && IsAppinForegroud)
                    {
                        if (!string.IsNullOrEmpty(srNumber))
                        {

                            // Pushes onto the current stack when there is one, otherwise replaces
                            // the root page.
                            if (Application.Current.MainPage is NavigationPage navigationPage)
                            {
                                await navigationPage.Navigation.PushAsync(new ServiceRequestPage(srNumber, ""));
                            }
                            else
                            {
                                Current.MainPage = new NavigationPage(new ServiceRequestPage(srNumber, ""));
                            }
                        }
                    }
                    else
                    {
                        Microsoft.Maui.Storage.Preferences.Set("NotificationTapped", true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
