/*
 * Keeps the player's settings, wallet, level progress and the current run's counters in one object
 * that survives scene loads. Starter reads the saved values from PlayerPrefs, and Save writes them
 * all back after every change. During a run the currentRun counters grow. CheckLevelUp adds them
 * to the level totals to build up to three objectives from the current levelRequirements row;
 * after a finished run with every goal met, it grants the rewards and zeroes the totals.
 * UpdateEndGameValues must then follow: it folds the run into the totals unless that level-up
 * already used it, adds the run's coins and tracks the best distance.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's saved data (settings, wallet, level progress), the level table and the current
/// run's counters. One instance lives across scene loads; everything is kept in PlayerPrefs.
/// </summary>
public class DataHolder : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject, so this stays the one
	/// instance.
	/// </summary>
	public static DataHolder Instance { get; private set; }

	/// <summary>
	/// Turns true only at the end of Starter, after every saved value has been loaded and the run
	/// counters reset.
	/// </summary>
	public bool isStartDone;

	public bool sfxSetting = true;
	public bool bgmSetting = true;
	public float sfxVolume = 1f;
	public float bgmVolume = 1f;

	/// <summary>
	/// ObscuredInt converts implicitly to and from int, so +=, -= and PlayerPrefs.SetInt work on
	/// these as on plain ints.
	/// </summary>
	public ObscuredInt playerCurrentCoins;
	public ObscuredInt playerCurrentGems;
	public int boostsCount;
	public int shieldsCount;

	public int playerCurrentLevel = 1;
	public int playerLocalHighscore;
	public int attireSelected;
	// Saved as soon as it changes: a finished tutorial stays finished even if the run is left.
	public bool showTutorial
	{
		// The default of 1 means a player with no saved key sees the tutorial.
		get { return PlayerPrefs.GetInt("ShowTutorial", 1) == 1; }
		set { PlayerPrefs.SetInt("ShowTutorial", value ? 1 : 0); }
	}
	/// <summary>
	/// True only when Starter finds no CinematicPlayed key; Starter sets that key at once, so a
	/// second Starter makes it false.
	/// </summary>
	public bool playCinematic;
	public bool showBoostArrow = true;
	public bool showShieldArrow = true;
	public int doneLastLevelCounter;
	public bool isDoneShowingCoinRewardNoti;
	public bool isTweakerGame;

	// Hazard types: 0 crocodile, 1 boulder, 2 bonfire.
	public string[] hazardNames = { "crocodiles", "boulders", "bonfires" };

	public int currentRunScore;
	public ObscuredInt currentRunCoins;
	public int currentJumpCounter;
	public int currentRunUseBoost;
	public int currentRunUseShield;
	public int currentRunHazards;
	/// <summary>
	/// Indexed by hazard type, matching hazardNames and accHazardsList.
	/// </summary>
	public int[] currentRunHazardsList = new int[3];

	/// <summary>
	/// The current level's saved totals; LevelUp zeroes them all.
	/// </summary>
	public int accScoreForLevel;
	public ObscuredInt accCoinsForLevel;
	public int accJumpsForLevel;
	public int accHazardsForLevel;
	public int accBoostsForLevel;
	public int accShieldsForLevel;
	public int accCrocsForLevel;
	public int accBouldersForLevel;
	public int accBonfiresForLevel;
	public int[] accHazardsList = new int[3];

	// Level totals plus the current run, refreshed by CheckLevelUp.
	public int accScore;
	public ObscuredInt accCoins;
	public int accJumps;
	public int accBoosts;
	public int accShields;
	public int accHazards;

	public GameObjectives gameObjectives = new GameObjectives();
	public int[] hazardCounter = new int[3];
	/// <summary>
	/// Names of the met goals joined by "|", for example "dist|jumps".
	/// </summary>
	public string levelUpOutputString = string.Empty;
	public int rewardGems;
	public int rewardCoins;

	/// <summary>
	/// One row per level; -1 leaves a goal unused. itemUse also names what an UNLOCK reward unlocks.
	/// </summary>
	public LevelRequirements[] levelRequirements =
	{
		new LevelRequirements { levelValue = 1, distance = 200, jumpTimes = 10, itemUse = LevelRequirements.ItemToUse.SHIELD, rewards = Rewards(0, 100, true) },
		new LevelRequirements { levelValue = 2, distance = 500, coinsToCollect = 50, useItemTimes = 2, itemUse = LevelRequirements.ItemToUse.SHIELD, rewards = Rewards(1, 200, false) },
		new LevelRequirements { levelValue = 3, jumpTimes = 60, crocsCleared = 3, totalHazardsCleared = 10, itemUse = LevelRequirements.ItemToUse.BOOST, rewards = Rewards(1, 0, true) },
		new LevelRequirements { levelValue = 4, distance = 1000, coinsToCollect = 150, useItemTimes = 2, itemUse = LevelRequirements.ItemToUse.BOOST, rewards = Rewards(2, 0, false) },
		new LevelRequirements { levelValue = 5, distance = 1500, jumpTimes = 120, bouldersCleared = 5, rewards = Rewards(2, 500, false) },
		new LevelRequirements { levelValue = 6, coinsToCollect = 300, useItemTimes = 3, itemUse = LevelRequirements.ItemToUse.SHIELD, bonfiresCleared = 5, rewards = Rewards(3, 0, false) },
		new LevelRequirements { levelValue = 7, distance = 3000, useItemTimes = 3, itemUse = LevelRequirements.ItemToUse.BOOST, totalHazardsCleared = 40, rewards = Rewards(3, 1000, false) },
		new LevelRequirements { levelValue = 8, jumpTimes = 250, coinsToCollect = 500, crocsCleared = 15, rewards = Rewards(4, 0, false) },
		new LevelRequirements { levelValue = 9, distance = 5000, bouldersCleared = 20, totalHazardsCleared = 80, rewards = Rewards(5, 2000, false) },
	};

	/// <summary>
	/// Rebuilt by each CheckLevelUp and never longer than three.
	/// </summary>
	private List<GameObjectivesArr> goalList = new List<GameObjectivesArr>();
	/// <summary>
	/// Set by LevelUp and cleared by UpdateEndGameValues, so a run that completed a level is not
	/// also added to the new level's totals.
	/// </summary>
	private bool didLevelUpThisRun;

	/// <summary>
	/// Builds a reward list in the order unlock, gems, coins, leaving out zero counts; Rewards(1,
	/// 0, true) gives UNLOCK then GEM 1.
	/// </summary>
	static Reward[] Rewards(int gems, int coins, bool unlock)
	{
		List<Reward> list = new List<Reward>();
		if(unlock)
			list.Add(new Reward { type = Reward.RewardType.UNLOCK });
		if(gems > 0)
			list.Add(new Reward { type = Reward.RewardType.GEM, count = gems });
		if(coins > 0)
			list.Add(new Reward { type = Reward.RewardType.COINS, count = coins });
		return list.ToArray();
	}

	void Awake()
	{
		if(Instance != null && Instance != this)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}

	void Start()
	{
		// Starter is public so the saved values can be reloaded later without a new Start.
		Starter();
	}

	public void Starter()
	{
		// Missing keys give sound on and full volume.
		sfxSetting = PlayerPrefs.GetInt("SFXSetting", 1) == 1;
		bgmSetting = PlayerPrefs.GetInt("BGMSetting", 1) == 1;
		sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
		bgmVolume = PlayerPrefs.GetFloat("BGMVolume", 1f);

		playerCurrentCoins = PlayerPrefs.GetInt("PlayerCurrentCoins", 0);
		playerCurrentGems = PlayerPrefs.GetInt("PlayerCurrentGems", 0);
		boostsCount = PlayerPrefs.GetInt("BoostsCount", 0);
		shieldsCount = PlayerPrefs.GetInt("ShieldsCount", 0);

		playerCurrentLevel = PlayerPrefs.GetInt("PlayerCurrentLevel", 1);
		playerLocalHighscore = PlayerPrefs.GetInt("PlayerLocalHighscore", 0);
		attireSelected = PlayerPrefs.GetInt("AttireSelected", 0);
		doneLastLevelCounter = PlayerPrefs.GetInt("DoneLastLevelCounter", 0);
		// Only whether these keys exist matters, not their value.
		showBoostArrow = !PlayerPrefs.HasKey("BoostAlreadyShow");
		showShieldArrow = !PlayerPrefs.HasKey("ShieldAlreadyShow");
		playCinematic = !PlayerPrefs.HasKey("CinematicPlayed");
		PlayerPrefs.SetInt("CinematicPlayed", 1);

		accScoreForLevel = PlayerPrefs.GetInt("AccScoreForLevel", 0);
		accCoinsForLevel = PlayerPrefs.GetInt("AccCoinsForLevel", 0);
		accJumpsForLevel = PlayerPrefs.GetInt("AccJumpsForLevel", 0);
		accHazardsForLevel = PlayerPrefs.GetInt("AccHazardsForLevel", 0);
		accBoostsForLevel = PlayerPrefs.GetInt("AccBoostsForLevel", 0);
		accShieldsForLevel = PlayerPrefs.GetInt("AccShieldsForLevel", 0);
		accCrocsForLevel = PlayerPrefs.GetInt("AccCrocsForLevel", 0);
		accBouldersForLevel = PlayerPrefs.GetInt("AccBouldersForLevel", 0);
		accBonfiresForLevel = PlayerPrefs.GetInt("AccBonfiresForLevel", 0);
		// Saved as e.g. "2|0|5"; a shorter saved list leaves the missing types at 0.
		string[] saved = PlayerPrefs.GetString("AccHazardsList", "0|0|0").Split('|');
		for(int i = 0; i < accHazardsList.Length; i++)
		{
			accHazardsList[i] = i < saved.Length ? int.Parse(saved[i]) : 0;
		}

		// Run counters are never saved, so every load starts them at zero.
		ResetSingleRunData();
		isStartDone = true;
	}

	/// <summary>
	/// Writes every saved field at once; showTutorial is not here because its setter saves itself.
	/// </summary>
	void Save()
	{
		PlayerPrefs.SetInt("SFXSetting", sfxSetting ? 1 : 0);
		PlayerPrefs.SetInt("BGMSetting", bgmSetting ? 1 : 0);
		PlayerPrefs.SetFloat("SFXVolume", sfxVolume);
		PlayerPrefs.SetFloat("BGMVolume", bgmVolume);

		PlayerPrefs.SetInt("PlayerCurrentCoins", playerCurrentCoins);
		PlayerPrefs.SetInt("PlayerCurrentGems", playerCurrentGems);
		PlayerPrefs.SetInt("BoostsCount", boostsCount);
		PlayerPrefs.SetInt("ShieldsCount", shieldsCount);

		PlayerPrefs.SetInt("PlayerCurrentLevel", playerCurrentLevel);
		PlayerPrefs.SetInt("PlayerLocalHighscore", playerLocalHighscore);
		PlayerPrefs.SetInt("AttireSelected", attireSelected);
		PlayerPrefs.SetInt("DoneLastLevelCounter", doneLastLevelCounter);

		PlayerPrefs.SetInt("AccScoreForLevel", accScoreForLevel);
		PlayerPrefs.SetInt("AccCoinsForLevel", accCoinsForLevel);
		PlayerPrefs.SetInt("AccJumpsForLevel", accJumpsForLevel);
		PlayerPrefs.SetInt("AccHazardsForLevel", accHazardsForLevel);
		PlayerPrefs.SetInt("AccBoostsForLevel", accBoostsForLevel);
		PlayerPrefs.SetInt("AccShieldsForLevel", accShieldsForLevel);
		PlayerPrefs.SetInt("AccCrocsForLevel", accCrocsForLevel);
		PlayerPrefs.SetInt("AccBouldersForLevel", accBouldersForLevel);
		PlayerPrefs.SetInt("AccBonfiresForLevel", accBonfiresForLevel);
		PlayerPrefs.SetString("AccHazardsList", string.Join("|", accHazardsList));
	}

	#region Settings
	/// <summary>
	/// Each setter changes one value and then saves everything.
	/// </summary>
	public void SetSFXSetting(bool isOn)
	{
		sfxSetting = isOn;
		Save();
	}

	public void SetBGMSetting(bool isOn)
	{
		bgmSetting = isOn;
		Save();
	}

	public void SetSFXVolume(float volume)
	{
		sfxVolume = volume;
		Save();
	}

	public void SetBGMVolume(float volume)
	{
		bgmVolume = volume;
		Save();
	}

	public void SetAttire(int attire)
	{
		attireSelected = attire;
		Save();
	}
	#endregion

	#region Wallet
	public void AddCoins(int count)
	{
		playerCurrentCoins += count;
		Save();
	}

	/// <summary>
	/// Nothing here stops the balance going below zero, so callers must check it first.
	/// </summary>
	public void DeductCoins(int count)
	{
		playerCurrentCoins -= count;
		Save();
	}

	public void AddGem(int count)
	{
		playerCurrentGems += count;
		Save();
	}

	public void RemoveGem(int count)
	{
		playerCurrentGems -= count;
		Save();
	}

	public void AddBoost(int count = 1)
	{
		boostsCount += count;
		Save();
	}

	public void AddShield(int count = 1)
	{
		shieldsCount += count;
		Save();
	}

	/// <summary>
	/// Like DeductCoins, this does not stop the count going below zero.
	/// </summary>
	public void RemoveBoost()
	{
		boostsCount--;
		Save();
	}

	public void RemoveShield()
	{
		shieldsCount--;
		Save();
	}
	#endregion

	#region Run and level progress
	public void ResetSingleRunData()
	{
		currentRunScore = 0;
		currentRunCoins = 0;
		currentJumpCounter = 0;
		currentRunUseBoost = 0;
		currentRunUseShield = 0;
		currentRunHazards = 0;
		currentRunHazardsList = new int[3];
	}

	/// <summary>
	/// Builds the current level's objectives (at most three) and marks the met ones; the run counts
	/// when endOfRun or inRun is set. Without either no run is going on, so a run left unfinished
	/// (back to the menu, run again) is dropped. With endOfRun and every goal met the level's
	/// rewards are granted and the next level starts; gameObjectives still describes the finished
	/// level. Returns goals 0..2 met and [3] levelled up.
	/// </summary>
	public bool[] CheckLevelUp(bool endOfRun = false, bool inRun = false)
	{
		// run is a 0 or 1 multiplier: with accScoreForLevel 150 and currentRunScore 80, a counted
		// run gives accScore 230; otherwise 150 and the run counters are zeroed.
		int run = (endOfRun || inRun) ? 1 : 0;
		if(run == 0)
			ResetSingleRunData();

		accScore = accScoreForLevel + run * currentRunScore;
		accCoins = accCoinsForLevel + run * currentRunCoins;
		accJumps = accJumpsForLevel + run * currentJumpCounter;
		accBoosts = accBoostsForLevel + run * currentRunUseBoost;
		accShields = accShieldsForLevel + run * currentRunUseShield;
		accHazards = accHazardsForLevel + run * currentRunHazards;

		// Levels past the table reuse its last row: with nine rows, level 12 reads index Min(12,
		// 9) - 1 = 8.
		LevelRequirements req = levelRequirements[System.Math.Min(playerCurrentLevel, levelRequirements.Length) - 1];
		bool useBoost = req.itemUse == LevelRequirements.ItemToUse.BOOST;
		// Ordered by hazard type index, the same as hazardNames.
		int[] typeGoals = { req.crocsCleared, req.bouldersCleared, req.bonfiresCleared };

		goalList.Clear();
		levelUpOutputString = string.Empty;
		// Goals are offered in this fixed order and AddGoal keeps only the first three with a
		// target of zero or more, so later goals in a row can be dropped.
		AddGoal(req.distance, accScore, "Run a total of [dis] m", "dist", string.Empty, 0);
		AddGoal(req.jumpTimes, accJumps, "Jump [jump] times", "jumps", string.Empty, 0);
		AddGoal(req.coinsToCollect, accCoins, "Collect [coin] coins", "coins", string.Empty, 0);
		if(useBoost)
			AddGoal(req.useItemTimes, accBoosts, "Use [val] [boost]", "boost", "boosts", 0);
		else
			AddGoal(req.useItemTimes, accShields, "Use [val] [shield]", "shield", "shields", 0);
		for(int t = 0; t < 3; t++)
		{
			// Type progress comes from accHazardsList, not the accCrocs/accBoulders/accBonfires
			// fields, which only copy it.
			AddGoal(typeGoals[t], accHazardsList[t] + run * currentRunHazardsList[t], "Pass [numval] [obstacle]", "hasHazardsList", hazardNames[t], t);
		}
		AddGoal(req.totalHazardsCleared, accHazards, "Clear [obs] hazards", "hazards", string.Empty, 0);

		gameObjectives.gameObjectivesArr = goalList.ToArray();
		bool[] result = new bool[4];
		// Starts false when no goal was built, so a level without goals can never be completed.
		bool allMet = goalList.Count > 0;
		for(int i = 0; i < 3; i++)
		{
			result[i] = i < goalList.Count && goalList[i].isGoalFinish;
			// Non-hazard goals and empty slots get 0 here, the same index as crocodiles.
			hazardCounter[i] = i < goalList.Count ? goalList[i].obstacleIndex : 0;
			if(i < goalList.Count && !result[i])
				allMet = false;
		}

		if(endOfRun && allMet)
		{
			LevelUp(req);
			result[3] = true;
		}
		return result;
	}

	void AddGoal(int target, int progress, string description, string word, string obstacleName, int obstacleIndex)
	{
		// A negative target skips the goal; a target of 0 is met at once because progress is at
		// least 0.
		if(target < 0 || goalList.Count >= 3)
			return;

		GameObjectivesArr goal = new GameObjectivesArr();
		goal.goalDescription = description;
		goal.totalGoalCount = target;
		goal.obstacleName = obstacleName;
		goal.obstacleIndex = obstacleIndex;
		goal.isGoalFinish = progress >= target;
		goalList.Add(goal);

		// The first met goal is added without a separator, later ones with "|".
		if(goal.isGoalFinish)
			levelUpOutputString += (levelUpOutputString.Length > 0 ? "|" : string.Empty) + word;
	}

	void LevelUp(LevelRequirements req)
	{
		rewardGems = 0;
		rewardCoins = 0;
		// Any reward that is neither GEM nor COINS counts as an unlock, and the row's itemUse
		// picks the flag: level 1 (SHIELD) sets HasShield, level 3 (BOOST) sets HasBoost.
		foreach(Reward reward in req.rewards)
		{
			if(reward.type == Reward.RewardType.GEM)
				rewardGems += reward.count;
			else if(reward.type == Reward.RewardType.COINS)
				rewardCoins += reward.count;
			else
				PlayerPrefs.SetInt(req.itemUse == LevelRequirements.ItemToUse.BOOST ? "HasBoost" : "HasShield", 1);
		}
		// Rewards go straight into the wallet; rewardGems and rewardCoins keep the amounts for
		// callers to show.
		playerCurrentGems += rewardGems;
		playerCurrentCoins += rewardCoins;

		// The new level starts from zero; the run that finished the old level is not carried over.
		accScoreForLevel = 0;
		accCoinsForLevel = 0;
		accJumpsForLevel = 0;
		accHazardsForLevel = 0;
		accBoostsForLevel = 0;
		accShieldsForLevel = 0;
		accCrocsForLevel = 0;
		accBouldersForLevel = 0;
		accBonfiresForLevel = 0;
		accHazardsList = new int[3];

		// At the last row the level stays put and the level can be repeated; doneLastLevelCounter
		// counts repeats up to 5.
		if(playerCurrentLevel < levelRequirements.Length)
		{
			playerCurrentLevel++;
		}
		else
		{
			doneLastLevelCounter = System.Math.Min(doneLastLevelCounter + 1, 5);
			isDoneShowingCoinRewardNoti = true;
		}
		didLevelUpThisRun = true;
		Save();
	}

	/// <summary>
	/// Adds the finished run to the level totals (unless CheckLevelUp(true) just levelled up, which
	/// used the run) and its coins to the wallet, and keeps the best distance. Returns true when the
	/// best distance was beaten.
	/// </summary>
	public bool UpdateEndGameValues()
	{
		// didLevelUpThisRun is only set by LevelUp, so skipping here depends on CheckLevelUp(true)
		// having run first for this run.
		if(!didLevelUpThisRun)
		{
			accScoreForLevel += currentRunScore;
			accCoinsForLevel += currentRunCoins;
			accJumpsForLevel += currentJumpCounter;
			accHazardsForLevel += currentRunHazards;
			accBoostsForLevel += currentRunUseBoost;
			accShieldsForLevel += currentRunUseShield;
			for(int i = 0; i < accHazardsList.Length; i++)
			{
				accHazardsList[i] += currentRunHazardsList[i];
			}
			// Keeps the per-type fields in step with accHazardsList after the run is added.
			accCrocsForLevel = accHazardsList[0];
			accBouldersForLevel = accHazardsList[1];
			accBonfiresForLevel = accHazardsList[2];
		}
		// Cleared either way, so the next run is counted normally.
		didLevelUpThisRun = false;

		// Run coins always reach the wallet, even on a level-up run whose totals were dropped.
		playerCurrentCoins += currentRunCoins;

		// Strictly greater: equalling the best distance is not a new best.
		bool isNewBest = currentRunScore > playerLocalHighscore;
		if(isNewBest)
			playerLocalHighscore = currentRunScore;
		Save();
		return isNewBest;
	}
	#endregion
}
