// Drives the game the way the start does: a fresh save file, the server stand-ins, the boot scene,
// typed commands and frames.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	protected Play()
	{
		PlayerPrefs.path = Path.GetTempFileName();
		Saved();
		Host.Start(0f);
		Until(() => Application.loadedLevelName == "MainMenu" && Menu.levelDisplayText.text != "");
		Engine.Step();
	}

	// Saved data the player starts with (PlayerPrefs before the boot scene loads).
	protected virtual void Saved() {}

	public void Dispose()
	{
		Host.servers.Stop();
		File.Delete(PlayerPrefs.path);
		Assert.Empty(Engine.exceptions);
	}

	protected Servers.StandIns Server => Host.servers;
	protected DataHolder Data => DataHolder.Instance;
	protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
	protected MainMenuController Menu => Get<MainMenuController>("MainMenuController");
	protected GameController Run => Get<GameController>("Controller");
	protected StoreController Store => Get<StoreController>("StorePanel");

	// Runs typed commands; a command the start refuses fails the test.
	protected void Do(params string[] commands)
	{
		foreach(string c in commands)
			Assert.DoesNotMatch("^error", Host.Execute(c));
	}

	protected string Show() => Host.Show();

	// Runs frames until the condition holds (for replies from the stand-ins, which come in real time).
	protected void Until(Func<bool> done, float realSeconds = 10f)
	{
		DateTime end = DateTime.Now.AddSeconds(realSeconds);
		while(!done())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	protected void Wait(float seconds) => Engine.Run(seconds);

	// Registration as a player does it: number, the code the stand-in sent, terms, verify.
	protected void Register(string number = "09171234567")
	{
		Do("type RegInput " + number, "press MainMenuController SubmitButtonPressed");
		Until(() => Menu.codeVerificationAnim.GetBool("ShowVeriCode"));
		string code = Regex.Match(Server.Messages.Last(), @"\d{4}$").Value;
		Do("toggle TermsToggle true", "type CodeInput " + code, "press MainMenuController VerifyCodeButtonPressed");
		Until(() => Menu.subscriptionWithButtonPanel.activeSelf);
	}

	// The run scene through the menu's LoadGame button, past the loading trivia.
	protected void ToRun(bool tutorial = false)
	{
		Data.showTutorial = tutorial;
		Do("press MainMenuController LoadGame");
		Until(() => Application.loadedLevelName == "GroundRunner" && GameObject.Find("Controller") != null);
		Wait(4f);
	}
}
