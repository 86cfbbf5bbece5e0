using UnityEngine;

public class StartUp : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Sets the key first, then requests conversion data, which is reported to the
		// AppsFlyerTrackerCallbacks object.
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY_HERE");
		//For getting original conversion data for deferred deeplinking scenario - REQUIRED
		AppsFlyer.loadConversionData ("AppsFlyerTrackerCallbacks");
	}
	
	void Update()
	{
	}
}
