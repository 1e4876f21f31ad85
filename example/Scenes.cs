// Plays the engine's part: builds each scene as Unity would load it from its scene file (objects,
// scripts, engine components and inspector values, prefabs kept out of the scene), and runs the
// frames with the joystick and clicks that a person would give.
using System;
using System.Collections.Generic;
using System.IO;
using CnControls;
using Gamelogic.GridEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Weltaza.Games.Mirrormania;

/// <summary>
/// Stands in for Unity's scene loading. Build resets the static fields below on every load, so they
/// only ever describe the scene that is open now.
/// </summary>
public static class Scenes
{
	// The player of the loaded scene (the upper one in Help), and the buttons that a person sees.
	public static GameObject player;
	/// <summary>
	/// Buttons that Status may report, in the order they were made. Build clears the list, MainMenu
	/// adds to it directly, and Button adds to it for Help.
	/// </summary>
	static List<GameObject> buttons = new List<GameObject>();
	/// <summary>
	/// loads counts Build calls, and Command compares it before and after to tell whether a scene
	/// was loaded. loadFrame is Host.frame at that load, so Status can tell that no frame, and so
	/// no Start, has run yet.
	/// </summary>
	static int loads, loadFrame;

	// Opens a scene from the start; opening Help sets isLaunchingHelp, as the main menu's Help button would.
	public static void Load(string name)
	{
		// Only Load sets this flag. A scene reached later through Host.LoadPendingScene keeps
		// whatever value the flag has by then.
		ApplicationModel.isLaunchingHelp = name == "Help";
		// Registering Build here means a scene asked for by game code, through MadLevel or
		// pendingScene, is built the same way as the first one.
		Host.sceneLoader = Build;
		Host.LoadScene(name);
	}

	/// <summary>
	/// Host.LoadScene has already emptied the object lists before calling this. A name other than
	/// the three handled below gets only the camera, event system and sound manager.
	/// </summary>
	static void Build(string name)
	{
		loads++;
		loadFrame = Host.frame;
		player = null;
		buttons.Clear();
		// Portrait screen size, 1080 x 1920.
		Screen.SetResolution(1080, 1920, false);
		new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 5;
		new GameObject("EventSystem").AddComponent<EventSystem>();
		var sound = new GameObject("SoundManager");
		// AddComponent calls SoundManager.Awake at once, because the object is active and in the
		// scene, so its static instance is set here. audioSource and clips are filled just after,
		// before any frame runs.
		var soundManager = sound.AddComponent<SoundManager>();
		soundManager.audioSource = sound.AddComponent<AudioSource>();
		// PlaySFX looks clips up by name, so these two names are the only sounds it can find.
		soundManager.clips = new List<AudioClip> { AudioClip.Create("ButtonClick", 1, 1, 44100, false), AudioClip.Create("TimeCollect", 1, 1, 44100, false) };
		if (name == "Main Menu")
			MainMenu();
		else if (name == "Level")
			Level();
		else if (name == "Help")
			Help();
	}

	static void MainMenu()
	{
		var manager = new GameObject("AdMainButtons").AddComponent<AdMainButtonManager>();
		buttons.Add(manager.noAdMainGameOb = new GameObject("NoAdsButton"));
		buttons.Add(manager.rateMainGameOb = new GameObject("RateButton"));
		// Status lists a button only while it is active, so RateButton stays unlisted until
		// something shows it.
		manager.rateMainGameOb.SetActive(false);
	}

