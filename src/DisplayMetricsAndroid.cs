using UnityEngine;

/// <summary>
/// The display's metrics on Android.
/// </summary>
public static class DisplayMetricsAndroid
{
	public static int WidthPixels
	{
		get { return Screen.width; }
	}
}
