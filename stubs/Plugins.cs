// Plain stand-ins for the analytics, install-tracking, Facebook and Android dialog plugins (third-party Unity packages that cannot be had here); they print and record what they are asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;
	public static readonly List<string> log = new();
	void Awake() => instance = this;
	public void StartSession() => Log("StartSession");
	public void LogScreen(string title) => Log("LogScreen " + title);
	public void DispatchHits() => Log("DispatchHits");
	static void Log(string s) { log.Add(s); Debug.Log("GoogleAnalyticsV4." + s); }
}

public static class AppsFlyer
{
	public static readonly List<string> log = new();
	public static void setAppsFlyerKey(string key) => Log("setAppsFlyerKey " + key);
	public static void loadConversionData(string callbackObject) => Log("loadConversionData " + callbackObject);
	static void Log(string s) { log.Add(s); Debug.Log("AppsFlyer." + s); }
}

public class FBResult { }

// A native dialog: Create shows it (AndroidMessage.Open), PressOk closes it and raises OnComplete.
public class AndroidMessage
{
	public static readonly List<AndroidMessage> Open = new();
	public string title, message;
	public event Action OnComplete;
	public static AndroidMessage Create(string title, string message)
	{
		var m = new AndroidMessage { title = title, message = message };
		Open.Add(m);
		Debug.Log("AndroidMessage: " + title + ": " + message);
		return m;
	}
	public void PressOk()
	{
		Open.Remove(this);
		Debug.Log("AndroidMessage OK: " + title);
		OnComplete?.Invoke();
	}
}
