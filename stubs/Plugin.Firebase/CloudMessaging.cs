// Stand-in for Plugin.Firebase (cloud messaging): the token is made on this device, no messages arrive; the host or a test raises NotificationTapped.
namespace Plugin.Firebase.CloudMessaging
{
    using Plugin.Firebase.CloudMessaging.EventArgs;

    public class FCMNotification
    {
        public FCMNotification(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public interface IFirebaseCloudMessaging
    {
        event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

        Task<string> GetTokenAsync();

        void OnNotificationTapped(FCMNotification notification);
    }

    public static class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessaging();

        private class FirebaseCloudMessaging : IFirebaseCloudMessaging
        {
            /// <summary>
            /// This token is a random value made once for each run and registered nowhere;
            /// Plugin.Firebase gets its token from Firebase Cloud Messaging.
            /// </summary>
            private readonly string token = Guid.NewGuid().ToString("N");

            public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

            public Task<string> GetTokenAsync()
            {
                return Task.FromResult(token);
            }

            public void OnNotificationTapped(FCMNotification notification)
            {
                NotificationTapped?.Invoke(this, new FCMNotificationTappedEventArgs(notification));
            }
        }
    }
}

namespace Plugin.Firebase.CloudMessaging.EventArgs
{
    public class FCMNotificationTappedEventArgs : System.EventArgs
    {
        public FCMNotificationTappedEventArgs(FCMNotification notification)
        {
            Notification = notification;
        }

        public FCMNotification Notification { get; }
    }
}