	static void Level()
	{
		var patterns = new GameObject("GamePatternObject").AddComponent<GamePatternManager>();
		patterns.easyPatternData = Patterns("Easy");
		patterns.mediumPatternData = Patterns("Medium");
		patterns.hardPatternData = Patterns("Hard");
		// GridRoot must exist before SetGrid, because SetGrid finds it by name with
		// GameObject.Find.
		new GameObject("GridRoot").AddComponent<GridManager>();
		var grid = new GameObject("MirroredGrid");
		var builder = grid.AddComponent<MirroredGridBuilder>();
		SetGrid(builder, "GridRoot");
		// The builder shares the same three PatternData objects that GamePatternManager holds.
		builder.easyPatternData = patterns.easyPatternData;
		builder.mediumPatternData = patterns.mediumPatternData;
		builder.hardPatternData = patterns.hardPatternData;

		player = Player("Player");
		player.AddComponent<Animator>();
		var manager = player.AddComponent<PlayerManager>();
		manager.gridGameObject = grid;
		manager.eventObject = new GameObject("GameController");
		manager.loseEventName = "OnLose";
		manager.nextLevelEventName = "OnNextLevel";
		manager.assetUpdateEventName = "OnAssetUpdate";
		manager.timeCollectText = UI<Text>("TimeCollectText");
		// A prefab sits outside the scene, so it gets no frames or physics until it is copied.
		manager.timeCollectPS = Host.Prefab("TimeCollectPS");
		manager.moveSpeed = 1;
		new GameObject("Overlay").AddComponent<OverlayTouchResponse>();
	}

