/*
 * Fills the objective panels of the start, pause and end screens, and shows a two-second in-game
 * banner with a voice-over when an objective is reached. NotificationText parses
 * DataHolder.Instance.levelUpOutputString into private per-kind flags. SetRunStatsScreen then
 * walks the objectives in DataHolder.Instance.gameObjectives, re-enables check marks of finished
 * ones, fills each description placeholder with the goal count, and writes labels, sliders and
 * counts chosen by the GameController state. FindGameObjects gathers the check marks by tag and
 * must run before the first SetRunStatsScreen. The per-objective arrays hold three entries, so at
 * most three objectives are handled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class Objectives : MonoBehaviour {

	/// <summary>
	/// Distance is 0 and each later name counts up by one, so shield is 4.
	/// </summary>
	public enum ObjectiveSpriteName
	{
		Distance = 0,
		coin,
		Jump,
		boot,
		shield
	};

	/// <summary>
	/// currentState picks which screen's widgets SetRunStatsScreen writes, and didChangeLevel
	/// switches the end screen to full progress.
	/// </summary>
	public GameController gamecontroller;
	/// <summary>
	/// Banner shown during play. HideInGameNotification deactivates it two seconds after
	/// SetRunStatsScreen activates it.
	/// </summary>
	public GameObject inGameNotification;
	public UILabel inGameNotificationText;

	public GameObject[] checkMarkGameObject;

	/// <summary>
	/// Slot i + 3*j holds the j-th object tagged CheckMark plus i. Each FindGameObjects call puts
	/// nine fresh slots in front of whatever the array held before, so the array only grows.
	/// </summary>
	public  GameObject[] checkMarkTempGameObj;
	public UISprite[] ObjectivesIconSprite;

	/// <summary>
	/// Label, slider and count arrays for every screen are indexed by objective number and need an
	/// entry for each objective SetRunStatsScreen reaches in that state.
	/// </summary>
	public UILabel[] ObjectivesLabelStart;
	public UILabel[] ObjectivesLabelEndRun;
	public UILabel[] ObjectivesLabelPauseRun;
	
	public UISlider[] sliderValueAtStart;
	public UILabel[] percentValueAtStart;

	/// <summary>
	/// The pause widgets show run totals, while the start and end widgets normally show per-level
	/// totals.
	/// </summary>
	public UISlider[] sliderValueAtPause;
	public UILabel[] percentValueAtPause;
	
	public UISlider[] sliderValueAtEndGame;
	public UILabel[] percentValueAtEndGame;

	int found;
	private int tempCtr;
	private string[] words;
	private string tempData;
		
	/// <summary>
	/// Set only by NotificationText and cleared nowhere in this class; each one lets
	/// SetRunStatsScreen show the banner for objectives of its kind.
	/// </summary>
	private bool isDonetempDistance;
	private bool isDonetempJump;
	private bool isDonetempCoins;
	private bool isDonetempBoost;
	private bool isDonetempShield;
	private bool isDonetempHazards;
	private bool isDoneTempHazardsList;
	private int[] isDonetempHazardsList;
	private float hideTimer;
	private GameObjectives gameObjectives;
	private bool hasDistance = true;
	private bool hasHazards = true;
	private bool hasCrocs = true;
	private bool hasBoulder = true;
	private bool hasBonfire = true;
	private bool hasCoins = true;
	private bool hasItems = true;
	private bool hasJump = true;
	private bool hasHazardsList = true;
	/// <summary>
	/// levelUpOutputString is split on the pipe character, e.g. "dist|coins" gives the two words
	/// "dist" and "coins".
	/// </summary>
	private char[] delimiterChars = { '|' };
	/// <summary>
	/// Progress and goal per objective, three entries each; the slider value is their quotient,
	/// e.g. 150 of 500 gives 0.3.
	/// </summary>
	private float[] accForLevel = new float[3];
	private float[] totalGoalCount = new float[3];

	// Use this for initialization
	void Start () {
		// The null test covers only this startup hide; SetRunStatsScreen expects the banner to be
		// assigned whenever it shows a notification.
		if(inGameNotification != null)
		{
			inGameNotification.SetActive(false);
		}
	}	
	// Update is called once per frame
	void Update () {
	}

	#region ObjectivesScreen
	/// <summary>
	/// Turns every check mark off so SetRunStatsScreen can turn back on only those of finished
	/// objectives.
	/// </summary>
	void fnDisAbleAllSprite(){

		DisableArrayElems(checkMarkTempGameObj);
	}


	/// <summary>
	/// Activates each element whose index leaves remainder mod when divided by 3; with nine slots
	/// and mod 2 that is slots 2, 5 and 8. A mod of 3 or more matches nothing.
	/// </summary>
	public void EnableNthElements(GameObject[] arr, int mod){
		for (int i = 0; i < arr.Length; ++i) {
			// The null test lets slots that FindObjectsGeneric left empty pass without error.
			if(i % 3 == mod && arr[i] != null){
				arr[i].SetActive(true);
			}
		}
	}

	public void DisableArrayElems(GameObject[] arr){
		for(int j=0;j<arr.Length;++j){
			if(arr[j]!=null)
				arr[j].SetActive(false);
		}
	}
	/// <summary>
	/// Searches the tags tagName0, tagName1 and tagName2, and writes the j-th match for tag i to
	/// slot i + 3*j, e.g. the second CheckMark2 object goes to slot 5. With nine slots, each tag
	/// may match at most three objects; slots with no match keep their prior value.
	/// </summary>
	public void FindObjectsGeneric(GameObject[] receivingArr, string tagName)
	{
		for (int i = 0; i < 3; ++i)
		{
			// Unity returns an empty array when no active object has the tag and throws when the
			// tag is not defined in the project.
			GameObject[] foundArr = GameObject.FindGameObjectsWithTag(tagName+i);
			for(int j = 0; j < foundArr.Length; ++j){
				receivingArr[i+j*3] = foundArr[j];
			}
		}
	}
	public void FindGameObjects(){
		// An unset array becomes empty so the Concat below always has a sequence to append.
		GameObject[] earlier = checkMarkTempGameObj ?? new GameObject[0];
		// A new nine-slot array starts every slot at null before the tag search fills it.
		checkMarkTempGameObj = new GameObject[9];
		FindObjectsGeneric(checkMarkTempGameObj, "CheckMark");
		// Hidden check marks are not found again, so the earlier ones are kept (each slot keeps i % 3).
		checkMarkTempGameObj = checkMarkTempGameObj.Concat(earlier).ToArray();
	}

	/// <summary>
	/// Passes -1, which equals no objective index, so the screens refresh without any in-game
	/// banner.
	/// </summary>
	public void SetRunStatsScreen(){
		SetRunStatsScreen(-1);
	}
		
	/// <summary>
	/// For each objective, restores its check marks when finished and, in the GroundRunner scene
	/// only, fills the widgets for the current GameController state. showIdx names the one
	/// objective whose banner may show during GAME, and only if NotificationText set the flag of
	/// its kind. FindGameObjects must have filled checkMarkTempGameObj before the first call.
	/// </summary>
	public void SetRunStatsScreen(int showIdx){
	
		fnDisAbleAllSprite();

		isDonetempHazardsList = new int[DataHolder.Instance.accHazardsList.Length];
		// At most three objectives fit accForLevel and totalGoalCount, and the check-mark slots
		// use only remainders 0 to 2.
		for(int i=0;i<DataHolder.Instance.gameObjectives.gameObjectivesArr.Length;++i)
		{	
			if(DataHolder.Instance.gameObjectives.gameObjectivesArr[i].isGoalFinish){
				// Objective i owns every slot whose index has remainder i when divided by 3, e.g.
				// objective 1 owns 1, 4 and 7 and, after a second FindGameObjects, also 10, 13 and
				// 16.
				EnableNthElements(checkMarkTempGameObj, i);
			}

			// The description carries placeholders such as [dis]. Each block below whose test
			// matches substitutes the goal count, and when several blocks match, the later one
			// overwrites the same label.
			string description = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].goalDescription;
			
			//Distance
			if(Application.loadedLevelName == "GroundRunner")
			{	
		
				// Only the GroundRunner scene reaches these blocks; in any other scene only the
				// check marks change. Example: "Run [dis] m" with a goal of 500 becomes "Run 500
				// m".
				if(description.Contains("[dis]"))
				{
					string distanceString= description.Replace("[dis]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					// During play no label is written; the banner shows only for the objective
					// named by showIdx once NotificationText has seen a "dist" word.
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{		
						if(isDonetempDistance && showIdx == i)
						{
							inGameNotification.SetActive(true);
							inGameNotificationText.text = distanceString;
							
							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(index);

							// Started by name, so the earlier hide timer can be stopped by name
							// and the newer notification stays its full two seconds.
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					// Pause shows run totals such as accScore, not the per-level ones used on
					// START and END; e.g. accScore 120 and goal 500 give slider 0.24 and text
					// "120/500".
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = distanceString;
						accForLevel[i] = DataHolder.Instance.accScore;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						// With float division, a goal of 0 yields Infinity, or NaN when progress
						// is also 0, rather than an exception.
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accScore +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					// Start shows accScoreForLevel, the per-level accumulator.
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = distanceString;
						accForLevel[i] = DataHolder.Instance.accScoreForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accScoreForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						// After a level change every objective is shown as met: progress is set to
						// the goal, so the slider is 1 and the text reads e.g. "500/500".
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = distanceString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							// Without a level change the end screen shows per-level progress, the
							// same source START uses.
							ObjectivesLabelEndRun[i].text = distanceString;
							accForLevel[i] = DataHolder.Instance.accScoreForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accScoreForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
					}
				}
				
				//Jumps
				if(description.Contains("[jump]"))
				{
					// Jump objectives follow the same state pattern, reading accJumps on pause and
					// accJumpsForLevel on start and end; a "jumps" word gates the banner.
					string jumpString = description.Replace("[jump]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDonetempJump && showIdx == i)
						{
							inGameNotification.SetActive(true);
							inGameNotificationText.text = jumpString;

							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(index);
							
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = jumpString;
						accForLevel[i] = DataHolder.Instance.accJumps;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accJumps +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = jumpString;
						accForLevel[i] = DataHolder.Instance.accJumpsForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accJumpsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = jumpString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = jumpString;
							accForLevel[i] = DataHolder.Instance.accJumpsForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accJumpsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
					}
				}

				//Coins
				if(description.Contains("[coin]"))
				{
					// Coin objectives read accCoins on pause and accCoinsForLevel on start and
					// end; a "coins" word gates the banner.
					string coinString = description.Replace("[coin]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDonetempCoins && showIdx == i)
						{
							inGameNotification.SetActive(true);
							inGameNotificationText.text = coinString;

							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(index);
							
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = coinString;
						accForLevel[i] = DataHolder.Instance.accCoins;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accCoins +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = coinString;
						accForLevel[i] = DataHolder.Instance.accCoinsForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accCoinsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = coinString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = coinString;
							accForLevel[i] = DataHolder.Instance.accCoinsForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accCoinsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
					}
				}

				//Boost
				if(description.Contains("[boost]") && description.Contains("[val]"))
				{
					// Needs both [val] and [boost]: [val] takes the goal count and [boost] takes
					// obstacleName, e.g. "Use [boost] [val] times" with goal 3 becomes "Use
					// <obstacleName> 3 times".
					string tempVal=description.Replace("[val]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					string boostString= tempVal.Replace("[boost]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].obstacleName);

					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDonetempBoost && showIdx == i)
						{
							// play voice over
							int newRandomValue = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(newRandomValue);
						
							inGameNotification.SetActive(true);
							inGameNotificationText.text = boostString;
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = boostString;
						accForLevel[i] = DataHolder.Instance.accBoosts;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accBoosts +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = boostString;
						accForLevel[i] = DataHolder.Instance.accBoostsForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accBoostsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = boostString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];							
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = boostString;
							accForLevel[i] = DataHolder.Instance.accBoostsForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accBoostsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();				
						}
					}
				}

				//Shield
				if(description.Contains("[shield]") && description.Contains("[val]"))
				{
					// Same two-step substitution as the boost block, with [shield]; the counters
					// are accShields on pause and accShieldsForLevel on start and end.
					string tempVal=description.Replace("[val]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					string shieldString =tempVal.Replace("[shield]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].obstacleName);
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDonetempShield && showIdx == i)
						{
							// play voice over
							int newRandomValue = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(newRandomValue);

							inGameNotification.SetActive(true);
							inGameNotificationText.text = shieldString;
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = shieldString;
						accForLevel[i] = DataHolder.Instance.accShields;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accShields +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = shieldString;
						accForLevel[i] = DataHolder.Instance.accShieldsForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accShieldsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = shieldString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = shieldString;
							accForLevel[i] = DataHolder.Instance.accShieldsForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accShieldsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();		
						}
					}
				}

		

				//Hazards
				if(description.Contains("[numval]") && description.Contains("[obstacle]"))
				{
					// The goal count goes into [numval] and obstacleName into [obstacle]; the
					// banner flag is isDoneTempHazardsList, set by a "hasHazardsList" word.
					string tempVal=description.Replace("[numval]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					string obstacleString =tempVal.Replace("[obstacle]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].obstacleName);
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDoneTempHazardsList && showIdx == i)
						{
							inGameNotification.SetActive(true);
							inGameNotificationText.text = obstacleString;

							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(index);
							
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = obstacleString;
						// Pause adds the stored count for this obstacle to the current run's
						// count, both indexed by obstacleIndex, e.g. 4 stored plus 2 this run
						// shows "6/goal".
						int idx = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].obstacleIndex;
						accForLevel[i] = DataHolder.Instance.accHazardsList[idx] + DataHolder.Instance.currentRunHazardsList[idx];
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = accForLevel[i] +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = obstacleString;
						// Start and end look up accHazardsList through hazardCounter[i], the entry
						// for objective i, not through obstacleIndex.
						accForLevel[i] = DataHolder.Instance.accHazardsList[DataHolder.Instance.hazardCounter[i]];
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accHazardsList[DataHolder.Instance.hazardCounter[i]] +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = obstacleString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = obstacleString;
							accForLevel[i] = DataHolder.Instance.accHazardsList[DataHolder.Instance.hazardCounter[i]];
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accHazardsList[DataHolder.Instance.hazardCounter[i]] +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
					}
				}


				//Hazards
				if(description.Contains("[obs]"))
				{
					// General hazard objectives read accHazards on pause and accHazardsForLevel on
					// start and end; a "hazards" word gates the banner.
					string hazardString = description.Replace("[obs]", DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString());
					if(gamecontroller.currentState == GameController.GameStates.GAME)
					{
						if(isDonetempHazards && showIdx == i)
						{
							inGameNotification.SetActive(true);
							inGameNotificationText.text = hazardString;

							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
							AudioController.Instance.PlayVoiceOver(index);
							
							StopCoroutine("HideInGameNotification");
							StartCoroutine("HideInGameNotification");
						}
					}
					if(gamecontroller.currentState == GameController.GameStates.PAUSE)
					{
						ObjectivesLabelPauseRun[i].text = hazardString;
						accForLevel[i] = DataHolder.Instance.accHazards;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtPause[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtPause[i].text = DataHolder.Instance.accHazards +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.START)
					{
						ObjectivesLabelStart[i].text = hazardString;
						accForLevel[i] = DataHolder.Instance.accHazardsForLevel;
						totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
						sliderValueAtStart[i].value = accForLevel[i]/totalGoalCount[i];
						percentValueAtStart[i].text = DataHolder.Instance.accHazardsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
					}
					if(gamecontroller.currentState == GameController.GameStates.END)
					{
						if(gamecontroller.didChangeLevel)
						{
							ObjectivesLabelEndRun[i].text = hazardString;
							accForLevel[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString() + "/" + DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
						else
						{
							ObjectivesLabelEndRun[i].text = hazardString;
							accForLevel[i] = DataHolder.Instance.accHazardsForLevel;
							totalGoalCount[i] = DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount;
							sliderValueAtEndGame[i].value = accForLevel[i]/totalGoalCount[i];
							percentValueAtEndGame[i].text = DataHolder.Instance.accHazardsForLevel +"/"+ DataHolder.Instance.gameObjectives.gameObjectivesArr[i].totalGoalCount.ToString();
						}
					}
				}
				
				// Sits inside the objective loop, so on the end screen in GroundRunner one
				// voice-over request is made per objective.
				if(gamecontroller.currentState == GameController.GameStates.END)
				{
					// A level change picks from the positive range; otherwise one of two other
					// ranges is picked with equal odds.
					if(gamecontroller.didChangeLevel)
					{
						// play voice over
						int newRandomValue = UnityEngine.Random.Range(AudioConstants.POSITIVE_START, AudioConstants.POSITIVE_END+1);
						AudioController.Instance.PlayVoiceOver(newRandomValue);
					}
					else
					{
						// Int Range excludes its upper bound, so this yields 0 to 99 and the test
						// below holds for exactly 50 of the 100 values; the other picks add 1 to
						// their end constant for the same reason.
						int newRandomValue = UnityEngine.Random.Range(0, 100);
						
						if(newRandomValue >= 0 && newRandomValue < 50) // 50%
						{	
							// play voice over
							int index = UnityEngine.Random.Range(AudioConstants.MALAPIT_KEEP_START, AudioConstants.MALAPIT_KEEP_END+1);
							AudioController.Instance.PlayVoiceOver(index);
						}
						else
						{
							int index = UnityEngine.Random.Range(AudioConstants.GALINGAN_START, AudioConstants.GALINGAN_END+1);
							// This pick passes 2 as an extra argument to PlayVoiceOver; the other
							// calls pass only the index.
							AudioController.Instance.PlayVoiceOver(index, 2);
						}
					}
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Splits levelUpOutputString on '|', skips empty pieces such as the one after a trailing pipe,
	/// and sets one flag per word from the first keyword it contains in the listed order, so a word
	/// holding both "dist" and "coins" sets only the distance flag. Flags are only ever set, and
	/// the banner text is emptied. Call it before SetRunStatsScreen(showIdx) so the matching flag
	/// is set when the banner is wanted.
	/// </summary>
	public void NotificationText()
	{
		words = DataHolder.Instance.levelUpOutputString.Split(delimiterChars);
		inGameNotificationText.text = string.Empty;
		for (int i = 0; i < words.Length; i++) {
			if(!words[i].Equals(string.Empty))
			{				
			if(words[i].Contains("dist")){				
					isDonetempDistance=true;
				}	
				else if(words[i].Contains("jumps")){
					isDonetempJump = true;
				}				
				else if(words[i].Contains("boost")){
					isDonetempBoost = true;
				}
				else if(words[i].Contains("shield")){				
					isDonetempShield = true;
				}
				else if(words[i].Contains("coins")){
					isDonetempCoins = true;
				}
				else if(words[i].Contains("hasHazardsList"))
				{
					isDoneTempHazardsList = true;
				}
				else if(words[i].Contains("hazards")){
					isDonetempHazards = true;
				}
			}
		}
	}

	/// <summary>
	/// WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the two seconds do not pass
	/// and the banner stays up.
	/// </summary>
	public System.Collections.IEnumerator HideInGameNotification()
	{
		yield return new WaitForSeconds(2);
		inGameNotification.SetActive(false);
	}


	}
