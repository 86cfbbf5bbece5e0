/*
 * Runs the in-game store in either the MainMenu or GroundRunner scene, selling gems, boosts and
 * shields for the coins held in DataHolder. Start finds the objects each scene needs and fills the
 * labels. StorePanel opens or closes the store animation and uses Enable to hide or restore the
 * scene's own menu. BuyConfirmation remembers the chosen item, IncreaseValue and DecreaseValue
 * change the quantity, and Buy deducts coins, refreshes labels and reports the change through
 * DBConnector. Nearly every button handler shows the blocker and starts OffColliderBlocker to hide
 * it again.
 */
using UnityEngine;
using System.Collections;

public class StoreController : MonoBehaviour 
{
	public GameObject mainMenuPanel;
	public GameObject mainMenu;
	public GameObject gameController;
	public MainMenuController mmController;
	public GameObject coinPanel;
	public GameObject gemPanel;
	public UILabel gemValue;
	public GameObject notificationPanelNotEnoughCoins;	
    public GameObject notificationCanntbuyItem;
	public UILabel notificationText;
	public UILabel itemValue;
	public UILabel gemCount;
	public GameObject boostLock;
	public GameObject shieldLock;
	public UILabel notYetAvailable;
	public UILabel boostsCount;
	public UILabel shieldsCount;
	public UILabel[] coinValue;
	public UILabel itemPrice;
	public Animator confirmationPanelAnim;
	public Animator storeAnimator;
	public GameObject blocker;
    
	/// <summary>
	/// True while the store is open. StorePanel flips it on each call, so it decides whether that
	/// call opens or closes the store.
	/// </summary>
	[HideInInspector]
	public bool showStorePanel;
	[HideInInspector]
	public bool forObjectives;
	
	private MainMenuController mainMenuController;
	private GameController gameControllerScript;
	private GameObject runInfoPanel;
	private Animator runInfoAnim;
	private GameObject endStatPanel;
	public Animator endStatAnim;
	
	/// <summary>
	/// Set true by BuyConfirmation and false by Cancel.
	/// </summary>
	private bool showConfirmationPanel;
	/// <summary>
	/// Flipped on every Notification call. An odd-numbered call shows the not-enough-coins panel;
	/// the next call hides it and cancels the confirmation.
	/// </summary>
	private bool notification;
	/// <summary>
	/// Quantity in the confirmation panel. BuyConfirmation resets it to 1, and IncreaseValue and
	/// DecreaseValue keep it between 1 and 15.
	/// </summary>
	private int itemCount = 1;
	/// <summary>
	/// Name of the GameObject passed to BuyConfirmation. Buy and the quantity buttons only act on
	/// "Gem", "Boost" or "Shield"; any other name changes nothing.
	/// </summary>
	private string itemName = string.Empty;
	
		
	
