// Builds in code the scenes Unity would load from its scene files: the boot scene "Empty",
// "MainMenu", "GroundRunner" and "Tweaker", with the objects named as the scripts find them and
// the inspector fields they read. Art is blank placeholders: AudioClips with a name and length,
// Sprites with a name, UISprites with a sprite name.
using System;
using System.Collections.Generic;
using UnityEngine;

// Marks a panel for `show`; flag names the animator bool that shows it (null: shown while active).
public class Shown : Component { public string flag; }

/// <summary>
/// Each builder runs when Engine loads the scene name it was registered under. Host's commands and
/// Show find objects by the names given here, so renaming an object changes which commands reach
/// it.
/// </summary>
public static class Scenes
{
	// The stand-ins' addresses, put into the URL settings right after each scene's objects are built.
	public static string gameURL, telcoURL, promoURL;
	/// <summary>
	/// Set each time the run scene is built, replacing any earlier course.
	/// </summary>
	public static GameObject safeMarkerCourse;	// a course carrying a SafeMarker, kept out of the pools

	/// <summary>
	/// GroundRunner and Tweaker share one builder and differ only in the flag passed to Run.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Empty", Boot);
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("GroundRunner", () => Run(false));
		Engine.RegisterScene("Tweaker", () => Run(true));
	}

	#region helpers
	/// <summary>
	/// The object is parented before it is deactivated, so an inactive object still lies under its
	/// parent.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject(name);
		if(parent != null) g.transform.parent = parent.transform;
		if(!active) g.SetActive(false);
		return g;
	}
	/// <summary>
	/// The position is local to the parent, in UI units, because UI Root scales everything below it
	/// by 0.01.
	/// </summary>
	static GameObject Go(string name, GameObject parent, float x, float y) { var g = Go(name, parent); g.transform.localPosition = new Vector3(x, y, 0f); return g; }
	static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();
	static UILabel Label(string name, GameObject parent, string text = "") { var l = Add<UILabel>(name, parent); l.text = text; return l; }
	static UISprite Sprite(string name, GameObject parent, string sprite, bool active = true) { var s = Add<UISprite>(name, parent, active); s.spriteName = sprite; return s; }
	/// <summary>
	/// The Shown marker is what makes Show list the panel by name and what Visible tests on the way
	/// up the parent chain.
	/// </summary>
	static GameObject Panel(string name, GameObject parent, bool active = true) { var g = Go(name, parent, active); g.AddComponent<Shown>(); return g; }
	/// <summary>
	/// Visible treats the panel as hidden while its animator bool named flag is false. A null flag
	/// makes it count as shown whenever it is active.
	/// </summary>
	static Animator AnimPanel(string name, GameObject parent, string flag, bool active = true) { var g = Panel(name, parent, active); g.GetComponent<Shown>().flag = flag; return g.AddComponent<Animator>(); }
	/// <summary>
	/// Builds from opposite corners: the centre becomes the midpoint and the size becomes the
	/// extent. For example, (900, 0)–(920, 400) gives centre (910, 200) and size (20, 400, 1).
	/// Boxes are triggers unless trigger is false.
	/// </summary>
	static BoxCollider Box(string name, GameObject parent, float x0, float y0, float x1, float y1, bool trigger = true)
	{
		var b = Add<BoxCollider>(name, parent);
		b.transform.localPosition = new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, 0f);
		b.size = new Vector3(x1 - x0, y1 - y0, 1f);
		b.isTrigger = trigger;
		return b;
	}
	/// <summary>
	/// Clips are named name plus index, e.g. Clips("sfx", 9, 0.5f) gives sfx0 to sfx8, each half a
	/// second long.
	/// </summary>
	static AudioClip[] Clips(string name, int n, float length) { var a = new AudioClip[n]; for(int i = 0; i < n; i++) a[i] = new AudioClip(name + i, length); return a; }
	/// <summary>
	/// Always two entries, forest first and desert second.
	/// </summary>
	static Sprite[] Sprites(string name) => new[] { new Sprite(name + "_forest"), new Sprite(name + "_desert") };
	/// <summary>
	/// The camera is tagged MainCamera so that Camera.main finds it in Run. Orthographic size 3.6
	/// spans 7.2 world units vertically, which at the root's 0.01 scale is 720 UI units.
	/// </summary>
	static GameObject UIRoot()
	{
		var cam = Add<Camera>("Camera");
		cam.orthographicSize = 3.6f;
		cam.tag = "MainCamera";
		var root = Go("UI Root");
		root.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		return root;
	}
	// Three objective rows (label, progress slider, "n/total", check mark tagged CheckMark0..2).
	static void Goals(GameObject panel, UILabel[] labels, UISlider[] sliders, UILabel[] counts)
	{
		// Rows sit at y 100, 20 and -60. With null arrays, as on the main menu, each row gets only
		// its check mark. Each Goals call reuses the tags CheckMark0 to CheckMark2.
		for(int i = 0; i < 3; i++)
		{
			var row = Go("Objective" + i, panel, 0f, 100f - 80f * i);
			if(labels != null) { labels[i] = Label("Goal", row); sliders[i] = Add<UISlider>("Progress", row); counts[i] = Label("Count", row); }
			Sprite("CheckMark", row, "check").tag = "CheckMark" + i;
		}
	}
	#endregion

	static void Boot()
	{
		// Holds the objects the boot scene needs; the AudioController's sources are created as its
		// children.
		Add<EmptyController>("EmptyController");
		Add<StartUp>("StartUp");
		Add<DataHolder>("DataHolder");
		var ac = Add<AudioController>("AudioController");
		// Local helper that puts every audio source under the AudioController object.
		AudioSource Source(string name) => Add<AudioSource>(name, ac.gameObject);
		ac.musicClips = Clips("music", 2, 60f);	// 0 menu, 1 run
		ac.sfxClips = Clips("sfx", 9, 0.5f);	// AudioConstants' indices
		ac.deathSfxClips = Clips("death", 1, 1f);
		ac.positiveVoiceOver = Clips("vo_positive", 7, 1.5f);
		ac.negativeVoiceOver = Clips("vo_negative", 4, 1.5f);
		ac.randomVoiceOver = Clips("vo_random", 4, 1.5f);
		ac.musicSource = Source("Music");
		ac.sfxSource = Source("SFX");
		ac.deathSfxSource = Source("DeathSFX");
		ac.loopingSfxSource = Source("LoopingSFX");
		ac.powerupLoopSfxSource = Source("PowerupSFX");
		ac.uiSfxSource2 = Source("UISFX2");
		// Three general-purpose sources are kept in one array.
		ac.basicSources = new[] { Source("Basic0"), Source("Basic1"), Source("Basic2") };
		ac.voiceOverSource = Source("VoiceOver");
		ac.voiceOverSource.clip = ac.positiveVoiceOver[0];	// the scene's own clip, kept while sound effects are off
		// gameURL is read when the scene is built, so Host must set it before loading "Empty", as
		// Host.Start does.
		Add<DBConnector>("DBConnector").serverURL = gameURL;
		Add<GoogleAnalyticsV4>("GoogleAnalyticsV4");
	}

	static void MainMenu()
	{
		var root = UIRoot();
		var mm = Add<MainMenuController>("MainMenuController", root);
		// Names the run scene; "GroundRunner" is the plain run scene, not the Tweaker.
		mm.gameNameScene = "GroundRunner";
		mm.objectivesManager = Add<Objectives>("Objectives", root);
		mm.mainMenuPanel = Panel("Menu Panel", root);
		mm.levelDisplayText = Label("LevelLabel", mm.mainMenuPanel);
		// Display-only board: null arrays leave just the check marks.
		Goals(Panel("ObjectivesBoard", root), null, null, null);
		mm.cinematicBlocker = Go("CinematicBlocker", root);
		// The store comes from Engine.CreatePrefab, using the same builder as the run scene.
		mm.storeContainer = Store();

		mm.soundOption = Panel("SoundOption", root);
		mm.sfxOnIcon = Sprite("SFXOn", mm.soundOption, "sfx_on").gameObject;
		// The off icons start inactive, which agrees with both volume sliders starting at 1.
		mm.sfxOffIcon = Sprite("SFXOff", mm.soundOption, "sfx_off", false).gameObject;
		mm.bgmOnIcon = Sprite("BGMOn", mm.soundOption, "bgm_on").gameObject;
		mm.bgmOffIcon = Sprite("BGMOff", mm.soundOption, "bgm_off", false).gameObject;
		var sfx = Add<UISlider>("SFXVolume", mm.soundOption);
		var bgm = Add<UISlider>("BGMVolume", mm.soundOption);
		// The values are set before the onChange handlers are assigned, so these starting values
		// call neither handler.
		sfx.value = bgm.value = 1f;
		sfx.onChange = mm.ChangeSFXVolume;
		bgm.onChange = mm.ChangeBGMVolume;

		mm.loadingGameObject = Panel("Loading", root);
		Label("LoadingText", mm.loadingGameObject, "Loading...");

		mm.tutorialPanel = Panel("TutorialPanel", root);
		mm.tutorialImage = Sprite("TutorialImage", mm.tutorialPanel, "p1");
		mm.circle10 = Sprite("Circle10", mm.tutorialPanel, "00");
		mm.circle11 = Sprite("Circle11", mm.tutorialPanel, "01");
		mm.right = Sprite("Right", mm.tutorialPanel, "arrow_right").gameObject;
		mm.left = Sprite("Left", mm.tutorialPanel, "arrow_left").gameObject;
		mm.showTutCheckbox = Add<UIToggle>("ShowTutorial", mm.tutorialPanel);
		// The corners at ±320 and ±180 mark a 640 by 360 UI-unit rectangle, and fullSize matches
		// the main camera's orthographic size of 3.6.
		var viewport = Add<UIViewport>("TutorialCamera", mm.tutorialPanel);
		viewport.topLeft = Go("TopLeft", mm.tutorialPanel, -320f, 180f).transform;
		viewport.bottomRight = Go("BottomRight", mm.tutorialPanel, 320f, -180f).transform;
		viewport.fullSize = 3.6f;

		// Show counts this panel as visible only while its OpenRegistrationPanel bool is true.
		mm.registrationAnimator = AnimPanel("RegistrationPanel", root, "OpenRegistrationPanel");
		mm.regMINPanel = mm.registrationAnimator.gameObject;
		Label("RegTitle", mm.regMINPanel, "Enter your mobile number");
		mm.regInputField = Add<UIInput>("RegInput", mm.regMINPanel);
		mm.regMINErrorLabel = Label("RegError", mm.regMINPanel);
		mm.facebookLogoSprite = Sprite("FacebookLogo", mm.regMINPanel, "facebook").gameObject;
		mm.connectToFacebookButton = Sprite("ConnectToFacebook", mm.regMINPanel, "fb_connect").gameObject;
		mm.okayButton = Sprite("RegOkay", mm.regMINPanel, "okay").gameObject;

		// Visible only while its ShowVeriCode bool is true.
		mm.codeVerificationAnim = AnimPanel("CodeVerificationPanel", root, "ShowVeriCode");
		mm.codeVerificationPanel = mm.codeVerificationAnim.gameObject;
		Label("CodeTitle", mm.codeVerificationPanel, "Enter the code sent to your number");
		mm.codeVerToggle = Add<UIToggle>("TermsToggle", mm.codeVerificationPanel);
		mm.codeVerInputField = Add<UIInput>("CodeInput", mm.codeVerificationPanel);
		mm.codeVerErrorLabel = Label("CodeError", mm.codeVerificationPanel);
		mm.verSubmitButton = Sprite("SubmitButton", mm.codeVerificationPanel, "submit").gameObject;
		mm.verOkayButton = Sprite("VerOkayButton", mm.codeVerificationPanel, "okay").gameObject;
		mm.verBackButton = Sprite("BackButton", mm.codeVerificationPanel, "back").gameObject;
		mm.verResendButton = Sprite("ResendButton", mm.codeVerificationPanel, "resend").gameObject;

		// These panels start inactive and stay out of Show until something activates them.
		mm.insufficientPanel = Panel("InsufficientPanel", root, false);
		Label("InsufficientText", mm.insufficientPanel, "Insufficient load.");
		mm.subscriptionPanel = Panel("SubscriptionPanel", root, false);
		mm.subscriptionWithButtonPanel = Panel("SubscriptionWithButtonPanel", root, false);
		mm.popUpHeaderLabel = Label("PopUpHeader", mm.subscriptionWithButtonPanel, "TRIAL EXPIRED");
		mm.popUpContentLabel = Label("PopUpContent", mm.subscriptionWithButtonPanel);
		mm.globeElements = Sprite("GlobeElements", mm.subscriptionWithButtonPanel, "globe").gameObject;
		mm.smartElements = Sprite("SmartElements", mm.subscriptionWithButtonPanel, "smart").gameObject;
		mm.promoCodeInput = Add<UIInput>("PromoCodeInput", mm.subscriptionWithButtonPanel);
		mm.subsErrorLabel = Label("SubsError", mm.subscriptionWithButtonPanel);
		mm.subscriptionOkayButton = Sprite("SubscribeOkay", mm.subscriptionWithButtonPanel, "okay").gameObject;
		mm.rewardedGemPanel = Panel("RewardedGemPanel", root);
		mm.rewardString = Label("RewardString", mm.rewardedGemPanel);
		mm.errorNotifPopup = Panel("ErrorNotifPopup", root, false);
		mm.errorNotifLabel = Label("ErrorNotifLabel", mm.errorNotifPopup);
		mm.quitModal = Panel("QuitModal", root);
		Label("QuitText", mm.quitModal, "Quit the game?");
		mm.colliderBlocker = Go("ColliderBlocker", root);
		mm.autoSubSuccessHud = Panel("AutoSubSuccessHud", root, false);
		Label("AutoSubText", mm.autoSubSuccessHud, "You are now subscribed.");
		mm.promoSuccessHud = Panel("PromoSuccessHud", root, false);
		Label("PromoText", mm.promoSuccessHud, "Promo code accepted.");

		// Both URLs are copied at build time from the fields Host set.
		mm.telcoCheckURL = telcoURL;
		mm.promoCodeUrl = promoURL;
	}

	// The store prefab of both scenes: StoreContainer > StorePanel (StoreController).
	static GameObject Store() => Engine.CreatePrefab("StoreContainer", container =>
	{
		// StoreController sits on the animated StorePanel itself, so storeAnimator is that panel's
		// own animator.
		var sc = AnimPanel("StorePanel", container, "showStorePanel").gameObject.AddComponent<StoreController>();
		var p = sc.gameObject;
		sc.storeAnimator = p.GetComponent<Animator>();
		sc.coinPanel = Go("CoinPanel", p);
		// A one-element array holding the single coin label.
		sc.coinValue = new[] { Label("CoinValue", sc.coinPanel) };
		sc.gemPanel = Go("GemPanel", p);
		sc.gemValue = Label("GemValue", sc.gemPanel);
		Sprite("Gem", p, "gem");
		// Each lock sprite is a child of its item's sprite, so it inherits the item's visibility
		// through Visible's parent walk.
		sc.boostLock = Sprite("BoostLock", Sprite("Boost", p, "boost").gameObject, "lock").gameObject;
		sc.shieldLock = Sprite("ShieldLock", Sprite("Shield", p, "shield").gameObject, "lock").gameObject;
		sc.gemCount = Label("GemCount", p);
		sc.boostsCount = Label("BoostsCount", p);
		sc.shieldsCount = Label("ShieldsCount", p);
		sc.notYetAvailable = Label("NotYetAvailable", p, "Not yet available.");
		sc.notificationPanelNotEnoughCoins = Panel("NotEnoughCoins", p);
		Label("NotEnoughText", sc.notificationPanelNotEnoughCoins, "Not enough coins.");
		sc.notificationCanntbuyItem = Panel("CannotBuyItem", p);
		sc.notificationText = Label("NotificationText", sc.notificationCanntbuyItem);
		sc.confirmationPanelAnim = AnimPanel("Confirmation", p, "showConfirmation");
		// Starts at "1", one item per purchase, until the controller changes it.
		sc.itemValue = Label("ItemValue", sc.confirmationPanelAnim.gameObject, "1");
		sc.itemPrice = Label("ItemPrice", sc.confirmationPanelAnim.gameObject);
		sc.blocker = Go("Blocker", p);
	});

	// "GroundRunner" and "Tweaker" (the same run scene with the tweaking sliders and TweakingData).
	static void Run(bool tweaker)
	{
		var root = UIRoot();
		var gc = Add<GameController>("Controller", root);
		// Only the Tweaker scene gets TweakingData, and it is wired to the same controller.
		if(tweaker) Add<TweakingData>("TweakingData", root).gameControl = gc;
		// Resolves to the UIRoot camera through its MainCamera tag.
		gc.gameCam = Camera.main;
		gc.telcoCheckURL = telcoURL;
		gc.initialJumpSpeed = 6f;			// world units/s, like every speed below
		gc.charJumpDeceleration = 12f;
		gc.initialDoubleJumpSpeed = 5f;
		gc.charFallAcceleration = 12f;
		gc.maxCharFallSpeed = -8f;
		gc.platformMoveSpeed = 5f;
		gc.generalMoveAcc = 0.02f;
		gc.runMeterConversion = 2f;		// m per world unit: 10 m/s at the start's speed
		gc.minDistToBGTransition = 300f;	// m between forest and desert
		// requiredDis is the only distance here given as an int.
		gc.requiredDis = 100;
		gc.basicTileSprites = Sprites("basicTile");
		var om = gc.objectivesManager = Add<Objectives>("Objectives", root);
		om.gamecontroller = gc;
		// Each array gets three slots, filled later by the Goals calls for the run info, pause and
		// end-stats boards.
		om.ObjectivesLabelStart = new UILabel[3]; om.sliderValueAtStart = new UISlider[3]; om.percentValueAtStart = new UILabel[3];
		om.ObjectivesLabelPauseRun = new UILabel[3]; om.sliderValueAtPause = new UISlider[3]; om.percentValueAtPause = new UILabel[3];
		om.ObjectivesLabelEndRun = new UILabel[3]; om.sliderValueAtEndGame = new UISlider[3]; om.percentValueAtEndGame = new UILabel[3];

		// the world: courses, runner, the triggers around them, background
		var platforms = Go("Platforms", root);
		gc.platformParent = platforms.transform;
		// New courses appear at x 1800 under Platforms, to the right of the 1280-wide view.
		gc.platformSpawnPoint = Go("PlatformSpawnPoint", platforms, 1800f, 0f).transform;
		// StartCourse is twice the standard 1750.079 width. At x -1750.079 it spans -1750.079 to
		// +1750.079, centred under the root. At y -175 its ground top is at -174.95.
		var start = Course("StartCourse", 3500.158f, c => { Ground(c, 0f, 3500.158f); Coins(c, 2200f, 5, 60f); }, platforms);
		start.transform.localPosition = new Vector3(-1750.079f, -175f, 0f);
		start.gameControl = gc;
		// The start course is the only active platform when the run begins.
		gc.activePlatforms = new List<GameObject> { start.gameObject };
		gc.easyPlatforms = new[] { Meadow(), Creek() };
		gc.hardPlatforms = new[] { Bonfires(), Boulders() };
		// Courses built without a parent go through Engine.CreatePrefab instead of being placed in
		// the scene.
		var safe = Course("SafeCourse", 1750.079f, c => { Ground(c, 0f, 1750.079f); Coins(c, 600f, 6, 60f); });
		// Gap from 900 to 1100, with its continue point at (1160, 40).
		var tweak = Course("TweakCourse", 1750.079f, c => { Ground(c, 0f, 900f); Gap(c, 0, 900f, 1100f); Ground(c, 1100f, 1750.079f); });
		gc.safePlatforms = new[] { safe, tweak };
		// The tweak course is the only basic platform.
		gc.availableBasicPlatforms = new[] { tweak };
		var trans = Course("TransitionCourse", 1750.079f, c => Ground(c, 0f, 1750.079f));
		// The same transition course object fills all three slots.
		gc.transitionPlatforms = new[] { trans, trans, trans };
		// A 20-wide trigger from x 900 to 920, reaching 400 above the ground.
		safeMarkerCourse = Course("SafeMarkerCourse", 1750.079f, c => { Ground(c, 0f, 1750.079f); Box("SafeMarker", c, 900f, 0f, 920f, 400f); }).gameObject;

		var ch = Go("Character", root, -400f, -170f);
		gc.charController = ch.AddComponent<CharacterController>();
		// With centre y 75 and height 150 the capsule spans local y 0 to 150, so the feet sit at
		// the object's own y.
		gc.charController.center = new Vector3(0f, 75f, 0f);
		gc.charController.size = new Vector3(80f, 150f, 1f);
		gc.character = ch.AddComponent<CharacterObject>();
		gc.character.gameControl = gc;
		gc.charSprite = Go("Sprite", ch);
		gc.talrotorAnim = gc.charSprite.AddComponent<Animator>();
		gc.talroTorAnimController = gc.charSprite.AddComponent<TalroTorAnimationContrller>();
		gc.talroTorAnimController.gameControl = gc;
		gc.baseAvatar = gc.charSprite.AddComponent<TalroTorAvatar>();
		gc.baseAvatar.attires = new GameObject[2];
		// Two attire objects, both children of the character's sprite.
		for(int i = 0; i < 2; i++) gc.baseAvatar.attires[i] = Add<SpriteRenderer>("Attire" + i, gc.charSprite).gameObject;
		gc.shieldFX = Add<SpriteRenderer>("ShieldFX", ch).gameObject;
		// A thin vertical trigger at x 630 to 650, just inside the right edge of the 1280-wide
		// view, spanning y -400 to 400.
		Box("TransitionBoss", root, 630f, -400f, 650f, 400f).gameObject.AddComponent<TransitionBoss>().gameControl = gc;
		// Lies entirely below the view, from y -700 to -500, so it is reached only by falling off
		// the screen.
		Box("DeathZone", root, -2500f, -700f, 2500f, -500f);
		// Covers the full 1280 by 720 view.
		Box("TapArea", root, -640f, -360f, 640f, 360f);
		// BGFar uses 3 pieces 1280 wide moving at 40; BGNear uses 4 pieces 800 wide moving at 150.
		gc.bgLayers = new[] { Background(root, "BGFar", 1280f, 3, 40f), Background(root, "BGNear", 800f, 4, 150f) };

		// the HUD
		gc.scoreContainer = Go("ScoreContainer", root, 0f, 320f);
		gc.scoreText = Label("ScoreText", gc.scoreContainer);
		gc.CoinContainer = Go("CoinContainer", root, -500f, 320f);
		gc.coinIcon = Sprite("CoinIcon", gc.CoinContainer, "coin").gameObject;
		gc.coinText = Label("CoinText", gc.CoinContainer);
		// The HUD buttons are trigger boxes in UI units near the screen corners.
		gc.pauseGame = Box("PauseGame", root, 560f, 280f, 620f, 340f).gameObject;
		gc.useBoostButton = Box("BoostButton", root, 540f, -330f, 620f, -250f).gameObject;
		gc.boostsCountLabel = Label("BoostsCount", gc.useBoostButton);
		gc.boostBlocker = Go("BoostBlocker", gc.useBoostButton);
		gc.boostBlockerSprite = Sprite("BoostTimer", gc.boostBlocker, "boost_timer");
		gc.boostArrow = Sprite("BoostArrow", root, "arrow").gameObject;
		gc.useShieldButton = Box("ShieldButton", root, 420f, -330f, 500f, -250f).gameObject;
		gc.shieldsCountLabel = Label("ShieldsCount", gc.useShieldButton);
		gc.shieldBlocker = Go("ShieldBlocker", gc.useShieldButton);
		gc.shieldBlockerSprite = Sprite("ShieldTimer", gc.shieldBlocker, "shield_timer");
		gc.shieldArrow = Sprite("ShieldArrow", root, "arrow").gameObject;
		var sound = Go("SoundButtons", root);
		gc.sfxOnIcon = Sprite("SFXOn", sound, "sfx_on").gameObject;
		// As on the main menu, the off icons start inactive.
		gc.sfxOffIcon = Sprite("SFXOff", sound, "sfx_off", false).gameObject;
		gc.bgmOnIcon = Sprite("BGMOn", sound, "bgm_on").gameObject;
		gc.bgmOffIcon = Sprite("BGMOff", sound, "bgm_off", false).gameObject;

		// panels and popups
		gc.runinfoAnimController = AnimPanel("RunInfoPanel", root, "showRuninfo");
		var info = gc.runinfoAnimController.gameObject;
		gc.playerBestDistanceStart = Label("BestDistance", info);
		gc.runinfoDistance = Label("RunDistance", info);
		gc.runinfoCoinCollected = Label("RunCoins", info);
		// Fills om's start-of-run arrays; the pause and end calls below fill their own arrays.
		Goals(info, om.ObjectivesLabelStart, om.sliderValueAtStart, om.percentValueAtStart);
		gc.tutorialPopup = Panel("TutorialPopup", root);
		gc.tutorialText = Label("TutorialText", gc.tutorialPopup, "Tap to jump!");
		gc.countdownPanel = Panel("CountdownPanel", root);
		gc.countdownLabel = Label("CountdownLabel", gc.countdownPanel);
		gc.coinRewardNotification = Panel("CoinRewardNotification", root);
		gc.coinRewardText = Label("CoinRewardText", gc.coinRewardNotification);
		om.inGameNotification = Panel("InGameNotification", root);
		om.inGameNotificationText = Label("NotificationText", om.inGameNotification);
		gc.missionPausePanel = AnimPanel("MissionPanel", root, "showMissionPanel");
		Goals(gc.missionPausePanel.gameObject, om.ObjectivesLabelPauseRun, om.sliderValueAtPause, om.percentValueAtPause);
		Box("Resume", gc.missionPausePanel.gameObject, -60f, -300f, 60f, -240f);
		gc.pauseWaitTapLabelGroup = Panel("PauseWaitTap", root);
		Label("PauseWaitTapText", gc.pauseWaitTapLabelGroup, "Tap to continue");
		gc.EndPopUpAnimController = AnimPanel("EndPopup", root, "showEndPopUp");
		gc.endgamePopup = gc.EndPopUpAnimController.gameObject;
		gc.gemCountLabel = Label("GemCount", gc.endgamePopup);
		gc.reviveValueLabel = Label("ReviveCost", gc.endgamePopup);
		gc.notEnoughGamePopup = Panel("NotEnoughGems", root);
		Label("NotEnoughGemsText", gc.notEnoughGamePopup, "Not enough gems.");
		// A null flag makes this panel count as shown whenever it is active.
		gc.rewardPopup = AnimPanel("RewardPopup", root, null);
		Label("RewardPopupText", gc.rewardPopup.gameObject, "You found a mystery box!");
		gc.rewardScreenPanel = AnimPanel("RewardScreen", root, "showRewardPanel");
		// The empty sprite name keeps RewardIcon out of Show's sprite list until a name is given.
		gc.rewardIconSprite = Sprite("RewardIcon", gc.rewardScreenPanel.gameObject, "");
		gc.rewardTopLabel = Label("RewardTopLabel", gc.rewardScreenPanel.gameObject);
		gc.rewardTopBigLabel = Label("RewardTopBigLabel", gc.rewardScreenPanel.gameObject);
		gc.rewardBottomLabel = Label("RewardBottomLabel", gc.rewardScreenPanel.gameObject);
		gc.endStatsAnimController = AnimPanel("EndStatsPanel", root, "showEndStat");
		gc.endStatsPopup = gc.endStatsAnimController.gameObject;
		gc.runDistLabel = Label("RunDistLabel", gc.endStatsPopup);
		gc.coinsCollectedLabel = Label("CoinsCollected", gc.endStatsPopup);
		gc.playerBestDistanceEnd = Label("BestDistanceEnd", gc.endStatsPopup);
		gc.medal = Sprite("Medal", gc.endStatsPopup, "medal").gameObject;
		Goals(gc.endStatsPopup, om.ObjectivesLabelEndRun, om.sliderValueAtEndGame, om.percentValueAtEndGame);
		gc.levelupRewardPanel = Panel("LevelupRewardPanel", root);
		gc.rewardedGems = Label("RewardedGems", gc.levelupRewardPanel);
		gc.rewardedCoins = Label("RewardedCoins", gc.levelupRewardPanel);
		// Starts inactive and also needs its Confirm bool to count as shown.
		gc.returnToMainMenuConfirmation = AnimPanel("ReturnConfirmation", root, "Confirm", false);
		Label("ReturnText", gc.returnToMainMenuConfirmation.gameObject, "Return to the main menu?");
		gc.loadingObject = Panel("Loading", root);
		Label("LoadingText", gc.loadingObject, "Loading...");
		gc.colliderBlocker = Go("ColliderBlocker", root);
		gc.storeContainer = Store();
		gc.loadingTrivia = Engine.CreatePrefab("LoadingTrivia", t =>
		{
			t.AddComponent<LoadingTrivia>();
			// The Shown marker lets the trivia panel appear in Show's panel list.
			t.AddComponent<Shown>();
			Label("TriviaText", t, "Did you know? A runner's best friend is a good jump.");
		});

		// off screen (y 1000) until a tweaker run moves it to y 0
		gc.tweakingPanel = Panel("TweakingPanel", root);
		// y 1000 is past Visible's 720 limit, so Show hides the panel and everything under it.
		gc.tweakingPanel.transform.localPosition = new Vector3(0f, 1000f, 0f);
		// The plain run scene stops here, without sliders, so the slider fields keep their
		// defaults.
		if(!tweaker) return;
		UISlider Slider(string name, float value, Action changed)
		{
			var s = Add<UISlider>(name, gc.tweakingPanel);
			s.value = value;
			// The handler ignores the new value and just calls the controller method, which reads
			// the slider itself.
			s.onChange = v => changed();
			return s;
		}
		// Each starting value is (setting − low) / span, e.g. (12 − 8) / 7 ≈ 0.571 for the
		// deceleration of 12 set above. The fall-speed slider gives (−8 + 10) / 9 ≈ 0.222.
		gc.jumpDecelerationSlider = Slider("JumpDeceleration", (12f - 8f) / 7f, gc.UpdateJumpDeceleration);
		gc.fallAccelerationSlider = Slider("FallAcceleration", (12f - 8f) / 7f, gc.UpdateFallAcceleration);
		gc.initJumpSpeedSlider = Slider("InitJumpSpeed", (6f - 1f) / 9f, gc.UpdateInitJumpSpeed);
		gc.initialDoubleJumpSpeedSlider = Slider("InitDoubleJumpSpeed", (5f - 1f) / 9f, gc.UpdateInitialDoubleJumpSpeed);
		gc.maxCharFallSpeedSlider = Slider("MaxCharFallSpeed", (-8f + 10f) / 9f, gc.UpdateMaxCharFallSpeed);
	}

	static BGLayer Background(GameObject root, string name, float width, int n, float speed)
	{
		var layer = Add<BGLayer>(name, root);
		layer.pieceWidth = width;
		layer.bgPieceMoveSpeed = speed;
		layer.bgPieces = new GameObject[n];
		for(int i = 0; i < n; i++)
		{
			// Pieces are centred on the layer: offset (i − (n − 1) / 2) × width. That gives -1280,
			// 0 and 1280 for 3 pieces 1280 wide, and -1200, -400, 400 and 1200 for 4 pieces 800
			// wide.
			layer.bgPieces[i] = Go(name + "Piece" + i, layer.gameObject, (i - (n - 1) / 2f) * width, 0f);
			// The sprite is named after the lower-cased layer name, e.g. "bgfar".
			layer.bgPieces[i].AddComponent<SpriteRenderer>().sprite = new Sprite(name.ToLower());
		}
		return layer;
	}

	#region courses (course-local units: x from 0 to courseWidth, ground top at y 0.05)
	/// <summary>
	/// With a parent the content is built in place; without one it goes through
	/// Engine.CreatePrefab. CourseInfo is added after the content exists, so the scan finds the
	/// children. When several children are named MysteryBox, the last one found is kept.
	/// </summary>
	static CourseInfo Course(string name, float width, Action<GameObject> content, GameObject parent = null)
	{
		GameObject c;
		if(parent == null) c = Engine.CreatePrefab(name, content);
		else { c = Go(name, parent); content(c); }
		var ci = c.AddComponent<CourseInfo>();
		ci.courseWidth = width;
		var points = new List<GameObject>();
		foreach(var t in c.GetComponentsInChildren<Transform>())
		{
			if(t.name == "MysteryBox") ci.mysteryBox = t.gameObject;
			if(t.name.StartsWith("ContinuePoint")) points.Add(t.gameObject);
		}
		ci.continuePoints = points.ToArray();
		return ci;
	}
	static void Ground(GameObject c, float x0, float x1)
	{
		// The solid Floor reaches the 0.05 ground top. The Ground trigger, from -100 to 10,
		// overlaps that top by about 10 units.
		Box("Floor", c, x0, -200f, x1, 0.05f, false);
		Box("Ground", c, x0, -100f, x1, 10f);
		// Each Ground call adds its own basicTile renderer, so a split floor gets two.
		Add<SpriteRenderer>("basicTile", c);
	}
	static void Gap(GameObject c, int i, float x0, float x1)
	{
		// A full-height trigger over the hole, and its continue point 60 past the far edge at y
		// 40. Every call shown passes index 0.
		Box("Gap" + i, c, x0, -400f, x1, 400f);
		Go("ContinuePoint" + i, c, x1 + 60f, 40f);
	}
	/// <summary>
	/// Coins are 30 by 30 and spaced 60 apart, e.g. Coins(c, 300, 4, 60) puts them at x 300, 360,
	/// 420 and 480, with y from 60 to 90.
	/// </summary>
	static void Coins(GameObject c, float x, int n, float y) { for(int i = 0; i < n; i++) Box("Coin", c, x + 60f * i, y, x + 60f * i + 30f, y + 30f); }
	/// <summary>
	/// A 40 by 40 trigger from y 60 to 100. Its name contains "Pickup", which is what Show's ahead
	/// list matches.
	/// </summary>
	static void Pickup(GameObject c, string name, float x) => Box(name, c, x, 60f, x + 40f, 100f);
	static void Hazard(GameObject c, string kind, float x, float w, float h)
	{
		// The hazard stands on the ground from y 0 to h. The "Hazard_" prefix is what Show's ahead
		// list matches.
		var hz = Box("Hazard_" + kind, c, x, 0f, x + w, h);
		var ani = hz.gameObject.AddComponent<Animator>();
		var audio = hz.gameObject.AddComponent<AudioSource>();
		var handler = hz.gameObject.AddComponent<ObstacleAudioHandler>();
		handler.ani = ani;
		handler.ownSource = audio;
		handler.animClipName = new List<string> { kind + "Attack" };
		// The clip is named from the lower-cased kind, e.g. "croc_attack".
		handler.sfxClip = new[] { new AudioClip(kind.ToLower() + "_attack", 1f) };
		var adjuster = hz.gameObject.AddComponent<ObstacleAudioAdjuster>();
		adjuster.ownAudioSource = audio;
		adjuster.baseVolume = 0.8f;
		// The cleared trigger is 20 wide and starts 50 past the hazard: Croc at 700, width 100,
		// gives 850 to 870.
		Box("HazardCleared_" + kind, c, x + w + 50f, -100f, x + w + 70f, 400f);
	}
	static void MysteryBox(GameObject c, float x)
	{
		// The name MysteryBox is what Course stores as ci.mysteryBox and what Show lists.
		var box = Box("MysteryBox", c, x, 60f, x + 60f, 120f).gameObject;
		box.AddComponent<Animator>();
		box.AddComponent<MysteryBoxAnimController>();
		box.AddComponent<SpriteRenderer>().sprite = new Sprite("mysteryBox");
	}
	static CourseInfo Meadow() => Course("Meadow", 1750.079f, c =>
	{
		Ground(c, 0f, 1750.079f);
		Coins(c, 300f, 4, 60f);
		Hazard(c, "Croc", 700f, 100f, 50f);
		Coins(c, 1100f, 4, 60f);
		MysteryBox(c, 1500f);
	});
	static CourseInfo Creek() => Course("Creek", 1750.079f, c =>
	{
		Ground(c, 0f, 800f);
		Gap(c, 0, 800f, 1000f);
		Coins(c, 820f, 3, 200f);
		Ground(c, 1000f, 1750.079f);
		Pickup(c, "BoostPickup", 1400f);
	});
	static CourseInfo Bonfires() => Course("Bonfires", 1750.079f, c =>
	{
		Ground(c, 0f, 600f);
		Pickup(c, "ShieldPickup", 300f);
		Gap(c, 0, 600f, 820f);
		Ground(c, 820f, 1750.079f);
		Hazard(c, "Bonfire", 1200f, 60f, 80f);
		MysteryBox(c, 1550f);
	});
	static CourseInfo Boulders() => Course("Boulders", 1750.079f, c =>
	{
		Ground(c, 0f, 1750.079f);
		Hazard(c, "Croc", 600f, 100f, 50f);
		var boulder = Go("Boulder", c, 1400f, 0f);
		// The rolling logic sits on the parent, so the body and its hazard box move with it.
		boulder.AddComponent<BoulderMover>().rollSpeed = 2f;
		var body = Go("BoulderBody", boulder);
		body.AddComponent<SpriteRenderer>().sprite = new Sprite("boulder");
		body.AddComponent<Animator>();
		// The hazard box is a child of the body, spanning x -40 to 40 around the boulder and from
		// the ground up to 80.
		Box("Hazard_Boulder", body, -40f, 0f, 40f, 80f);
		// The cleared trigger is on the boulder itself, 90 to 110 past its centre.
		Box("HazardCleared_Boulder", boulder, 90f, -100f, 110f, 400f);
	});
	#endregion
}
