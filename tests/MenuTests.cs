// The main menu: boot, registration, subscription, promo codes, store, play, debug, quit, error paths.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	/// <summary>
	/// The default number for Registered, Submit and Reg. Tests also use it as the key of the
	/// server's account and of the saved number.
	/// </summary>
	const string N = "09171234567";

	// Starts the game again with these saved keys and values added (int, float or string); back once RegisterPanel
	// ran (the store exists), nothing is loading and the sound sliders have started.
	void Launch(params object[] kv)
	{
		// Keys sit at even positions and values at odd ones. An odd-length array throws on kv[i +
		// 1], and a value that is neither int nor float is cast to string, so a bool or double
		// throws InvalidCastException.
		for(int i = 0; i < kv.Length; i += 2)
			switch(kv[i + 1])
			{
			case int v: PlayerPrefs.SetInt((string)kv[i], v); break;
			case float f: PlayerPrefs.SetFloat((string)kv[i], f); break;
			default: PlayerPrefs.SetString((string)kv[i], (string)kv[i + 1]); break;
			}
		// The host starts again on the same PlayerPrefs file, so the boot scene reads the keys
		// written just above.
		Host.Start(0f);
		Until(() => Application.loadedLevelName == "MainMenu" && GameObject.Find("StorePanel") != null && !Menu.loadingGameObject.activeSelf);
		Wait(0.1f);
	}
	/// <summary>
	/// The registered flag and number are appended after the caller's pairs. A caller passing
	/// either key has its value overwritten.
	/// </summary>
	void Registered(params object[] kv) => Launch(kv.Concat(new object[] { "SuccessfullyRegistered", 1, "UserMobileNumber", N }).ToArray());

	/// <summary>
	/// Four digits at the very end of the newest server message, for example "…code is 1234" gives
	/// "1234". A message without them gives an empty string.
	/// </summary>
	string Code => Regex.Match(Server.Messages.Last(), @"\d{4}$").Value;
	void Submit(string n = N)
	{
		// Waiting on the ShowVeriCode animator flag means Submit returns only for a number the
		// game accepted. A refused number times out.
		Do("type RegInput " + n, "press MainMenuController SubmitButtonPressed");
		Until(() => Menu.codeVerificationAnim.GetBool("ShowVeriCode"));
	}
	void Verify(string code, bool terms = true)
	{
		// The bool is written as "True" or "False" by concatenation. Waiting only for loading to
		// end lets the same helper serve accepted and refused codes.
		Do("toggle TermsToggle " + terms, "type CodeInput " + code, "press MainMenuController VerifyCodeButtonPressed");
		Until(() => !Menu.loadingGameObject.activeSelf);
	}
	/// <summary>
	/// Code is read after Submit, so it comes from the message that this submission produced.
	/// </summary>
	void Reg(string n = N) { Submit(n); Verify(Code); }
	/// <summary>
	/// The "Store." prefix is six characters long and is cut off by x[6..], so "Store.Buy" becomes
	/// "press StorePanel Buy". Every other name goes to MainMenuController.
	/// </summary>
	void Press(params string[] m) => Do(m.Select(x => "press " + (x.StartsWith("Store.") ? "StorePanel " + x[6..] : "MainMenuController " + x)).ToArray());
	/// <summary>
	/// Shows and Hides take one Show() snapshot and match plain substrings. Hides("Left=") fails if
	/// any line contains that text.
	/// </summary>
	void Shows(params string[] s) { string show = Show(); foreach(string x in s) Assert.Contains(x, show); }
	void Hides(params string[] s) { string show = Show(); foreach(string x in s) Assert.DoesNotContain(x, show); }

	[Fact]
	public void Boot()
	{
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The tracker's log must hold exactly these two calls, in this order, after the
		// constructor's boot.
		Assert.Equal(new[] { "setAppsFlyerKey YOUR_APPSFLYER_DEV_KEY_HERE", "loadConversionData AppsFlyerTrackerCallbacks" }, AppsFlyer.log);
	}

	[Fact]
	public void MenuLoad()
	{
		// Clearing the save makes this start behave as a first start with only the keys below, and
		// the intro movie plays. The second Launch on the same save must play no movie.
		PlayerPrefs.DeleteAll();
		Launch("PlayerCurrentLevel", 2, "AccScoreForLevel", 500, "SFXVolume", 0.4f, "BGMVolume", 0.3f);
		var ac = AudioController.Instance;
		Assert.Equal(new[] { "intro2.mp4" }, Handheld.movies);
		Assert.True(ac.musicSource.isPlaying && ac.voiceOverSource.isPlaying);
		// The saved BGM value, 0.3, goes to the music source and the SFX value, 0.4, to the
		// effects source.
		Assert.Equal(("music0", "vo_positive5", 0.3f, 0.4f), (ac.musicSource.clip.name, ac.voiceOverSource.clip.name, ac.musicSource.volume, ac.sfxSource.volume));
		string show = Show();
		Assert.Contains("RegistrationPanel", show);
		Assert.Contains("LevelLabel: 2", show);
		Assert.Single(Regex.Matches(show, "CheckMark=check"));	// level 2: run 500 m met, 50 coins and 2 shields not
		Launch();
		Assert.Empty(Handheld.movies);
	}

	[Fact]
	public void Registration()
	{
		Submit();
		Hides("RegistrationPanel");
		Shows("CodeVerificationPanel");
		// Single also proves that exactly one message was sent. The saved number is written before
		// verification.
		Assert.Equal("SMS to " + N + ": your verification code is " + Code, Server.Messages.Single());
		Assert.Equal(N, PlayerPrefs.GetString("UserMobileNumber"));
	}

	[Theory]
	[InlineData("0917123456", "Invalid Input. Please enter the correct number.")]
	[InlineData("19171234567", "Invalid number.")]
	public void Registration_Refused(string number, string error)
	{
		// Neither a ten-digit number nor an eleven-digit number starting with 1 gets a code. The
		// error shows and the registration panel stays.
		Do("type RegInput " + number, "press MainMenuController SubmitButtonPressed");
		Until(() => !Menu.loadingGameObject.activeSelf);
		Shows("RegistrationPanel", "RegError: " + error);
		Hides("CodeVerificationPanel");
	}

	[Fact]
	public void CodeVerification()
	{
		Reg();
		// The flag is saved only after a verified code. The refused cases below check that it
		// stays absent.
		Assert.Equal(1, PlayerPrefs.GetInt("SuccessfullyRegistered"));
		Hides("CodeVerificationPanel", "RegistrationPanel");
		Shows("SubscriptionWithButtonPanel");
	}

	[Theory]
	[InlineData(false, "1234", "Please agree on the terms and conditions.")]
	[InlineData(true, "", "Please enter a verification code.")]
	[InlineData(true, "0000", "Invalid code")]
	public void CodeVerification_Refused(bool terms, string code, string error)
	{
		// An unticked terms box is reported even with a code entered, and an empty code is
		// reported before any check of its value.
		Submit();
		Verify(code, terms);
		Shows("CodeVerificationPanel", "CodeError: " + error);
		Assert.False(PlayerPrefs.HasKey("SuccessfullyRegistered"));
	}

	[Fact]
	public void CodeVerification_UsedDevice()
	{
		Reg();
		Press("BackToRegistration");
		// The second device reuses the number already verified on the first. The finally puts the
		// id back, because every later test in this process expects device-1.
		SystemInfo.deviceUniqueIdentifier = "device-2";
		try { Submit(); Verify(Code); }
		finally { SystemInfo.deviceUniqueIdentifier = "device-1"; }
		Shows("CodeError: Number already used or registered", "ResendButton=resend");
		// On this error the panel offers resend and hides its back button.
		Hides("BackButton");
	}

	[Fact]
	public void CodePanel_ResendAndBack()
	{
		Submit();
		string code = Code;
		Press("ResendCode");
		// Resend adds a second message, and the code in it matches the first.
		Until(() => Server.Messages.Count == 2 && !Menu.loadingGameObject.activeSelf);
		Assert.Equal(code, Code);
		Shows("CodeVerificationPanel");
		Press("BackToRegistration");
		Shows("RegistrationPanel");
		Hides("CodeVerificationPanel");
	}

	[Theory]
	[InlineData("Started")]
	[InlineData("Subscribed")]
	public void SubscriptionCheck(string status)
	{
		// Both statuses count as paid. Gems and coins come from the server's account into
		// DataHolder, and coins are also saved locally.
		Server.SubscriptionStatus = status;
		Server.Accounts[N] = new() { gems = 7, coins = 900 };
		Reg();
		Assert.Equal((7, 900), ((int)Data.playerCurrentGems, (int)Data.playerCurrentCoins));
		Assert.Equal(900, PlayerPrefs.GetInt("PlayerCurrentCoins"));
		Hides("SubscriptionWithButtonPanel");
	}

	[Theory]
	[InlineData("Expired", N, "PopUpContent: Your trial has expired. / Subscribe and get a chance to win real prizes!", "BGMOn=bgm_on, GlobeElements=globe, SubscribeOkay")]
	[InlineData("Expired", "09181234567", "PopUpHeader: SUBSCRIBE\n  PopUpContent: Your trial has expired. / Text KUYA KIM to 2600 now! / Free for the first 3 days, P5/day after.", "BGMOn=bgm_on, SmartElements=smart, SubscribeOkay")]
	[InlineData("Returnee", N, "PopUpContent: Your trial has expired. / Subscribe", "GlobeElements=globe")]
	[InlineData("InsufLoad", N, "InsufficientPanel", "InsufficientText: Insufficient load.")]
	public void Subscription_NotPaid(string status, string number, string text, string more)
	{
		Server.SubscriptionStatus = status;
		Reg(number);
		// Each unpaid status shows its own popup or panel. A number with another prefix gets a
		// different header, text and brand elements. No coins are granted.
		Shows(text, more);
		Assert.Equal(0, (int)Data.playerCurrentCoins);
	}

	[Fact]
	public void PromoCode()
	{
		Reg();
		Do("type PromoCodeInput PROMO100");
		Press("CallPromoCodeCheckRoutine");
		Until(() => Menu.promoSuccessHud.activeSelf);
		Shows("PromoText: Promo code accepted.");
		Hides("SubscriptionWithButtonPanel");
		Press("OnPromoOkayButtonPressed");
		Until(() => Menu.subscriptionWithButtonPanel.activeSelf);	// verified again: the stand-in's billing still says Expired
		Hides("PromoSuccessHud");
		// After acceptance the server records the promo code as used.
		Assert.True(Server.PromoCodes["PROMO100"]);
	}

	[Theory]
	[InlineData("NOPE", null, false, "Invalid Promo Code")]
	[InlineData("PROMO100", "09001234567", false, "Telco is not qualified for this promo")]
	[InlineData("PROMO100", null, true, "Server Error. Please try again later.")]
	public void Promo_Refused(string code, string number, bool failing, string error)
	{
		Reg();
		// The number is changed after Reg, so only the promo request carries it. Failing makes the
		// server answer requests with errors.
		if(number != null) DBConnector.Instance.mobileNumber = number;
		Server.Failing = failing;
		Do("type PromoCodeInput " + code);
		Press("CallPromoCodeCheckRoutine");
		Until(() => !Menu.loadingGameObject.activeSelf);
		Shows("SubscriptionWithButtonPanel", "SubsError: " + error);
		Hides("PromoSuccessHud");
	}

	[Theory]
	[InlineData(false, "SubsError: Server error. Please try again.")]
	[InlineData(true, "AutoSubText: You are now subscribed.")]
	public void AutoSubscribe(bool accepted, string text)
	{
		Reg();
		// The server's answer decides between the error text and the subscribed text.
		Server.AutoSubscribeAccepted = accepted;
		Press("AutoSubscribe");
		Until(() => !Menu.loadingGameObject.activeSelf);
		Shows(text);
	}

	[Fact]
	public void HowToPlay()
	{
		Reg();
		Press("ShowTutorialPanel");
		// Page 1 has the Right arrow but no Left arrow. Page 2 swaps the circles and the arrows,
		// and Left returns to page 1 unchanged.
		Shows("TutorialPanel", "TutorialImage=p1, Circle10=00, Circle11=01, Right=arrow_right");
		Hides("Left=");
		Press("Right");
		Shows("TutorialImage=p2, Circle10=01, Circle11=00, Left=arrow_left");
		Hides("Right=");
		Press("Left");
		Shows("TutorialImage=p1, Circle10=00, Circle11=01, Right=arrow_right");
		Press("CloseTutorial");
		Hides("TutorialPanel");
	}

	[Fact]
	public void HowToPlay_Refused()
	{
		Press("ShowTutorialPanel");	// registration open
		Hides("TutorialPanel");
		Reg();
		// The tutorial stays shut while the store panel is open.
		Press("showStorePanel", "ShowTutorialPanel");
		Hides("TutorialPanel");
		// Closing the store and then pressing play starts the play sequence. The tutorial is
		// refused during it.
		Press("Store.StorePanel", "fnPlayGame", "ShowTutorialPanel");	// busy
		Hides("TutorialPanel");
	}

	[Fact]
	public void SoundSettings()
	{
		var ac = AudioController.Instance;
		// Both sounds are switched off before the sliders move. The new volumes are still saved
		// and applied to the sources while off.
		Press("OnSFXButtonPress", "OnBGMButtonPress");
		Do("slider SFXVolume 0.4", "slider BGMVolume 0.3");
		Shows("SFXOff=sfx_off, BGMOff=bgm_off");
		Assert.False(ac.musicSource.isPlaying || ac.shouldPlaySFX);
		Assert.Equal((0, 0, 0.4f, 0.3f), (PlayerPrefs.GetInt("SFXSetting"), PlayerPrefs.GetInt("BGMSetting"), PlayerPrefs.GetFloat("SFXVolume"), PlayerPrefs.GetFloat("BGMVolume")));
		Assert.Equal((0.4f, 0.3f), (ac.sfxSource.volume, ac.musicSource.volume));
		Press("OnSFXButtonPress", "OnBGMButtonPress");
		Shows("SFXOn=sfx_on, BGMOn=bgm_on");
		Assert.True(ac.musicSource.isPlaying && ac.shouldPlaySFX);
		Assert.Equal(1, PlayerPrefs.GetInt("SFXSetting"));
	}

	[Fact]
	public void Store_BuyGem()
	{
		// Local coins and the server account both start at 2000. A gem costs 1500, leaving 500.
		Registered("PlayerCurrentCoins", 2000);
		var account = Server.Accounts[N];
		account.coins = 2000;
		Press("showStorePanel");
		Shows("StorePanel", "CoinValue: 2000");
		Hides("Menu Panel");
		Press("Store.BuyConfirmation Gem");
		Shows("Confirmation", "ItemValue: 1", "ItemPrice: 1500");
		Press("Store.Buy");
		Shows("CoinValue: 500", "GemCount: 1");
		Assert.Equal((500, 1), (PlayerPrefs.GetInt("PlayerCurrentCoins"), PlayerPrefs.GetInt("PlayerCurrentGems")));
		// Local prefs change at once, but the server account is updated later, so the test waits
		// for it.
		Until(() => account.coins == 500 && account.gems == 1 && !Menu.loadingGameObject.activeSelf);
		Press("Store.StorePanel");
		Shows("Menu Panel");
		Hides("StorePanel");
	}

	[Theory]
	[InlineData("Gem", 1500)]
	[InlineData("Boost", 500)]
	[InlineData("Shield", 150)]
	public void Store_QuantityAndPrice(string item, int price)
	{
		// Level 4 unlocks every item. Starting at 1, fifteen increases show 15 and fifteen
		// decreases show 1, so the quantity stays within 1 to 15.
		Registered("PlayerCurrentCoins", 50000, "PlayerCurrentLevel", 4);
		Press("showStorePanel", "Store.BuyConfirmation " + item);
		Shows("ItemValue: 1", "ItemPrice: " + price);
		Press(Enumerable.Repeat("Store.IncreaseValue", 15).ToArray());
		Shows("ItemValue: 15", "ItemPrice: " + 15 * price);
		Press(Enumerable.Repeat("Store.DecreaseValue", 15).ToArray());
		Shows("ItemValue: 1", "ItemPrice: " + price);
		Press("Store.IncreaseValue", "Store.IncreaseValue", "Store.Buy");
		Until(() => !Menu.loadingGameObject.activeSelf);
		// Two increases from 1 buy 3. For a gem that is 50000 − 4500 = 45500 coins. Gems use
		// GemCount and the others take an "s", as in BoostsCount.
		Shows("CoinValue: " + (50000 - 3 * price), (item == "Gem" ? "GemCount" : item + "sCount") + ": 3");
	}

	[Fact]
	public void Store_Notices()
	{
		// 600 coins cannot pay for a 1500-coin gem. With 15 boosts saved, no more boosts may be
		// bought.
		Registered("PlayerCurrentCoins", 600, "BoostsCount", 15, "PlayerCurrentLevel", 4);
		Press("showStorePanel", "Store.BuyConfirmation Gem");
		Shows("NotEnoughText: Not enough coins.");
		Hides("Confirmation");
		Press("Store.Notification", "Store.BuyConfirmation Boost");
		Hides("NotEnoughCoins", "Confirmation");
		Shows("NotificationText: You cannot buy more Boost.");
		// Four increases make 5 shields at 150 each, which is 750 and more than 600. The buy is
		// refused and coins and shields stay unchanged.
		Press("Store.CloseNotifCannotBuyItem", "Store.BuyConfirmation Shield", "Store.IncreaseValue", "Store.IncreaseValue", "Store.IncreaseValue", "Store.IncreaseValue", "Store.Buy");
		Shows("NotEnoughText", "CoinValue: 600", "ShieldsCount: 0");
		Hides("CannotBuyItem");
		Press("Store.TriggerLabel");
		Shows("NotYetAvailable: Not yet available.");
		// The not-yet-available notice hides on its own within 2.1 seconds.
		Wait(2.1f);
		Hides("NotYetAvailable");
	}

	[Theory]
	[InlineData(1, true, true)]
	[InlineData(2, false, true)]
	[InlineData(4, false, false)]
	public void Store_Locks(int level, bool shieldLocked, bool boostLocked)
	{
		Registered("PlayerCurrentLevel", level);
		Press("showStorePanel");
		string show = Show();
		// Level 1 locks both items, level 2 unlocks the shield only, and level 4 unlocks both.
		Assert.Equal((shieldLocked, boostLocked), (show.Contains("ShieldLock=lock"), show.Contains("BoostLock=lock")));
	}

	[Theory]
	[InlineData(true, "vo_positive2")]
	[InlineData(false, "vo_positive0")]	// sound effects saved off: the wait is the scene's own voice-over clip
	public void PlayButton_VoiceOverThenRun(bool sfx, string clip)
	{
		if(sfx) Reg(); else Registered("SFXSetting", 0);
		Press("fnPlayGame");
		var vo = AudioController.Instance.voiceOverSource;
		Assert.Equal(sfx, vo.isPlaying);
		Assert.Equal(clip, vo.clip.name);
		// The scene changes between 1.4 and 1.6 seconds after the press, in both the sound-on and
		// sound-off cases.
		Wait(1.4f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Wait(0.2f);
		Assert.Equal("GroundRunner", Application.loadedLevelName);
	}

	[Fact]
	public void DebugButtons()
	{
		// Expected results: coin and gem buttons give 50000 coins and 10 gems, one boost, one
		// shield, and two raises take level 1 to 3. Key W sets attire 1.
		Press("fnCoinToGemXXXX", "AddGem", "AddBoost", "AddShield", "RaiseLevel", "RaiseLevel");
		Do("key W");
		Assert.Equal((50000, 10, 1, 1, 3, 1), (PlayerPrefs.GetInt("PlayerCurrentCoins"), PlayerPrefs.GetInt("PlayerCurrentGems"), PlayerPrefs.GetInt("BoostsCount"), PlayerPrefs.GetInt("ShieldsCount"), PlayerPrefs.GetInt("PlayerCurrentLevel"), PlayerPrefs.GetInt("AttireSelected")));
		Shows("LevelLabel: 3");
		Do("key Q");
		Assert.Equal(0, Data.attireSelected);
		// Reset zeroes coins, gems and items and puts the level back to 1. Key A then deletes the
		// level key entirely.
		Press("ResetData");
		Assert.Equal((0, 0, 0, 1), ((int)Data.playerCurrentCoins, (int)Data.playerCurrentGems, PlayerPrefs.GetInt("BoostsCount"), PlayerPrefs.GetInt("PlayerCurrentLevel")));
		Shows("LevelLabel: 1");
		Do("key A");
		Assert.False(PlayerPrefs.HasKey("PlayerCurrentLevel"));
	}

	[Fact]
	public void Debug_LevelClearsProgress()
	{
		Launch("PlayerCurrentLevel", 2, "AccScoreForLevel", 300, "AccJumpsForLevel", 9, "AccHazardsList", "1|2|3");
		Press("LowerLevel");
		// Lowering the level clears score, jumps and the hazards list, which becomes "0|0|0".
		Assert.Equal((1, 0, 0, "0|0|0"), (PlayerPrefs.GetInt("PlayerCurrentLevel"), PlayerPrefs.GetInt("AccScoreForLevel"), Data.accJumpsForLevel, PlayerPrefs.GetString("AccHazardsList")));
		Press("LowerLevel");
		// A second lower at level 1 leaves the level at 1.
		Shows("LevelLabel: 1");
	}

	[Theory]
	[InlineData("LoadGame", false)]
	[InlineData("LoadTweaker", true)]
	public void Debug_LoadRun(string button, bool tweaker)
	{
		Press(button);
		// Both buttons load the run scene at once. Only LoadTweaker sets the tweaker flag.
		Assert.Equal(("GroundRunner", tweaker), (Application.loadedLevelName, Data.isTweakerGame));
	}

	[Fact]
	public void QuitModal()
	{
		Hides("QuitModal");
		// Escape opens the quit modal, and DontQuitGame closes it. Escape opens it again, and
		// QuitGame records a quit call.
		Do("key Escape");
		Shows("QuitText: Quit the game?");
		Press("DontQuitGame");
		Hides("QuitModal");
		Do("key Escape");
		Press("QuitGame");
		Assert.True(Application.quitCalled);
	}

	[Theory]
	[InlineData("failing", "Server Maintenance: Server not responding. Please try again later.(500)")]
	[InlineData("stopped", "Server Maintenance: Server not responding. Please try again later.(")]
	[InlineData("device-2", "Attention: Another device is using your mobile number to connect. Press okay to gain control of your game session")]
	[InlineData("timeout", "Session Timeout: Please check your internet connection or try again later.")]
	public void ErrorDialogs(string cause, string dialog)
	{
		Reg();
		Wait(0.1f);	// a frame without loading: the session timer starts again
		if(cause == "failing") Server.Failing = true;
		// Failing answers with status 500. A stopped server gives no status, so the expected text
		// ends at the bracket.
		if(cause == "stopped") Server.Stop();
		if(cause == "device-2") SystemInfo.deviceUniqueIdentifier = cause;
		try
		{
			Press(cause == "timeout" ? "fnUseCodePressed" : "fnSubscribeOkayPressed");
			if(cause == "timeout")
			{
				// After 29.5 seconds of game time no dialog is open yet. Frames then run until the
				// timeout dialog opens.
				Wait(29.5f);
				Assert.Empty(AndroidMessage.Open);
			}
			Until(() => AndroidMessage.Open.Count > 0);
		}
		finally { SystemInfo.deviceUniqueIdentifier = "device-1"; }
		Shows("dialog: " + dialog);
		var menu = Menu;
		Do("ok");
		// Pressing ok reloads the menu scene, so the controller found afterwards is a different
		// object.
		Assert.NotSame(menu, Menu);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TermsLink()
	{
		Submit();
		Press("TermsAndConditionPressed");
		// The terms button opens exactly one link.
		Assert.Equal(new[] { "http://www.adventuresgame.example/mechanics" }, Application.openedURLs);
	}
}