	// Use this for initialization
	void Start () 
	{
		// Both notification panels and the blocker start hidden, whatever state they were saved
		// in.
		notificationPanelNotEnoughCoins.SetActive(false);
		notificationCanntbuyItem.SetActive(false);
		blocker.SetActive(false);

		
		// Menu-scene lookups by object name. The StorePanel close path and Buy use
		// mainMenuController in this scene, so it must be found here.
		if(Application.loadedLevelName == "MainMenu")
		{
			mainMenu = GameObject.Find ("MainMenuController");
			mainMenuController = mainMenu.GetComponent<MainMenuController>();
			mainMenuPanel = GameObject.Find("Menu Panel");
		}
		
		// Run-scene lookups. gameControllerScript and runInfoAnim are used by Enable and Buy, so
		// these named objects must exist in the GroundRunner scene.
		if(Application.loadedLevelName == "GroundRunner")
		{
			coinPanel.SetActive(false);
			gameController = GameObject.Find ("Controller");
			gameControllerScript = gameController.GetComponent<GameController>();
			runInfoPanel = GameObject.Find ("RunInfoPanel");
			runInfoAnim = runInfoPanel.GetComponent<Animator>();
			endStatPanel = GameObject.Find ("EndStatsPanel");	
		}	
		
		gemCount.text = DataHolder.Instance.playerCurrentGems + string.Empty;
		gemValue.text = DataHolder.Instance.playerCurrentGems.ToString();
		boostsCount.text = DataHolder.Instance.boostsCount.ToString();
		shieldsCount.text = DataHolder.Instance.shieldsCount.ToString();
		
		// Every coin label shows the same coin total.
		for(int i = 0; i < coinValue.Length; i++)
		{
			coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
		}
		
		notYetAvailable.gameObject.SetActive(false);
		
		// Shields unlock at player level 2 and boosts at level 4. For example, at level 3 the
		// shield lock is hidden and the boost lock is still shown.
		if(DataHolder.Instance.playerCurrentLevel >= 2)
		{
			shieldLock.SetActive(false);			
		}
		else
		{
			shieldLock.SetActive(true);	
		}
		
		if(DataHolder.Instance.playerCurrentLevel >= 4)
		{
			boostLock.SetActive(false);				
		}
		else
		{
			boostLock.SetActive(true);					
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Only clears the flag and plays no animation, so the next StorePanel call opens the store.
	/// </summary>
	public void HideStorePanel()
	{
		showStorePanel = false;
	}
	
	public void StorePanel() // STORE ANIMATION
	{
		// On Android, each open or close is logged to analytics as a "Store" screen view and sent
		// straight away.
		if(Application.platform == RuntimePlatform.Android)
        {
			GoogleAnalyticsV4.instance.LogScreen("Store");
			GoogleAnalyticsV4.instance.DispatchHits();	
		}			
		
		showStorePanel = !showStorePanel;
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		
		if(showStorePanel)
		{
			print ("Open!!!!!!");
			// Labels are refreshed on every open because the counts may have changed since Start.
			gemCount.text = DataHolder.Instance.playerCurrentGems.ToString();
			boostsCount.text = DataHolder.Instance.boostsCount.ToString();
			shieldsCount.text = DataHolder.Instance.shieldsCount.ToString();
		
			for(int i = 0; i < coinValue.Length; i++)
			{
				coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
			}

			storeAnimator.SetBool("showStorePanel", true);

			
			Enable(true);		
		}	
		else
		{
			// mmController is an inspector field and may be left unassigned. It is only told about
			// the close when it is set.
			if(mmController != null)
			{
				mmController.CloseShopCalled();
			}
			

			storeAnimator.SetBool("showStorePanel", false);
			
			Enable(false);
			
			// Puts the main menu back in its IDLE state once the store closes.
			if(Application.loadedLevelName == "MainMenu")
			{
				mainMenuController.currentMenuState = MainMenuController.MainMenuState.IDLE;				
			}
		}
	}
	
	public void BuyConfirmation(GameObject objectName)
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		showConfirmationPanel = true;

		// Each new item selection starts again at a quantity of 1.
		itemValue.text = "1";		
		itemCount = 1;
		
		blocker.SetActive(true);		
		StartCoroutine("OffColliderBlocker");			
		
		// Checks whether one unit is affordable: 1500 coins for a gem, 500 for a boost, 150 for a
		// shield. For example, 400 coins with "Boost" shows the not-enough-coins notification.
		// Otherwise the item is refused when its owned count is exactly 15, and if neither applies
		// the confirmation opens.
		if((objectName.name == "Gem" && DataHolder.Instance.playerCurrentCoins < 1500) || (objectName.name == "Boost" && DataHolder.Instance.playerCurrentCoins < 500) || (objectName.name == "Shield" && DataHolder.Instance.playerCurrentCoins < 150))
		{
			Notification();	
		}
		else if((objectName.name == "Boost" && DataHolder.Instance.boostsCount == 15) || (objectName.name == "Shield" && DataHolder.Instance.shieldsCount == 15))
		{
			notificationText.text = "You cannot buy more " + objectName.name +".";
			notificationCanntbuyItem.SetActive(true);
		}
		else
		{
			if(showConfirmationPanel)
			{
				confirmationPanelAnim.SetBool("showConfirmation", true);
			}
		}
		
		// The price label is set for one unit even when a notification was shown instead of the
		// confirmation.
		if(objectName.name == "Gem")
		{
			itemPrice.text = "1500";
		}
		else if(objectName.name == "Boost")
		{
			itemPrice.text = "500";
		}
		else if(objectName.name == "Shield")
		{
			itemPrice.text = "150";
		}

		// Stored last; Buy, IncreaseValue and DecreaseValue read it.
		itemName = objectName.name;
	}
	
	/// <summary>
	/// The total cost is itemCount times the unit price, and coins are checked again here because
	/// the quantity may have grown. For example, 3 shields cost 450; with 400 coins, Notification
	/// runs and nothing is bought.
	/// </summary>
	public void Buy()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		
		blocker.SetActive(true);		
		StartCoroutine("OffColliderBlocker");
		
		if(itemName == "Gem")
		{
			if(DataHolder.Instance.playerCurrentCoins >= (itemCount * 1500))
			{				
				//to add gems and deduct coins
				DataHolder.Instance.AddGem(itemCount);
				DataHolder.Instance.DeductCoins(itemCount * 1500);
				
				for(int i = 0; i < coinValue.Length; i++)
				{
					coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
				}
			
				gemCount.text = DataHolder.Instance.playerCurrentGems.ToString();			
				gemValue.text = DataHolder.Instance.playerCurrentGems.ToString();	
				confirmationPanelAnim.SetBool("showConfirmation",false);
				
				// A gem purchase sends two reports: "2" with the gem count and "0", then "3" with
				// "0" and the coins spent.
				DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","2",itemCount.ToString(),"0");								
				print ("Gems : " + itemCount);
				
				DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","3","0",(itemCount*1500).ToString());
				print ("Deduct Coins : " + (itemCount*1500));
				
				// After a purchase the scene's loading object is shown in either scene.
				if(Application.loadedLevelName == "MainMenu")
				{
					mainMenuController.loadingGameObject.SetActive(true);
				}				
				
				if(Application.loadedLevelName == "GroundRunner")
				{
					gameControllerScript.loadingObject.SetActive(true);
				}	
			}
			else
			{
				Notification();
			}
		}
		
		// These are separate ifs rather than else-ifs, but itemName matches at most one of them.
		if(itemName == "Boost")
		{
			if(DataHolder.Instance.playerCurrentCoins >= (itemCount * 500))
			{
				DataHolder.Instance.AddBoost(itemCount);						
				DataHolder.Instance.DeductCoins(itemCount * 500);
				
				for(int i = 0; i < coinValue.Length; i++)
				{
					coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
				}
			
				boostsCount.text = DataHolder.Instance.boostsCount.ToString();
				
				// In the run scene the GameController's own boost label is updated as well.
				if(Application.loadedLevelName == "GroundRunner")
				{
					gameControllerScript.boostsCountLabel.text = DataHolder.Instance.boostsCount.ToString();
				}
				
				confirmationPanelAnim.SetBool("showConfirmation",false);
				// A boost purchase sends only the "3" report, with the coins spent.
				DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","3","0",(itemCount*500).ToString());

				if(Application.loadedLevelName == "MainMenu")
				{
					mainMenuController.loadingGameObject.SetActive(true);
				}				
				
				if(Application.loadedLevelName == "GroundRunner")
				{
					gameControllerScript.loadingObject.SetActive(true);
				}	
			
			}
			else
			{
				Notification();
			}
		}
		
		// Follows the same steps as the boost branch, at 150 coins each.
		if(itemName == "Shield")
		{
			if(DataHolder.Instance.playerCurrentCoins >= (itemCount * 150))
			{
				DataHolder.Instance.AddShield(itemCount);				
				DataHolder.Instance.DeductCoins(itemCount * 150);
				
				for(int i = 0; i < coinValue.Length; i++)
				{
					coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
				}
			
				shieldsCount.text = DataHolder.Instance.shieldsCount.ToString();
				
				if(Application.loadedLevelName == "GroundRunner")
				{
					gameControllerScript.shieldsCountLabel.text = DataHolder.Instance.shieldsCount.ToString();
				}
				
				confirmationPanelAnim.SetBool("showConfirmation",false);
				DBConnector.Instance.CallJSP("UPDATERESOURCESCOUNT","3","0",(itemCount*150).ToString());
				
				if(Application.loadedLevelName == "MainMenu")
				{
					mainMenuController.loadingGameObject.SetActive(true);
				}				
				
				if(Application.loadedLevelName == "GroundRunner")
				{
					gameControllerScript.loadingObject.SetActive(true);
				}
			}
			else
			{
				Notification();
			}
		}
	}
	
