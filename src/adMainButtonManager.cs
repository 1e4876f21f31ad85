/*
 * On start, reads the saved no-ads purchase flag, shares it through ApplicationModel, and swaps
 * the no-ads button for the rate button once bought.
 */
using UnityEngine;

public class AdMainButtonManager : MonoBehaviour {

	private bool isNoAdsActive;
	public GameObject noAdMainGameOb;
	public GameObject rateMainGameOb; 
	
	void Start ()
	{
		// Any stored value above zero counts as purchased; a missing key reads as 0.
		if (PlayerPrefs.GetInt(ApplicationModel.noAdsPurchasedKey) > 0)
			isNoAdsActive = true;
		else
			isNoAdsActive = false;
		
		ApplicationModel.removeAllAds = isNoAdsActive;
		
		if (isNoAdsActive)
		{
			noAdMainGameOb.SetActive(false);
			rateMainGameOb.SetActive(true);
		}
		
	}
}
