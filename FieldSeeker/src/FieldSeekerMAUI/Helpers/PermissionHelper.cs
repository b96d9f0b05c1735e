/*
 * Checks runtime permissions through MAUI Essentials and requests them when needed: notifications,
 * location while in use, camera, and storage read and write. Each check-and-request method follows
 * the same steps. It returns at once if the permission is granted, returns a denied status
 * unchanged on iOS, and otherwise prompts the user and returns the new status. GetAllPermission
 * awaits these methods one after another in a fixed order, so the prompts appear one at a time
 * rather than together.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;

namespace FieldSeekerMAUI.Helpers;

public static class PermissionHelper
{
    /// <summary>
    /// An exception from any step is swallowed and also skips every request after it, so one
    /// failing permission leaves the later ones unasked without any signal to the caller.
    /// </summary>
    public static async Task GetAllPermission()
    {
        try
        {
            await CheckAndRequesPostNotificationPermission();
            await CheckAndRequestLocationPermission();
            await CheckAndRequestCameraPermission();
            await CheckAndRequestStorageReadPermission();
            await CheckAndRequestStorageWritePermission();
        }
        catch (Exception)
        { 
        }
    }

    /// <summary>
    /// The returned status reflects any prompt that was shown. Callers still need to compare it
    /// with Granted, since Denied, Restricted or other values can come back.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequesPostNotificationPermission()
    {
        PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();

        if (permissionStatus == PermissionStatus.Granted)
            return permissionStatus;

        // On iOS the app cannot show the system prompt again once the user has denied it, so the
        // request is skipped and the stored denial is returned as is.
        if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return permissionStatus;
        }

        // The flag returned here is discarded, so the request below follows directly with no
        // explanation step in between.
        Permissions.ShouldShowRationale<Permissions.PostNotifications>();
        permissionStatus = await Permissions.RequestAsync<Permissions.PostNotifications>();

        return permissionStatus;
    }

    public static async Task<PermissionStatus> CheckAndRequestLocationPermission()
    {
        PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

        if (permissionStatus == PermissionStatus.Granted)
            return permissionStatus;

        if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return permissionStatus;
        }

        Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>();
        permissionStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

        return permissionStatus;
    }

    public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
    {
        PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

        if (permissionStatus == PermissionStatus.Granted)
            return permissionStatus;

        if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return permissionStatus;
        }

        Permissions.ShouldShowRationale<Permissions.Camera>();
        permissionStatus = await Permissions.RequestAsync<Permissions.Camera>();

        return permissionStatus;
    }

    public static async Task<PermissionStatus> CheckAndRequestStorageReadPermission()
    {
        PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

        if (permissionStatus == PermissionStatus.Granted)
            return permissionStatus;

        if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return permissionStatus;
        }

        Permissions.ShouldShowRationale<Permissions.StorageRead>();
        permissionStatus = await Permissions.RequestAsync<Permissions.StorageRead>();

        return permissionStatus;
    }

    public static async Task<PermissionStatus> CheckAndRequestStorageWritePermission()
    {
        PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

        if (permissionStatus == PermissionStatus.Granted)
            return permissionStatus;

        if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return permissionStatus;
        }

        Permissions.ShouldShowRationale<Permissions.StorageWrite>();
        permissionStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();

        return permissionStatus;
    }
}
