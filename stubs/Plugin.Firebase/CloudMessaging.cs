// Stands in for the Plugin.Firebase package (cloud messaging), which the registry does not serve.
// No Firebase server reaches this machine: the host delivers a notification with Deliver and a
// tap on it with Tap. The device token is made once and kept in the app's data folder.
using Microsoft.Maui.Storage;
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging
{
    public class FCMNotification
    {
        public FCMNotification(string? title, string? body, IDictionary<string, string>? data = null)
        {
            Title = title;
            Body = body;
            Data = data ?? new Dictionary<string, string>();
        }

        public string? Title { get; }
        public string? Body { get; }
        public IDictionary<string, string> Data { get; }
    }

    public interface IFirebaseCloudMessaging
    {
        event EventHandler<FCMNotificationReceivedEventArgs>? NotificationReceived;
        event EventHandler<FCMNotificationTappedEventArgs>? NotificationTapped;
        Task<string> GetTokenAsync();
    }

    public sealed class CrossFirebaseCloudMessaging : IFirebaseCloudMessaging
    {
        public static CrossFirebaseCloudMessaging Current { get; } = new();

        public event EventHandler<FCMNotificationReceivedEventArgs>? NotificationReceived;
        public event EventHandler<FCMNotificationTappedEventArgs>? NotificationTapped;

        public Task<string> GetTokenAsync()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "fcm_token");
            if (!File.Exists(path))
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            return Task.FromResult(File.ReadAllText(path));
        }

        public void Deliver(FCMNotification notification) =>
            NotificationReceived?.Invoke(this, new FCMNotificationReceivedEventArgs(notification));

        public void Tap(FCMNotification notification) =>
            NotificationTapped?.Invoke(this, new FCMNotificationTappedEventArgs(notification));
    }
}

namespace Plugin.Firebase.CloudMessaging.EventArgs
{
    public class FCMNotificationReceivedEventArgs : System.EventArgs
    {
        public FCMNotificationReceivedEventArgs(FCMNotification notification) => Notification = notification;
        public FCMNotification Notification { get; }
    }

    public class FCMNotificationTappedEventArgs : System.EventArgs
    {
        public FCMNotificationTappedEventArgs(FCMNotification notification) => Notification = notification;
        public FCMNotification Notification { get; }
    }
}
