// The run scene ("GroundRunner", "Tweaker") and the rules it rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using S = GameController.GameStates;

public class RunTests : Play
{
	/// <summary>
	/// Account key passed to Register and used to look up Server.Accounts, so the tests can wait
	/// for server-side gems and coins to match the local wallet.
	/// </summary>
	const string Num = "09171234567";
	// A label as the screen shows it ("" when not shown).
	string L(string name) => Regex.Match(Show(), "  " + name + ": (.*)").Groups[1].Value;
	// How far ahead of the runner (local units) the nearest enabled collider of that name starts.
	float Ahead(string name) => UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.name == name && c.enabled)
		.Select(c => (c.bounds.min.x - Run.character.transform.position.x) * 100f).Where(x => x > -40f).DefaultIfEmpty(1e9f).Min();
	// To the run, courses forced (0 Meadow with a croc, 1 Creek with a gap, -1 random), START pressed, until GAME.
	void Go(int course = -1)
	{
		// Run is read only after ToRun has loaded the scene. The forced course is set before
		// StartGame, so the run starts with that choice in place; -1 leaves the choice random.
		ToRun();
		Run.forcedGeneratedPlatform = course;
		Do("press Controller StartGame");
		Until(() => Run.currentState == S.GAME);
	}
	/// <summary>
	/// Taps once when the obstacle's start is under 130 units ahead. A single tap is taken to be
	/// enough to clear it.
	/// </summary>
	void JumpOver(string name) { Until(() => Ahead(name) < 130f); Do("tap"); }
	/// <summary>
	/// Nothing here kills the runner; it just stops tapping and waits for END. Until gets the
	/// longer limit of 20 because reaching a hazard or gap can take a while.
	/// </summary>
	void Die() => Until(() => Run.currentState == S.END, 20f);
	// Presses the buttons that load the run scene again, until it is past its trivia.
	void Reload(params string[] buttons)
	{
		// Keeps the current controller so the wait below can tell the freshly loaded scene from
		// the one being replaced.
		var old = Run;
		Do(buttons);
		// A null check alone could pass on the old scene's Controller before it unloads. Requiring
		// a different GameController proves the reload happened.
		Until(() => GameObject.Find("Controller") is var c && c != null && c.GetComponent<GameController>() != old);
		// Four units of Wait get past the LoadingTrivia panel, as SceneStart shows: it sees the
		// trivia at 0.1 and RunInfoPanel after 4.
		Wait(4f);
	}
	// Runs on boosts (the player presses Boost whenever none runs) until done.
	void Boosted(Func<bool> done)
	{
		// A stock of 1000 keeps every press of UseBoost from being refused for lack of stock.
		Data.boostsCount = 1000;
		for(int i = 0; !done(); i++)
		{
			// Bounds the loop at 20000 frames, so a condition that never comes true fails the test
			// instead of hanging it.
			Assert.True(i < 20000);
			// Presses only between boosts, because a press while boosting is refused
			// (PowerUps_Refused). Each loop pass advances one frame.
			if(!Run.IsCharBoosting()) Do("press Controller UseBoost");
			Engine.Step();
		}
	}

	[Fact]
	public void SceneStart()
	{
		// A stock of 100 must show as "99+". showTutorial false makes the scene open on
		// RunInfoPanel instead of the tutorial.
		Data.boostsCount = 100; Data.shieldsCount = 7; Data.playerLocalHighscore = 321; Data.showTutorial = false;
		// The SFX press is made in the main menu. The later "SFXOff=sfx_off" check proves the
		// setting carries into the run scene.
		Do("press MainMenuController OnSFXButtonPress", "press MainMenuController LoadGame");
		Until(() => GameObject.Find("Controller") != null);
		Wait(0.1f);
		Assert.Contains("panels: LoadingTrivia(Clone)\n", Show());
		// While the trivia shows, the boosts label is still empty; it is filled only once the
		// scene is past it.
		Assert.Equal("", Run.boostsCountLabel.text);
		Wait(4f);
		string s = Show();
		Assert.Contains("panels: RunInfoPanel\n", s);
		Assert.Contains("BestDistance: 321 M", s);
		Assert.Contains("Goal: Run a total of 200 m\n  Count: 0/200", s);
		Assert.Contains("SFXOff=sfx_off", s);
		Assert.Equal("99+", Run.boostsCountLabel.text);
		Assert.Equal("7", Run.shieldsCountLabel.text);
		Assert.True(AudioController.Instance.musicSource.isPlaying);
		Assert.Equal("music1", AudioController.Instance.musicSource.clip.name);
		Assert.Empty(AndroidMessage.Open);
	}

	[Fact]
	public void NoConnection_DialogThenMenu()
	{
		ToRun();
		// The server is stopped while a run scene is open. The return to the menu is still
		// expected to succeed; only the next load of the run scene shows the dialog.
		Server.Stop();
		Do("press Controller ReturnToMainMenu");
		Until(() => Application.loadedLevelName == "MainMenu");
		ToRun();
		Assert.Contains("dialog: Connection Lost: Please check your internet connection", Show());
		// Dismissing the dialog sends the player back to MainMenu instead of leaving them in the
		// run.
		Do("ok");
		Until(() => Application.loadedLevelName == "MainMenu");
	}

	[Fact]
	public void Tutorial()
	{
		// Each tap advances the tutorial text, and RunInfoPanel is not shown while it runs.
		ToRun(true);
		Assert.Equal("Tap to jump!", L("TutorialText"));
		Assert.DoesNotContain("RunInfoPanel", Show());
		Do("tap");
		Assert.Equal("Tap while in mid-air to double jump!", L("TutorialText"));
		Do("tap");
		Wait(1f);
		Assert.Equal("", L("TutorialText"));
		Assert.Matches(@"^\d+ m$", L("ScoreText"));
		// Finishing the tutorial clears the flag both in memory and in PlayerPrefs, where 0 is
		// stored.
		Assert.False(Data.showTutorial);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowTutorial", 1));
		// Every platform after the first is a SafeCourse while the tutorial runs.
		Assert.All(Run.activePlatforms.Skip(1), p => Assert.StartsWith("SafeCourse", p.name));
	}

	[Fact]
	public void StartRun()
	{
		// Level 4 is the level at which the boost arrow appears.
		Data.playerCurrentLevel = 4;
		ToRun();
		Do("press Controller StartGame");
		var seen = new List<string>();
		// Records each change of the countdown text frame by frame. LastOrDefault is null at
		// first, so the first read is always recorded. The expected sequence starts at "READY!"
		// and has no repeats.
		do { Engine.Step(); if(L("CountdownLabel") is var t && t != seen.LastOrDefault()) seen.Add(t); } while(Run.currentState != S.GAME);
		Assert.Equal(new[] { "READY!", "3", "2", "1", "GO!" }, seen);
		string s = Show();
		Assert.Contains("BoostArrow=arrow", s);
		Assert.DoesNotContain("ShieldArrow", s);
		// Both buttons show at level 4 even with zero stock.
		Assert.Contains("BoostsCount: 0", s);
		Assert.Contains("ShieldsCount: 0", s);
		// Showing the arrow saves BoostAlreadyShow. That saved value is what keeps the arrow away
		// on the second run below.
		Assert.Equal(1, PlayerPrefs.GetInt("BoostAlreadyShow"));
		Wait(5f);
		Assert.DoesNotContain("BoostArrow", Show());
		// Pause then RunAgain reloads the scene. The arrow must not return because it is shown
		// once only.
		Reload("press Controller PauseGame", "press Controller RunAgain");
		Do("press Controller StartGame");
		Assert.DoesNotContain("BoostArrow", Show());
	}

	// Buttons by level or stock (ReEnableBoosts), arrows at levels 2 (shield) and 4 (boost) once.
	[Theory]
	[InlineData(1, 0, "", "")]
	[InlineData(1, 1, "", "B")]
	[InlineData(1, 0, "HasShield", "S")]
	[InlineData(2, 0, "", "S s")]
	[InlineData(3, 0, "", "S")]
	[InlineData(4, 0, "", "BS b")]
	public void StartRun_ButtonsAndArrows(int level, int boosts, string key, string expect)
	{
		// A non-empty key is stored as 1 in PlayerPrefs before the run, and it unlocks a button on
		// its own, as with HasShield at level 1.
		Data.playerCurrentLevel = level; Data.boostsCount = boosts;
		if(key != "") PlayerPrefs.SetInt(key, 1);
		Go();
		string s = Show();
		// Builds a short code: B and S for the count labels, then " b" and " s" for the arrows.
		// For example, level 4 with no stock gives "BS b", and level 1 with one boost gives "B".
		Assert.Equal(expect, (s.Contains("BoostsCount:") ? "B" : "") + (s.Contains("ShieldsCount:") ? "S" : "")
			+ (s.Contains("BoostArrow=") ? " b" : "") + (s.Contains("ShieldArrow=") ? " s" : ""));
	}

	[Theory]
	[InlineData(0, "")]
	[InlineData(1, "10")]
	[InlineData(2, "20")]
	[InlineData(3, "30")]
	[InlineData(4, "40")]
	[InlineData(5, "50")]
	public void BonusCoins_PerFinishedLastLevel(int done, string coins)
	{
		// The bonus is 10 coins per finished last level, so done = 3 gives CoinText "30". With
		// done = 0 no notice shows.
		Data.doneLastLevelCounter = done; Data.isDoneShowingCoinRewardNoti = true;
		ToRun();
		Do("press Controller StartGame");
		Assert.Equal(coins, L("CoinText"));
		Assert.Equal(done == 0 ? "" : "You now get " + coins + " bonus gold coins on every run!", L("CoinRewardText"));
		// The notice is cleared 2.5 units after the start.
		Wait(2.5f);
		Assert.Equal("", L("CoinRewardText"));
	}

	[Fact]
	public void LastLevelDone_NoticeOnNextRunOnly()
	{
		// Level 9 with these accumulated totals means this run completes the last level. EndLevel
		// then raises DoneLastLevelCounter from 0 to 1.
		Data.playerCurrentLevel = 9; Data.accScoreForLevel = 5000; Data.accHazardsForLevel = 80; Data.accHazardsList[1] = 20;
		Go(0); Die();
		Do("press Controller EndLevel");
		Assert.Equal(1, PlayerPrefs.GetInt("DoneLastLevelCounter"));
		// Two more runs: both get the 10-coin bonus, but only the first shows the notice.
		for(int run = 0; run < 2; run++)
		{
			Reload("press Controller RunAgain");
			Do("press Controller StartGame");
			Assert.Equal("10", L("CoinText"));
			Assert.Equal(run == 0 ? "You now get 10 bonus gold coins on every run!" : "", L("CoinRewardText"));
			Die();
			Do("press Controller EndLevel");
			// Waits until the loading object hides before the next Reload presses RunAgain.
			Until(() => !Run.loadingObject.activeSelf);
		}
	}

	[Fact]
	public void Running()
	{
		ToRun();
		// The far background's x is taken before the start, to prove it scrolls during the run.
		float bg = GameObject.Find("BGFarPiece0").transform.localPosition.x;
		Do("press Controller StartGame");
		Boosted(() => Data.currentRunScore > 150);
		Assert.Equal(Data.currentRunScore + " m", L("ScoreText"));
		// The move multiplier must have grown past 1.01 by 150 m.
		Assert.True(Run.generalMoveMultiplier > 1.01f);
		Assert.NotEqual(bg, GameObject.Find("BGFarPiece0").transform.localPosition.x);
		var p = Run.activePlatforms;
		Assert.True(p.Count >= 2);
		// Adjacent platforms must abut: each starts at the previous one's x plus its courseWidth,
		// compared to one decimal place.
		for(int i = 1; i < p.Count; i++)
			Assert.Equal(p[i - 1].transform.localPosition.x + p[i - 1].GetComponent<CourseInfo>().courseWidth, p[i].transform.localPosition.x, 1);
		// the score is what the platforms moved, once a frame however many there are, in frame time
		var last = p[p.Count - 1];
		// Follows the last platform's world x. As it moves left, the score gain should equal the
		// distance times runMeterConversion, within 1.5. For example, 3 units at a conversion of
		// 10 is 30 m.
		float x = last.transform.position.x;
		int score = Data.currentRunScore;
		Boosted(() => Data.currentRunScore > score + 20);
		Assert.Equal(score + (x - last.transform.position.x) * Run.runMeterConversion, Data.currentRunScore, 1.5);
	}

	// Easy courses to 700 m, then hard; the transition course after minDistToBGTransition flips forest/desert;
	// one mystery box a run, none before requiredDis; hazards cleared per type; pickups.
	[Fact]
	public void LongRun_PoolsTransitionMysteryBoxHazards()
	{
		// A fixed seed makes the random course choices the same on every run of the test.
		UnityEngine.Random.InitState(3);
		Go();
		var made = new List<(int score, string name, string tile, bool box)>();
		var seen = new HashSet<GameObject>();
		Boosted(() =>
		{
			// seen.Add is true only the first time, so each platform is recorded once, with the
			// score at which it first appeared. The very first batch drops the starting platform.
			foreach(var p in Run.activePlatforms.Where(seen.Add).Skip(made.Count == 0 ? 1 : 0))
			{
				var ci = p.GetComponent<CourseInfo>();
				made.Add((Data.currentRunScore, p.name, p.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "basicTile").sprite.name, ci.mysteryBox != null && ci.mysteryBox.activeSelf));
			}
			return Data.currentRunScore > 900;
		});
		// Scores from 700 to 705 are checked by neither rule, which leaves room for a course
		// chosen right at the switch.
		Assert.All(made.Where(m => m.score < 700), m => Assert.Matches("^(Meadow|Creek|TransitionCourse)", m.name));
		Assert.All(made.Where(m => m.score > 705), m => Assert.Matches("^(Bonfires|Boulders|TransitionCourse)", m.name));
		Assert.Contains(made, m => m.score > 705);
		// The first TransitionCourse must appear between 200 and 400 m. The tiles are forest
		// before it and desert on it and on the course after it.
		int t = made.FindIndex(m => m.name.StartsWith("TransitionCourse"));
		Assert.InRange(made[t].score, 200, 400);
		Assert.All(made.Take(t), m => Assert.Equal("basicTile_forest", m.tile));
		Assert.Equal("basicTile_desert", made[t].tile);
		Assert.Equal("basicTile_desert", made[t + 1].tile);
		// Exactly one course carries an active mystery box, and it is not before 100 m.
		Assert.Single(made, m => m.box);
		Assert.All(made.Where(m => m.box), m => Assert.True(m.score >= 100));
		Assert.True(Run.didGetMysteryBox);
		// Every hazard type was cleared at least once, and the total equals the sum of the
		// per-type counts.
		Assert.All(Data.currentRunHazardsList, n => Assert.True(n > 0));
		Assert.Equal(Data.currentRunHazardsList.Sum(), Data.currentRunHazards);
		Assert.True(Data.shieldsCount > 0);
	}

	[Fact]
	public void JumpLandDeathPickups()
	{
		// Creek is forced so that Gap0 is the obstacle.
		Go(1);
		Do("tap");
		Wait(0.2f);
		Assert.Contains("runner: GAME JUMP", Show());
		Do("tap");
		Assert.Contains("runner: GAME DOUBLE_JUMP", Show());
		Wait(2f);
		Assert.Contains("runner: GAME RUN, feet at y 0", Show());
		// Two taps, a jump and a double jump, still count as one jump.
		Assert.Equal(1, Data.currentJumpCounter);
		JumpOver("Gap0");
		// A boost pickup after the gap raises the stock to 1, and the label and PlayerPrefs both
		// follow.
		Until(() => Data.boostsCount == 1);
		Assert.Equal("1", Run.boostsCountLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("BoostsCount"));
		Assert.Equal(Data.currentRunCoins + "", L("CoinText"));
		Assert.True(Data.currentRunCoins > 5);
		Die();
		Assert.Contains("runner: END DEAD", Show());
	}

	// Hazards kill (HIT) unless shielded, boosted or invulnerable (after a boost); gaps kill (DEAD) unless boosted.
	[Theory]
	[InlineData(0, "", "END HIT")]
	[InlineData(0, "UseShield", "GAME")]
	[InlineData(0, "UseBoost", "GAME")]
	[InlineData(0, "invul", "GAME")]
	[InlineData(1, "", "END DEAD")]
	[InlineData(1, "UseShield", "END DEAD")]
	[InlineData(1, "UseBoost", "GAME")]
	public void Deaths(int course, string power, string expect)
	{
		// One of each, so either power in the row can be used.
		Data.boostsCount = Data.shieldsCount = 1;
		Go(course);
		string obstacle = course == 0 ? "Hazard_Croc" : "Gap0";
		if(power == "invul")
		{
			// The boost is pressed 2400 units early so that it has ended, leaving only
			// invulnerability, when the croc or gap is reached.
			Until(() => Ahead(obstacle) < 2400f);
			Do("press Controller UseBoost");
			Until(() => Ahead(obstacle) < 0f || Run.currentState == S.END);
			// Checked at the obstacle's start: still invulnerable, no longer boosting.
			Assert.True(Run.IsCharInvul() && !Run.IsCharBoosting());
		}
		else
		{
			// Other rows press the power, if any, 300 units before the obstacle.
			Until(() => Ahead(obstacle) < 300f);
			if(power != "") Do("press Controller " + power);
		}
		// Ahead exceeds 1000 once the obstacle is more than 40 units behind or disabled, since no
		// match falls back to 1e9. The wait also ends on death.
		Until(() => Ahead(obstacle) > 1000f || Run.currentState == S.END);
		Wait(1f);
		Assert.Contains("runner: " + expect, Show());
		// The croc counts as a cleared hazard only when the runner survived it.
		if(course == 0) Assert.Equal(expect == "GAME" ? 1 : 0, Data.currentRunHazardsList[0]);
	}

	[Fact]
	public void BoostAndShield()
	{
		Data.boostsCount = Data.shieldsCount = 2;
		Go(0);
		// The first attire's renderer is watched to see the post-boost blinking.
		var skin = Run.baseAvatar.attires[0].GetComponent<SpriteRenderer>();
		Do("press Controller UseBoost");
		Assert.Equal("1", L("BoostsCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("BoostsCount"));
		Wait(1f);
		Assert.Contains("BoostTimer=boost_timer", Show());
		// One unit into the boost, the blocker fill is near half.
		Assert.InRange(Run.boostBlockerSprite.fillAmount, 0.4f, 0.6f);
		Until(() => !Run.IsCharBoosting());
		Assert.DoesNotContain("BoostTimer", Show());
		var blink = new HashSet<bool>();
		// During invulnerability the skin is toggled, so both states are seen. It must end
		// visible.
		for(; Run.IsCharInvul(); Engine.Step()) blink.Add(skin.enabled);
		Assert.Equal(2, blink.Count);
		Assert.True(skin.enabled);
		Do("press Controller UseShield");
		Assert.Equal("1", L("ShieldsCount"));
		var fx = new List<bool>();
		// Over 58 frames the shield effect stays on for the first 28, then starts blinking in the
		// last 28.
		for(int i = 0; i < 58; i++, Engine.Step()) fx.Add(Run.shieldFX.activeSelf);
		Assert.All(fx.Take(28), f => Assert.True(f));
		Assert.Contains(false, fx.Skip(30));
		// By then the blocker fill is nearly empty, and 0.2 later the shield has ended.
		Assert.InRange(Run.shieldBlockerSprite.fillAmount, 0f, 0.1f);
		Assert.Contains("ShieldTimer=shield_timer", Show());
		Wait(0.2f);
		Assert.False(Run.shieldFX.activeSelf || Run.IsShielding());
		Assert.DoesNotContain("ShieldTimer", Show());
	}

	// Refused when out of stock, while another power-up runs, or when dead.
	[Fact]
	public void PowerUps_Refused()
	{
		// Only shields are stocked, so the first UseBoost is refused for lack of stock.
		Data.shieldsCount = 1;
		Go(0);
		Do("press Controller UseBoost");
		Assert.False(Run.IsCharBoosting());
		Do("press Controller UseShield");
		// With a shield running, the boost is refused even with stock. The second shield is
		// refused with none left, which leaves the counts at (1, 0).
		Data.boostsCount = 1;
		Do("press Controller UseBoost", "press Controller UseShield");
		Assert.False(Run.IsCharBoosting());
		Assert.Equal((1, 0), (Data.boostsCount, Data.shieldsCount));
		Until(() => !Run.IsShielding());
		// Once the shield ends the boost starts. A shield restocked during it is refused, which
		// leaves (0, 1).
		Do("press Controller UseBoost");
		Data.shieldsCount = 1;
		Do("press Controller UseShield");
		Assert.Equal((0, 1), (Data.boostsCount, Data.shieldsCount));
		Until(() => !Run.IsCharBoosting() && !Run.IsCharInvul());
		Data.boostsCount = 1;
		// After death both powers are refused and the stock of one each is untouched.
		Die();
		Do("press Controller UseBoost", "press Controller UseShield");
		Assert.False(Run.IsCharBoosting() || Run.IsShielding());
		Assert.Equal((1, 1), (Data.boostsCount, Data.shieldsCount));
	}

	[Fact]
	public void Pause()
	{
		Go(0);
		// One tap gives the jump mission its "1/10".
		Do("tap");
		Wait(1f);
		Do("press Controller PauseGame");
		string s = Show();
		Assert.Contains("MissionPanel", s);
		Assert.Contains("Count: " + Data.currentRunScore + "/200", s);
		Assert.Contains("Count: 1/10", s);
		// The score must not move while paused.
		Wait(2f);
		Assert.Equal(Data.currentRunScore + " m", L("ScoreText"));
		Do("press Controller Resume");
		Assert.Equal("Tap to continue", L("PauseWaitTapText"));
		Assert.DoesNotContain("MissionPanel", Show());
		// After Resume the game waits for a tap in PAUSE_WAIT_TAP, even a unit later.
		Wait(1f);
		Assert.Equal(S.PAUSE_WAIT_TAP, Run.currentState);
		Do("tap");
		Assert.Equal(S.GAME, Run.currentState);
		Assert.Equal("", L("PauseWaitTapText"));
		Do("key Escape");
		Assert.Equal(S.PAUSE, Run.currentState);
		Do("press Controller Resume", "tap");
		// Losing focus during GAME pauses and shows the missions.
		Engine.ApplicationPause(true);
		Assert.Equal(S.PAUSE, Run.currentState);
		Assert.Contains("MissionPanel", Show());
	}

	[Fact]
	public void InRunNotice()
	{
		// Nine accumulated jumps mean one tap completes "Jump 10 times". Its notice is cleared
		// after 2.1.
		Data.accJumpsForLevel = 9;
		Go(0);
		Assert.Equal("", L("NotificationText"));
		Do("tap");
		Assert.Equal("Jump 10 times", L("NotificationText"));
		Wait(2.1f);
		Assert.Equal("", L("NotificationText"));
	}

	[Fact]
	public void EndOfRun()
	{
		Register(Num);
		// Gems are set both on the server account and locally, so a revive can be traced on both.
		Server.Accounts[Num].gems = 5; Data.playerCurrentGems = 5;
		Go(0); Die();
		Assert.Contains("EndPopup", Show());
		// The first revive costs 1 gem.
		Assert.Equal(("5", "1"), (L("GemCount"), L("ReviveCost")));
		Do("press Controller ContinueRun");
		// The local wallet drops at once; the server account follows later.
		Assert.Equal(4, (int)Data.playerCurrentGems);
		Until(() => Server.Accounts[Num].gems == 4);
		Until(() => L("CountdownLabel") == "READY!");
		Until(() => Run.currentState == S.GAME);
		Die();
		// The second revive costs 2.
		Assert.Equal(("4", "2"), (L("GemCount"), L("ReviveCost")));
		int dist = Data.currentRunScore, coins = Data.currentRunCoins;
		Do("press Controller EndLevel");
		string s = Show();
		Assert.Contains("EndStatsPanel", s);
		// The first run sets the best distance, so BestDistanceEnd equals this run's distance and
		// the highscore is saved.
		Assert.Contains($"RunDistLabel: {dist} M\n  CoinsCollected: {coins}\n  BestDistanceEnd: {dist} M", s);
		Assert.Contains("Medal=medal", s);
		Assert.Contains($"Goal: Run a total of 200 m\n  Count: {dist}/200", s);
		Assert.Equal(coins, (int)Data.playerCurrentCoins);
		Assert.Equal(dist, PlayerPrefs.GetInt("PlayerLocalHighscore"));
		// The run's coins reach the server account.
		Until(() => Server.Accounts[Num].coins == coins);
	}

	// Revive cost rises by one each time; not enough gems -> its popup, nothing taken.
	[Fact]
	public void Revive_CostRisesThenNotEnough()
	{
		Data.playerCurrentGems = 2;
		Go(0); Die();
		Do("press Controller ContinueRun");
		Until(() => Run.currentState == S.GAME);
		Die();
		// After one revive, 1 gem is left against a cost of 2.
		Assert.Equal("2", L("ReviveCost"));
		Do("press Controller ContinueRun");
		Assert.Equal("Not enough gems.", L("NotEnoughGemsText"));
		// The refused revive takes nothing, and the state stays END.
		Assert.Equal(1, (int)Data.playerCurrentGems);
		Assert.Equal(S.END, Run.currentState);
		Do("press Controller CloseNotEnoughPopUp");
		Assert.Equal("", L("NotEnoughGemsText"));
	}

	// A revive after falling into a gap puts the runner on the gap's continue point (40 up, after it).
	[Fact]
	public void Revive_AfterGap()
	{
		Data.playerCurrentGems = 1;
		Go(1); Die();
		Do("press Controller ContinueRun");
		// Right after the revive the feet are 40 above, on the gap's continue point. After the
		// countdown they land back at 0.
		Assert.Contains("feet at y 40 above", Show());
		Until(() => Run.currentState == S.GAME);
		Wait(1f);
		Assert.Contains("runner: GAME RUN, feet at y 0", Show());
	}

	[Fact]
	public void LevelUp_RewardPanelThenStats()
	{
		Register(Num);
		// These totals make this run finish level 1's goals. The jumps are already 10, and the
		// distance goal shows capped at 200/200.
		Data.accScoreForLevel = 200; Data.accJumpsForLevel = 10;
		Go(0); Die();
		int coins = Data.currentRunCoins;
		Do("press Controller EndLevel");
		// The reward panel comes first with 100 coins and no gems. Level 2 is saved and HasShield
		// is set.
		Assert.Equal(("0", "100"), (L("RewardedGems"), L("RewardedCoins")));
		Assert.DoesNotContain("EndStatsPanel", Show());
		Assert.Equal(2, PlayerPrefs.GetInt("PlayerCurrentLevel"));
		Assert.True(PlayerPrefs.HasKey("HasShield"));
		// The server gets the run's coins plus the 100 reward.
		Until(() => Server.Accounts[Num].coins == coins + 100);
		// Only closing the reward panel shows EndStatsPanel.
		Do("press Controller CloseLevelupRewardPanel");
		string s = Show();
		Assert.Contains("EndStatsPanel", s);
		Assert.Contains("Goal: Run a total of 200 m\n  Count: 200/200", s);
	}

	// To a run's end with the mystery box taken (boosting until it is), then its reward.
	void BoxTaken(string number)
	{
		Register(number);
		// The same seed as LongRun makes a box appear on the generated courses.
		UnityEngine.Random.InitState(3);
		Go();
		// Once the box is taken Boosted stops pressing, the boost runs out, and Die waits for the
		// runner to hit something.
		Boosted(() => Run.didGetMysteryBox);
		Die();
	}
	void BoxRun(string number, string prize)
	{
		// The server is told to give this single prize when the box is opened.
		Server.Prizes = new[] { prize };
		BoxTaken(number);
		Do("press Controller EndLevel");
		Assert.Equal("You found a mystery box!", L("RewardPopupText"));
		Do("press Controller OpenMysteryBox");
		// Done when the prize label is filled and loading has hidden.
		Until(() => L("RewardTopBigLabel") != "" && !Run.loadingObject.activeSelf);
	}

	// The prize as the reward screen shows it equals what the wallet got.
	void Won()
	{
		Assert.Equal("You have won", L("RewardTopLabel"));
		// Reads labels such as "x50 COINS" or "x1 GEM". The wallet must hold exactly that, with 0
		// of the other currency, so "x50 COINS" expects (50, 0).
		var won = Regex.Match(L("RewardTopBigLabel"), @"^x(\d+) (COINS|GEMS?)$");
		int n = int.Parse(won.Groups[1].Value);
		Assert.Equal(won.Groups[2].Value == "COINS" ? (n, 0) : (0, n), ((int)Data.playerCurrentCoins, (int)Data.playerCurrentGems));
	}

	[Fact]
	public void MysteryBox()
	{
		// Prize "0" is a plain prize, checked by Won.
		BoxRun(Num, "0");
		Won();
		int coins = Data.playerCurrentCoins, gems = Data.playerCurrentGems;
		// Waits for the server account to match the local wallet.
		Until(() => Server.Accounts[Num].coins == coins && Server.Accounts[Num].gems == gems);
		int dist = Data.currentRunScore;
		Do("press Controller RewardOkayButtonPressed");
		Assert.Contains("EndStatsPanel", Show());
		// The stats panel after the reward shows this run's distance.
		Assert.StartsWith(dist.ToString(), L("RunDistLabel"));
		Until(() => Server.Accounts[Num].coins == Data.playerCurrentCoins && !Run.loadingObject.activeSelf);
	}

	// The special prizes go through the telco check: its words by telco and prize.
	[Theory]
	[InlineData("09171234567", "P10", "You got a prize! Please expect it within 48 hours.")]
	[InlineData("09171234567", "LOAD50", "You got a prize. Please expect a call from customer service")]
	[InlineData("09181234567", "P20", "You will receive a message regarding your special prize.")]
	public void MysteryBox_SpecialPrize(string number, string prize, string words)
	{
		// The wording depends on the number and the prize. These prizes show a special reward and
		// add nothing to the wallet.
		BoxRun(number, prize);
		Assert.Equal(("You have won a", "SPECIAL REWARD"), (L("RewardTopLabel"), L("RewardTopBigLabel")));
		Assert.StartsWith(words, L("RewardBottomLabel"));
		Assert.Equal("mysteryBox", Run.rewardIconSprite.spriteName);
		Assert.Equal((0, 0), ((int)Data.playerCurrentCoins, (int)Data.playerCurrentGems));
	}

	// Server down with the box taken: one prize at the box, none for a revive, then the no-connection dialog.
	[Theory, InlineData(false), InlineData(true)]
	public void MysteryBox_ServerDown(bool revive)
	{
		// One gem is given only when reviving, so the revive can be paid for.
		Data.playerCurrentGems = revive ? 1 : 0;
		BoxTaken(Num);
		// The server fails only after the box is taken, so the failure hits the revive or the box
		// opening.
		Server.Failing = true;
		if(revive) Do("press Controller ContinueRun");
		else Do("press Controller EndLevel", "press Controller OpenMysteryBox");
		Until(() => AndroidMessage.Open.Count > 0);
		// Gives replies 20 more frames, sleeping 10 ms before each, so a second dialog would have
		// time to open before the check for a single one.
		for(int i = 0; i < 20; i++) { System.Threading.Thread.Sleep(10); Engine.Step(); }
		Assert.Contains("dialog: Connection Lost", Show());
		Assert.Single(AndroidMessage.Open);
		// A revive shows no prize and the wallet stays empty. Opening the box still shows a prize
		// the wallet got.
		if(revive) Assert.Equal((0, 0, ""), ((int)Data.playerCurrentCoins, (int)Data.playerCurrentGems, L("RewardTopBigLabel")));
		else Won();
	}

	[Fact]
	public void RunAgainStoreSoundReturn()
	{
		Go(0); Die();
		Do("press Controller EndLevel");
		Reload("press Controller RunAgain");
		Assert.Contains("panels: RunInfoPanel\n", Show());
		// The second press of ShowStorePanel closes the store.
		Do("press Controller ShowStorePanel");
		Assert.Contains("StorePanel", Show());
		Do("press Controller ShowStorePanel");
		Assert.DoesNotContain("StorePanel", Show());
		// Both sound buttons turn their sounds off and save 0.
		Do("press Controller OnSFXButtonPress", "press Controller OnBGMButtonPress");
		Assert.Contains("SFXOff=sfx_off, BGMOff=bgm_off", Show());
		Assert.Equal((0, 0), (PlayerPrefs.GetInt("SFXSetting"), PlayerPrefs.GetInt("BGMSetting")));
		Do("press Controller ReturnToMainMenuConfirmation");
		Assert.Equal("Return to the main menu?", L("ReturnText"));
		// Cancel hides the question and keeps the run scene.
		Do("press Controller CancelConfirmation");
		Assert.Equal("", L("ReturnText"));
		Wait(1f);
		Assert.Equal("GroundRunner", Application.loadedLevelName);
		Do("press Controller ReturnToMainMenuConfirmation", "press Controller ReturnToMainMenu");
		Until(() => Application.loadedLevelName == "MainMenu");
	}

	[Fact]
	public void Tweaker()
	{
		// A saved deceleration of 1 is shown by the Tweaker panel below, while
		// charJumpDeceleration is still 15 after the reset.
		PlayerPrefs.SetFloat("JumpDeceleration", 1f);
		// Coins of 7 must be unchanged once the Tweaker run ends.
		Data.playerCurrentCoins = 7;
		Do("press MainMenuController LoadTweaker");
		Until(() => GameObject.Find("Controller") != null);
		Wait(4f);
		Do("tap");
		Wait(0.2f);
		Assert.Contains("panels: TweakingPanel\n", Show());
		Assert.Contains("runner: GAME JUMP", Show());
		Die();
		// A Tweaker run counts no jumps, coins or distance.
		Assert.Equal((0, 0, 0), (Data.currentJumpCounter, (int)Data.currentRunCoins, Data.currentRunScore));
		Reload("press Controller ResetLevel");
		Assert.Equal("Tweaker", Application.loadedLevelName);
		Assert.Equal(15f, Run.charJumpDeceleration);
		// A slider value of 1 is saved as is and gives initialJumpSpeed 10.
		Do("slider InitJumpSpeed 1");
		Assert.Equal(1f, PlayerPrefs.GetFloat("InitJumpSpeed"));
		Assert.Equal(10f, Run.initialJumpSpeed);
		Assert.Contains("JumpDeceleration=1, FallAcceleration=", Show());
		Die();
		Do("press Controller EndLevel");
		Until(() => Application.loadedLevelName == "MainMenu");
		// Back in the menu, the coins are still 7, no highscore is saved and the level stays at
		// its default of 1.
		Assert.Equal((7, 0, 1), ((int)Data.playerCurrentCoins, PlayerPrefs.GetInt("PlayerLocalHighscore"), PlayerPrefs.GetInt("PlayerCurrentLevel", 1)));
	}
}
