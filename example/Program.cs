// The start: a console program that plays Unity's part for the scripts in src/. It creates the objects
// of the game's three scenes as Unity would load them from the scene files, which are not written,
// then reads typed lines (click NAME, wait SECONDS, resize W H) and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Seconds of game time per frame before Time.timeScale scales it; wait turns its seconds into
	/// a count of these, so wait 1 runs 50 frames.
	/// </summary>
	const float FrameTime = 0.02f;
	/// <summary>
	/// Kept here rather than read from a Canvas because every scene load makes a new Canvas and
	/// Canvas() gives it this size, so a resize outlasts scene changes.
	/// </summary>
	static Rect window = new Rect(0, 0, 1280, 720);

	static void Main()
	{
		bool quit = false;
		// Quitting only sets the flag; the loop stops before reading another line, or at end of
		// input.
		Application.quitting += () => quit = true;
		Console.Write(Start());
		for (string line; !quit && (line = Console.ReadLine()) != null;)
			Console.Write(Run(line));
	}

	/// <summary>
	/// Loads scene 0, runs one frame and gives the screen.
	/// </summary>
	public static string Start()
	{
		// Float parsing in wait and resize, and the fill and scale output, then use a dot as
		// decimal mark whatever the machine's culture.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The order here is the build index: LoadScene(0) opens MainMenu, and loading by name
		// looks the name up in this array.
		SceneManager.scenes = new (string, Action)[] { ("MainMenu", MainMenu), ("LevelSelect", LevelSelect), ("Game", Game) };
		SceneManager.LoadScene(0);
		// An empty line matches no command, so this runs only the first frame, in which the new
		// scene's scripts get Start.
		return Run("");
	}

	/// <summary>
	/// Carries out one typed line, runs one frame and gives the screen.
	/// </summary>
	public static string Run(string line)
	{
		// Split at the first space only, so resize keeps "W H" together as its argument; an empty
		// line gives one empty word.
		string[] words = line.Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		// Find skips inactive objects, so a hidden card or a button inside the hidden Lose panel
		// cannot be clicked; a missing name or a disabled Button makes the line a plain frame.
		if (words[0] == "click" && GameObject.Find(arg) is GameObject target && target.GetComponent<Button>() is { enabled: true } button) {
			// Set before the handlers run, so while they run it names the object that was pressed.
			EventSystem.current.currentSelectedGameObject = target;
			button.onClick();
		}
		else if (words[0] == "wait") {
			// Rounded to whole frames: wait 0.1 gives 5, and with the frame below that is 0.12
			// seconds; none of it counts as game time while timeScale is 0.
			for (int i = (int)Math.Round(float.Parse(arg) / FrameTime); i > 0; i--)
				Engine.Frame(FrameTime);
		}
		else if (words[0] == "resize") {
			// The new size is kept for later scenes and also set on the present Canvas, the first
			// active one Find meets.
			float[] size = arg.Split(' ').Select(float.Parse).ToArray();
			window = new Rect(0, 0, size[0], size[1]);
			((RectTransform)GameObject.Find("Canvas").transform).rect = window;
		}
		// Every line, known or not, ends with exactly one frame, so what a click starts through
		// Start or Update shows in the screen returned.
		Engine.Frame(FrameTime);
		return Screen();
	}

	static string Screen()
	{
		// Header line: the scene name, marked paused when timeScale is 0, as a won level leaves it
		// in the tests.
		StringBuilder screen = new StringBuilder(SceneManager.GetActiveScene().name + (Time.timeScale == 0 ? " (paused)" : "") + "\n");
		// Roots in creation order, such as the Canvas and the MusicObj made beside it.
		foreach (GameObject o in Engine.objects.Where(o => o.transform.parent == null))
			Show(screen, o, "  ");
		return screen.ToString();
	}

	static void Show(StringBuilder screen, GameObject o, string indent)
	{
		// An inactive object hides its whole subtree, even children that are themselves active.
		if (!o.activeSelf)
			return;
		List<string> shown = new List<string> { indent + o.name };
		if (o.GetComponent<Text>() is Text text)
			shown.Add("\"" + text.text + "\"");
		if (o.GetComponent<Image>() is Image image) {
			if (image.sprite != null)
				shown.Add(image.sprite.name);
			// Only gray is named; any other color prints as white.
			shown.Add(image.color == Color.gray ? "gray" : "white");
			// Shown only while not full, such as "fill 0.43" for a draining timer.
			if (image.fillAmount != 1)
				shown.Add("fill " + image.fillAmount.ToString("0.00"));
		}
		if (o.GetComponent<Button>() is { enabled: false })
			shown.Add("off");
		if (o.GetComponent<AudioSource>() is AudioSource audio)
			shown.Add("volume " + audio.volume);
		if (o.GetComponent<GridLayoutGroup>() is GridLayoutGroup grid)
			shown.Add($"grid {grid.cellSize.x}x{grid.cellSize.y} {(grid.enabled ? "on" : "off")}");
		// After resize 1440 1080 the Background prints "scale 1.5x2".
		if (o.transform.localScale != Vector3.one)
			shown.Add($"scale {o.transform.localScale.x:0.##}x{o.transform.localScale.y:0.##}");
		screen.AppendLine(string.Join(" ", shown));
		for (int i = 0; i < o.transform.childCount; i++)
			Show(screen, o.transform.GetChild(i).gameObject, indent + "  ");
	}

	static GameObject Make(string name, GameObject parent)
	{
		GameObject o = new GameObject(name);
		// A null parent leaves the object a root, which the next scene load removes.
		o.transform.SetParent(parent?.transform);
		return o;
	}

	static GameObject AddButton(string name, GameObject parent, Action onClick)
	{
		GameObject o = Make(name, parent);
		o.AddComponent<Image>();
		o.AddComponent<Button>().onClick = onClick;
		return o;
	}

	/// <summary>
	/// Each scene's root, the size of the window; the scene's scripts sit on it.
	/// </summary>
	static GameObject Canvas()
	{
		// A root, so SceneManager.LoadScene removes it at the next load along with everything
		// under it.
		GameObject canvas = new GameObject("Canvas");
		((RectTransform)canvas.transform).rect = window;
		return canvas;
	}

	static void MainMenu()
	{
		GameObject canvas = Canvas();
		ScenesSwitch scenes = canvas.AddComponent<ScenesSwitch>();
		SoundManager sound = canvas.AddComponent<SoundManager>();
		// A root of its own beside the Canvas; it still goes at the next load unless a script
		// marks it with DontDestroyOnLoad, so each visit to this scene makes a new one, and the
		// tests expect only the first to stay.
		GameObject music = Make("MusicObj", null);
		music.tag = "MusicObj";
		music.AddComponent<AudioSource>();
		AddButton("Play", canvas, () => scenes.LoadLevel(0));
		AddButton("Time", canvas, sound.ToggleTime);
		AddButton("Music", canvas, sound.ToggleMusic);
		AddButton("Sound", canvas, sound.ToggleSound);
		AddButton("Exit", canvas, scenes.ExitGame);
		// Against the Canvas rect and the 960x540 reference, the tests expect resize 1440 1080 to
		// give the Background a scale of 1440/960 by 1080/540, that is 1.5x2.
		Scaler scaler = Make("Background", canvas).AddComponent<Scaler>();
		scaler.ScalerCanvas = (RectTransform)canvas.transform;
		scaler.referenceW = 960;
		scaler.referenceH = 540;
	}

	static void LevelSelect()
	{
		GameObject canvas = Canvas();
		ScenesSwitch scenes = canvas.AddComponent<ScenesSwitch>();
		LevelSelectCtrl levels = canvas.AddComponent<LevelSelectCtrl>();
		// Four page sprites, Page1 to Page4; the tests see Page1 on the first page and Page2 on
		// the second.
		levels.ButtonSprite = Enumerable.Range(1, 4).Select(i => new Sprite { name = "Page" + i }).ToArray();
		levels.Textlvl = new Text[15];
		for (int i = 0; i < 15; i++) {
			// The cast lets + join the two method groups into one delegate; SelectLvl runs first,
			// then Game, so the level is chosen before the scene loads.
			GameObject button = AddButton("Button" + (i + 1), canvas, (Action)levels.SelectLvl + scenes.Game);
			// Child 0 is the level label and child 1 the hidden mark; the tests read them by these
			// indices.
			levels.Textlvl[i] = Make("Label", button).AddComponent<Text>();
			Make("Mark", button).SetActive(false);
		}
		AddButton("Left", canvas, levels.Left);
		AddButton("Right", canvas, levels.Right);
		AddButton("Back", canvas, scenes.MainMenu);
	}

	static void Game()
	{
		GameObject canvas = Canvas();
		ScenesSwitch scenes = canvas.AddComponent<ScenesSwitch>();
		GameManager game = canvas.AddComponent<GameManager>();
		GameObject board = Make("Board", canvas);
		board.AddComponent<GridLayoutGroup>();
		// Object.Instantiate on this template copies its components, among them the Button with
		// its onClick, and its Face child.
		game.CardPrefab = AddButton("Card", board, game.click);
		game.CardPrefab.tag = "Cart";
		Make("Face", game.CardPrefab).AddComponent<Image>().gameObject.SetActive(false);
		// Inactive, so Find and FindGameObjectsWithTag skip the template; copies start inactive
		// too, since Clone keeps activeSelf.
		game.CardPrefab.SetActive(false);
		// The smallest counts that give every face on each level an even number of cards.
		int[] counts = { 12, 14, 24, 30, 40, 48, 52, 180, 288, 220 };
		game.AllDiff = new GameManager.Boards();
		for (int i = 0; i < counts.Length; i++) {
			// Cells shrink by 12 per board, from 160x160 on Board1 to 52x52 on Board10; the fields
			// are named Board1 to Board10, so they are set by name through reflection.
			GameManager.Board size = new GameManager.Board { SizeX = 160 - 12 * i, SizeY = 160 - 12 * i, Count = counts[i] };
			typeof(GameManager.Boards).GetField("Board" + (i + 1)).SetValue(game.AllDiff, size);
		}
		game.TimerTopImg = Make("TimerTop", canvas).AddComponent<Image>();
		game.TimerBotImg = Make("TimerBot", canvas).AddComponent<Image>();
		game.Rock = Make("Rock", canvas);
		AddButton("Next", canvas, scenes.NextLevel).AddComponent<nextCtrl>();
		AddButton("Levels", canvas, scenes.LevelSelect);
		// Win and Lose start hidden; Restart and Menu sit inside Lose, so they can be clicked only
		// once it shows.
		game.win = Make("Win", canvas);
		game.win.SetActive(false);
		game.lose = Make("Lose", canvas);
		AddButton("Restart", game.lose, scenes.Restart);
		AddButton("Menu", game.lose, scenes.MainMenu);
		game.lose.SetActive(false);
	}
}
