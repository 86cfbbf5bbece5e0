/*
 * Drives the main menu scene: the sign-up and subscription flow that talks to the server, the
 * two-page tutorial, sound settings, debug resource buttons and loading the game scene. Start
 * hides every panel, and Update waits until DataHolder reports that its start is done. It then
 * runs a one-time setup that applies saved audio, may play the intro movie and calls
 * RegisterPanel, which builds the store and either opens registration or asks the server to verify
 * the subscription. Start makes this object DBConnector's receiver. UpdateResult then branches on
 * flags in DBConnector's shared user data and on curRegState, so each request sender sets
 * curRegState before calling CallJSP. Menu buttons share currentMenuState: an opener sets BUSY and
 * its close handler sets IDLE again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour {
    public Objectives objectivesManager;

    // Panels
    public GameObject mainMenuPanel;
    public GameObject cinematicBlocker;
	public GameObject soundOption;
	public GameObject storeContainer;
	public GameObject loadingGameObject;
	public GameObject tutorialPanel;
    public UISprite tutorialImage;
    public UISprite circle10;
    public UISprite circle11;
    public GameObject right;
    public GameObject left;

    public string gameNameScene;
    public UIToggle showTutCheckbox;
    public UILabel levelDisplayText;

    /// <summary>
    /// Latches the one-time setup in Update so it runs on the first frame DataHolder.isStartDone is
    /// true and never again while this scene is loaded.
    /// </summary>
    private bool doneDataLoaded;
    
    // Registration Panel
    public DBConnector dbConnector;
    public GameObject regMINPanel;
    public Animator registrationAnimator;

    public UIInput regInputField;
    public UILabel regMINErrorLabel;

    // Code Verification Panel
    public GameObject codeVerificationPanel;
    public Animator codeVerificationAnim;

    public UIToggle codeVerToggle;
    public UIInput codeVerInputField;
    public UILabel codeVerErrorLabel;

    // In Sufficient Load
    public GameObject insufficientPanel;

    // Subscription Panel
    public GameObject subscriptionPanel;

    // Promo Code Subs Panel
    public GameObject subscriptionWithButtonPanel;
    public GameObject globeElements;
    public GameObject smartElements;
    public GameObject subscriptionOkayButton;
    public UILabel popUpHeaderLabel;
    public UILabel popUpContentLabel;

    // Rewarded Gems Panel
    public GameObject rewardedGemPanel;
    public UILabel rewardString;
    
    // Buttons
    public GameObject facebookLogoSprite;
	public GameObject connectToFacebookButton;
	public GameObject okayButton;

    public GameObject verSubmitButton;
    public GameObject verOkayButton;
    public GameObject verBackButton;
    public GameObject verResendButton;

    public GameObject sfxOnIcon;
	public GameObject sfxOffIcon;

	public GameObject bgmOnIcon;
	public GameObject bgmOffIcon;

    public GoogleAnalyticsV4 googleAnalytics;

    public Sprite[] loadingAnimSprite;
    /// <summary>
    /// The registration step that the next server reply belongs to. UpdateResult reads it to pick a
    /// branch, and several handlers change it right before sending a request.
    /// </summary>
    private RegistrationState curRegState;

    // Error Notifications
    public GameObject errorNotifPopup;
    public UILabel errorNotifLabel;

    [HideInInspector]
    public bool isDoneLoadingTrivia;

    private bool hideOption;
    private float hideOptionTimer;
    /// <summary>
    /// These three are first assigned in RegisterPanel. Handlers that read storeControllerScript
    /// can only work after Update's data-loaded step has run.
    /// </summary>
    private GameObject storeContainerprefab;
    private GameObject storePanel;
    private StoreController storeControllerScript;

    /// <summary>
    /// Counts the seconds the loading indicator has stayed visible without a break; Update sets it
    /// back to zero on any frame the indicator is hidden.
    /// </summary>
    private float timeLeft;
    /// <summary>
    /// Once set, it stops fnSessionTimeout from creating another dialog on each later frame.
    /// Nothing in this class clears it, but reloading the scene creates a fresh instance.
    /// </summary>
    private bool isInSessionTimeout;

	/// <summary>
	/// The value decides how UpdateResult reads a server reply, on both the success branch and the
	/// failure branch.
	/// </summary>
	public enum RegistrationState
	{
		REGISTER_MIN,					// user as to input their mobile number
		VERIFY_CODE,					// user has to input verification code sent
        VERIFY_SUBSCRIPTION,            // user has successfully verified the code. verify if subscription expired
		LOGIN_FB,						// user is logged in via FB. Using FB login
        REGISTRATION_DONE,               // character has been written
        AUTO_SUBSCRIBE                  // Auto Subscribe
    }

    private bool isInGame = false;

    // Quit
    public GameObject quitModal;

    // Colliders Blocker
    public GameObject colliderBlocker;

    /// <summary>
    /// IDLE lets menu buttons open a panel. BUSY makes them return early until CloseTutorial or
    /// CloseShopCalled sets IDLE again.
    /// </summary>
    public enum MainMenuState
    {
        IDLE,
        BUSY
    }

    public MainMenuState currentMenuState;

    public UIInput promoCodeInput;
    [HideInInspector]
    public string telcoCheckURL = "https://203.0.113.10/services/app01/telcocheck/input";
    /// <summary>
    /// These two are sent as the u and pw form fields by CallTelcoCheck.
    /// </summary>
    private string telcoCheckUser = "TELCO_CHECK_USER";
    private string telcoCheckPass = "TELCO_CHECK_PASSWORD";

    [HideInInspector]
    public string promoCodeUrl = "https://203.0.113.11/services/tropa/game/TropaGameController";
    public GameObject autoSubSuccessHud;
    public UILabel subsErrorLabel;
    private bool fromAutoSubs = false;
    public GameObject promoSuccessHud;

    bool tempHack = false;

    /// <summary>
    /// Only the registration panel is left active here. The main menu, sound options and store
    /// appear later, when Update's data-loaded step calls RegisterPanel.
    /// </summary>
    private void Start()
    {
        print("MainController");
        isInSessionTimeout = false;
        mainMenuPanel.SetActive(false);
        soundOption.SetActive(false);
		tutorialPanel.SetActive(false);
		
		// registration panels
        regMINPanel.SetActive(true);
        
        objectivesManager.FindGameObjects();

        regMINErrorLabel.enabled = false;
        loadingGameObject.SetActive(false);

        // Quit Modal
        quitModal.SetActive(false);

        // Collider blocker
        colliderBlocker.SetActive(false);

        // Gem bonus
        rewardedGemPanel.SetActive(false);

        // This is set in Start, before any CallJSP in this class can run, because every request is
        // sent later from Update or from a button handler.
        DBConnector.Instance.receiver = gameObject;

        currentMenuState = MainMenuState.IDLE;
    }
    
    /// <summary>
    /// Only logs that it was called.
    /// </summary>
    void LoginCallback(FBResult result)
    {
        print("LoginCallback");
    }
    
    void Update()
    {
        // Keyboard shortcuts: Q and W set attire 0 and 1, and A deletes every saved PlayerPrefs
        // key.
        if (Input.GetKeyUp(KeyCode.Q))
        {
            DataHolder.Instance.SetAttire(0);
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            DataHolder.Instance.SetAttire(1);
        }

		if (Input.GetKeyUp(KeyCode.A))
		{
			PlayerPrefs.DeleteAll();	
		}
		
		// Escape opens the quit modal. DontQuitGame closes it again and QuitGame exits.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			quitModal.SetActive(true);
		}

        // The indicator must stay up for more than 30 seconds in a row before the timeout fires.
        // After that, fnSessionTimeout is called on every frame until the indicator hides, and its
        // flag keeps it to a single dialog.
        if (loadingGameObject.activeSelf)
        {
            timeLeft = timeLeft + Time.deltaTime;
            if (timeLeft > 30)
            {
                fnSessionTimeout();
            }
        }
        else
        {
            timeLeft = 0;
        }


        // The one-time setup. The order matters: audio is applied, then icons, analytics and the
        // voice line, and RegisterPanel runs last.
        if (doneDataLoaded == false && DataHolder.Instance.isStartDone == true)
        {
            doneDataLoaded = true;

            // playCinematic is cleared on DataHolder after the movie plays. The blocker is hidden
            // by HideBlocker after the movie, or straight away here when there is no movie.
            if (DataHolder.Instance.playCinematic)
            {
                PlayMovie();
                DataHolder.Instance.playCinematic = false;
            }
            else
            {
                cinematicBlocker.SetActive(false);
            }

            levelDisplayText.text = "" + DataHolder.Instance.playerCurrentLevel;
            
            // The saved settings are applied before UpdateSoundIcons, so the icons show the values
            // that are actually in effect.
            AudioController.Instance.EnDisableBGM(DataHolder.Instance.bgmSetting);
			AudioController.Instance.EnDisableSFX(DataHolder.Instance.sfxSetting);
			AudioController.Instance.ChangeSFXVolume(DataHolder.Instance.sfxVolume);
			AudioController.Instance.ChangeBGMVolume(DataHolder.Instance.bgmVolume);
			
			UpdateSoundIcons();
			AudioController.Instance.PlayMusic(0);


            DataHolder.Instance.CheckLevelUp();
            
            objectivesManager.SetRunStatsScreen();


            if (Application.platform == RuntimePlatform.Android)
            {
                GoogleAnalyticsV4.instance.StartSession();
                GoogleAnalyticsV4.instance.LogScreen("Main");
                GoogleAnalyticsV4.instance.DispatchHits();
            }

			// Random.Range with int arguments excludes its upper bound, so the +1 makes TAKBO_END
			// a possible pick. For example, bounds 3 and 5 become Range(3, 6), which returns 3, 4
			// or 5.
			int index = UnityEngine.Random.Range(AudioConstants.TAKBO_START, AudioConstants.TAKBO_END+1);
			AudioController.Instance.PlayVoiceOver(index);
            RegisterPanel();
        }
    }

    /// <summary>
    /// PlayMovie starts this coroutine, which hides the cinematic blocker 0.2 seconds later.
    /// </summary>
    public IEnumerator HideBlocker()
    {
        yield return new WaitForSeconds(0.2f);
        cinematicBlocker.SetActive(false);
    }

    /// <summary>
    /// Handlers switch colliderBlocker on and then start this coroutine, so taps in the next 0.2
    /// seconds hit the blocker instead of the buttons beneath it.
    /// </summary>
    public IEnumerator HideColliderBlocker()
    {
        yield return new WaitForSeconds(0.2f);
        colliderBlocker.SetActive(false);
    }

	/// <summary>
	/// The press is ignored while the registration panel is open, while the store animator says it
	/// is showing, or while the menu is BUSY. storeControllerScript must already be set by
	/// RegisterPanel.
	/// </summary>
	public void ShowTutorialPanel()
	{
        if(registrationAnimator.GetBool("OpenRegistrationPanel"))
        {
            return;
        }
        if(storeControllerScript.storeAnimator.GetBool("showStorePanel"))
        {
            return;
        }
        if(currentMenuState == MainMenuState.BUSY)
        {
            return;
        }
        currentMenuState = MainMenuState.BUSY;

		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");

        // The tutorial always opens on page one, with the left arrow hidden and the circle sprites
        // marking the first page.
        tutorialPanel.SetActive(true);
        tutorialImage.spriteName = "p1";
        circle10.spriteName = "00";
        circle11.spriteName = "01";
        left.SetActive(false);
        right.SetActive(true);
	}

    /// <summary>
    /// There are two pages. Left shows page one and Right shows page two. Each swaps the circle
    /// sprites and arrows so that only the arrow toward the other page is visible.
    /// </summary>
    public void Left()
    {
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        tutorialImage.spriteName = "p1";
        circle10.spriteName = "00";
        circle11.spriteName = "01";
        right.SetActive(true);
        left.SetActive(false);
    }

    public void Right()
    {
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        tutorialImage.spriteName = "p2";
        circle10.spriteName = "01";
        circle11.spriteName = "00";
        right.SetActive(false);
        left.SetActive(true);
    }

	/// <summary>
	/// Sets IDLE again, undoing the BUSY that ShowTutorialPanel set.
	/// </summary>
	public void CloseTutorial()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		tutorialPanel.SetActive(false);

        currentMenuState = MainMenuState.IDLE;

    }
    /// <summary>
    /// Clears the BUSY that showStorePanel set. If the store closed without calling this, every
    /// guarded menu button would stay locked.
    /// </summary>
    public void CloseShopCalled()
    {
        currentMenuState = MainMenuState.IDLE;
    }

    /// <summary>
    /// Uses the same guard as the other openers but does not check the store animator. StorePanel
    /// on the store controller opens the store.
    /// </summary>
    public void showStorePanel()
    {
        if(registrationAnimator.GetBool("OpenRegistrationPanel") || currentMenuState == MainMenuState.BUSY)
        {
            return;
        }
        print("Open Store Panel");
        currentMenuState = MainMenuState.BUSY;
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");
        storeControllerScript.StorePanel();
    }
	
	/// <summary>
	/// The setter has to run first, because EnDisableSFX and UpdateSoundIcons both read the new
	/// value back from DataHolder.
	/// </summary>
	public void OnSFXButtonPress()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		DataHolder.Instance.SetSFXSetting(!DataHolder.Instance.sfxSetting);
		AudioController.Instance.EnDisableSFX(DataHolder.Instance.sfxSetting);
		UpdateSoundIcons();
	}
	
	public void OnBGMButtonPress()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		DataHolder.Instance.SetBGMSetting(!DataHolder.Instance.bgmSetting);
        print(DataHolder.Instance.bgmSetting);
        AudioController.Instance.EnDisableBGM(DataHolder.Instance.bgmSetting);
		UpdateSoundIcons();
	}
	
	/// <summary>
	/// Exactly one icon of each on/off pair is visible, following the current DataHolder setting.
	/// </summary>
	void UpdateSoundIcons()
	{
		if(DataHolder.Instance.sfxSetting) {
			sfxOnIcon.SetActive(true);
			sfxOffIcon.SetActive(false);
		} else {
			sfxOnIcon.SetActive(false);
			sfxOffIcon.SetActive(true);
		}
		
		if(DataHolder.Instance.bgmSetting) {
			bgmOnIcon.SetActive(true);
			bgmOffIcon.SetActive(false);
		} else {
			bgmOnIcon.SetActive(false);
			bgmOffIcon.SetActive(true);
		}
	}
	
	/// <summary>
	/// The collider blocker is shown before the guard, so a press that gets ignored still gets the
	/// 0.2-second input shield.
	/// </summary>
	public void fnPlayGame()
	{
        colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");
        if(registrationAnimator.GetBool("OpenRegistrationPanel") || currentMenuState == MainMenuState.BUSY)
        {
            return;
        }

        currentMenuState = MainMenuState.BUSY;
        AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.isTweakerGame = false;

		// The +1 has the same reason as in Update: it makes LETS_GO_END a possible pick.
		int index = UnityEngine.Random.Range(AudioConstants.LETS_GO_START, AudioConstants.LETS_GO_END+1);
		AudioController.Instance.PlayVoiceOver(index);
		// The scene loads only after the voice line finishes, through WaitToLoadGame.
		StartCoroutine("WaitToLoadGame");
    }

	public void fnCoinToGemXXXX()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.AddCoins(50000);
	}

    /// <summary>
    /// Sends VERIFYSUBSCRIPTION without changing curRegState, so UpdateResult reads the reply under
    /// whatever state is current at that moment.
    /// </summary>
    public void fnSubscribeOkayPressed()
    {
        print("fnSubscribeOkayPressed");
        subscriptionPanel.SetActive(false);
        subscriptionWithButtonPanel.SetActive(false);
        loadingGameObject.SetActive(true);
        print("------fnSubscribeOkayPressed");
		DBConnector.Instance.CallJSP("VERIFYSUBSCRIPTION", "", "", "");
    }

    /// <summary>
    /// Only swaps the popup for the loading indicator; no request is sent here.
    /// </summary>
    public void fnUseCodePressed()
    {
        print("fnUseCodePressed");
        subscriptionWithButtonPanel.SetActive(false);
        loadingGameObject.SetActive(true);
        print("------fnUseCodePressed");
    }
	
	/// <summary>
	/// LoadTweaker and LoadGame differ only in the isTweakerGame flag they set. Unlike fnPlayGame,
	/// neither one waits for a voice line.
	/// </summary>
	public void LoadTweaker()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		DataHolder.Instance.isTweakerGame = true;
		Application.LoadLevel(gameNameScene);
	}

    public void LoadGame()
    {
        AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.isTweakerGame = false;
        Application.LoadLevel(gameNameScene);
    }

	/// <summary>
	/// Waits for the full length of the clip on voiceOverSource when the coroutine starts, then
	/// loads gameNameScene.
	/// </summary>
	IEnumerator WaitToLoadGame()
	{
		yield return new WaitForSeconds(AudioController.Instance.voiceOverSource.clip.length);
		
		print("Loading Scene");
		Application.LoadLevel(gameNameScene);
	}
	
	public void AddGem()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.AddGem(10);
	}
	
	public void AddBoost()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.AddBoost();
	}
	
	public void AddShield()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        DataHolder.Instance.AddShield();
	}
	
    
	/// <summary>
	/// DeleteAll runs first, so the explicit writes after Starter survive. They store level 1 and
	/// zero coins, gems, boosts and shields, and the tutorial checkbox is ticked again.
	/// </summary>
	public void ResetData()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		PlayerPrefs.DeleteAll();
		DataHolder.Instance.Starter();
		DataHolder.Instance.playerCurrentLevel = 1;
		PlayerPrefs.SetInt("PlayerCurrentLevel", DataHolder.Instance.playerCurrentLevel);
        levelDisplayText.text = "" + DataHolder.Instance.playerCurrentLevel;
		DataHolder.Instance.playerCurrentCoins = 0;
		PlayerPrefs.SetInt("PlayerCurrentCoins", DataHolder.Instance.playerCurrentCoins);
		DataHolder.Instance.playerCurrentGems = 0;
		PlayerPrefs.SetInt("PlayerCurrentGems", DataHolder.Instance.playerCurrentGems);
		DataHolder.Instance.boostsCount = 0;
		PlayerPrefs.SetInt("BoostsCount", DataHolder.Instance.boostsCount);
		DataHolder.Instance.shieldsCount = 0;
		PlayerPrefs.SetInt("ShieldsCount", DataHolder.Instance.shieldsCount);
		showTutCheckbox.value = true;
	}
		
    /// <summary>
    /// RaiseLevel and LowerLevel change the level by one through ResetLevelStats, which also clears
    /// that level's progress, then refresh the label.
    /// </summary>
    public void RaiseLevel()
    {
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        ResetLevelStats(1);
        levelDisplayText.text = "" + DataHolder.Instance.playerCurrentLevel;
    }

    public void LowerLevel()
    {
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        ResetLevelStats(-1);
        levelDisplayText.text = "" + DataHolder.Instance.playerCurrentLevel;
    }

	/// <summary>
	/// Reads the reply in a fixed order: a multiple-login flag first, then countResources, then
	/// updateResourceCount, then resultBool. Only the last two paths depend on curRegState.
	/// </summary>
	public void UpdateResult()
	{
        // A multiple-login flag ends the handling here. Closing the dialog it opens reloads the
        // MainMenu scene.
        if(DBConnector.Instance.dataBank.userData.isInMultipleLogin)
        {
            print("MULTIPLE LOGIN FLAG TRUE");
            fnMultipleDeviceLogin();
            return;
        }

		if(DBConnector.Instance.dataBank.userData.countResources)
		{
            print("RESOURCES COUNT CHECK");
			loadingGameObject.SetActive(false);
			
			// The server sends these counts as strings. They are parsed and replace the local
			// totals, and the store's displayed values are refreshed after.
			DataHolder.Instance.playerCurrentGems = int.Parse(DBConnector.Instance.dataBank.userData.gemsCount);
			DataHolder.Instance.playerCurrentCoins = int.Parse(DBConnector.Instance.dataBank.userData.coinsCount);

            storeControllerScript.UpdateGemValue();
            storeControllerScript.UpdateCoinValue();

			print("REGISTRATION DONE" + DataHolder.Instance.playerCurrentGems + " : " + DataHolder.Instance.playerCurrentGems);
		}
		else if (DBConnector.Instance.dataBank.userData.updateResourceCount)
		{
            print("DBConnector.Instance.dataBank.userData.updateResourceCount-------------------");
			loadingGameObject.SetActive(false);
			print("0000000000000000000000000000000000");
		}

		else if(DBConnector.Instance.dataBank.userData.resultBool)
		{
            print("RESULT BOOL TRUE: "+ curRegState);
            switch(curRegState)
			{
				
				
			// The number was accepted. The registration panel closes, code entry opens with only
			// the submit button, and the state moves to VERIFY_CODE so the next reply is read as a
			// code check.
			case RegistrationState.REGISTER_MIN:
					// user as to input their mobile number
				loadingGameObject.SetActive(false);
				registrationAnimator.SetBool("OpenRegistrationPanel",false);
                colliderBlocker.SetActive(true);
                StartCoroutine("HideColliderBlocker");
                codeVerificationAnim.SetBool("ShowVeriCode", true);

                if (Application.platform == RuntimePlatform.Android)
                {
                    GoogleAnalyticsV4.instance.LogScreen("Verification");
                    GoogleAnalyticsV4.instance.DispatchHits();
                }
				codeVerErrorLabel.enabled = false;

                verSubmitButton.SetActive(true);
                verOkayButton.SetActive(false);
                curRegState = RegistrationState.VERIFY_CODE;

				break;
				
				
			// RegisterPanel checks the SuccessfullyRegistered key on later launches to skip
			// registration. The state ends as VERIFY_SUBSCRIPTION, so the VERIFYSUBSCRIPTION reply
			// sent here goes to the next case.
			case RegistrationState.VERIFY_CODE:
				PlayerPrefs.SetInt("SuccessfullyRegistered",1);

				codeVerificationAnim.SetBool("ShowVeriCode",false);
				curRegState = RegistrationState.REGISTRATION_DONE;
				loadingGameObject.SetActive(true);
                curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
                DBConnector.Instance.CallJSP("VERIFYSUBSCRIPTION", "","", "");

                print("SuccessfullyRegistered");

				break;

            // Ongoing, Started and Subscribed each request a resource count update with the
            // loading indicator shown. Any other status leaves the indicator as it was. The state
            // becomes REGISTRATION_DONE in every case, so later success replies fall to default.
            case RegistrationState.VERIFY_SUBSCRIPTION:

                Debug.Log("verify subs: " + DBConnector.Instance.dataBank.userData.MINSubsStatus);
                if (DBConnector.Instance.dataBank.userData.MINSubsStatus == "Ongoing" || DBConnector.Instance.dataBank.userData.MINSubsStatus == "Started")
                {
                    Debug.Log("not forced subscription");
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","1", "", "");
					loadingGameObject.SetActive(true);
                }

                if (DBConnector.Instance.dataBank.userData.MINSubsStatus == "Subscribed")
                {
					DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","1", "", "");
					loadingGameObject.SetActive(true);
                }
                curRegState = RegistrationState.REGISTRATION_DONE;

                break;

            // The success HUD's okay button goes on to OnAutoSubOkayButtonPressed, which verifies
            // the subscription again.
            case RegistrationState.AUTO_SUBSCRIBE:

                loadingGameObject.SetActive(false);
                autoSubSuccessHud.SetActive(true);
                break;

			// The state becomes REGISTRATION_DONE with no visible change.
			case RegistrationState.LOGIN_FB:
				// user has to login via FB
					
				curRegState = RegistrationState.REGISTRATION_DONE;
                break;
				
				
				
			default:
                break;
				
			}
		}
		else
		{
            print("RESULT BOOL FALSE");
			switch(curRegState)
			{
				
				
			// The number was rejected, so the loading indicator is hidden and the error shows
			// under the number field.
			case RegistrationState.REGISTER_MIN:
					// user as to input their mobile number
				loadingGameObject.SetActive(false);
				regMINErrorLabel.enabled = true;
				regMINErrorLabel.text = "Invalid number.";
				break;
				
				
			// A resultString that contains "Used Device/Number" shows the resend button and hides
			// back; any other failure shows "Invalid code". In both cases the state stays
			// VERIFY_CODE, so another submit is read the same way.
			case RegistrationState.VERIFY_CODE:
                if (DBConnector.Instance.dataBank.userData.resultString.Contains("Used Device/Number"))
                {
                    print("USED DEVICE/NUMBER");
                    loadingGameObject.SetActive(false);
                    verSubmitButton.SetActive(true);
                    verBackButton.SetActive(false);
                    verResendButton.SetActive(true);
                    verOkayButton.SetActive(false);
                    curRegState = RegistrationState.VERIFY_CODE;

                    codeVerErrorLabel.text = "Number already used or registered";
                    codeVerErrorLabel.enabled = true;
                }
                else
                {
                    print("INVALID VERIFICATION CODE");
                    loadingGameObject.SetActive(false);

                    
                    codeVerErrorLabel.text = "Invalid code";
                    codeVerErrorLabel.enabled = true;
                }
				break;

            // The subscribe popup opens again with a server error, so the user can retry
            // AutoSubscribe or enter a promo code.
            case RegistrationState.AUTO_SUBSCRIBE:

                loadingGameObject.SetActive(false);
                subsErrorLabel.text = "Server error. Please try again.";
                subscriptionWithButtonPanel.SetActive(true);
                break;

            // The indicator is hidden first. Expired and Returnee start the telco lookup and show
            // it again, InsufLoad shows the insufficient-load panel, and any other status leaves
            // the user with no panel. The Returnee text can be replaced by ShowPromoCodePopup once
            // the lookup matches.
            case RegistrationState.VERIFY_SUBSCRIPTION:

                loadingGameObject.SetActive(false);
                print("----VERIFY_SUBSCRIPTION");
				if(DBConnector.Instance.dataBank.userData.MINSubsStatus == "Expired") {

                    CallTelcoCheckRoutine();
                    loadingGameObject.SetActive(true);
				}
                else if(DBConnector.Instance.dataBank.userData.MINSubsStatus == "InsufLoad")
                {
                    codeVerificationPanel.SetActive(false);
                    subscriptionPanel.SetActive(false);
                    insufficientPanel.SetActive(true);
                }
                else if (DBConnector.Instance.dataBank.userData.MINSubsStatus == "Returnee")
                {
                    PlayerPrefs.SetInt("AlreadyClaimedGems", 0);
                    CallTelcoCheckRoutine();
                    loadingGameObject.SetActive(true);
                    popUpContentLabel.text = "Text KUYA KIM to 2600 now! P5/day.";
                   
                }

                break;
				
				
			case RegistrationState.LOGIN_FB:
					// user has to login via FB
					break;
				
				
				
			default:
				break;
				
			}
		}
	}
    
    /// <summary>
    /// Shows the loading indicator while CallTelcoCheck runs. That coroutine hides it only when the
    /// response matches one of its two tokens.
    /// </summary>
    private void CallTelcoCheckRoutine()
    {
        StartCoroutine("CallTelcoCheck");
        loadingGameObject.SetActive(true);
    }
    
    /// <summary>
    /// Only the two telco values shown open the popup, each with its own elements and text. Any
    /// other value just hides the loading indicator. Only the second case sets the header label.
    /// </summary>
    private void ShowPromoCodePopup(string telco)
    {
        loadingGameObject.SetActive(false);
        switch (telco)
        { 
            case "GLOBE":
                subscriptionWithButtonPanel.SetActive(true);
                globeElements.SetActive(true);
                smartElements.SetActive(false);
                popUpContentLabel.text = "Your trial has expired.\nSubscribe and get a chance to win real prizes!";
                break;

            case "SMART":
                subscriptionWithButtonPanel.SetActive(true);
                globeElements.SetActive(false);
                smartElements.SetActive(true);
                popUpContentLabel.text = "Your trial has expired.\nText KUYA KIM to 2600 now!\nFree for the first 3 days, P5/day after.";
                popUpHeaderLabel.text = "SUBSCRIBE";
                break;
        }
    }

    /// <summary>
    /// Posts the credentials and the number saved under UserMobileNumber. The checks are
    /// case-sensitive substring matches on the trimmed reply. After a network error, or a reply
    /// with neither token, the loading indicator stays up until Update's 30-second timeout fires.
    /// </summary>
    private IEnumerator CallTelcoCheck()
    {
        string response = string.Empty;
        
        WWWForm form = new WWWForm();
        form.AddField("u", telcoCheckUser);
        form.AddField("pw", telcoCheckPass);
        form.AddField("n", PlayerPrefs.GetString("UserMobileNumber"));

        WWW callUrl = new WWW(telcoCheckURL, form);
        yield return callUrl;
        if (callUrl.isDone)
        {
            if (!string.IsNullOrEmpty(callUrl.error))
            {
                Debug.Log("ERROR");
            }
            else
            {
                response = callUrl.text.Trim();
                Debug.Log("RESPONSE: " + response);
                if (response.Contains("globe"))
                {
                    ShowPromoCodePopup("GLOBE");
                }
                else if (response.Contains("smart"))
                {
                    ShowPromoCodePopup("SMART");
                }
            }
        }
        StopCoroutine("CallTelcoCheck");
        
    }

    /// <summary>
    /// AUTO_SUBSCRIBE is set before the request so that UpdateResult sends the reply to the
    /// auto-subscribe cases.
    /// </summary>
    public void AutoSubscribe()
    {
        loadingGameObject.SetActive(true);
        subscriptionWithButtonPanel.SetActive(false);
        curRegState = RegistrationState.AUTO_SUBSCRIBE;
        Debug.Log("attempt to auto-sub with number: " + DBConnector.Instance.mobileNumber);
        DBConnector.Instance.CallJSP("AUTOSUBSCRIBE", DBConnector.Instance.mobileNumber, "" , "");

    }

    /// <summary>
    /// Sets VERIFY_SUBSCRIPTION so the reply runs the subscription status checks again, now that
    /// the auto-subscribe has succeeded.
    /// </summary>
    public void OnAutoSubOkayButtonPressed()
    {
        fromAutoSubs = true;
        autoSubSuccessHud.SetActive(false);
        loadingGameObject.SetActive(true);
        curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
        DBConnector.Instance.CallJSP("VERIFYSUBSCRIPTION", "", "", "");
    }

    /// <summary>
    /// This is the promo-code counterpart of OnAutoSubOkayButtonPressed: it sends the same state
    /// and request after the success HUD.
    /// </summary>
    public void OnPromoOkayButtonPressed()
    {
        promoSuccessHud.SetActive(false);
        loadingGameObject.SetActive(true);
        curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
        DBConnector.Instance.CallJSP("VERIFYSUBSCRIPTION", "", "", "");
    }

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield right away, so the form captures
    /// promoCodeInput's current value before the popup hides.
    /// </summary>
    public void CallPromoCodeCheckRoutine()
    {
        StartCoroutine("CallCheckPromoCode");
        subscriptionWithButtonPanel.SetActive(false);
        loadingGameObject.SetActive(true);
    }

    /// <summary>
    /// Posts the stored mobile number, the entered code and a fixed game code. The response is
    /// handled here, not through UpdateResult. A reply that matches none of the checks leaves the
    /// loading indicator visible.
    /// </summary>
    private IEnumerator CallCheckPromoCode()
    {
        string gameCode = "ADVENTURESOFKUYAKIM";
        string response = string.Empty;

        WWWForm form = new WWWForm();
        form.AddField("number", DBConnector.Instance.mobileNumber);
        form.AddField("code", promoCodeInput.value);
        form.AddField("game", gameCode);

        WWW callUrl = new WWW(promoCodeUrl, form);
        yield return callUrl;
        if (callUrl.isDone)
        {
            if (!string.IsNullOrEmpty(callUrl.error))
            {
                subsErrorLabel.text = "Server Error. Please try again later.";
                subscriptionWithButtonPanel.SetActive(true);
                loadingGameObject.SetActive(false);
            }
            else
            {
                response = callUrl.text.Trim();
                Debug.Log("RESPONSE: " + response);
                // The substring tests run in order and the first match wins. A reply with the
                // character 0 anywhere counts as success before the 811, 812 and 813 checks run.
                if (response.Contains("0"))
                {
                    loadingGameObject.SetActive(false);
                    subscriptionWithButtonPanel.SetActive(false);
                    promoSuccessHud.SetActive(true);
                }
                else if (response.Contains("812") || response.Contains("813"))
                {
                    subsErrorLabel.text = "Invalid Promo Code";
                    subscriptionWithButtonPanel.SetActive(true);
                    loadingGameObject.SetActive(false);
                }
                else if (response.Contains("811"))
                {
                    subsErrorLabel.text = "Telco is not qualified for this promo";
                    subscriptionWithButtonPanel.SetActive(true);
                    loadingGameObject.SetActive(false);
                }
            }


        }
        StopCoroutine("CallCheckPromoCode");
    }
	
	/// <summary>
	/// Only Android shows a native dialog; on other platforms nothing happens beyond the log.
	/// Closing the dialog reloads the MainMenu scene, which runs this whole flow from Start again.
	/// </summary>
	public void fnMultipleDeviceLogin()
	{
		print("fnMultipleDeviceLogin");
		if(Application.platform == RuntimePlatform.Android) {
			AndroidMessage androidMessage = AndroidMessage.Create("Attention","Another device is using your mobile number to connect. Press okay to gain control of your game session");
			androidMessage.OnComplete += onMessageClose;
		}
	}

    /// <summary>
    /// Works like fnMultipleDeviceLogin but adds the server's errorCode to the message text.
    /// </summary>
    public void fnReceiveErrorMessage()
    {
        print("fnReceiveErrorMessage ( " + DBConnector.Instance.dataBank.userData.errorCode + " )");
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidMessage androidMessage = AndroidMessage.Create("Server Maintenance", "Server not responding. Please try again later.(" + DBConnector.Instance.dataBank.userData.errorCode + ")");
            androidMessage.OnComplete += onMessageClose;
        }
    }
	
	/// <summary>
	/// Called from Update each frame after the 30-second limit. The flag check lets only the first
	/// call on Android create the dialog.
	/// </summary>
	public void fnSessionTimeout()
	{
		print("SESSION TIMEOUT");
		if(Application.platform == RuntimePlatform.Android && !isInSessionTimeout) {
            isInSessionTimeout = true;
			AndroidMessage androidMessage = AndroidMessage.Create("Session Timeout","Please check your internet connection or try again later.");
			androidMessage.OnComplete += onMessageClose;
		}
	}
	
	/// <summary>
	/// Shared close handler for all three native dialogs. Reloading MainMenu throws away this
	/// controller's state, including curRegState.
	/// </summary>
	private void onMessageClose()
	{
		Debug.Log("Message was just closed");
        Application.LoadLevel("MainMenu");
	}
	
	public void TermsAndConditionPressed()
	{
		print("TermsAndConditionPressed");
		Application.OpenURL("http://www.adventuresgame.example/mechanics");
	}
	
	/// <summary>
	/// Any entry shorter than 11 characters is rejected: a 10-character number fails and an
	/// 11-character one is sent. curRegState is not changed here, so the reply depends on the
	/// REGISTER_MIN set by RegisterPanel, BackToRegistration or ResendCode.
	/// </summary>
	public void SubmitButtonPressed()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
		if(regInputField.value == string.Empty || regInputField.value.Length < 11)
		{
			regMINErrorLabel.enabled = true;
			regMINErrorLabel.text = "Invalid Input. Please enter the correct number.";
		}
		else
		{
			loadingGameObject.SetActive(true);
			regMINErrorLabel.enabled = false;
			DBConnector.Instance.CallJSP("REGISTER",regInputField.value,"0", "");
		}
	}

    /// <summary>
    /// Only reports the difference and leaves the local gem count unchanged. For example, 25 gems
    /// on the server and 10 locally gives "We've given you 15." If the server value is the same or
    /// lower, nothing is shown.
    /// </summary>
    public void CheckGems()
    {
        if(int.Parse(DBConnector.Instance.dataBank.userData.gemsCount) > DataHolder.Instance.playerCurrentGems)
        {
            int numberToAdd = (int.Parse(DBConnector.Instance.dataBank.userData.gemsCount) - DataHolder.Instance.playerCurrentGems);
            rewardedGemPanel.SetActive(true);
            rewardString.text = "We've given you " + numberToAdd + ".\nThank you for subscribing to Adventures of Kuya Kim.";
        }

    }

    public void CloseRewardedPanel()
    {
        AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        rewardedGemPanel.SetActive(false);
    }

	/// <summary>
	/// Reopens number entry and sets REGISTER_MIN again, so the next REGISTER reply goes through
	/// the number-entry cases.
	/// </summary>
	public void BackToRegistration()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        registrationAnimator.SetBool("OpenRegistrationPanel", true);
        colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");
        codeVerificationAnim.SetBool("ShowVeriCode", false);
        curRegState = RegistrationState.REGISTER_MIN;
	}
	
	/// <summary>
	/// Sets REGISTER_MIN, so a successful reply runs that case again and reopens code entry. The
	/// number comes from DBConnector.mobileNumber, not from the input field.
	/// </summary>
	public void ResendCode()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");
        curRegState = RegistrationState.REGISTER_MIN;
        loadingGameObject.SetActive(true);
        DBConnector.Instance.CallJSP("REGISTER",DBConnector.Instance.mobileNumber,"1", "");
	}
	
	/// <summary>
	/// curRegState is not changed, so the resource count reply is read under the current state.
	/// </summary>
	public void VerOkayButtonPressed()
	{
        print("OkayButtonPressed");
        codeVerificationAnim.SetBool("ShowVeriCode", false);
        loadingGameObject.SetActive(true);
        
        DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT", "1", "", "");
	}

    /// <summary>
    /// The terms toggle is checked first, then an empty code. Only after both pass is the request
    /// sent. It relies on the VERIFY_CODE that the REGISTER_MIN success case set.
    /// </summary>
    public void VerifyCodeButtonPressed()
    {
        AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS);
        colliderBlocker.SetActive(true);
        StartCoroutine("HideColliderBlocker");
        if (codeVerToggle.value == false)
        {
            codeVerErrorLabel.enabled = true;
            codeVerErrorLabel.text = "Please agree on the terms and conditions.";
        }
        else if (codeVerInputField.value == string.Empty)
        {
            codeVerErrorLabel.enabled = true;
            codeVerErrorLabel.text = "Please enter a verification code.";
        }
        else if (codeVerToggle.value == true && codeVerInputField.value != null)
        {
            loadingGameObject.SetActive(true);
            DBConnector.Instance.CallJSP("VERIFICATIONCODE", codeVerInputField.value, "", "");
        }
    }

    /// <summary>
    /// The connect logo and button show only when logged out, and the okay button only when logged
    /// in, so exactly one of the two layouts is visible.
    /// </summary>
    public void SetFBLayout(bool isLoggedIn)
	{
		facebookLogoSprite.SetActive(!isLoggedIn);
		connectToFacebookButton.SetActive(!isLoggedIn);
		okayButton.SetActive(isLoggedIn);
	}
	
	/// <summary>
	/// Closes both the registration and the code verification panels without changing curRegState.
	/// </summary>
	public void ClosePopUp()
	{
        registrationAnimator.SetBool("OpenRegistrationPanel", false);
        codeVerificationPanel.SetActive(false);
	}
    
    /// <summary>
    /// The level is clamped at 1: level 1 with change -1 gives 0, which becomes 1. Every per-level
    /// counter is zeroed in both DataHolder and PlayerPrefs. The hazard list is saved pipe-joined
    /// with the final pipe removed, so three entries give "0|0|0".
    /// </summary>
    private void ResetLevelStats(int change)
    {
        DataHolder.Instance.playerCurrentLevel += change;
        
        if(DataHolder.Instance.playerCurrentLevel < 1)
        {
            DataHolder.Instance.playerCurrentLevel = 1;
        }
		
		DataHolder.Instance.accScoreForLevel = 0;
		PlayerPrefs.SetInt("AccScoreForLevel", DataHolder.Instance.accScoreForLevel);
		
		DataHolder.Instance.accCoinsForLevel = 0;
		PlayerPrefs.SetInt("AccCoinsForLevel", DataHolder.Instance.accCoinsForLevel);
		
		DataHolder.Instance.accJumpsForLevel = 0;
		PlayerPrefs.SetInt("AccJumpsForLevel", DataHolder.Instance.accJumpsForLevel);
		
		DataHolder.Instance.accHazardsForLevel = 0;
		PlayerPrefs.SetInt("AccHazardsForLevel", DataHolder.Instance.accHazardsForLevel);
		
		DataHolder.Instance.accBoostsForLevel = 0;
		PlayerPrefs.SetInt("AccBoostsForLevel", DataHolder.Instance.accBoostsForLevel);
		
		DataHolder.Instance.accShieldsForLevel = 0;
		PlayerPrefs.SetInt("AccShieldsForLevel", DataHolder.Instance.accShieldsForLevel);

        string buildString = string.Empty;

        for(int i =0; i < DataHolder.Instance.accHazardsList.Length; i++)
        {
            DataHolder.Instance.accHazardsList[i] = 0;
            buildString = buildString + DataHolder.Instance.accHazardsList[i] + "|";
        }
        PlayerPrefs.SetString("AccHazardsList", buildString.Substring(0, buildString.Length - 1));

		DataHolder.Instance.accCrocsForLevel = 0;
		PlayerPrefs.SetInt("AccCrocsForLevel", DataHolder.Instance.accCrocsForLevel);
		
		DataHolder.Instance.accBouldersForLevel = 0;
		PlayerPrefs.SetInt("AccBouldersForLevel", DataHolder.Instance.accBouldersForLevel);
		
		DataHolder.Instance.accBonfiresForLevel = 0;
		PlayerPrefs.SetInt("AccBonfiresForLevel", DataHolder.Instance.accBonfiresForLevel);
		
        // The level is saved last, after all the counters for it are cleared.
        PlayerPrefs.SetInt("PlayerCurrentLevel", DataHolder.Instance.playerCurrentLevel);
    }
	
	/// <summary>
	/// The first call after the scene loads only clears this flag. Later calls set the volume and
	/// play a button sound as a preview.
	/// </summary>
	bool firstSFXVolChange = true;
	public void ChangeSFXVolume(float newValue)
	{
		if(firstSFXVolChange)
		{
			firstSFXVolChange = false;
			return;
		}
		
		AudioController.Instance.ChangeSFXVolume(newValue);
		AudioController.Instance.PlayViaBasicSFX(AudioConstants.BUTTON_PRESS);
	}
	
	/// <summary>
	/// This has the same first-call skip as ChangeSFXVolume, without the preview sound.
	/// </summary>
	bool firstBGMVolChange = true;
	public void ChangeBGMVolume(float newValue)
	{
		if(firstBGMVolChange)
		{
			firstBGMVolChange = false;
			return;
		}
		
		AudioController.Instance.ChangeBGMVolume(newValue);
	}


    /// <summary>
    /// CancelOnInput lets a tap skip the movie, and AspectFill fills the screen and crops the
    /// excess. The colour is the background shown behind the movie.
    /// </summary>
    public void PlayMovie()
    {
        Handheld.PlayFullScreenMovie("intro2.mp4", new Color(1f, 0.9296875f, 0.796875f), FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        StartCoroutine("HideBlocker");
    }

    private static Dictionary<string, int> pf;

	/// <summary>
	/// GameObject.Find returns null when no active object is named StorePanel, so the instantiated
	/// store container must provide one before GetComponent runs here.
	/// </summary>
	public void RegisterPanel()
	{
        storeContainerprefab = Instantiate(storeContainer);
        storePanel = GameObject.Find("StorePanel");
        storeControllerScript = storePanel.GetComponent<StoreController>();
        mainMenuPanel.SetActive(true); 
        soundOption.SetActive(true);
          
         
        
        // Only the presence of the key is checked. The VERIFY_CODE success case writes it, so
        // registered users go straight to subscription verification.
        if (!PlayerPrefs.HasKey("SuccessfullyRegistered"))
		{
            registrationAnimator.SetBool("OpenRegistrationPanel",true);
            if (Application.platform == RuntimePlatform.Android)
            {
                GoogleAnalyticsV4.instance.LogScreen("Registration");
                GoogleAnalyticsV4.instance.DispatchHits();
            }
            curRegState = RegistrationState.REGISTER_MIN;
			
		}
		else
		{
            print("------RegisterPanel");
            loadingGameObject.SetActive(true);
            curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
            DBConnector.Instance.CallJSP("VERIFYSUBSCRIPTION", "", "", "");
        }        
	}


	/// <summary>
	/// Application.Quit has no effect in the editor; on device it closes the app.
	/// </summary>
	public void QuitGame()
	{
		Application.Quit();
	}
	
	public void DontQuitGame()
	{
		quitModal.SetActive(false);
	}
	
}
