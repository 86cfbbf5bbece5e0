/*
 * Tests the run scene and its shared parts: audio that survives scene loads, slider volumes,
 * obstacle and mystery-box animations, objectives, level-up rewards and saving, the last-level
 * counter and the best distance. Boot writes saved keys and restarts the game on the same save
 * file, then MenuReady waits for the menu's level label. Die starts a run and waits for the END
 * state without any tap. Place copies a course under the controller's platform parent so it
 * scrolls with the run. Several tests then boot again to check what was written to PlayerPrefs.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using S = GameController.GameStates;

public class PartsTests : Play
{
	/// <summary>
	/// Each call looks the object up again by name, so these helpers follow the current scene's
	/// objects after a load.
	/// </summary>
	static AudioSource Src(string n) => Get<AudioSource>(n);
	/// <summary>
	/// Returns the clip name only while the source plays, else "-", so one comparison checks both
	/// the clip and that it is sounding.
	/// </summary>
	static string Playing(string n) => Src(n).isPlaying ? Src(n).clip.name : "-";
	/// <summary>
	/// One token per source under the audio controller, clip name plus isPlaying, such as
	/// "sfx0False"; comparing two snapshots catches any source that started, stopped or changed
	/// clip.
	/// </summary>
	static string Heard => string.Join(",", AudioController.Instance.GetComponentsInChildren<AudioSource>().Select(s => s.clip?.name + s.isPlaying));
	/// <summary>
	/// Counts the live objects tagged CheckMark0, CheckMark1 and so on, one tag per goal row.
	/// </summary>
	static int Marks(int i) => GameObject.FindGameObjectsWithTag("CheckMark" + i).Length;

	// Saved data, then the game started again on the same save file.
	void Boot(params object[] kv)
	{
		// Pairs are key then value: strings and floats get their own setters, and anything else is
		// cast to int, so a value of another type throws InvalidCastException.
		for(int i = 0; i < kv.Length; i += 2)
			if(kv[i + 1] is string s) PlayerPrefs.SetString((string)kv[i], s);
			else if(kv[i + 1] is float f) PlayerPrefs.SetFloat((string)kv[i], f);
			else PlayerPrefs.SetInt((string)kv[i], (int)kv[i + 1]);
		Host.Start(0f);
		MenuReady();
	}

	void MenuReady()
	{
		// A non-empty level label marks a finished menu boot; the short wait lets the scene run a
		// few more frames before the test acts.
		Until(() => Application.loadedLevelName == "MainMenu" && Menu.levelDisplayText.text != "");
		Wait(0.1f);
	}

	void Die()
	{
		// No tap follows StartGame, and the test waits until the run reaches END on its own.
		Do("press Controller StartGame");
		Until(() => Run.currentState == S.END);
	}

	// A course put into the run at x (under Platforms, scrolling with the rest), as the controller places its own.
	GameObject Place(CourseInfo course, float x)
	{
		// Position, obstacle points and list entry are set the same way for every copy; inserting
		// at index 0 leaves activePlatforms.Last() pointing at the controller's own newest course.
		var c = Object.Instantiate(course.gameObject);
		c.transform.parent = Run.platformParent;
		c.transform.localPosition = new Vector3(x, -175f, 0f);
		c.GetComponent<CourseInfo>().UpdateObstaclePoints(Run);
		Run.activePlatforms.Insert(0, c);
		return c;
	}

	[Fact]
	public void AudioController_OneInstance_SfxAndMusicVolumes()
	{
		var ac = AudioController.Instance;
		// Loading a scene without one must not add a second controller: after the load exactly one
		// is found, and it is the same instance the run scene later uses.
		Engine.LoadScene("Empty");
		Assert.Single(Object.FindObjectsOfType<AudioController>());
		MenuReady();
		Do("slider SFXVolume 0.5", "slider BGMVolume 0.25");
		ToRun();
		Assert.Same(ac, AudioController.Instance);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
		// Every listed effect source takes the SFX slider value, and only Music takes the BGM
		// value.
		Assert.All(new[] { "SFX", "LoopingSFX", "PowerupSFX", "UISFX2", "DeathSFX", "Basic0", "Basic2" }, n => Assert.Equal(0.5f, Src(n).volume));
		Assert.Equal(0.25f, Src("Music").volume);
		Do("press Controller StartGame");
		Wait(3f);
		Assert.Equal("music1", Playing("Music"));
		Assert.Equal("sfx0", Src("SFX").clip.name);
		Assert.Equal("sfx3", Playing("LoopingSFX"));
		Assert.Equal("vo_random1", Playing("VoiceOver"));
		Do("press Controller PauseGame");
		Assert.False(Src("LoopingSFX").isPlaying);
	}

	[Fact]
	public void ObstacleAudio()
	{
		MenuReady();
		Do("slider SFXVolume 0.5");
		ToRun();
		// The first obstacle-audio handler in the first easy course. With the SFX slider at 0.5,
		// the test expects the source's volume to be 0.4.
		var croc = Place(Run.easyPlatforms[0], 0f).GetComponentsInChildren<ObstacleAudioHandler>()[0];
		var src = croc.GetComponent<AudioSource>();
		Wait(0.1f);
		Assert.Equal(0.4f, src.volume, 3);
		// An idle animation leaves the source silent, and the attack state switches the clip to
		// croc_attack and plays it.
		croc.ani.Play("CrocIdle");
		Wait(0.1f);
		Assert.False(src.isPlaying);
		croc.ani.Play("CrocAttack");
		Wait(0.1f);
		Assert.Equal("croc_attack", src.clip.name);
		Assert.True(src.isPlaying);
	}

	[Fact]
	public void ObjectivesScreen()
	{
		// With 160 of 200 metres saved, the start slider reads 160 / 200 = 0.8. Once the run adds
		// at least 40 metres, the goal is met in game.
		Boot("AccScoreForLevel", 160, "AccJumpsForLevel", 4);
		ToRun();
		var om = Run.objectivesManager;
		string show = Show();
		Assert.Contains("Goal: Run a total of 200 m", show);
		Assert.Contains("Count: 160/200", show);
		Assert.Contains("Goal: Jump 10 times", show);
		Assert.Contains("Count: 4/10", show);
		Assert.Equal(0.8f, om.sliderValueAtStart[0].value, 3);
		Assert.Equal(0, Marks(0));
		Do("press Controller StartGame");
		Until(() => om.inGameNotification.activeSelf);
		Assert.Equal("Run a total of 200 m", om.inGameNotificationText.text);
		Assert.True(Data.currentRunScore >= 40);
		Do("press Controller PauseGame");
		// While paused, the count is the saved 160 plus the current run's score. Only goal 0 has a
		// check mark, because the jumps stay at 4 of 10.
		Assert.Equal(160 + Data.currentRunScore + "/200", om.percentValueAtPause[0].text);
		Assert.Equal("4/10", om.percentValueAtPause[1].text);
		Assert.True(Marks(0) > 0);
		Assert.Equal(0, Marks(1));
		Do("press Controller Resume", "tap");
		Until(() => Run.currentState == S.END);
		int run = Data.currentRunScore;
		Do("press Controller EndLevel");
		show = Show();
		Assert.Contains("Count: " + (160 + run) + "/200", show);
		Assert.Contains("CheckMark=check", show);
		// EndLevel saves the sum, so the next boot starts from 160 + run.
		Assert.Equal(160 + run, PlayerPrefs.GetInt("AccScoreForLevel"));
	}

	[Fact]
	public void TransitionBoss_SafeMarkerAndBoulder()
	{
		ToRun();
		// The safe marker is placed at x 0 so the run reaches it first. The next course the
		// controller adds must be a SafeCourse.
		Place(Scenes.safeMarkerCourse.GetComponent<CourseInfo>(), 0f);
		Do("press Controller StartGame");
		var first = Run.activePlatforms.Last();
		Until(() => Run.activePlatforms.Last() != first);
		Assert.StartsWith("SafeCourse", Run.activePlatforms.Last().name);
		var boulder = Place(Run.hardPlatforms[1], -700f).GetComponentsInChildren<BoulderMover>()[0];
		Until(() => Run.currentState == S.END);
		// The boulder from the second hard course starts at x -700, and the test expects it to
		// stay below x 1350 by the end of the run.
		Assert.True(boulder.transform.localPosition.x < 1350f);
	}

	[Fact]
	public void MysteryBoxAnim()
	{
		ToRun();
		var box = Place(Run.easyPlatforms[0], -1500f).GetComponentsInChildren<MysteryBoxAnimController>()[0];
		var anim = box.GetComponent<Animator>();
		Do("press Controller StartGame");
		// Collection sets the animator's didAcquired flag and the controller's didGetMysteryBox.
		// Once cleared by hand, the flag stays false on later frames.
		Until(() => anim.GetBool("didAcquired"));
		Assert.True(Run.didGetMysteryBox);
		Assert.False(box.acquiredBox);
		anim.SetBool("didAcquired", false);
		Wait(0.1f);
		Assert.False(anim.GetBool("didAcquired"));
	}

	[Fact]
	public void UIViewport_CameraRect()
	{
		Register();
		Do("press MainMenuController ShowTutorialPanel");
		var cam = Get<Camera>("TutorialCamera");
		// The tutorial camera draws into the middle quarter of the screen. By Unit on Camera, one
		// pixel is then 2 × 1.8 / (0.5 × Screen.height) world units.
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), cam.rect);
		Assert.Equal(1.8f, cam.orthographicSize, 3);
	}

	[Theory]
	[InlineData(1, "HasShield", 0, 100, "AccScoreForLevel", 199, "AccJumpsForLevel", 10)]
	[InlineData(3, "HasBoost", 1, 0, "AccJumpsForLevel", 60, "AccHazardsList", "3|0|0", "AccHazardsForLevel", 10)]
	public void LevelUp_AllGoalsMet_RewardsResetsAndNextLevel_Saved(int level, string unlock, int gems, int coins, params object[] saved)
	{
		// Each case saves goals that one run completes. Level 1 needs score 199 of 200 and jumps
		// already at 10. Level 3 needs jumps, hazards list and hazards count. Coins start at 7.
		Boot(saved.Concat(new object[] { "PlayerCurrentLevel", level, "PlayerCurrentCoins", 7 }).ToArray());
		ToRun();
		Die();
		int runCoins = Data.currentRunCoins;
		Do("press Controller EndLevel");
		string show = Show();
		Assert.Contains("RewardedGems: " + gems, show);
		Assert.Contains("RewardedCoins: " + coins, show);
		Do("press Controller CloseLevelupRewardPanel");
		var counts = Regex.Matches(Show(), @"Count: (\d+)/(\d+)");
		// One Count row per saved goal key, and each is full, for example 200/200.
		Assert.Equal(saved.Length / 2, counts.Count);
		Assert.All(counts, m => Assert.Equal(m.Groups[2].Value, m.Groups[1].Value));
		Boot();
		Assert.Equal(level + 1, Data.playerCurrentLevel);
		Assert.Equal("" + (level + 1), Menu.levelDisplayText.text);
		// Coins add up as saved 7, plus the level reward, plus the run's coins. At level 1 that is
		// 7 + 100 + runCoins.
		Assert.Equal(7 + coins + runCoins, (int)Data.playerCurrentCoins);
		Assert.Equal(gems, (int)Data.playerCurrentGems);
		Assert.Equal(1, PlayerPrefs.GetInt(unlock));
		// Every progress counter and every hazards-list entry is back to zero on the new level.
		Assert.Equal(0, Data.accScoreForLevel + Data.accJumpsForLevel + Data.accHazardsForLevel + Data.accHazardsList.Sum());
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(5, 5)]
	public void LastLevel_Done_CountsUpToFive_AndNextRunShowsBonus(int before, int after)
	{
		// Level 9 stays the level after the goals are met. The test expects the counter to go from
		// 0 to 1, and to stay at 5 once it is there.
		Boot("PlayerCurrentLevel", 9, "AccScoreForLevel", 5000, "AccHazardsForLevel", 80, "AccHazardsList", "0|20|0", "DoneLastLevelCounter", before);
		ToRun();
		Die();
		Do("press Controller EndLevel");
		Assert.Contains("RewardedGems: 5", Show());
		Assert.Equal(9, Data.playerCurrentLevel);
		Assert.Equal(after, PlayerPrefs.GetInt("DoneLastLevelCounter"));
		Assert.Equal(0, PlayerPrefs.GetInt("AccScoreForLevel"));
		Do("press Controller RunAgain");
		Until(() => Application.loadedLevelName == "GroundRunner" && GameObject.Find("Controller") != null && Run.currentState == S.START);
		Wait(4f);
		Do("press Controller StartGame");
		// The bonus is 10 coins per count, so 10 after one finish and 50 at five.
		Assert.Contains($"You now get {after * 10} bonus gold coins on every run!", Show());
	}

	[Theory]
	[InlineData(1000, false)]
	[InlineData(1, true)]
	public void BestDistance_KeptOrBeaten(int best, bool beaten)
	{
		Boot("PlayerLocalHighscore", best);
		ToRun();
		Die();
		int run = Data.currentRunScore;
		Do("press Controller EndLevel");
		// A best of 1000 survives any run here, while a best of 1 is replaced by the run's score
		// and shows the medal.
		int now = beaten ? run : best;
		Assert.Contains("BestDistanceEnd: " + now + " M", Show());
		Assert.Equal(beaten, Run.medal.activeSelf);
		Assert.Equal(now, PlayerPrefs.GetInt("PlayerLocalHighscore"));
	}

	[Fact]
	public void BasicSources_Rotate_AndSfxOffPlaysNothing()
	{
		string[] b = { "Basic0", "Basic1", "Basic2" };
		MenuReady();
		// Each slider change starts the next Basic source in turn. After k changes, the first k
		// sources play.
		for(int k = 1; k <= 3; k++)
		{
			Do("slider SFXVolume " + k / 10f);
			Assert.Equal(b.Take(k), b.Where(n => Src(n).isPlaying));
		}
		foreach(var n in b) Src(n).Stop();
		Do("slider SFXVolume 0.5");
		// With all three stopped after three changes, the next change plays Basic0 again, so the
		// turn wraps after three.
		Assert.Equal(new[] { "Basic0" }, b.Where(n => Src(n).isPlaying));
		Src("Basic0").Stop();
		Do("press MainMenuController OnSFXButtonPress");
		Assert.Contains("SFXOff=sfx_off", Show());
		Do("slider SFXVolume 0.6");
		// With SFX off, moving the slider plays no Basic source, and a whole run to its death
		// changes nothing in Heard.
		Assert.DoesNotContain(b, n => Src(n).isPlaying);
		ToRun();
		string before = Heard;
		Die();
		Assert.Equal(before, Heard);
	}

	[Fact]
	public void BgmOff_SetsRunMusicSilently_OnAgainPlaysIt()
	{
		Do("press MainMenuController OnBGMButtonPress");
		Assert.False(Src("Music").isPlaying);
		ToRun();
		// With BGM off, the run still loads music1 into Music but does not play it. Turning BGM on
		// in the run plays it and saves the setting as 1.
		Assert.Equal("music1", Src("Music").clip.name);
		Assert.False(Src("Music").isPlaying);
		Do("press Controller OnBGMButtonPress");
		Assert.Equal("music1", Playing("Music"));
		Assert.Contains("BGMOn=bgm_on", Show());
		Assert.Equal(1, PlayerPrefs.GetInt("BGMSetting"));
	}

	[Fact]
	public void GoalMetAfterTwoPauses_ShowsItsCheckMarkAtPause()
	{
		// 180 of 200 saved, so 20 more metres meets the goal. Two pause and resume cycles come
		// first, and the third pause must still show the goal's check mark.
		Boot("AccScoreForLevel", 180);
		ToRun();
		Do("press Controller StartGame");
		Until(() => Run.currentState == S.GAME);
		for(int i = 0; i < 2; i++) Do("press Controller PauseGame", "press Controller Resume", "tap");
		Until(() => Run.objectivesManager.inGameNotification.activeSelf);
		Do("press Controller PauseGame");
		Assert.True(Marks(0) > 0);
	}
}