	static void Help()
	{
		new GameObject("AdGameObject").AddComponent<AdManager>();
		// Both grid roots are created before the SetGrid calls below, which find them by name.
		new GameObject("OriginalGridRoot").AddComponent<GridManager>();
		new GameObject("GridRootHelp").AddComponent<GridManager>();
		var original = new GameObject("OriginalGrid");
		SetGrid(original.AddComponent<OriginalGridBuilder>(), "OriginalGridRoot");
		var mirrored = new GameObject("MirroredGrid");
		SetGrid(mirrored.AddComponent<MirroredGridBuilder>(), "GridRootHelp");

		var twin = Player("OriginalPlayer");
		twin.AddComponent<SpriteRenderer>();
		twin.AddComponent<OriginalPlayerManager>();
		player = Player("Player");
		player.AddComponent<Animator>();
		var help = player.AddComponent<GameHelpManager>();
		// One object serves as both gridGameObject and mirroredGridObj.
		help.gridGameObject = help.mirroredGridObj = mirrored;
		help.originalGridObj = original;
		help.originalPlayer = twin;
		help.moveSpeed = 1;
		help.joyStickMain = UI<Image>("JoystickBase");
		help.joyStickMain.gameObject.AddComponent<SimpleJoystick>();
		help.joyStick = UI<Image>("JoystickKnob");
		help.helpFinger = UI<Image>("HelpFinger");
		help.helpTextPanel = UI<Image>("HelpTextPanel");
		help.helpTextObject1 = UI<Text>("HelpText1");
		help.helpTextObject2 = UI<Text>("HelpText2");
		help.helpTextObject3 = UI<Text>("HelpText3");
		help.helpTextObject4 = UI<Text>("HelpText4");
		help.nextLevelButton = Button("next", help.OnNextHelpLevel);
		help.previousLevelButton = Button("previous", help.OnPreviousHelpLevel);
		help.gamePlayButton = Button("play", help.OnPlayButtonClick);
		// replay and home are only wired and listed. GameHelpManager keeps no reference to them.
		Button("replay", help.OnReplayHelpLevel);
		Button("home", help.OnHomeButtonClick);
		// These start hidden. GameObject.Find, and so the press command, cannot reach a hidden
		// object.
		foreach (Graphic hidden in new Graphic[] { help.helpTextPanel, help.helpTextObject3, help.helpTextObject4 })
			hidden.gameObject.SetActive(false);
		help.gamePlayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads, for example, EasyPatternData.json from the folder the program runs from.
	/// </summary>
	static PatternData Patterns(string tier) =>
		JsonUtility.FromJson<PatternData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, tier + "PatternData.json")));

	/// <summary>
	/// dynamic lets this one method fill both builder types, which share field names but no common
	/// type. A field missing on either type fails only when the program runs.
	/// </summary>
	static void SetGrid(dynamic builder, string root)
	{
		var cell = Host.Prefab("Cell");
		// A 100 x 100 sprite rect. MirroredGridBuilder.CreateMap scales it by .004 and .0035,
		// giving cells 0.4 x 0.35 world units before InitCell shrinks each cell's transform.
		cell.AddComponent<SpriteRenderer>().sprite = new Sprite { rect = new Rect(0, 0, 100, 100) };
		// With the player's .1 radius, a cell triggers once the two centres are closer than .15.
		cell.AddComponent<CircleCollider2D>().radius = .05f;
		builder.cellPrefab = cell.AddComponent<CustomCell>();
		builder.gridRoot = GameObject.Find(root);
		builder.horizontalAlignment = builder.horizontalAnchorPivot = HorizontalAlignment.Center;
		builder.verticalAlignment = builder.verticalAnchorPivot = VerticalAlignment.Middle;
		builder.colorFunction = new ColorFunction();
		// GetColor picks (x + y) % 2, so cell (0,0) gets white and cell (1,0) gets grey.
		builder.colors = new List<Color> { new Color(1, 1, 1, 1), new Color(.8f, .8f, .8f, 1) };
		builder.lineTexture = new Texture();
	}

	static GameObject Player(string name)
	{
		var body = new GameObject(name);
		// Host.Physics moves an object by its Rigidbody2D velocity every frame. The collider is
		// what makes trigger messages reach the cells.
		body.AddComponent<Rigidbody2D>();
		body.AddComponent<CircleCollider2D>().radius = .1f;
		return body;
	}

	static T UI<T>(string name) where T : Component, new()
	{
		var ui = new GameObject(name);
		// GameObject.Add puts a RectTransform in place of the plain Transform, so
		// Graphic.rectTransform is not null.
		ui.AddComponent<RectTransform>();
		return ui.AddComponent<T>();
	}

	static Button Button(string name, Action onClick)
	{
		var button = UI<Button>(name);
		button.onClick.AddListener(onClick);
		buttons.Add(button.gameObject);
		return button;
	}

	// Runs one typed command; returns the line that tells the loaded scene and where the player stands.
	public static string Command(string line)
	{
		int before = loads;
		// Program.cs only passes non-blank lines, so words has at least one entry.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "stick":
				Stick(float.Parse(words[1]), float.Parse(words[2]), int.Parse(words[3]));
				break;
			case "wait":
				// Waiting means running frames with both axes at zero.
				Stick(0, 0, int.Parse(words[1]));
				break;
			case "click":
				Host.mouseDown = true;
				// The mouse is down for exactly one frame. pointerOverUI keeps this value until
				// the next click.
				Host.pointerOverUI = words.Length > 1 && words[1] == "ui";
				Host.Frame();
				Host.mouseDown = false;
				break;
			case "press":
				// Find sees only active objects, so a hidden button gives the "no active button"
				// reply.
				var button = GameObject.Find(words[1])?.GetComponent<Button>();
				if (button == null)
					return "no active button " + words[1];
				// The listener runs outside any frame. If it asked for a scene, LoadPendingScene
				// loads it now instead of at the end of the next frame.
				button.onClick.Invoke();
				Host.LoadPendingScene();
				break;
			default:
				return "unknown command: " + line;
		}
		// The reply reads "loaded" only when Build ran during this command.
		return Status(loads != before);
	}

	static void Stick(float horizontal, float vertical, int frames)
	{
		Host.axes["Horizontal"] = horizontal;
		Host.axes["Vertical"] = vertical;
		for (int i = 0; i < frames; i++)
			Host.Frame();
		// Once cleared, CnInputManager.GetAxis reads 0 on later frames.
		Host.axes.Clear();
	}

	// The player and the drawn line are placed by their Starts, so they are told once a frame has run.
	public static string Status(bool loaded)
	{
		// Nothing is reported while there is no player or no frame has run since the load. The
		// cell is found with the upper grid's map.
		string where = player == null || Host.frame == loadFrame ? "" : ", player at " + player.transform.position + " cell " + MirroredGridBuilder.mirroredMap.WorldToGridToDiscrete(player.transform.position)
			+ ", line " + string.Join(" ", LevelManager.linePoints2D);
		// Names of the buttons that are active, in the order they were added.
		var shown = buttons.FindAll(b => b.activeSelf).ConvertAll(b => b.name);
		return (loaded ? "loaded " : "") + Host.scene + where + (shown.Count > 0 ? ", buttons: " + string.Join(" ", shown) : "");
	}
}
