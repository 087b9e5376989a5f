// Stand-in for AndroidPermissionsManager and AndroidPermissionCallback (Android runtime-permission plugin): every permission is granted.
using System;

public class AndroidPermissionCallback
{
	internal readonly Action<string> onGranted;
	/// <summary>
	/// The denied callback is dropped and never runs.
	/// </summary>
	public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback) { onGranted = onGrantedCallback; }
}

public static class AndroidPermissionsManager
{
	public static bool IsPermissionGranted(string permissionName) => true;
	public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
	{
		foreach (string p in permissionNames) callback.onGranted(p);
	}
}
