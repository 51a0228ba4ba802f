/*
 * Plays the game only through Program.Start and Program.Run, as a player at the console would,
 * then checks scene objects, PlayerPrefs, Time.timeScale and the recorded Steam achievements. The
 * constructor wipes the static objects, prefs and achievements and loads MainMenu, so each test
 * begins at a fresh menu. Open skips the level-select screen by setting CurLvl and calling
 * ScenesSwitch.Game directly. Cards are told apart by their face sprite, which Resources.Load
 * names by its path, so FaceCounts and Expected compare lists such as "Cards/001 x4".
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the game through the example's scenes, clicks and frames. One class, since the engine
/// stand-in's state is static.
/// </summary>
public class GameTests
{
	public GameTests()
	{
		// Clearing objects drops the previous test's scenes, including any MusicObj; timeScale is
		// reset because a won level leaves it at 0.
		PlayerPrefs.DeleteAll();
		SteamUserStats.achievements.Clear();
		Time.timeScale = 1;
		Engine.objects.Clear();
		Program.Start();
	}

	static void Run(string line) => Program.Run(line);
	static GameObject Find(string name) => GameObject.Find(name);
	static string Scene() => SceneManager.GetActiveScene().name;
	/// <summary>
	/// Only active objects are found, so the inactive card template is never counted.
	/// </summary>
	static GameObject[] Cards() => GameObject.FindGameObjectsWithTag("Cart");
	static GameObject Face(GameObject card) => card.transform.GetChild(0).gameObject;
	static Sprite FaceSprite(GameObject card) => Face(card).GetComponent<Image>().sprite;
	static string Label(int button) => Find("Button" + button).transform.GetChild(0).GetComponent<Text>().text;

	/// <summary>
	/// Opens a level as a level button does: CurLvl, then ScenesSwitch.Game.
	/// </summary>
	static void Open(int level)
	{
		PlayerPrefs.SetInt("CurLvl", level);
		Find("Canvas").GetComponent<ScenesSwitch>().Game();
		// One frame, so the new scene's scripts get Start before the test looks.
		Run("");
	}

	static string[] FaceCounts() =>
		Cards().GroupBy(c => FaceSprite(c).name).OrderBy(g => g.Key).Select(g => g.Key + " x" + g.Count()).ToArray();

	/// <summary>
	/// Expected(3, 4) gives Cards/001 x4 to Cards/003 x4; the three-digit names keep the sorted
	/// order of FaceCounts the same.
	/// </summary>
	static string[] Expected(int faces, int each) =>
		Enumerable.Range(1, faces).Select(i => $"Cards/{i:000} x{each}").ToArray();

	static void ClearBoard()
	{
		// Cards of one face are clicked two at a time; a face with four cards gives two pairs.
		foreach (GameObject[] pair in Cards().GroupBy(FaceSprite).SelectMany(g => g.Chunk(2))) {
			Run("click " + pair[0].name);
			Run("click " + pair[1].name);
		}
		// Matched cards leave about a second after the match, so this lets the last pair go and
		// the win take effect.
		Run("wait 1");
	}

	[Fact]
	public void BoardFollowsTheLevel()
	{
		Open(1);
		Assert.Equal(Expected(3, 4), FaceCounts());
		GridLayoutGroup grid = Find("Board").GetComponent<GridLayoutGroup>();
		Assert.Equal(new Vector2(160, 160), grid.cellSize);
		Assert.True(grid.enabled);
		Run("wait 0.1");
		// Six frames, 0.12 seconds, are enough for the grid to be switched off.
		Assert.False(grid.enabled);
		Open(11);
		Assert.Equal(Expected(12, 2), FaceCounts());
		Open(61);
		Assert.Empty(Cards());
	}

	[Fact]
	public void PairsMatchOrCloseOnTheNextClick()
	{
		Open(1);
		var byFace = Cards().GroupBy(FaceSprite).ToList();
		// first and other differ in face; third and twin share one.
		GameObject first = byFace[0].First(), other = byFace[1].First(), third = byFace[2].First(), twin = byFace[2].Last();
		Run("click " + first.name);
		Run("click " + other.name);
		Run("wait 1");
		// A mismatched pair stays open until the next click.
		Assert.True(Face(first).activeSelf && Face(other).activeSelf);
		Run("click " + third.name);
		Assert.False(Face(first).activeSelf || Face(other).activeSelf);
		Assert.True(Face(third).activeSelf);
		// A second click on the open card is ignored, so it is not taken as its own pair.
		Run("click " + third.name);
		Run("wait 1");
		Assert.True(third.activeSelf);
		Run("click " + twin.name);
		// The click's frame plus 46 frames make 0.94 seconds, still shown; six more frames reach
		// 1.06 seconds and the pair is gone.
		Run("wait 0.9");
		Assert.True(third.activeSelf && twin.activeSelf);
		Run("wait 0.1");
		Assert.False(third.activeSelf || twin.activeSelf);
		Assert.Equal(10, Cards().Length);
	}

	[Fact]
	public void ClearingTheBoardWins()
	{
		Open(60);
		ClearBoard();
		Assert.NotNull(Find("Win"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level60"));
		Assert.Equal(60, PlayerPrefs.GetInt("Maxlvl"));
		// With timeScale 0 frames add no game time, so the timer fill checked below stays put.
		Assert.Equal(0, Time.timeScale);
		float fill = Find("TimerTop").GetComponent<Image>().fillAmount;
		Run("wait 1");
		Assert.Equal(fill, Find("TimerTop").GetComponent<Image>().fillAmount);
		// Order sorts the set, since a HashSet has no order to compare.
		Assert.Equal(new[] { "ACHIVEMENT_LEVEL_60", "ACHIVEMENT_LEVEL_ALL", "ACHIVEMENT_WITH_TIMER" }, SteamUserStats.achievements.Order());
		SteamUserStats.achievements.Clear();
		// Time at 1 turns the timer off, so no WITH_TIMER achievement, and a lower win leaves
		// Maxlvl at 60.
		PlayerPrefs.SetInt("Time", 1);
		Open(3);
		ClearBoard();
		Assert.Equal(60, PlayerPrefs.GetInt("Maxlvl"));
		Assert.Equal(new[] { "ACHIVEMENT_LEVEL_3" }, SteamUserStats.achievements);
	}

	[Fact]
	public void CountdownLosesAfterFourSecondsACard()
	{
		Open(1);
		Assert.NotNull(Find("Rock"));
		// Twelve cards at four seconds each allow 48 seconds; Open's frame plus 2396 frames come
		// to 47.94, just short.
		Run("wait 47.9");
		Assert.Null(Find("Lose"));
		Assert.InRange(Find("TimerTop").GetComponent<Image>().fillAmount, 0.43f, 0.44f);
		Assert.InRange(Find("TimerBot").GetComponent<Image>().fillAmount, 0.99f, 1);
		// Eleven more frames bring it to 48.16 seconds, past the limit.
		Run("wait 0.2");
		Assert.NotNull(Find("Lose"));
		Assert.Contains("ACHIVEMENT_TIME_OUT", SteamUserStats.achievements);
		// With the Time setting at 1 there is no countdown: no Rock, and no loss after a minute.
		PlayerPrefs.SetInt("Time", 1);
		Open(1);
		Assert.Null(Find("Rock"));
		Run("wait 60");
		Assert.Null(Find("Lose"));
	}

	[Fact]
	public void LevelSelectPagesMarkAndOpen()
	{
		PlayerPrefs.SetInt("Level17", 1);
		Run("click Play");
		Assert.Equal("LevelSelect", Scene());
		Assert.Equal(Enumerable.Range(1, 15).Select(i => i.ToString()), Enumerable.Range(1, 15).Select(Label));
		Assert.Equal("Page1", Find("Button1").GetComponent<Image>().sprite.name);
		// Left from the first page wraps to the last, levels 46 to 60.
		Run("click Left");
		Assert.Equal(("46", "60"), (Label(1), Label(15)));
		Run("click Right");
		Run("click Right");
		Assert.Equal(("16", "30"), (Label(1), Label(15)));
		Assert.Equal("Page2", Find("Button1").GetComponent<Image>().sprite.name);
		// Button2 on page 2 is level 17, marked as won above, so its Mark, child 1, shows;
		// Button1, level 16, stays unmarked.
		Assert.True(Find("Button2").transform.GetChild(1).gameObject.activeSelf);
		Assert.False(Find("Button1").transform.GetChild(1).gameObject.activeSelf);
		Run("click Button2");
		Assert.Equal(17, PlayerPrefs.GetInt("CurLvl"));
		Assert.Equal("Game", Scene());
		Assert.Equal(Expected(15, 2), FaceCounts());
	}

	[Fact]
	public void NextOpensTheFollowingLevelOnceWon()
	{
		Open(2);
		Assert.Equal(Color.gray, Find("Next").GetComponent<Image>().color);
		// A gray Next does nothing before the level is won, so CurLvl stays 2.
		Run("click Next");
		Assert.Equal(2, PlayerPrefs.GetInt("CurLvl"));
		ClearBoard();
		Assert.Equal(Color.white, Find("Next").GetComponent<Image>().color);
		Run("click Next");
		Assert.Equal(3, PlayerPrefs.GetInt("CurLvl"));
		Assert.Equal(Expected(6, 2), FaceCounts());
		// Leaving a won level restores normal time.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void ButtonsMoveBetweenScenes()
	{
		Run("click Play");
		Run("click Button1");
		// Runs past level 1's 48-second countdown, so Lose and its Menu button show.
		Run("wait 48.2");
		Run("click Menu");
		Assert.Equal("MainMenu", Scene());
		Run("click Play");
		Run("click Button1");
		Run("wait 48.2");
		ClearBoard();
		// Restart reopens level 1 with its twelve cards, normal time and both panels hidden.
		Run("click Restart");
		Assert.Equal((1f, 12), (Time.timeScale, Cards().Length));
		Assert.Null(Find("Win"));
		Assert.Null(Find("Lose"));
		Run("click Levels");
		Assert.Equal("LevelSelect", Scene());
		Run("click Back");
		bool quit = false;
		Application.quitting += () => quit = true;
		Run("click Exit");
		Assert.True(quit);
	}

	[Fact]
	public void SettingsFlipAndMusicStaysOne()
	{
		GameObject music = Find("MusicObj");
		foreach (string key in new[] { "Time", "Music", "Sound" }) {
			Run("click " + key);
			Assert.Equal(1, PlayerPrefs.GetInt(key));
		}
		Assert.Equal(Color.gray, Find("Time").GetComponent<Image>().color);
		Assert.Equal(Color.gray, Find("Music").GetComponent<Image>().color);
		Assert.Equal(0, music.GetComponent<AudioSource>().volume);
		Run("click Time");
		Assert.Equal(0, PlayerPrefs.GetInt("Time"));
		// Back loads MainMenu again, which makes a second MusicObj; only the first should still be
		// found.
		Run("click Play");
		Run("click Back");
		Assert.Equal(new[] { music }, GameObject.FindGameObjectsWithTag("MusicObj"));
	}

	[Fact]
	public void BackgroundScalesWithTheWindow()
	{
		Run("resize 1440 1080");
		Assert.Equal(new Vector3(1.5f, 2, 1), Find("Background").transform.localScale);
	}
}