	/// <summary>
	/// Raises the quantity by one, up to 15, and reprices it. For example, 2 gems become 3 and the
	/// price shows 4500. At 15 the label is rewritten with the same value.
	/// </summary>
	public void IncreaseValue()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		
		blocker.SetActive(true);
		StartCoroutine("OffColliderBlocker");

		
		if(itemCount == 15)
		{
			itemValue.text = "15";
		}
		else
		{
			itemCount++;
			itemValue.text = itemCount.ToString();
			
			if(itemName == "Gem")
			{
				itemPrice.text = (itemCount * 1500).ToString();
			}
			else if(itemName == "Boost")
			{
				itemPrice.text = (itemCount * 500).ToString();
			}
			else if(itemName == "Shield")
			{
				itemPrice.text = (itemCount * 150).ToString();
			}				


		}
	}
	
	/// <summary>
	/// Lowers the quantity by one, down to 1, and reprices it. For example, 2 boosts become 1 and
	/// the price shows 500.
	/// </summary>
	public void DecreaseValue()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		
		blocker.SetActive(true);
		StartCoroutine("OffColliderBlocker");
		
		if(itemCount == 1)
		{
			itemValue.text = "1";
		}
		else
		{
			itemCount--;
			itemValue.text = itemCount.ToString();
					
			if(itemName == "Gem")
			{
				itemPrice.text = (itemCount * 1500).ToString();
			}
			else if(itemName == "Boost")
			{
				itemPrice.text = (itemCount * 500).ToString();
			}
			else if(itemName == "Shield")
			{
				itemPrice.text = (itemCount * 150).ToString();
			}
		}
	}
	
	/// <summary>
	/// Closes the confirmation panel. Notification also calls this when it hides its panel.
	/// </summary>
	public void Cancel()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		blocker.SetActive(true);		
		StartCoroutine("OffColliderBlocker");
		
		confirmationPanelAnim.SetBool("showConfirmation", false);
		showConfirmationPanel = false;
	}
	
	/// <summary>
	/// Works by alternating calls. A failed check in BuyConfirmation or Buy shows the panel, and
	/// the next call, such as its close button, hides it and cancels the purchase.
	/// </summary>
	public void Notification()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		notification = !notification;
		if (notification) 
		{
			notificationPanelNotEnoughCoins.SetActive(true);	
		}	
		else
		{
			notificationPanelNotEnoughCoins.SetActive(false);
			Cancel();
		}
	}
	

	/// <summary>
	/// Hides only the cannot-buy panel and leaves the confirmation state alone.
	/// </summary>
	public void CloseNotifCannotBuyItem()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		notificationCanntbuyItem.SetActive(false);
	}
	
	/// <summary>
	/// Shows the not-available label for 2 seconds; the blocker still hides after 0.3 seconds.
	/// </summary>
	public void TriggerLabel()
	{
		AudioController.Instance.PlaySFX(AudioConstants.BUTTON_PRESS,false);
		blocker.SetActive(true);
		
		notYetAvailable.gameObject.SetActive(true);
		StartCoroutine("DisappearLabel");
		StartCoroutine("OffColliderBlocker");
	}
	
	/// <summary>
	/// Each call starts its own timer, so an earlier timer can hide the label before a later
	/// 2-second wait ends.
	/// </summary>
	public IEnumerator DisappearLabel()
	{
		yield return new WaitForSeconds(2.0f);
		
		notYetAvailable.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Hides the blocker again 0.3 seconds after the handler that started this coroutine showed it.
	/// </summary>
	public IEnumerator OffColliderBlocker()
	{
		yield return new WaitForSeconds(0.3f);
		blocker.SetActive(false);
	}
	
	/// <summary>
	/// Also saves the gem count to PlayerPrefs.
	/// </summary>
	public void UpdateGemValue()
	{
		gemValue.text = DataHolder.Instance.playerCurrentGems.ToString();
		
		PlayerPrefs.SetInt("PlayerCurrentGems",DataHolder.Instance.playerCurrentGems);
	}
	
	/// <summary>
	/// Updates every coin label, then saves the coin count to PlayerPrefs.
	/// </summary>
	public void UpdateCoinValue()
	{
		for(int i = 0; i < coinValue.Length; i++)
		{
			coinValue[i].text = DataHolder.Instance.playerCurrentCoins.ToString();
		}
		
		PlayerPrefs.SetInt("PlayerCurrentCoins",DataHolder.Instance.playerCurrentCoins);
	}
	
	/// <summary>
	/// True hides the scene's own menu while the store is open, and false restores it. In the run
	/// scene only the START and END states have a panel to hide or show.
	/// </summary>
	public void Enable(bool enable)
	{
		if(enable) // hide
		{
			if(Application.loadedLevelName == "MainMenu")
			{
				mainMenuPanel.SetActive(false);
			}
			
			if(Application.loadedLevelName == "GroundRunner")
			{					
				// runInfoAnim was found in Start, while endStatAnim must be assigned in the
				// inspector.
				if(gameControllerScript.currentState == GameController.GameStates.START)
				{					
					runInfoAnim.SetBool("showRuninfo", false);					
				}
				
				else if(gameControllerScript.currentState == GameController.GameStates.END)
				{	
					endStatAnim.SetBool("showEndStat", false);
				}	
			}			
		}
		else // show
		{
			if(Application.loadedLevelName == "MainMenu")
			{
				mainMenuPanel.SetActive(true);
			}
		
			if(Application.loadedLevelName == "GroundRunner")
			{
				if(gameControllerScript.currentState == GameController.GameStates.START)
				{
					
					runInfoAnim.SetBool("showRuninfo", true);
				}
				
				else if(gameControllerScript.currentState == GameController.GameStates.END)
				{	
					endStatAnim.SetBool("showEndStat", true);
				}
			}		
		}
		
	}
}
