// Plain stand-in of the ad service: no ad is shown, a banner request is only logged.
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public void RequestBanner() => Debug.Log("AdManager: banner requested");
}
