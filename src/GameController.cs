/*
 * Runs one endless-runner session. Update is a per-frame state machine; in GAME it scrolls the
 * background layers and the course instances in activePlatforms to the left, moves the character
 * vertically through a CharacterController in jump, double-jump and fall phases, ticks the boost,
 * shield and invulnerability timers, and turns scrolled distance into the run score.
 * AddPlatformPiece chains a new course onto the right end of activePlatforms. EndGame, ContinueRun
 * and EndLevel handle death, paid revives and end-of-run rewards; they send resource updates
 * through DBConnector and carry on in UpdateResult or fnReceiveErrorMessage. Run totals and
 * settings live in the DataHolder singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Unity calls Start once, then Update every frame, and OnApplicationPause when the app loses or
/// regains focus; the public methods are entry points for buttons and other components.
/// </summary>
public class GameController : MonoBehaviour {
	/// <summary>
	/// When set, StartGame switches the avatar to attire 1 before the run begins.
	/// </summary>
	public bool missEvvifenBday;
	public GameObject happyBirthdayPanel;
	
	public Objectives objectivesManager;
	public Animator talrotorAnim;
	public GameObject pauseGame;
	
	public GameObject sfxOnIcon;
	public GameObject sfxOffIcon;
	public GameObject bgmOnIcon;
	public GameObject bgmOffIcon;
	
	#region Themeing
	
	/// <summary>
	/// In GAME, each piece of each layer moves left by its layer's bgPieceMoveSpeed times the
	/// frame's movement multiplier, so different layers scroll at different speeds.
	/// </summary>
	public BGLayer[] bgLayers;
	public Camera gameCam;
	
	public int currentNewLayerInUse;
	public CourseInfo[] availableForestPlatforms;
	public CourseInfo[] availableDesertPlatforms;
	
	public CourseInfo[] availableSkyCourses;
	public CourseInfo[] transitionPlatforms;
	
	#endregion
	
	#region Character Components
	public enum RunnerType{ GROUNDED, JETPACK }
	/// <summary>
	/// Selects the branch that runs both in Update's GAME case and in AddPlatformPiece;
	/// SwitchToJetpack and SwitchToGround change it.
	/// </summary>
	public RunnerType runType;
	
	public CharacterObject character;
	public CharacterController charController;
	public TalroTorAnimationContrller talroTorAnimController;
	public GameObject shieldFX;
	
	public GameObject charSprite; //has renderer
	/// <summary>
	/// Filled from charSprite's children in Update once trivia loading ends; the invulnerability
	/// blink toggles these renderers and several paths re-enable them all.
	/// </summary>
	private SpriteRenderer[] allRenderers;
	private float blinkTimer;
	
	/// <summary>
	/// Ceiling on the controller's local y; reaching it snaps y back to this value and zeroes the
	/// vertical speed, so the jump turns into a fall.
	/// </summary>
	public float absoluteJumpMax = 189.21f;
	
	public UISlider jumpDecelerationSlider;
	public UISlider fallAccelerationSlider;
	public UISlider initJumpSpeedSlider;
	public UISlider initialDoubleJumpSpeedSlider;
	public UISlider maxCharFallSpeedSlider;
	
	/// <summary>
	/// Signed vertical speed in units per second: positive while rising, negative while falling;
	/// each frame moves by this times deltaTime.
	/// </summary>
	private float currentJumpSpeed;
	
	//for power up duration handling
	public float invulDuration = 2.0f;
	public float boostDuration = 2.0f;
	public float boostMultFactor = 2.0f;
	public float shieldDuration = 2.0f;
	
	/// <summary>
	/// Shared by the invulnerability renderer blink and the shield effect blink; both reset the
	/// same blinkTimer.
	/// </summary>
	public float blinkInterval = 0.2f;
	
	/// <summary>
	/// Subtracted from currentJumpSpeed every second while rising, and also while falling in END.
	/// </summary>
	public float charJumpDeceleration = 1.0f;
	
	//acceptable range are 8 to 15, with 8 being the smallest deceleration and 15 being the largest for jump: say min max 0.0 to 1.0
	private float minJumpDeceleration = 8.0f;
	private float maxJumpDeceleration = 15.0f;
	
	/// <summary>
	/// Subtracted from currentJumpSpeed every second once no jump is rising, until the speed
	/// reaches maxCharFallSpeed.
	/// </summary>
	public float charFallAcceleration = 1.0f;
	
	//acceptable range are 8 to 15, with 8 being the smallest deceleration and 15 being the largest for fall: say min max 0.0 to 1.0
	private float minFallAcceleration = 8.0f;
	private float maxFallAcceleration = 15.0f;
	
	public float initialJumpSpeed = 1.0f;
	private float minInitJumpSpeed = 1.0f;
	private float maxInitJumpSpeed = 10.0f;
	
	public float initialDoubleJumpSpeed = 1.0f;
	private float minInitDoubleJumpSpeed = 1.0f;
	private float maxInitDoubleJumpSpeed = 10.0f;
	
	/// <summary>
	/// Negative terminal fall speed. The fall code clamps currentJumpSpeed so it never goes below
	/// it, and END also uses it as a per-frame drop.
	/// </summary>
	public float maxCharFallSpeed = -1;
	private float minMaxCharFallSpeed = -10.0f;
	private float maxMaxCharFallSpeed = -1.0f;
	#endregion
	
	#region Platform Management
	public bool forceHardPlatforms;
	public CourseInfo tutorialPlatform;
	public CourseInfo[] easyPlatforms;
	public CourseInfo[] hardPlatforms;
	
	#region TilingTypes
	
	public Sprite[] basicTileSprites;
	
	public Sprite[] edgeLeftTileSprites;
	public Sprite[] edgeRightTileSprites;
	public Sprite[] edgeSoloTileSprites;
	
	public Sprite[] edgeLeftStrTileSprites;
	public Sprite[] edgeRightStrTileSprites;
	public Sprite[] edgeSoloStrTileSprites;
	
	public Sprite[] leftRampTileSprites;
	public Sprite[] moundTileSprites;
	public Sprite[] moundCornerLeftSprites;
	public Sprite[] moundCornerRightSprites;
	public Sprite[] rightRampTileSprites;
	public Sprite[] halfMoundTileSprites;
	#endregion
	
	/// <summary>
	/// When zero or more, AddPlatformPiece uses it as an index into the chosen easy or hard pool
	/// instead of a random pick.
	/// </summary>
	public int forcedGeneratedPlatform = -1;
	
	public Transform platformParent;
	public Transform platformSpawnPoint;
	
	/// <summary>
	/// Base scroll speed in units per second; the frame's speed is this times
	/// generalMoveMultiplier, times boostMultFactor while boosting.
	/// </summary>
	public float platformMoveSpeed = 1.0f;
	/// <summary>
	/// generalMoveMultiplier grows by generalMoveAcc per second up to generalMoveMaxMultiplier, so
	/// the run speeds up over time; ContinueRun resets it to 1.
	/// </summary>
	public float generalMoveAcc = 1.0f;
	public float generalMoveMultiplier = 1.0f;
	public float generalMoveMaxMultiplier = 2.0f;
	/// <summary>
	/// Local y given to every spawned course.
	/// </summary>
	public float platformYPos = -175f;
	
	/// <summary>
	/// Courses in spawn order. The last entry is the anchor for the next piece's x position, so
	/// this list must stay in left-to-right order.
	/// </summary>
	public List<GameObject> activePlatforms;
	
	/// <summary>
	/// When set, every ground piece becomes safePlatforms[0].
	/// </summary>
	public bool safeMarker;
	public CourseInfo[] safePlatforms;
	
	/// <summary>
	/// Once distSinceBGTransition passes this, the next ground piece is a transition piece and the
	/// distance count starts again from zero.
	/// </summary>
	public float minDistToBGTransition = 100f;
	public float distSinceBGTransition;
	public bool isBGTransitioning;

	public bool shouldGenerateTransPlatform;
	#endregion
	
	#region End Game Screens
	public GameObject endgamePopup;
	public GameObject notEnoughGamePopup;
	public Animator EndPopUpAnimController;
	//GEM BAG REWARDS
	public Animator rewardPopup;
	/// <summary>
	/// Gems needed for the next revive; it starts at 1 and rises by 1 after each paid revive in
	/// this scene.
	/// </summary>
	private int currentReviveCost = 1;
	//Not enough Popup
	public UILabel gemCountLabel;
	public UILabel reviveValueLabel;

	public GameObject endStatsPopup;
	public Animator endStatsAnimController;
	//Levelup Rewards
	public GameObject levelupRewardPanel;
	public UILabel rewardedGems;
	public UILabel rewardedCoins;

	public GameObject startGamePopup;
	public Animator runinfoAnimController;
	public GameObject coinRewardNotification;
	public UILabel coinRewardText;
	#endregion
	
	#region In Game UI
	public GameObject scoreContainer;
	public GameObject CoinContainer;
	public UILabel scoreText;
	public UILabel coinText;
	public GameObject coinIcon;
	/// <summary>
	/// Coin count for this run, mirrored into the coin label and into DataHolder.currentRunCoins.
	/// </summary>
	private ObscuredInt currentCoinTotal;
	public float coinIconOrigXPos;
	
	public UILabel runinfoDistance;
	public UILabel runinfoCoinCollected;
	#endregion
	
	#region Store UI
	public GameObject storeContainer;
	public Animator confirmationPanelAnim;
	
	public UILabel coinValue;
	public UILabel gemCount;	
	public UILabel boostsCount;
	public UILabel shieldsCount;
	public Animator storeAnimator;
	public UILabel playerBestDistanceStart;   
	public UILabel playerBestDistanceEnd;     
	public GameObject medal;
	
	private bool showStorePanel;
	private bool showConfirmationPanel;
	#endregion
	
	#region Tutorial UI
	/// <summary>
	/// While set, ground pieces are safePlatforms[0] and the score and timer do not advance; a
	/// double jump at step 1 ends the tutorial.
	/// </summary>
	private bool isTutorial;
	private string tutorialCue;
	public GameObject tutorialPopup;
	public UILabel tutorialText;	
	/// <summary>
	/// Tutorial step: 0 waits for the first jump, 1 waits for a double jump.
	/// </summary>
	private int currentTutorialStep;
	private int jumpActionHolder;
	public List<string> cuesList;
	public List<string> tutorialTextList;
	#endregion
	
	#region States
	public enum GameStates{ START, COUNTDOWN, GAME, PAUSE, PAUSE_WAIT_TAP, END, FROM_DEATH, DEATH_WAIT_SERVER} //from death is like waiting for user input (mouse click to indicate they're done reading)
	/// <summary>
	/// START waits for StartGame; COUNTDOWN leads to GAME; PAUSE and PAUSE_WAIT_TAP are entered
	/// through PauseGame and Resume; END is set by EndGame; DEATH_WAIT_SERVER holds a revive until
	/// UpdateResult moves it to COUNTDOWN.
	/// </summary>
	public GameStates currentState;
	
	public enum CharacterActions{ IDLE, RUN, JUMP, DOUBLE_JUMP, FALLING, HIT, DEAD}
	/// <summary>
	/// Set in Update from the ground state and the jump flags, and set to HIT or DEAD by EndGame,
	/// which stops vertical speed.
	/// </summary>
	public CharacterActions currentCharAction;
	#endregion
	
	[System.Serializable]
	public class GoalsIcon
	{
		public GameObject gameGoalParent;
		public UISprite[] gameGoalsprite;
	}
	
	public GoalsIcon[] gameGoal;
	
	/// <summary>
	/// Seconds of non-tutorial GAME time; the double jump that ends the tutorial resets it.
	/// </summary>
	private float gameTimer;
	/// <summary>
	/// Distance the platforms have moved while the character is not falling to death; runScore is
	/// this times runMeterConversion.
	/// </summary>
	private float actualCoveredDist;
	
	#region Jump Mechanics Variables
	/// <summary>
	/// The airborne phases: isJumping (first jump rising), isJumpingFall (first jump falling),
	/// isDoubleJumping (second jump rising), isDoubleJumpFall (second jump falling). Landing clears
	/// both fall flags.
	/// </summary>
	private bool isJumping;
	private bool isJumpingFall;
	private bool isDoubleJumping;
	private bool isDoubleJumpFall;
	/// <summary>
	/// Set when the character drops to groundedLowPoint without protection. It stops scrolling and
	/// jump input, and in END it makes the body fall at a frame-rate-scaled speed.
	/// </summary>
	private bool isFallingDead;
	#endregion
	
	#region Power Up Variables
	/// <summary>
	/// Grace period after a revive or a boost. It blinks the renderers for invulDuration seconds
	/// and stops the low fall from killing the character.
	/// </summary>
	private bool isInvul;
	private float invulTimer;
	
	private bool isBoosting;
	private float boostTimer;
	
	private bool isShielding;
	private float shieldTimer;
	#endregion

	#region UI Counters
	public UILabel boostsCountLabel;
	public UILabel shieldsCountLabel;
	
	public UILabel runDistLabel;
	public UILabel coinsCollectedLabel;
	#endregion
	
	public GameObject useBoostButton;
	public GameObject useShieldButton;

	public GameObject boostArrow;
	public GameObject shieldArrow;

	public GameObject boostBlocker;
	public GameObject shieldBlocker;
	public UISprite shieldBlockerSprite;
	public UISprite boostBlockerSprite;

	#region TweakingPanelStuffs
		public GameObject tweakingPanel;
		
		public CourseInfo[] availableBasicPlatforms;	
	#endregion
	
	#region some required class commands
	private bool isFirstRun; //used for spawn point offsets
	#endregion
	
	#region Damn Implementation Fix Vars
	/// <summary>
	/// lastGeneratedEnv switches between FOREST and DESERT each time a ground transition piece is
	/// spawned; currentEnv picks the pool when a jetpack run returns to ground.
	/// </summary>
	public enum CurrentEnvironment { FOREST, FOREST_TO_DESERT, DESERT, DESERT_TO_FOREST }
	
	public CurrentEnvironment currentEnv;
	public CurrentEnvironment lastGeneratedEnv;
	
	private bool isTransitionToSky;
	private bool isTransitionToGround;
	public bool inTransitionZone;
	public HazardsPointer hazardPrefabsHolder;
	
	#endregion
	
	#region Meh
	/// <summary>
	/// runScore needed before GenerateMysteryBox may show a box.
	/// </summary>
	public int requiredDis;
	
	[HideInInspector]		
	public bool didChangeLevel;
	#endregion

	/// <summary>
	/// Level-up flags read when data loading finishes; Update compares the first three with a fresh
	/// check every GAME frame.
	/// </summary>
	private bool[] initialCheckArray;

	private bool doneDataLoaded;
	
	/// <summary>
	/// Rounded metres for this run; it also chooses between the easy and hard pools.
	/// </summary>
	private int runScore;
	
	public bool isDoneGeneratingMysteryBox;
	
	private bool isPaused;


	public Animator returnToMainMenuConfirmation;
	public Animator missionPausePanel;


	private Vector3 origPos;
	
	public bool needsDoubleJump;

	#region Youtube Objectives
	/// <summary>
	/// Set by ReturnToMainMenu; Update loads MainMenu 0.3 s after the state is END, PAUSE or START.
	/// </summary>
	private bool returnToMainMenu;
	private float returnToMainMenuTimer;
	
	/// <summary>
	/// Set by RunAgain; Update reloads GroundRunner 0.3 s after the state is END or PAUSE.
	/// </summary>
	private bool shouldRunAgain;
	private float runAgainTimer;
	
	/// <summary>
	/// When set at the end of a run, EndLevel shows the reward popup instead of the stats screen.
	/// </summary>
	public bool didGetMysteryBox;
	/// <summary>
	/// Set by fnReceiveErrorMessage; together with didGetMysteryBox it makes UpdateResult roll a
	/// local prize.
	/// </summary>
	private bool errorConnectingJSP;
	public UILabel returnResultLabel;
	public Animator rewardScreenPanel;
	public UISprite rewardIconSprite;
	public UILabel rewardBottomLabel;
	public UILabel rewardTopBigLabel;
	public UILabel rewardTopLabel;

	[HideInInspector]
	public string telcoCheckURL = "https://203.0.113.10/services/app01/telcocheck/input";
	private string telcoCheckUser = "TELCO_CHECK_USER";
	private string telcoCheckPass = "TELCO_CHECK_PASSWORD";
	#endregion


	public GameObject loadingObject;
	public GameObject loadingTrivia;
	/// <summary>
	/// ContinueRun calls FlipFlopColliders(false) on this course, when one is set, as part of a
	/// revive.
	/// </summary>
	public CourseInfo lastTouchedCourseInfo;

	/// <summary>
	/// Index into gapCi.continuePoints used as the revive position; -1 means none, and EndGame sets
	/// -1 for every death type except 1.
	/// </summary>
	public int fallZoneIdx;

	[HideInInspector]
	public bool isDoneLoadingTrivia;

	private GameObject storeContainerprefab;
	private GameObject storePanel;
	private StoreController storeControllerScript;
	private GameObject loadingTriviaprefab;

	/// <summary>
	/// Highscore taken at Start; a higher highscore after the run shows the medal.
	/// </summary>
	private int bestDistanceAtStart;

	public CourseInfo gapCi;
	/// <summary>
	/// Controller x at Start. The character is carried left with the platforms and clamped here, so
	/// it never drifts past its starting column.
	/// </summary>
	private float charLeftPoint;
	/// <summary>
	/// World y used as the revive height when it is above -1000; EndGame sets -1000 for death type
	/// 1, which turns it off.
	/// </summary>
	public float obsPoint;

	public GameObject countdownPanel;
	public UILabel countdownLabel;
	/// <summary>
	/// Seconds spent in COUNTDOWN; currentCDTime holds the last whole step that played a beep.
	/// </summary>
	private float countdownTimer;
	private int currentCDTime;

	private int loadingAnimIndex;

	/// <summary>
	/// Hides every popup and panel, creates the store and loading-trivia prefabs, and picks the
	/// START or tweaker GAME state. If DataHolder is missing, it loads MainMenu before reading any
	/// run data.
	/// </summary>
	void Start()
	{
		isInSessionTimeout = false;

		// Captured before any movement, so the left clamp in Update uses the scene's starting
		// position.
		charLeftPoint = charController.transform.localPosition.x;

		character.gameObject.SetActive(false);
		missionPausePanel.gameObject.SetActive(false);
		rewardScreenPanel.gameObject.SetActive(false);

		endgamePopup.SetActive(false);
		rewardPopup.gameObject.SetActive(false);
		endStatsPopup.SetActive(false);
		scoreContainer.SetActive(false);
		CoinContainer.SetActive(false);
		pauseGame.SetActive(false);
		tutorialPopup.SetActive(false);
		medal.SetActive(false);
		notEnoughGamePopup.SetActive(false);
		levelupRewardPanel.SetActive(false);
		coinRewardNotification.SetActive(false);
		countdownPanel.SetActive(false);
		colliderBlocker.SetActive(false);
		pauseWaitTapLabelGroup.SetActive(false);
		boostBlocker.SetActive(false);
		shieldBlocker.SetActive(false);
		
		loadingAnimIndex = 0;
		loadingObject.SetActive(false);

		didGetMysteryBox = false;
		errorConnectingJSP = false;
		shieldFX.SetActive(false);
		needsDoubleJump = false;	
		inTransitionZone = false;

		objectivesManager.FindGameObjects();
		
		// The store prefab is instantiated first; the object named "StorePanel" is then found by
		// name, so that name must exist in the scene or in the copy.
		storeContainerprefab = Instantiate(storeContainer);
		storePanel = GameObject.Find("StorePanel");
		storeControllerScript =  storePanel.GetComponent<StoreController>();
		storeControllerScript.endStatAnim = endStatsAnimController;
		
		loadingTriviaprefab = Instantiate(loadingTrivia);

		// The main menu sets up DataHolder, so opening this scene directly goes back there; the
		// early return skips all the code below that reads DataHolder.
		if(DataHolder.Instance == null)
		{
			Application.LoadLevel("MainMenu");
			return;
		}
		
		// The tweaker skips START and the countdown and runs at once, with the power-up buttons
		// and arrows hidden and the tweaking panel moved to y 0.
		if(!DataHolder.Instance.isTweakerGame)
			currentState = GameStates.START;
		else
		{
			currentState = GameStates.GAME;
			coinIconOrigXPos = coinIcon.transform.localPosition.x;
			useShieldButton.SetActive(false);
			useBoostButton.SetActive(false);
			boostArrow.SetActive(false);
			shieldArrow.SetActive(false);
			tweakingPanel.transform.localPosition = new Vector3(tweakingPanel.transform.localPosition.x, 0f, tweakingPanel.transform.localPosition.z);
		}
		
		currentEnv = CurrentEnvironment.FOREST; //can change
		
		DataHolder.Instance.CheckLevelUp(false, false);
		
		
		objectivesManager.SetRunStatsScreen();
		playerBestDistanceStart.text = DataHolder.Instance.playerLocalHighscore.ToString() + " M";
		
		useShieldButton.SetActive(false);
		useBoostButton.SetActive(false);
		boostArrow.SetActive(false);
		shieldArrow.SetActive(false);
		// Kept so EndLevel and RewardOkayButtonPressed can tell whether this run set a new
		// highscore.
		bestDistanceAtStart = DataHolder.Instance.playerLocalHighscore;
		

		// Analytics screen logging runs only on Android.
		if(Application.platform == RuntimePlatform.Android)
		{
			GoogleAnalyticsV4.instance.LogScreen("Game");
			GoogleAnalyticsV4.instance.DispatchHits();
		}
	}
	

	public TalroTorAvatar baseAvatar;
	
	/// <summary>
	/// Seconds the loading overlay has been visible without a break; any frame with it hidden
	/// resets the count.
	/// </summary>
	private float timeLeft;
	/// <summary>
	/// Makes sure only one timeout dialog is created.
	/// </summary>
	private bool isInSessionTimeout;

	/// <summary>
	/// First it watches the loading timeout and runs the data load once; then it runs the current
	/// state's case; then it handles delayed scene changes and level-up notices during GAME.
	/// </summary>
	void Update()
	{
		// After more than 30 s of loading, fnSessionTimeout runs every frame, and its own flag
		// lets only the first call open a dialog.
		if(loadingObject.activeSelf)
		{
			timeLeft += Time.deltaTime;
			if(timeLeft > 30f)
				fnSessionTimeout();
		}
		else
			timeLeft = 0;

		// isDoneLoadingTrivia is set from outside and cleared at the end of this block, so this
		// work runs once per signal; doneDataLoaded also keeps the DataHolder part to a single
		// run.
		if(isDoneLoadingTrivia)
		{
			character.gameObject.SetActive(true);
			if(DataHolder.Instance != null && !doneDataLoaded && !DataHolder.Instance.isTweakerGame)
			{
				if(DataHolder.Instance.isStartDone)
				{
				// With no connection, the error path opens a dialog whose close returns to
				// MainMenu.
				if(!DBConnector.Instance.isInternetConnected)
					fnReceiveErrorMessage();

				// Counts of 100 or more show as "99+" so the label keeps a fixed width; the same
				// rule is used wherever these labels are set.
				if(DataHolder.Instance.boostsCount >= 100)
					boostsCountLabel.text = "99+";
				else
					boostsCountLabel.text = DataHolder.Instance.boostsCount + string.Empty;

				if(DataHolder.Instance.shieldsCount >= 100)
					shieldsCountLabel.text = "99+";
				else
					shieldsCountLabel.text = string.Empty + DataHolder.Instance.shieldsCount;
				
				doneDataLoaded = true;
				
				AudioController.Instance.EnDisableBGM(DataHolder.Instance.bgmSetting);
				AudioController.Instance.EnDisableSFX(DataHolder.Instance.sfxSetting);
				
				AudioController.Instance.ChangeSFXVolume(DataHolder.Instance.sfxVolume);
				AudioController.Instance.ChangeBGMVolume(DataHolder.Instance.bgmVolume);
				
				UpdateSoundIcons();
				AudioController.Instance.PlayMusic(1);
				
				// With the tutorial on, the run starts in GAME at once, and the score, coin and
				// pause UI stay hidden until the tutorial's double jump.
				if(DataHolder.Instance.showTutorial)
				{
					isTutorial = true;
					currentState = GameStates.GAME;
					runinfoDistance.gameObject.SetActive(false);
					tutorialPopup.SetActive(true);
					runinfoAnimController.SetBool("showRuninfo", false);
				}
				else
				{
					runinfoAnimController.SetBool("showRuninfo", true);
					tutorialPopup.SetActive(false);
					scoreContainer.SetActive(true);
					CoinContainer.SetActive(true);
					pauseGame.SetActive(true);
				}
				
				
				runinfoDistance.text = "0 M";
				runinfoCoinCollected.text = "0";
				
				// Baseline for the per-frame level-up comparison at the end of Update.
				initialCheckArray = DataHolder.Instance.CheckLevelUp(false, false);
				
				// Registers this object as DBConnector's receiver, which is where its results are
				// delivered.
				DBConnector.Instance.receiver = this.gameObject;


				baseAvatar.SwitchAvatar(DataHolder.Instance.attireSelected);
				}
			}
			// Renderers are collected after the avatar switch above, so the blink covers the
			// current attire.
			allRenderers = charSprite.GetComponentsInChildren<SpriteRenderer>();
			isDoneLoadingTrivia = false;
		}

		switch(currentState)
		{
		// Holds the character idle and keeps isFirstRun set, so the first platform added after
		// leaving START is placed at the fixed first-run x.
		case GameStates.START:
			currentCharAction = CharacterActions.IDLE;
			if(AudioController.Instance != null)
				AudioController.Instance.StopLoopingSFX();
			isFirstRun = true;
			break;
		// The countdown runs at 1.5 steps per second. For example, at 0.5 s amt is 0.75 and the
		// label reads READY!; at 1.0 s amt is 1.5, n is 1, and the label reads 3; at 2.7 s amt is
		// 4.05, so GO is shown and play starts.
		case GameStates.COUNTDOWN:
			currentCharAction = CharacterActions.IDLE;
			countdownPanel.SetActive(true);
			countdownTimer += Time.deltaTime;
			
			float amt = (countdownTimer * 1.5f);
			
			int n = (Mathf.FloorToInt(amt));
			// Beeps once each time the whole step changes to 1, 2 or 3. Step 0 is the READY phase
			// and the check leaves out step 4, the frame where GO takes over.
			if(n != currentCDTime && n >0 && n != 4)
			{
				AudioController.Instance.PlaySFX(AudioConstants.COUNTDOWN, false);
				currentCDTime = n;
			}
			
			if(amt<1)
				countdownLabel.text = baseCountdownText.Replace("[n]", "READY!");
			else
				countdownLabel.text = baseCountdownText.Replace("[n]", (4 - n) + string.Empty);
			
			if(amt >= 4)
			{
				// Unity's integer Random.Range excludes its upper bound, so the +1 makes GO_END
				// one of the possible voice lines; the same pattern is used for the other
				// voice-over ranges.
				int randomGo = Random.Range(AudioConstants.GO_START, (AudioConstants.GO_END + 1));
				AudioController.Instance.PlayVoiceOver(randomGo, 2);
				
				currentState = GameStates.GAME;
				countdownLabel.text = "[13FF00]GO![-]";
				countdownTimer = 0f;
				// The panel stays up for 1 s showing GO! and then hides, unless PauseGame stops
				// this coroutine first.
				StartCoroutine("WaitThenHideCountdown");
			}
			break;
		case GameStates.GAME:
			if (Input.GetKeyUp (KeyCode.Escape)) {
				PauseGame();
			}
			// This frame's movement uses the multiplier from before this frame's ramp.
			float mAmt = generalMoveMultiplier;
			
			generalMoveMultiplier += (generalMoveAcc * Time.deltaTime);
			if(generalMoveMultiplier > generalMoveMaxMultiplier)
				generalMoveMultiplier = generalMoveMaxMultiplier;
			
			//movin with platforms
			if(isBoosting == true)
			{
				mAmt *= boostMultFactor;
			}
			// While a double jump is required, nothing scrolls, so the course waits for the
			// player.
			if(needsDoubleJump)
				mAmt = 0f;
			float mv = 0;
			
			// After a fall death, scrolling and distance counting stop so the camera stays on the
			// falling character.
			if(!isFallingDead)
			{
				foreach(BGLayer bgl in bgLayers)
				{
					foreach(GameObject gg in bgl.bgPieces)
					{
						if(gg != null)
						{
							float newX = (-bgl.bgPieceMoveSpeed * mAmt * (Time.deltaTime));
							gg.transform.localPosition = new Vector3(gg.transform.localPosition.x + newX, gg.transform.localPosition.y, gg.transform.localPosition.z);
						}
						else
						{
							print("has null");
						}
					}
				}
				
				
				//moving platforms
				foreach(GameObject g in activePlatforms)
				{
					float moveAmt = -platformMoveSpeed * mAmt;
					mv = moveAmt;				
					g.transform.Translate((moveAmt * Time.deltaTime),0,0);
				}
				
				//logging distance used for determining jump frequency: what the platforms moved this frame
				actualCoveredDist += Mathf.Abs(mv) * Time.deltaTime;
				
			}
			
			
			//jumping mechanics handling: for walking, jumping, double jumping, hitting obstacles -> some info may come from platform gen

			switch(runType)
			{
			// Input is read from a ray under the pointer; the same ray is used both to ignore
			// button taps and to require a hit before jumping.
			case RunnerType.GROUNDED:
				Ray ray = gameCam.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray);
				RaycastHit jumpHit;
				
				bool canUseControls = true;
				
				// A tap on any of these named UI colliders is not treated as a jump.
				foreach(RaycastHit hit in hits)
				{
					if(hit.collider.name == "BoostButton" || hit.collider.name == "ShieldButton" || hit.collider.name == "PauseGame" || hit.collider.name == "Resume")
						canUseControls = false;
				}
				
				float finalNewY = 0;
				
				// Landing zeroes the speed before the fall step below, so on the ground the speed
				// is only one frame of acceleration downward, which keeps the controller pressed
				// to the ground.
				if(charController.isGrounded)
				{
					currentJumpSpeed = 0f;
					isFallingDead = false;
				}
				
				if(canUseControls && !isFallingDead)
				{
					
					// The jump needs the pointer ray to hit some collider; a tap over empty space
					// does nothing.
					if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
						if(Physics.Raycast(ray, out jumpHit))
						{
						// A first jump needs all four airborne flags clear, which only happens
						// after landing.
						if(!isJumping && !isJumpingFall && !isDoubleJumping && !isDoubleJumpFall)
						{
							AudioController.Instance.PlayViaBasicSFX(AudioConstants.JUMP_SFX);
							AudioController.Instance.StopLoopingSFX();
							
							isJumping = true;
							isJumpingFall = false;
							jumpActionHolder = 0;
							
							currentJumpSpeed = 0f;
							currentJumpSpeed = initialJumpSpeed;
							
							currentCharAction = CharacterActions.JUMP;
							if(!DataHolder.Instance.isTweakerGame)
								DataHolder.Instance.currentJumpCounter++;
							
							if(isTutorial)
							{
								if(currentTutorialStep == 0)
								{
									tutorialText.text = "Tap while in mid-air to double jump!";
									currentTutorialStep = 1;
								}
							}
						}
						else if(isJumpingFall || isJumping)
						{
							if(!isDoubleJumpFall)
							{
								AudioController.Instance.PlayViaBasicSFX(AudioConstants.DOUBLE_JUMP_SFX);
								AudioController.Instance.StopLoopingSFX();
								
								isDoubleJumping = true;
								currentCharAction = CharacterActions.DOUBLE_JUMP;
								
								isJumping = false;
								isJumpingFall = false;
								jumpActionHolder = 0;
								
								currentJumpSpeed = 0f;
								currentJumpSpeed = initialDoubleJumpSpeed;
								
								//check current tutorial step, if double jump is last step then force the game to play
								if(isTutorial)
								{
									if(currentTutorialStep == 1)
									{
										tutorialPopup.SetActive(false);
										isTutorial = false;
										DataHolder.Instance.showTutorial = false;
										scoreContainer.SetActive(true);
										CoinContainer.SetActive(true);
										pauseGame.SetActive(true);
										
										gameTimer = 0.0f;
										actualCoveredDist = 0.0f;
										distSinceBGTransition = 0.0f;
									}
								}
							}
						}
					}
					
				}
				
				// The fall phase also runs on the ground; landing resets the speed each frame, so
				// the clamp matters only while airborne.
				if(isJumping == false && isDoubleJumping == false)
				{
					currentJumpSpeed -= (charFallAcceleration * Time.deltaTime);
					
					if(currentJumpSpeed < maxCharFallSpeed)
						currentJumpSpeed = maxCharFallSpeed;
					
					// Reaching groundedLowPoint counts as falling into a gap unless invulnerable,
					// boosting or in a transition zone; in those cases the body is held 0.1 above
					// it instead.
					if(character.transform.localPosition.y <= groundedLowPoint)
					{
						if(isInvul || isBoosting || inTransitionZone)
						{
							character.transform.localPosition = new Vector3(character.transform.localPosition.x, groundedLowPoint + 0.1f, character.transform.localPosition.z);
						}
						else
						{
							isFallingDead = true;
							// With colliders off, the character drops through the course instead
							// of landing on a lower piece.
							DisablePlatformColliders();
						}
					}
				}
				
				// When the rising speed reaches zero the jump turns into its fall phase; the fall
				// code above then takes over from the next frame.
				if(isJumping)
				{
					currentJumpSpeed -= (charJumpDeceleration * Time.deltaTime);
					
					if(currentJumpSpeed <= 0)
					{
						isJumping = false;
						isJumpingFall = true;
						currentCharAction = CharacterActions.FALLING;
						AudioController.Instance.StopLoopingSFX();
					}
				}
				else if(isDoubleJumping)
				{
					currentJumpSpeed -= (charJumpDeceleration * Time.deltaTime);
					
					if(currentJumpSpeed <= 0)
					{
						currentCharAction = CharacterActions.FALLING;
						AudioController.Instance.StopLoopingSFX();
						isDoubleJumping = false;
						isDoubleJumpFall = true;
					}
				}
				
				// A hit or death stops vertical speed, which leads to the fixed downward push
				// below.
				if(currentCharAction == CharacterActions.HIT || currentCharAction == CharacterActions.DEAD)
				{
					currentJumpSpeed = 0;
				}
				
				// A speed of exactly zero gives a fixed 9-unit downward move instead of no move.
				if(Mathf.Abs(currentJumpSpeed) > 0)
					finalNewY = (currentJumpSpeed * Time.deltaTime);
				else
					finalNewY = -9f;
				
				charController.Move(new Vector3(0f, finalNewY, 0f));
				// The controller moves sideways with the platforms, then the clamp below holds it
				// at its starting x.
				charController.transform.Translate(mv * Time.deltaTime, 0, 0);
				
				if(charController.transform.localPosition.x < charLeftPoint)
				{
					charController.transform.localPosition = new Vector3(charLeftPoint, charController.transform.localPosition.y, charController.transform.localPosition.z);
				}
				
				// Hitting the ceiling zeroes the speed, so a rising jump passes to its fall on the
				// next frame.
				if(charController.transform.localPosition.y > absoluteJumpMax)
				{
					charController.transform.localPosition = new Vector3(charController.transform.localPosition.x, absoluteJumpMax, charController.transform.localPosition.z);
					currentJumpSpeed = 0;
				}
								
				//handling states of character
				if(isInvul)
				{
					//handle timer and make it flash
					invulTimer += Time.deltaTime;
					blinkTimer += Time.deltaTime;
					if(blinkTimer >= blinkInterval)
					{
						for(int i = 0; i < allRenderers.Length; i++)
						{
							allRenderers[i].enabled = !allRenderers[i].enabled;
						}
						blinkTimer = 0.0f;
					}
					
					if(invulTimer >= invulDuration)
					{
						invulTimer = 0.0f;
						isInvul = false;
						for(int i = 0; i < allRenderers.Length; i++)
						{
							allRenderers[i].enabled = true;
						}
					}
				}
				
				// The shield blocker is shown and filled with the time left; in the second half of
				// the shield, the shield effect blinks as a warning.
				if(isShielding)
				{
					shieldTimer += Time.deltaTime;
					shieldBlocker.SetActive(true);
					if(shieldTimer >= (shieldDuration/2.0f))
					{
						blinkTimer += Time.deltaTime;
						if(blinkTimer >= blinkInterval)
						{
							shieldFX.SetActive(!shieldFX.activeSelf);
							blinkTimer = 0.0f;
						}
					}
					
					// Example: with a 2 s shield, 0.5 s in, the fill is (2 - 0.5) / 2 = 0.75.
					shieldBlockerSprite.fillAmount = (shieldDuration - shieldTimer) /shieldDuration;
					if(shieldTimer >= shieldDuration)
					{
						shieldTimer = 0.0f;
						isShielding = false;

						AudioController.Instance.StopPowerupLoopSFX();
						shieldBlocker.SetActive(false);
						if(charController.isGrounded)
						{
							AudioController.Instance.PlaySFX(AudioConstants.RUNNING_LOOP, true);
						}

						for(int i = 0; i < allRenderers.Length; i++)
						{
							allRenderers[i].enabled = true;
						}
						shieldFX.SetActive(false);
						
					}
				}
				
				// When the boost ends, invulnerability starts from zero, so the character gets a
				// grace period after the speed-up.
				if(isBoosting)
				{
					boostTimer += Time.deltaTime;
					boostBlocker.SetActive(true);
					boostBlockerSprite.fillAmount = (boostDuration - boostTimer) /boostDuration;
					if(boostTimer > boostDuration)
					{
						isInvul = true;
						invulTimer = 0.0f;
						boostTimer = 0.0f;
						isBoosting = false;
						boostBlocker.SetActive(false);
						AudioController.Instance.StopPowerupLoopSFX();
						talroTorAnimController.TalroTorUseBoost(isBoosting);

						if(charController.isGrounded)
						{
							AudioController.Instance.PlaySFX(AudioConstants.RUNNING_LOOP, true);
						}
					}
				}
				
				// Landing clears both fall flags, which allows a fresh jump; the running loop
				// starts only on the frame the action changes to RUN.
				if(charController.isGrounded)
				{
					if(currentCharAction != CharacterActions.RUN)
					{
						AudioController.Instance.PlaySFX(AudioConstants.RUNNING_LOOP, true);
					}
					
					currentCharAction = CharacterActions.RUN;
					isDoubleJumpFall = false;
					isJumpingFall = false;
				}
				else if(isJumping)
				{
					currentCharAction = CharacterActions.JUMP;
				}
				else if(isDoubleJumping)
				{
					currentCharAction = CharacterActions.DOUBLE_JUMP;
				}
				else
				{
					// While protected at the low point, the character counts as running rather
					// than falling, to match being held above groundedLowPoint.
					if(isInvul || isBoosting)
					{
						if(character.transform.localPosition.y <= groundedLowPoint)
						{
							currentCharAction = CharacterActions.RUN;
						}
						else
							currentCharAction = CharacterActions.FALLING;
							
					}
					else
						currentCharAction = CharacterActions.FALLING;
				}
				break;
			case RunnerType.JETPACK:
				break;
			}
			// Score and transition distance do not advance during the tutorial.
			if(!isTutorial)
			{
				gameTimer += Time.deltaTime;
				// Example: actualCoveredDist 350.4 with runMeterConversion 2 gives runScore 701,
				// which switches new pieces to the hard pool.
				runScore = Mathf.RoundToInt(actualCoveredDist * runMeterConversion);
				if(!DataHolder.Instance.isTweakerGame)
					DataHolder.Instance.currentRunScore = runScore;
				
				// This uses platformMoveSpeed times mAmt and is not stopped by a fall death,
				// unlike actualCoveredDist.
				distSinceBGTransition += (platformMoveSpeed * mAmt * runMeterConversion * Time.deltaTime);
				if(distSinceBGTransition > minDistToBGTransition)
					shouldGenerateTransPlatform = true;
				
				scoreText.text = runScore + " m";
			}
			break;
		// Everything stops because the GAME case does not run; PauseGame also freezes the animator
		// and the obstacles.
		case GameStates.PAUSE:
			currentCharAction = CharacterActions.IDLE;
			
			break;
		// After Resume, play restarts only on a tap that does not land on one of the named
		// buttons, so pressing Resume does not also unpause.
		case GameStates.PAUSE_WAIT_TAP:
			if(Input.GetMouseButtonDown(0))
			{
				Ray pWTCRay = gameCam.ScreenPointToRay(Input.mousePosition);	
				RaycastHit[] pWTCHits = Physics.RaycastAll(pWTCRay);
				
				
				bool pWTCcanUseControls = true;
				
				foreach(RaycastHit hit in pWTCHits)
				{
					if(hit.collider.name == "BoostButton" || hit.collider.name == "ShieldButton" || hit.collider.name == "PauseGame" || hit.collider.name == "Resume")
						pWTCcanUseControls = false;
				}
				
				if(pWTCcanUseControls == true)
				{
					currentState = GameStates.GAME;				
					pauseWaitTapLabelGroup.SetActive(false);
				}
			}
			break;
			
		// END lets the body fall until its local y is no longer above -11000.
		case GameStates.END:
			currentJumpSpeed -= (charJumpDeceleration * Time.deltaTime);
			
			if(currentJumpSpeed <= maxCharFallSpeed)
				currentJumpSpeed = maxCharFallSpeed;
			
			float signalPosOnly = currentJumpSpeed * Time.deltaTime; 
			if(signalPosOnly > 0)
				print ("supposed new movement: " + signalPosOnly);
			
			// Forced negative so a positive maxCharFallSpeed would still move the body downward.
			float fallStep = maxCharFallSpeed* Time.deltaTime;
			if(fallStep > 0)
				fallStep *= -1f;
			
			
			// A fall death drops by a frame-rate-scaled step; a hit drops by maxCharFallSpeed
			// every frame without deltaTime scaling.
			if(isFallingDead)
			{
				if(charController.transform.localPosition.y > -11000f)
					charController.Move(new Vector3(0f, fallStep, 0f));
			}
			else //char hit obstacle, then the char falls till the fall camera thang then it dies
			{
				if(charController.transform.localPosition.y > -11000f)
				{
					charController.Move(new Vector3(0f, maxCharFallSpeed, 0f));
				}
			}
		
			break;
			
		// Waits for a tap to start the countdown, with the character idle and not falling.
		case GameStates.FROM_DEATH:
			currentCharAction = CharacterActions.IDLE;
			isFallingDead = false;
			
			if(Input.GetMouseButtonDown(0))
			{
				currentState = GameStates.COUNTDOWN;
				tutorialPopup.SetActive(false);
			}
			
			break;
		}
		
		if(returnToMainMenu)
		{
			if(currentState == GameStates.END || currentState == GameStates.PAUSE || currentState == GameStates.START)
			{
				returnToMainMenuTimer += Time.deltaTime;
				if(returnToMainMenuTimer > 0.3f)
				{
					Application.LoadLevel("MainMenu");
				}
			}
		}
		
		if(shouldRunAgain)
		{
			if(currentState == GameStates.END || currentState == GameStates.PAUSE)
			{
				runAgainTimer += Time.deltaTime;
				if(runAgainTimer > 0.3f)
				{
					Application.LoadLevel("GroundRunner");
				}
			}
		}
		
		// A level-up flag that changes from its baseline during play is recorded and refreshes the
		// objectives notice and stats row for that index.
		if(currentState == GameStates.GAME && !DataHolder.Instance.isTweakerGame)
		{
			bool[] newCheck = DataHolder.Instance.CheckLevelUp(false, true);
			for(int i = 0; i < 3; i++)
			{
				if(initialCheckArray[i] != newCheck[i])
				{
					initialCheckArray[i] = true;
					print ("initialCheckArray[" + i + "] : " + initialCheckArray[i]);
					if(initialCheckArray[i] == true)
					{
						objectivesManager.NotificationText();
						objectivesManager.SetRunStatsScreen(i);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps GO! visible for one second.
	/// </summary>
	IEnumerator WaitThenHideCountdown()
	{
		yield return new WaitForSeconds(1.0f);
		
		countdownPanel.SetActive(false);
	}
	
	/// <summary>
	/// Metres per unit of scrolled distance, used for the score and the transition distance.
	/// </summary>
	public float runMeterConversion = 1.0f;
	
	/// <summary>
	/// Builds one course and places it flush after the last active platform. Ground runs draw from
	/// the easy or hard pool, with override flags, and insert a transition piece when one is due;
	/// jetpack runs draw sky courses or, after a transition, a forest or desert pool by currentEnv.
	/// </summary>
	public void AddPlatformPiece()
	{
		// No pieces are added before the run starts or after it ends.
		if(currentState == GameStates.START || currentState == GameStates.END)
			return;
		
		if(runType == RunnerType.GROUNDED)
		{
			if(!isTransitionToSky)
			{
				int trans = Random.Range(0, 100);
				CourseInfo selectedCourse = null;
				string theName = "forest";
				CourseInfo[] relPool = null;
				// Example: runScore 700 still uses easy pieces; 701 uses hard ones.
				// forceHardPlatforms then overrides the choice.
				switch(lastGeneratedEnv)
				{
				case CurrentEnvironment.FOREST:
					
					if(runScore <= 700)
						relPool = easyPlatforms;
					else
						relPool = hardPlatforms;
					
					theName = "forest";
					break;
				case CurrentEnvironment.DESERT:
					
					if(runScore <= 700)
						relPool = easyPlatforms;
					else
						relPool = hardPlatforms;
					
					theName = "desert";
					break;
				}
				
				if(forceHardPlatforms)
					relPool = hardPlatforms;
				
				if(trans < 101)
				{
					// Later assignments win: random pick, then the forced index, then safeMarker,
					// then the tutorial, then the tweaker's safePlatforms[1].
					if(DataHolder.Instance.isTweakerGame)
						selectedCourse = availableBasicPlatforms[Random.Range(0, availableBasicPlatforms.Length)];
					else
						selectedCourse = relPool[Random.Range(0, relPool.Length)];
					if(forcedGeneratedPlatform >= 0)
						selectedCourse = relPool[forcedGeneratedPlatform];
					
					if(safeMarker)
					{
						selectedCourse = safePlatforms[0];
						
					}
					
					if(isTutorial == true)
						selectedCourse = safePlatforms[0];
					
					if(DataHolder.Instance.isTweakerGame)
						selectedCourse = safePlatforms[1];
				}
				else
				{
					selectedCourse = transitionPlatforms[0];
					isTransitionToSky = true;
				}
				
				// A due transition replaces whatever was picked, flips lastGeneratedEnv and
				// restarts the distance count; theName is set to the environment being entered, so
				// the piece carries that label.
				if(shouldGenerateTransPlatform)
				{
					selectedCourse = transitionPlatforms[2];
					shouldGenerateTransPlatform = false;
					switch(lastGeneratedEnv)
					{
					case CurrentEnvironment.FOREST:
						theName = "desert";
						break;
					case CurrentEnvironment.DESERT:
						theName  = "forest";
						break;
					}
					lastGeneratedEnv = (lastGeneratedEnv == CurrentEnvironment.FOREST) ? CurrentEnvironment.DESERT : CurrentEnvironment.FOREST;
					distSinceBGTransition = 0f;
				}
				
				// The box roll, obstacle points and tile sprites are set on the new instance,
				// never on the pool's prefab.
				GameObject ng = Instantiate(selectedCourse.gameObject);
				CourseInfo thisCourse = ng.GetComponent<CourseInfo>();
				GenerateMysteryBox(thisCourse);
				thisCourse.UpdateObstaclePoints(this);
				thisCourse.UpdatePlatformPieceSprites();
				
				// Unity names instances like "Course(Clone)"; this turns that into
				// "Course(forest)" or "Course(desert)".
				ng.name = ng.name.Replace("Clone", theName); //for obstacle generation
				//settings its parent
				ng.transform.parent = platformParent;
				ng.transform.localScale = new Vector3(1f, 1f, 1f);
				//here will have the spacing for the new course.. ^^
				float newPos = Random.Range(0,0);
				// The first piece goes at a fixed x. Later pieces start at the last piece's x plus
				// its courseWidth, so ground courses join with no gap.
				if(isFirstRun)
				{ 
					ng.transform.localPosition = new Vector3(1750.079f, platformYPos, platformSpawnPoint.localPosition.z);
				}
				else
				{
					GameObject platLast = activePlatforms[activePlatforms.Count - 1];
					CourseInfo platLastInfo = platLast.GetComponent<CourseInfo>();
					
					float relXPos = platLast.transform.localPosition.x + platLastInfo.courseWidth;
					ng.transform.localPosition = new Vector3(relXPos + newPos, platformYPos, platformSpawnPoint.localPosition.z);
				}
				
				activePlatforms.Add(ng);
				isFirstRun = false;
			}
			else
			{
				// On the sky path, no mystery box is rolled and the name is not relabelled.
				CourseInfo selectedCourse = availableSkyCourses[Random.Range(0, availableSkyCourses.Length)];
				GameObject ng = Instantiate(selectedCourse.gameObject);
				CourseInfo thisCourse = ng.GetComponent<CourseInfo>();
				thisCourse.UpdateObstaclePoints(this);
				
				thisCourse.UpdatePlatformPieceSprites();
				
				//settings its parent
				ng.transform.parent = platformParent;
				ng.transform.localScale = new Vector3(1f, 1f, 1f);
				//here will have the spacing for the new course.. ^^
				float newPos = Random.Range(200,300);
				// Sky pieces sit 200 to 299 units past the previous piece's right edge, because
				// the integer Random.Range excludes 300.
				if(isFirstRun)
				{ 
					ng.transform.localPosition = new Vector3(1000f, platformYPos, platformSpawnPoint.localPosition.z);
				}
				else
				{
					GameObject platLast = activePlatforms[activePlatforms.Count - 1];
					CourseInfo platLastInfo = platLast.GetComponent<CourseInfo>();
					
					float relXPos = platLast.transform.localPosition.x + platLastInfo.courseWidth;
					ng.transform.localPosition = new Vector3(relXPos + newPos, platformYPos, platformSpawnPoint.localPosition.z);
				}
				
				activePlatforms.Add(ng);
				isFirstRun = false;
			}
		}

		
		// Jetpack pieces get no obstacle-point or sprite update here; they use the same 200 to 299
		// gap.
		if(runType == RunnerType.JETPACK)
		{
			if(!isTransitionToGround)
			{
				int trans = Random.Range(0, 100);
				CourseInfo selectedCourse = null;
				
				if(trans < 101)
				{
					selectedCourse = availableSkyCourses[Random.Range(0, availableSkyCourses.Length)];
				}
				else
				{
					selectedCourse = transitionPlatforms[1]; //the only sky train
					isTransitionToGround = true;
				}
				
				
				GameObject ng = Instantiate(selectedCourse.gameObject);
				//settings its parent
				ng.transform.parent = platformParent;
				ng.transform.localScale = new Vector3(1f, 1f, 1f);
				//here will have the spacing for the new course.. ^^
				float newPos = Random.Range(200,300);
				if(isFirstRun)
				{ 
					ng.transform.localPosition = new Vector3(1000f, platformYPos, platformSpawnPoint.localPosition.z);
				}
				else
				{
					GameObject platLast = activePlatforms[activePlatforms.Count - 1];
					CourseInfo platLastInfo = platLast.GetComponent<CourseInfo>();
					
					float relXPos = platLast.transform.localPosition.x + platLastInfo.courseWidth;
					ng.transform.localPosition = new Vector3(relXPos + newPos, platformYPos, platformSpawnPoint.localPosition.z);
				}
				
				activePlatforms.Add(ng);
				isFirstRun = false;
			}else
			{
				// Returning to ground uses currentEnv, not lastGeneratedEnv, to pick forest or
				// desert pieces.
				CourseInfo[] randPool = null;
				switch(currentEnv)
				{
				case CurrentEnvironment.FOREST:
					randPool = availableForestPlatforms;
					break;
				case CurrentEnvironment.DESERT:
					randPool = availableDesertPlatforms;
					break;
					
				}
				
				CourseInfo selectedCourse = randPool[Random.Range(0, randPool.Length)];
				
				GameObject ng = Instantiate(selectedCourse.gameObject);
				//settings its parent
				ng.transform.parent = platformParent;
				ng.transform.localScale = new Vector3(1f, 1f, 1f);
				//here will have the spacing for the new course.. ^^
				float newPos = Random.Range(200,300);
				if(isFirstRun)
				{ 
					ng.transform.localPosition = new Vector3(1000f, platformYPos, platformSpawnPoint.localPosition.z);
				}
				else
				{
					GameObject platLast = activePlatforms[activePlatforms.Count - 1];
					CourseInfo platLastInfo = platLast.GetComponent<CourseInfo>();
					
					float relXPos = platLast.transform.localPosition.x + platLastInfo.courseWidth;
					ng.transform.localPosition = new Vector3(relXPos + newPos, platformYPos, platformSpawnPoint.localPosition.z);
				}
				
				activePlatforms.Add(ng);
				isFirstRun = false;
			}
		}
	}
	
	
	/// <summary>
	/// Changing runType clears the transition flag, so the new mode starts with its normal pool.
	/// </summary>
	public void SwitchToJetpack()
	{
		runType = RunnerType.JETPACK;
		isTransitionToSky = false;
	}
	public void SwitchToGround()
	{
		runType = RunnerType.GROUNDED;
		isTransitionToGround = false;
	}
	
	public bool IsCharInvul()
	{
		return isInvul;
	}
	
	public bool IsCharBoosting()
	{
		return isBoosting;
	}
	
	public bool GetIsDoubleJumping()
	{
		return isDoubleJumping;
	}
	
	public bool IsShielding()
	{
		return isShielding;
	}
	
	/// <summary>
	/// Handles the first death call only; later calls while in END do nothing. Colliders a fall
	/// death disabled are switched back on, airborne flags and speed are cleared, and the revive
	/// popup shows the gem count and the current cost.
	/// </summary>
	public void EndGame (int deathType)
	{
		if(currentState != GameStates.END)
		{	
			int randomHit = Random.Range(AudioConstants.NEGATIVE_START, (AudioConstants.NEGATIVE_END + 1));
			AudioController.Instance.PlayVoiceOver(randomHit, 1);
			EnablePlatformColliders();
			isJumpingFall = false;
			isDoubleJumpFall = false;
			isJumping = false;
			isDoubleJumping = false;
			currentJumpSpeed = 0.0f;
			currentState = GameStates.END;
			endgamePopup.SetActive(true);
			EndPopUpAnimController.SetBool("showEndPopUp", true);
			pauseGame.SetActive(false);
			if(!DataHolder.Instance.isTweakerGame)
				gemCountLabel.text = DataHolder.Instance.playerCurrentGems + string.Empty;

			reviveValueLabel.text = currentReviveCost.ToString();
			
			// Death type 1 disables the obstacle-point revive height; every other type disables
			// the fall-zone continue point, so ContinueRun uses the matching one.
			if(deathType == 1)
			{
				currentCharAction = CharacterActions.DEAD;
				obsPoint = -1000f;
			}
			else
			{
				currentCharAction = CharacterActions.HIT;
				fallZoneIdx = -1;
			}

			isFallingDead = false;
			}
	}
	
	/// <summary>
	/// Closes the run. With a mystery box, only the reward popup shows and OpenMysteryBox carries
	/// on; otherwise stats, medal and level-up are shown and the coins are sent. The tweaker goes
	/// straight back to MainMenu.
	/// </summary>
	public void EndLevel ()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		 
			if( !DataHolder.Instance.isTweakerGame)
			{
				if(didGetMysteryBox)
				{
					rewardPopup.gameObject.SetActive(true);
					
					if(Application.platform == RuntimePlatform.Android)
					{
						GoogleAnalyticsV4.instance.LogScreen("Got Mystery Box");
						GoogleAnalyticsV4.instance.DispatchHits();
					}
				}
				else
				{
					// The loading overlay stays up until UpdateResult sees the resource update
					// confirmed.
					loadingObject.SetActive(true);
					runDistLabel.text = DataHolder.Instance.currentRunScore + " M";
					coinsCollectedLabel.text = DataHolder.Instance.currentRunCoins.ToString();
					
					EndPopUpAnimController.SetBool("showEndPopUp", false);
					endgamePopup.SetActive(false);
					endStatsPopup.SetActive(true);
					
					
					objectivesManager.FindGameObjects();
					
					// Entry 3 of the level-up check reports whether the level changed.
					didChangeLevel = DataHolder.Instance.CheckLevelUp(true, false)[3];
					
		
		
					// This comes before the highscore check below, which reads the highscore after
					// this call.
					DataHolder.Instance.UpdateEndGameValues();
					
					objectivesManager.SetRunStatsScreen();
					
					
					if(DataHolder.Instance.playerLocalHighscore > bestDistanceAtStart)
					{
						medal.SetActive(true);
					}
					
					playerBestDistanceEnd.text = DataHolder.Instance.playerLocalHighscore.ToString() + " M";
					// On a level-up, the run's coins and the reward coins are sent together with
					// the reward gems; otherwise only the run's coins, with zero gems, and the
					// stats panel animates in at once.
					if(didChangeLevel)
					{
						Debug.Log("didChangeLevel");
						
						AudioController.Instance.PlayViaBasicSFX(AudioConstants.LEVELUP_GEM_SFX);
						
						levelupRewardPanel.SetActive(true);
						rewardedGems.text = DataHolder.Instance.rewardGems.ToString();
						
						rewardedCoins.text = DataHolder.Instance.rewardCoins.ToString();
						//UPDATERESOURCESCOUNT(userid, gems, coins)
						DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", DataHolder.Instance.rewardGems.ToString(), (DataHolder.Instance.currentRunCoins + DataHolder.Instance.rewardCoins).ToString());
					}
					else
					{
						DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "0", DataHolder.Instance.currentRunCoins.ToString());
						endStatsAnimController.SetBool("showEndStat", true);
					}
					
					// Runs after every label and request above has read the run values.
					DataHolder.Instance.ResetSingleRunData();
				}
			}
			else
			{
				Application.LoadLevel("MainMenu");
			}
	}
	
	/// <summary>
	/// Asks the server for a prize; the answer arrives in UpdateResult.
	/// </summary>
	public void OpenMysteryBox()//handle coins or gems too
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS, false);
		
		loadingObject.SetActive(true);
		rewardPopup.gameObject.SetActive(false);
		endgamePopup.SetActive(false);
		
		DBConnector.Instance.CallJSP("FETCHPRIZE", string.Empty, string.Empty, string.Empty);
	}
	
	/// <summary>
	/// Shows the end stats after the reward panel closes, the same way EndLevel's path without a
	/// box does.
	/// </summary>
	public void RewardOkayButtonPressed()
	{
		loadingObject.SetActive(true);
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		rewardScreenPanel.SetBool("showRewardPanel", false);
		rewardScreenPanel.gameObject.SetActive(false);
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		
		runDistLabel.text = DataHolder.Instance.currentRunScore.ToString();
		coinsCollectedLabel.text = DataHolder.Instance.currentRunCoins.ToString();
		
		endgamePopup.SetActive(false);
		endStatsPopup.SetActive(true);
		
		objectivesManager.FindGameObjects();
		
		didChangeLevel = DataHolder.Instance.CheckLevelUp(true, false)[3];
		
		
		DataHolder.Instance.UpdateEndGameValues();
		
		if(DataHolder.Instance.playerLocalHighscore > bestDistanceAtStart)
			{
				medal.SetActive(true);
			}
			
			playerBestDistanceEnd.text = DataHolder.Instance.playerLocalHighscore.ToString() + " M";
		
		objectivesManager.SetRunStatsScreen();
		
		if(didChangeLevel)
		{
			AudioController.Instance.PlayViaBasicSFX(AudioConstants.LEVELUP_GEM_SFX);
			levelupRewardPanel.SetActive(true);
			rewardedGems.text = DataHolder.Instance.rewardGems.ToString();
			rewardedCoins.text = DataHolder.Instance.rewardCoins.ToString();
			DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", DataHolder.Instance.rewardGems.ToString(), (DataHolder.Instance.currentRunCoins + DataHolder.Instance.rewardCoins).ToString());
		}
		else
		{
			DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "0", DataHolder.Instance.currentRunCoins.ToString());
			endStatsAnimController.SetBool("showEndStat", true);
		}
		

		DataHolder.Instance.ResetSingleRunData();
	} 
	
	/// <summary>
	/// Returns from the level-up reward panel to the stats panel.
	/// </summary>
	public void CloseLevelupRewardPanel()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS, false);
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		levelupRewardPanel.SetActive(false);
		endStatsPopup.SetActive(true);
		endStatsAnimController.SetBool("showEndStat", true);
	}
	
	/// <summary>
	/// DBConnector result handler. A confirmed resource update only hides the loading overlay and
	/// resumes a revive waiting in DEATH_WAIT_SERVER. Any other result is a prize answer: a local
	/// roll for prize codes "1" and "0" or after a connection error with a box, and a server check
	/// for any other code.
	/// </summary>
	public void UpdateResult()
	{
		endgamePopup.SetActive(false);
		
			if(DBConnector.Instance.dataBank.userData.updateResourceCount)
			{
				loadingObject.SetActive(false);
				
				if(currentState == GameStates.DEATH_WAIT_SERVER)
					currentState = GameStates.COUNTDOWN;
			}
			else
		{
			rewardPopup.gameObject.SetActive(false);
			rewardScreenPanel.gameObject.SetActive(true);
			rewardScreenPanel.SetBool("showRewardPanel", true);
			Debug.Log ("prize roll: " + DBConnector.Instance.dataBank.userData.prizeInfo);
			if(DBConnector.Instance.dataBank.userData.prizeInfo == "1" || DBConnector.Instance.dataBank.userData.prizeInfo == "0" || (didGetMysteryBox && errorConnectingJSP))
			{
				Debug.Log("----------Im Here---------");
				// The integer roll is 0 to 99, so each branch's chance is its width: 35% for 150
				// coins, 5% for 500 coins, 25% for 1 gem, 12% for 2, 10% for 3, 8% for 4 and 5%
				// for 5 gems.
				int randomRoll = Random.Range(0,100);
				
				if(randomRoll >= 0 && randomRoll < 35) //coins
				{
					DataHolder.Instance.AddCoins(150);
					
					rewardIconSprite.spriteName = "coins";
					rewardTopBigLabel.text = "x150 COINS";
					
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "0", "150");
				}
				else if(randomRoll >= 35 && randomRoll < 40) //coins
				{
					DataHolder.Instance.AddCoins(500);
					
					rewardIconSprite.spriteName = "coins";
					rewardTopBigLabel.text = "x500 COINS";
					//UPDATERESOURCESCOUNT(userid, gems, coins)
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "0", "500");
				}else if(randomRoll >= 40 && randomRoll < 65) //gems
				{
					DataHolder.Instance.AddGem(1);
					
					rewardIconSprite.spriteName = "gemBag";
					rewardTopBigLabel.text = "x1 GEM";
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "1", "0");
				}
				else if(randomRoll >= 65 && randomRoll < 77) //gems
				{
					DataHolder.Instance.AddGem(2);
					
					rewardIconSprite.spriteName = "gemBag";
					rewardTopBigLabel.text = "x2 GEMS";
					//UPDATERESOURCESCOUNT(userid, gems, coins)
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "2", "0");
				}else if(randomRoll >= 77 && randomRoll < 87) //gems
				{
					DataHolder.Instance.AddGem(3);
					
					rewardIconSprite.spriteName = "gemBag";
					rewardTopBigLabel.text = "x3 GEMS";
					//UPDATERESOURCESCOUNT(userid, gems, coins)
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "3", "0");
				}else if(randomRoll >= 87 && randomRoll < 95) //gems
				{
					DataHolder.Instance.AddGem(4);
					
					rewardIconSprite.spriteName = "gemBag";
					rewardTopBigLabel.text = "x4 GEMS";
					//UPDATERESOURCESCOUNT(userid, gems, coins)
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "4", "0");
				}else //gems
				{
					DataHolder.Instance.AddGem(5);
					
					rewardIconSprite.spriteName = "gemBag";
					rewardTopBigLabel.text = "x5 GEMS";
					//UPDATERESOURCESCOUNT(userid, gems, coins)
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "5", "0");
				}
				// The local-prize layout moves the icon and labels and hides the bottom line,
				// which the special reward layout uses.
				rewardIconSprite.gameObject.transform.localPosition = new Vector3(rewardIconSprite.gameObject.transform.localPosition.x, -95f, rewardIconSprite.gameObject.transform.localPosition.z);
				rewardTopBigLabel.gameObject.transform.localPosition = new Vector3(rewardTopBigLabel.gameObject.transform.localPosition.x, 95f, rewardTopBigLabel.gameObject.transform.localPosition.z);
				rewardTopLabel.gameObject.transform.localPosition = new Vector3(rewardTopLabel.gameObject.transform.localPosition.x, 175f, rewardTopLabel.gameObject.transform.localPosition.z);
				rewardTopLabel.text = "You have won";
				rewardBottomLabel.enabled = false;
				
			}
			else
			{
				CallTelcoCheckRoutine();
			}
			AudioController.Instance.PlayViaBasicSFX(AudioConstants.STARS_SPREAD); //STAR SPREAD
			// Cleared so the same box cannot be claimed twice.
			didGetMysteryBox = false;
		}
	}
	
	void CallTelcoCheckRoutine()
	{
		StartCoroutine("CallTelcoCheck");
	}
	
	/// <summary>
	/// Posts a form to telcoCheckURL that includes the mobile number stored in PlayerPrefs, then
	/// fills the reward panel from the answer.
	/// </summary>
	IEnumerator CallTelcoCheck()
	{
		string response = string.Empty;
		
		
		WWWForm form = new WWWForm();
		form.AddField("u", telcoCheckUser);
		form.AddField("pw", telcoCheckPass);
		form.AddField("n", PlayerPrefs.GetString("UserMobileNumber"));
		
		
		
		WWW callUrl = new WWW( telcoCheckURL, form);
		
		yield return callUrl;
		
		if(callUrl.isDone)
		{
			// When the request fails, the player gets the 150-coin prize, granted both locally and
			// on the server.
			if (!string.IsNullOrEmpty(callUrl.error)){
				//in case of error (www object has exception) process error message
				
					DataHolder.Instance.AddCoins(150);
					rewardIconSprite.spriteName = "coins";
					rewardTopBigLabel.text = "x150 COINS";
					
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "2", "0", "150");
				
				
			}else{
				// On success, the bottom text is chosen by which keyword the trimmed response
				// contains, and for one keyword also by the prize code.
				response = callUrl.text.Trim();
				
				Debug.Log("RESPONSE: " + response);
				
				loadingObject.SetActive(false);
				rewardIconSprite.spriteName = "mysteryBox";
				rewardTopLabel.text = "You have won a";
				rewardTopBigLabel.text = "SPECIAL REWARD";
				rewardBottomLabel.enabled = true;
				if(response.Contains("globe"))
				{
					string prize = DBConnector.Instance.dataBank.userData.prizeInfo.ToLower();
					if(prize == "p10" || prize == "p20")
					{
						rewardBottomLabel.text = "You got a prize! Please expect it within 48 hours. Help? Call (02)5550100, Mondays to Fridays, 9 am to 6 pm.";
					}else{
						rewardBottomLabel.text = "You got a prize. Please expect a call from customer service within 48 hours. Help? Call (02)5550100.";
					}
				}else if(response.Contains("smart"))
				{
					rewardBottomLabel.text = "You will receive a message regarding your special prize.";
				}
		}
		
		}
		StopCoroutine("CallTelcoCheck");
	}
	
	
	/// <summary>
	/// Called on a lost connection. On Android, when a box is being claimed at the end of a run, it
	/// falls back to UpdateResult, which then rolls a local prize. In any other case it shows a
	/// dialog whose close returns to MainMenu.
	/// </summary>
	public void fnReceiveErrorMessage(){
		Debug.Log ("fnReceiveErrorMessage");
		errorConnectingJSP = true;
		if(Application.platform == RuntimePlatform.Android)
		{
			if(!didGetMysteryBox || currentState != GameStates.END)
			{
				AndroidMessage errorMessage = AndroidMessage.Create("Connection Lost", "Please check your internet connection or try again later.("+ DBConnector.Instance.dataBank.userData.errorCode + ")");
				errorMessage.OnComplete += onMessageClose;
			}
			else
			{
				UpdateResult();
			}
			
		}
	}
	
	/// <summary>
	/// Called from Update after loading has lasted more than 30 s; on Android it opens a single
	/// dialog, and closing it returns to MainMenu.
	/// </summary>
	void fnSessionTimeout()
	{
		Debug.Log ("SESSION TIMEOUT");
		
		if(Application.platform == RuntimePlatform.Android && !isInSessionTimeout)
		{
			isInSessionTimeout = true;
			
		AndroidMessage errorMessage = AndroidMessage.Create("Session Timeout", "Please check your internet connection or try again later.");
		errorMessage.OnComplete += onMessageClose;
		}
	}
	
	private void onMessageClose() {
        Debug.Log ("Message was just closed");
        
        Application.LoadLevel("MainMenu");
    }
	
	/// <summary>
	/// Reloads the current runner scene, or the tweaker scene for a tweaker game.
	/// </summary>
	public void ResetLevel ()
	{
		if(!DataHolder.Instance.isTweakerGame)
			Application.LoadLevel("GroundRunner");
		else
		{
			Application.LoadLevel("Tweaker");
		}
	}
	
	
	/// <summary>
	/// Paid revive. It takes the gems locally and on the server, and waits in DEATH_WAIT_SERVER
	/// until UpdateResult starts the countdown. The character is placed back and given
	/// invulnerability, and the speed ramp starts again.
	/// </summary>
	public void ContinueRun ()
	{
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		if(!DataHolder.Instance.isTweakerGame)
		{
			// Example: the first revive costs 1 gem and the second costs 2; with fewer gems than
			// the cost, only the not-enough popup shows.
			if(DataHolder.Instance.playerCurrentGems >= currentReviveCost)
			{
				DataHolder.Instance.RemoveGem(currentReviveCost);
				loadingObject.SetActive(true);
				DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "3", currentReviveCost.ToString(), "0");
				Debug.Log("Done Sending");
				currentState = GameStates.DEATH_WAIT_SERVER;
				invulTimer = 0.0f;
				isInvul = true;
				endgamePopup.SetActive(false);
				pauseGame.SetActive(true);
				int randomRes = Random.Range(AudioConstants.KAYA_START, (AudioConstants.KAYA_END + 1));
				AudioController.Instance.PlayVoiceOver(randomRes, 2);

				currentCharAction = CharacterActions.IDLE;
				AudioController.Instance.PlaySFX(AudioConstants.RUNNING_LOOP, true);

				//manual force to prevent weird oot of position
				character.transform.localPosition = new Vector3(character.transform.localPosition.x, groundedLowPoint + 0.5f, character.transform.localPosition.z);
				
				// The placement rules run in order and each later match wins: the ground height,
				// then a one-time temporary low point, which is then cleared, then the obstacle
				// height, then the fall zone's continue point.
				if(tempGroundedLowPoint > -10000f)
				{
					character.transform.position = new Vector3(character.transform.position.x, tempGroundedLowPoint + 0.5f, character.transform.position.z);
					tempGroundedLowPoint = -11000;
				}
				
				if(obsPoint > -1000f)
				{
					character.transform.position = new Vector3(character.transform.position.x, obsPoint + (.38f), character.transform.position.z); 
				}
				
				if(fallZoneIdx >= 0)
				{
				charController.transform.position = new Vector3(gapCi.continuePoints[fallZoneIdx].transform.position.x, 
				                                                             gapCi.continuePoints[fallZoneIdx].transform.position.y,
				                                                             gapCi.continuePoints[fallZoneIdx].transform.position.z);
				}
				
				currentReviveCost += 1;
				
				// A revive restarts the speed ramp from 1.
				generalMoveMultiplier = 1.0f;
				if(lastTouchedCourseInfo != null)
				{
					lastTouchedCourseInfo.FlipFlopColliders(false);
				}
			}
			else
			{
				//Show not enough gems
				
				notEnoughGamePopup.SetActive(true);
				
			}
		}
		else
		{
			// The tweaker revives for free and goes straight back to GAME.
			invulTimer = 0.0f;
			isInvul = true;
			endgamePopup.SetActive(false);
			currentState = GameStates.GAME;
			
			
			character.transform.localPosition = new Vector3(character.transform.localPosition.x, groundedLowPoint + 0.5f, character.transform.localPosition.z);
		}
	}
	
	public void CloseNotEnoughPopUp()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		notEnoughGamePopup.SetActive(false);
	}

	public void ShowStorePanel()
	{
		colliderBlocker.SetActive(true);
		storeControllerScript.StorePanel();
		StartCoroutine("HideColliderBlocker");
	}

	#region Balance Tweaker
	/// <summary>
	/// Each slider handler saves its 0 to 1 value in PlayerPrefs and recomputes every tuned value.
	/// </summary>
	public void UpdateJumpDeceleration()
	{
		PlayerPrefs.SetFloat("JumpDeceleration", jumpDecelerationSlider.value);
		UpdateJumpValues();
	}
	
	public void UpdateFallAcceleration()
	{
		PlayerPrefs.SetFloat("FallAcceleration", fallAccelerationSlider.value);
		UpdateJumpValues();
	}
	
	public void UpdateInitJumpSpeed()
	{
		PlayerPrefs.SetFloat("InitJumpSpeed", initJumpSpeedSlider.value);
		UpdateJumpValues();
	}
	
	public void UpdateInitialDoubleJumpSpeed()
	{
		PlayerPrefs.SetFloat("InitDoubleJumpSpeed", initialDoubleJumpSpeedSlider.value);
		UpdateJumpValues();
	}
	
	public void UpdateMaxCharFallSpeed()
	{
		PlayerPrefs.SetFloat("MaxCharFallSpeed", maxCharFallSpeedSlider.value);
		UpdateJumpValues();
	}
	
	/// <summary>
	/// A saved slider value v maps linearly to min + (max - min) * v. With no saved value, the
	/// current field is mapped back onto the slider, so the slider shows the inspector value.
	/// </summary>
	public void UpdateJumpValues()
	{
		if(PlayerPrefs.HasKey("JumpDeceleration"))
		{
			float val = PlayerPrefs.GetFloat("JumpDeceleration");
			jumpDecelerationSlider.value = val;
			// Example: v = 0.5 gives (15 - 8) * 0.5 + 8 = 11.5.
			charJumpDeceleration = (((maxJumpDeceleration - minJumpDeceleration) * val) + (minJumpDeceleration));
		}
		else
		{
			//check if it matches wih the normal
			float val = (charJumpDeceleration - minJumpDeceleration) / (maxJumpDeceleration - minJumpDeceleration);
			jumpDecelerationSlider.value = val;
		}
		
		if(PlayerPrefs.HasKey("FallAcceleration"))
		{
			float val = PlayerPrefs.GetFloat("FallAcceleration");
			fallAccelerationSlider.value = val;
			charFallAcceleration = (((maxFallAcceleration - minFallAcceleration) * val) + (minFallAcceleration));
		}
		else
		{
			//check if it matches wih the normal
			float val = (charFallAcceleration - minFallAcceleration) / (maxFallAcceleration - minFallAcceleration);
			fallAccelerationSlider.value = val;
		}
		
		if(PlayerPrefs.HasKey("InitJumpSpeed"))
		{
			float val = PlayerPrefs.GetFloat("InitJumpSpeed");
			initJumpSpeedSlider.value = val;
			initialJumpSpeed = (((maxInitJumpSpeed - minInitJumpSpeed) * val) + (minInitJumpSpeed));
		}
		else
		{
			//check if it matches wih the normal
			float val = (initialJumpSpeed - minInitJumpSpeed) / (maxInitJumpSpeed - minInitJumpSpeed);
			initJumpSpeedSlider.value = val;
		}
		
		if(PlayerPrefs.HasKey("InitDoubleJumpSpeed"))
		{
			float val = PlayerPrefs.GetFloat("InitDoubleJumpSpeed");
			initialDoubleJumpSpeedSlider.value = val;
			initialDoubleJumpSpeed = (((maxInitDoubleJumpSpeed - minInitDoubleJumpSpeed) * val) + (minInitDoubleJumpSpeed));
			
		}
		else
		{
			//check if it matches wih the normal
			float val = (initialDoubleJumpSpeed - minInitDoubleJumpSpeed) / (maxInitDoubleJumpSpeed - minInitDoubleJumpSpeed);
			initialDoubleJumpSpeedSlider.value = val;
		}
		
		
		if(PlayerPrefs.HasKey("MaxCharFallSpeed"))
		{
			float val = PlayerPrefs.GetFloat("MaxCharFallSpeed");
			maxCharFallSpeedSlider.value = val;
			// Example: v = 1 gives 9 * 1 - 10 = -1, and v = 0 gives -10; the default -1 maps back
			// to slider 1.
			maxCharFallSpeed = (((maxMaxCharFallSpeed - minMaxCharFallSpeed) * val) + (minMaxCharFallSpeed));
		}
		else
		{
			//check if it matches wih the normal
			float val = (maxCharFallSpeed - minMaxCharFallSpeed) / (maxMaxCharFallSpeed - minMaxCharFallSpeed);
			maxCharFallSpeedSlider.value = val;
		}
	}
	#endregion  
	
	#region Coin Management
	/// <summary>
	/// Sets the starting coin total for the run from doneLastLevelCounter: 10 times the counter for
	/// 1 to 4, and 50 for 5 or more; for 0 or less nothing changes. It replaces any earlier total.
	/// </summary>
	public void AddCoinsForEveryRun()
	{
		if(DataHolder.Instance.doneLastLevelCounter == 1)
		{
			currentCoinTotal = 10;
			coinText.text = currentCoinTotal + string.Empty;
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
		}
		else if(DataHolder.Instance.doneLastLevelCounter == 2)
		{
			currentCoinTotal = 20;
			coinText.text = currentCoinTotal + string.Empty;
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
		}
		else if(DataHolder.Instance.doneLastLevelCounter == 3)
		{
			currentCoinTotal = 30;
			coinText.text = currentCoinTotal + string.Empty;
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
		}
		else if(DataHolder.Instance.doneLastLevelCounter == 4)
		{
			currentCoinTotal = 40;
			coinText.text = currentCoinTotal + string.Empty;
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
		}
		else if(DataHolder.Instance.doneLastLevelCounter >= 5)
		{
			currentCoinTotal = 50;
			coinText.text = currentCoinTotal + string.Empty;
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
		}
	}
	
	/// <summary>
	/// Each pickup adds one; the tweaker keeps DataHolder's run coins untouched.
	/// </summary>
	public void AddCoin()
	{
		currentCoinTotal += 1;
		coinText.text = currentCoinTotal + string.Empty;
		if(!DataHolder.Instance.isTweakerGame)
			DataHolder.Instance.currentRunCoins = currentCoinTotal;
	}
	
	/// <summary>
	/// Adds one boost to the stock and refreshes its label.
	/// </summary>
	public void AddBoost()
	{
		DataHolder.Instance.AddBoost(); //add power up here
		if(DataHolder.Instance.boostsCount >= 100)
			boostsCountLabel.text = "99+";
		else
			boostsCountLabel.text = string.Empty + DataHolder.Instance.boostsCount;
		
	}
	
	public void AddShield()
	{
		DataHolder.Instance.AddShield(); //add power up here
		if(DataHolder.Instance.shieldsCount >= 100)
			shieldsCountLabel.text = "99+";
		else
			shieldsCountLabel.text = string.Empty + DataHolder.Instance.shieldsCount;
		
	}

	#endregion
	
	#region PowerUpFeatures
	/// <summary>
	/// A boost needs stock, a running GAME without a fall death, and neither a boost nor a shield
	/// already active. Starting one ends any invulnerability blink and shows every renderer.
	/// </summary>
	public void UseBoost()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		if(DataHolder.Instance.boostsCount > 0 && !isFallingDead && currentState == GameStates.GAME && !isBoosting && !isShielding)
		{
			boostBlocker.SetActive(true);

			AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
			AudioController.Instance.PlayPowerupSFX(AudioConstants.BOOST_SFX);
			isBoosting = true;
			invulTimer = 0.0f;
			isInvul = false;
			for(int i = 0; i < allRenderers.Length; i++)
			{		   
				allRenderers[i].enabled = true;
			}
			talroTorAnimController.TalroTorUseBoost(isBoosting);
			boostTimer = 0.0f;
			DataHolder.Instance.RemoveBoost(); //remove power up here
			DataHolder.Instance.currentRunUseBoost++;
			
			if(DataHolder.Instance.boostsCount >= 100)
				boostsCountLabel.text = "99+";
			else
				boostsCountLabel.text = string.Empty + DataHolder.Instance.boostsCount;
			
		}
	}
	
	/// <summary>
	/// A shield needs stock and GAME with no boost or shield active; like a boost, it ends any
	/// invulnerability and shows every renderer.
	/// </summary>
	public void UseShield()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		if(DataHolder.Instance.shieldsCount > 0 && currentState == GameStates.GAME && !isBoosting && !isShielding)
		{
			AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
			AudioController.Instance.PlayPowerupSFX(AudioConstants.SHIELD_SFX);
			isShielding = true;
			invulTimer = 0.0f;
			isInvul = false;
			for(int i = 0; i < allRenderers.Length; i++)
			{		   
				allRenderers[i].enabled = true;
			}
			shieldTimer = 0.0f;
			DataHolder.Instance.RemoveShield(); //remove power up here
			DataHolder.Instance.currentRunUseShield++;
			
			if(DataHolder.Instance.shieldsCount >= 100)
				shieldsCountLabel.text = "99+";
			else
				shieldsCountLabel.text = string.Empty + DataHolder.Instance.shieldsCount;
			
			shieldFX.SetActive(true);
		}
	}
	#endregion
	
	#region Buttons
	/// <summary>
	/// The confirmation is only shown here; leaving happens through ReturnToMainMenu.
	/// </summary>
	public void ReturnToMainMenuConfirmation()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		returnToMainMenuConfirmation.gameObject.SetActive(true);
		returnToMainMenuConfirmation.SetBool("Confirm", true);
	}
	
	public void CancelConfirmation()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		returnToMainMenuConfirmation.SetBool("Confirm", false);
		returnToMainMenuConfirmation.gameObject.SetActive(false);
	}

	
	
	
	/// <summary>
	/// The scene change waits for Update, which loads MainMenu 0.3 s later once the state is END,
	/// PAUSE or START.
	/// </summary>
	public void ReturnToMainMenu()
	{
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		
		colliderBlocker.SetActive(true);
		
		if(currentState == GameStates.END)
		{
			endStatsAnimController.SetBool("showEndStat", false);
		}
		
		StartCoroutine("HideColliderBlocker");
		returnToMainMenu = true;
		
		DBConnector.Instance.Start();
	}
	
	/// <summary>
	/// Restores normal time scale; Update then reloads the runner scene 0.3 s later in END or
	/// PAUSE.
	/// </summary>
	public void RunAgain()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		endStatsAnimController.SetBool("showEndStat", false);

		Time.timeScale = 1f;
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		shouldRunAgain = true;
		
	}
	
	/// <summary>
	/// Turns off every collider under every active course, so a falling character passes through.
	/// </summary>
	public void DisablePlatformColliders()
	{
		foreach(GameObject curChunk in activePlatforms)
		{
			Collider[] cols = curChunk.GetComponentsInChildren<Collider>();
			foreach(Collider col in cols)
			{
				col.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Turns every collider under the active courses back on; EndGame calls this so a revive has
	/// solid ground again.
	/// </summary>
	public void EnablePlatformColliders()
	{
		foreach(GameObject curChunk in activePlatforms)
		{
			Collider[] cols = curChunk.GetComponentsInChildren<Collider>();
			foreach(Collider col in cols)
			{
				col.enabled = true;
			}
		}
	}
	
	
	/// <summary>
	/// Leaves START: the tutorial goes straight to GAME, a normal run to the countdown. It then
	/// sets the starting coins, the one-time power-up arrows, the power-up buttons, and a one-time
	/// bonus-coin notice.
	/// </summary>
	public void StartGame()
	{
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		if(DataHolder.Instance.showTutorial) //run tutorial
		{
			
			isTutorial = true;
			currentState = GameStates.GAME;
			runinfoAnimController.SetBool("showRuninfo", true);
			
		}
		else //start game
		{
			pauseGame.SetActive(true);
			isTutorial = false;
			currentState = GameStates.COUNTDOWN;
		}
		
		runinfoAnimController.SetBool("showRuninfo", false);
		
		// The run-info panel is destroyed here, so its animator is unusable after this call.
		Destroy(runinfoAnimController.gameObject);
		
		if(missEvvifenBday == true)
		{
			DataHolder.Instance.SetAttire(1);
			baseAvatar.SwitchAvatar(DataHolder.Instance.attireSelected);
		}


		AddCoinsForEveryRun();
		ShieldTutorial();
		BoostTutorial();
		ReEnableBoosts();
		
		// The bonus notice shows once per flag and hides after 2 s.
		if(DataHolder.Instance.isDoneShowingCoinRewardNoti)
		{
			if(DataHolder.Instance.doneLastLevelCounter == 1)
			{
				coinRewardNotification.SetActive(true);
				coinRewardText.text = "You now get 10 bonus gold coins on every run!";
				StartCoroutine("HideCoinRewardPanel");
			}
			else if(DataHolder.Instance.doneLastLevelCounter == 2)
			{
				coinRewardNotification.SetActive(true);
				coinRewardText.text = "You now get 20 bonus gold coins on every run!";
				StartCoroutine("HideCoinRewardPanel");
			}
			else if(DataHolder.Instance.doneLastLevelCounter == 3)
			{
				coinRewardNotification.SetActive(true);
				coinRewardText.text = "You now get 30 bonus gold coins on every run!";
				StartCoroutine("HideCoinRewardPanel");
			}
			else if(DataHolder.Instance.doneLastLevelCounter == 4)
			{
				coinRewardNotification.SetActive(true);
				coinRewardText.text = "You now get 40 bonus gold coins on every run!";
				StartCoroutine("HideCoinRewardPanel");
			}
			else if(DataHolder.Instance.doneLastLevelCounter == 5)
			{
				coinRewardNotification.SetActive(true);
				coinRewardText.text = "You now get 50 bonus gold coins on every run!";
				StartCoroutine("HideCoinRewardPanel");
			}
			
			DataHolder.Instance.isDoneShowingCoinRewardNoti = false;
		}
	}
	
	IEnumerator HideCoinRewardPanel()
	{
		yield return new WaitForSeconds(2f);
		coinRewardNotification.SetActive(false);
	}
	
	/// <summary>
	/// Each ground piece with a box slot has it hidden and gets a 1 in 4 chance to show it (integer
	/// roll 0 to 3 equal to 1). That holds only while no box has appeared yet and runScore is at
	/// least requiredDis, so at most one box appears per scene.
	/// </summary>
	public void GenerateMysteryBox(CourseInfo course)
	{
		if(course.mysteryBox != null)
		{
			course.mysteryBox.SetActive(false);
			
			int rand = Random.Range(0,4);
			if(isDoneGeneratingMysteryBox == false)
			{
				if(rand == 1)
				{
					if(runScore >= requiredDis)
					{
						course.mysteryBox.SetActive(true);
						isDoneGeneratingMysteryBox = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Freezes play by switching state, stopping the character animator and pausing every course's
	/// obstacles; it opens the mission panel with refreshed objectives and mutes looping sounds.
	/// </summary>
	public void PauseGame()
	{
		colliderBlocker.SetActive(true);
		currentState = GameStates.PAUSE;
		
		talrotorAnim.speed = 0;
		foreach(GameObject curChunk in activePlatforms)
		{
			CourseInfo curInfo = curChunk.GetComponent<CourseInfo>();
			curInfo.PauseUnpauseObstacles(true);
		}
		isPaused = true;
		pauseGame.SetActive(false);
		StartCoroutine("HideColliderBlocker");
		missionPausePanel.gameObject.SetActive(true);
		
		objectivesManager.FindGameObjects();
		DataHolder.Instance.CheckLevelUp(false, true);
		objectivesManager.SetRunStatsScreen();
		missionPausePanel.SetBool("showMissionPanel", true);
		AudioController.Instance.EnDisableLoopingSFX(false);

		countdownPanel.SetActive(false);
		// Stops a pending countdown hide so the panel can be handled again after pausing.
		StopCoroutine("WaitThenHideCountdown");
		
	}
	
	/// <summary>
	/// Reverses PauseGame, but goes to PAUSE_WAIT_TAP so the run restarts only on the next tap.
	/// </summary>
	public void Resume()
	{
		colliderBlocker.SetActive(true);
		StartCoroutine("HideColliderBlocker");
		
		isPaused = false;
		talrotorAnim.speed = 1;
		foreach(GameObject curChunk in activePlatforms)
		{
			CourseInfo curInfo = curChunk.GetComponent<CourseInfo>();
			curInfo.PauseUnpauseObstacles(false);
		}
		missionPausePanel.SetBool("showMissionPanel", false);
		pauseGame.SetActive(true);
		currentState = GameStates.PAUSE_WAIT_TAP;
		pauseWaitTapLabelGroup.SetActive(true);
		AudioController.Instance.EnDisableLoopingSFX(true);
		
		if(charController.isGrounded)
		{
			AudioController.Instance.PlaySFX(AudioConstants.RUNNING_LOOP, true);
		}
		
		missionPausePanel.gameObject.SetActive(false);
	}
	
	public void ShowMission()
	{
		missionPausePanel.SetBool("showMissionPanel", true);
	}
	
	public void hideMission()
	{
		missionPausePanel.SetBool("showMissionPanel", false);
	}
	
	public void OnSFXButtonPress()
	{
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		
		DataHolder.Instance.SetSFXSetting(!DataHolder.Instance.sfxSetting);
		
		AudioController.Instance.EnDisableSFX(DataHolder.Instance.sfxSetting);
		
		UpdateSoundIcons();
	}
	
	public void OnBGMButtonPress()
	{
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
		DataHolder.Instance.SetBGMSetting(!DataHolder.Instance.bgmSetting);
		
		AudioController.Instance.EnDisableBGM(DataHolder.Instance.bgmSetting);
		
		UpdateSoundIcons();
	}
	
	/// <summary>
	/// With requirements on, the shield button shows from level 2 and the boost button from level
	/// 4, or earlier if the player owns any or has the matching PlayerPrefs key.
	/// </summary>
	public void ReEnableBoosts()
	{
		if(enforceRequirements)
		{
			if(DataHolder.Instance.playerCurrentLevel >= 2 || DataHolder.Instance.shieldsCount > 0 || PlayerPrefs.HasKey("HasShield"))
			{
				useShieldButton.SetActive(true);
			}
			
			if(DataHolder.Instance.playerCurrentLevel >= 4 || DataHolder.Instance.boostsCount > 0 || PlayerPrefs.HasKey("HasBoost"))
			{
				useBoostButton.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Shows the boost arrow only at exactly level 4 and only while the flag is set, then clears
	/// the flag so it appears once; it hides after 5 s.
	/// </summary>
	public void BoostTutorial()
	{
		if(DataHolder.Instance.showBoostArrow)
		{
			if(DataHolder.Instance.playerCurrentLevel == 4)
			{
				boostArrow.SetActive(true);
				Debug.Log("Im Here");
				StartCoroutine("HideBoostArrow");
				DataHolder.Instance.showBoostArrow = false;
				PlayerPrefs.SetInt("BoostAlreadyShow",1);
			}
		}
	}
	
	/// <summary>
	/// Shows the shield arrow only at exactly level 2, once, for 5 s.
	/// </summary>
	public void ShieldTutorial()
	{
		if(DataHolder.Instance.showShieldArrow)
		{
			if(DataHolder.Instance.playerCurrentLevel == 2)
			{
				shieldArrow.SetActive(true);
				StartCoroutine("HideShieldArrow");
				DataHolder.Instance.showShieldArrow = false;
				PlayerPrefs.SetInt("ShieldAlreadyShow",1);
			}
		}
	}
	
	IEnumerator HideBoostArrow()
	{
		yield return new WaitForSeconds(5.0f);
		boostArrow.SetActive(false);
	}
	
	IEnumerator HideShieldArrow()
	{
		yield return new WaitForSeconds(5.0f);
		shieldArrow.SetActive(false);
	}
	
	/// <summary>
	/// Hides colliderBlocker 0.2 s after a button switches it on.
	/// </summary>
	public IEnumerator HideColliderBlocker()
	{
		yield return new WaitForSeconds(0.2f);
		colliderBlocker.SetActive(false);
	}
	#endregion
	
	#region other functions
	/// <summary>
	/// Sets each on or off icon pair to match the stored sound settings.
	/// </summary>
	void UpdateSoundIcons()
	{
		if(DataHolder.Instance.sfxSetting)
		{
			sfxOnIcon.SetActive(true);
			sfxOffIcon.SetActive(false);
		}
		else
		{
			sfxOnIcon.SetActive(false);
			sfxOffIcon.SetActive(true);
		}
		
		if(DataHolder.Instance.bgmSetting)
		{
			bgmOnIcon.SetActive(true);
			bgmOffIcon.SetActive(false);
		}
		else
		{
			bgmOnIcon.SetActive(false);
			bgmOffIcon.SetActive(true);
		}
	}
	#endregion
	
	
	#region Damn Implementation Fix MEH
	
	public float leftMoveDist = 1.0f;
	/// <summary>
	/// Lets other components mark a fall death.
	/// </summary>
	public void SetFallingDead(bool newVal)
	{
		isFallingDead = newVal;
	}
	
	/// <summary>
	/// A value above -10000 means another component has set a temporary low point; ContinueRun uses
	/// it once and then resets it to -11000.
	/// </summary>
	private float tempGroundedLowPoint = -11000f;
	/// <summary>
	/// Local y where the fall check fires, and the base height for revive placement.
	/// </summary>
	private float groundedLowPoint = -175f;
	
	public void SetTempGroundedLowPoint(float newVal)
	{
		tempGroundedLowPoint = newVal;
	}
	

	/// <summary>
	/// When false, ReEnableBoosts leaves both power-up buttons hidden.
	/// </summary>
	public bool enforceRequirements = true;
	
	
	private bool firstBGMVolChange = true;
	
	private bool firstSFXVolChange = true;
	
	/// <summary>
	/// The countdown label template; "[n]" is replaced with READY! or the step number.
	/// </summary>
	private string baseCountdownText = "[n]";
	

	#region Collider Blockers
	/// <summary>
	/// colliderBlocker is switched on by button handlers and off again 0.2 s later;
	/// pauseWaitTapLabelGroup is shown during PAUSE_WAIT_TAP.
	/// </summary>
	public GameObject colliderBlocker;
	public GameObject pauseWaitTapLabelGroup;
	#endregion
	

	#endregion
	
	public void Print(string str)
	{
		print(str);
	}

	/// <summary>
	/// Pauses automatically when the app goes to the background during play.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(currentState == GameStates.GAME)
			{
					PauseGame();		
			}
		}
	}
	
}
