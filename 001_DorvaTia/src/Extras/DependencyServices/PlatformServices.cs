/*
 * Contracts for a logger, key-value storage of int, string and bool values, a notification request
 * that returns a bool, and platform details: OS flags, store version text, device type text, a
 * notification token, a circular-progress flag and a size-change event.
 */
using System;
namespace DorvaTia.Extras.DependencyServices
{
    public interface IGDLogger
    {
        void Log(string message);
    }

    public interface ILocalStorageLM
    {
        int GetInt(string key);
        void SetInt(string key, int val);
        string GetString(string key);
        void SetString(string key, string val);
        bool GetBool(string key);
        void SetBool(string key, bool val);
    }

    public interface INotificationRequest
    {
        bool RequestNotification();
    }
    public interface IPlatformSpecifics
    {
        bool IsIOS { get; }
        bool IsDroid { get; }
        bool IsUwp { get; }
        string GetAppStoreVersion();
        string DeviceTypeStringified { get; }
        event EventHandler<SizeChangedEventArgs> OnAppSizeChanged;
        bool HasProblemsWithCircularProgress { get; }
        string NotificationsToken { get; }

    }
}
