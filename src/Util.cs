using UnityEngine;

public static class Util
{
	/// <summary>
	/// Logs the values that the line width rests on.
	/// </summary>
	public static void PrintAll()
	{
		Debug.Log("Screen ::" + Screen.width + " x " + Screen.height);
		Debug.Log("WidthPixels ::" + DisplayMetricsAndroid.WidthPixels);
		Debug.Log("pathWidthFactor ::" + ApplicationModel.pathWidthFactor);
	}
}
