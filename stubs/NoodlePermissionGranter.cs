// Stand-in for NoodlePermissionGranter, the Android permission dialog: asking grants the permission.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NoodlePermissionGranter
{
    public enum NoodleAndroidPermission { WRITE_EXTERNAL_STORAGE }

    static readonly HashSet<NoodleAndroidPermission> _granted = new HashSet<NoodleAndroidPermission>();
    /// <summary>Stand-in only: whether the dialog may still be shown (false once the user chose "never ask again").</summary>
    public static bool CanShowDialog = true;
    /// <summary>Stand-in only: how often the app's settings page was opened.</summary>
    public static int SettingsOpened;
    public static event Action<bool> PermissionRequestCallback;

    static NoodlePermissionGranter() { Engine.Resetting += () => { _granted.Clear(); CanShowDialog = true; SettingsOpened = 0; PermissionRequestCallback = null; }; }

    public static bool CheckPermission(NoodleAndroidPermission permission) { return _granted.Contains(permission); }
    public static bool CanShowRationale(NoodleAndroidPermission permission) { return CanShowDialog; }

    public static void GrantPermission(NoodleAndroidPermission permission)
    {
        _granted.Add(permission);
        PermissionRequestCallback?.Invoke(true);
    }

    public static void RedirectToAppSettings() { SettingsOpened++; Debug.Log("Opened the app's settings"); }
}
