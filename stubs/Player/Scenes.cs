// Stand-in for the game's Unity scenes and prefabs: builds the scenes Start and Title in code, with
// blank art (blank materials, silent clips) and the inspector values the scripts need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scenes {
	static readonly string[] soundNames = { "Pickup", "Place", "Win", "Bell1" };
	static readonly string[] ambientNames = { "Birds", "Crickets", "Forest", "Rain", "Water", "Wind" };
	static readonly string[] stoneNames = { "StoneNW", "StoneNE", "StoneE", "StoneSE", "StoneSW", "StoneW" };

	public static void Register() {
		// Here a scene is built by code when it loads, where Unity loads scenes from scene assets
		// made in the editor.
		Engine.scenes["Start"] = BuildStart;
		Engine.scenes["Title"] = BuildTitle;
	}

	public static GameObject Make(string name, GameObject parent = null) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	/// <summary>
	/// Unity's Material has no constructor that takes no shader; these materials carry only a name.
	/// </summary>
	static Material Blank(string name) { return new Material { name = name }; }

	static void BuildStart() {
		BuildAppLogic();
		Make("StartLogic").AddComponent<StartSceneLogic>();
	}

	static void BuildAppLogic() {
		GameObject go = Make("AppLogic");
		go.AddComponent<AppLogic>();
		MusicManager music = go.AddComponent<MusicManager>();
		music.tracks = new List<MusicManager.MusicTrack> {
			new MusicManager.MusicTrack { name = "A", clip = Clip("A", 30) },
			new MusicManager.MusicTrack { name = "B", clip = Clip("B", 30) },
		};
		go.AddComponent<AudioClipManager>().catalog = soundNames.Select(name => {
			var entry = (AudioClipManager.AudioClipCatalogEntry)Activator.CreateInstance(typeof(AudioClipManager.AudioClipCatalogEntry), true);
			entry.name = name;
			entry.clip = Clip(name, 1);
			return entry;
		}).ToList();
		go.AddComponent<GlobalFader>();
		Make("MusicChannel0", go).AddComponent<AudioSource>();
		Make("MusicChannel1", go).AddComponent<AudioSource>();
	}

	static void BuildTitle() {
		BuildAppLogic();
		Camera camera = Make("Main Camera").AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 8, -4);
		MainSceneLogic logic = Make("SceneLogic").AddComponent<MainSceneLogic>();

		Board board = Make("Board").AddComponent<Board>();
		board.cellPrefab = CellPrefab();
		board.lockPrefab = TilePrefab("Lock", Tile.TileType.Lock, true);
		board.tilePrefabs = new[] { false, true }.SelectMany(fixedTile => Enumerable.Range(1, 5)
			.Select(kind => TilePrefab(((Tile.TileType)kind).ToString(), (Tile.TileType)kind, fixedTile))).ToArray();
		// The puzzle text is read from a file beside the program each time the scene is built,
		// where a Unity TextAsset comes from the project's assets.
		board.puzzleFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Puzzles.txt")));
		board.puzzleCamera = camera;
		board.xStep = 1;
		board.zStep = 0.866f;
		board.rowOffset = 0.5f;
		board.cameraOffsetPath = new Vector3(0, 1, -0.5f);
		board.puzzleActiveZOffset = -0.5f;
		board.tilePickupSounds = new[] { "Pickup" };
		board.tilePlaceSounds = new[] { "Place" };
		board.winSound = "Win";

		GameObject backdropObject = Make("Backdrop");
		backdropObject.AddComponent<Renderer>();
		Backdrop backdrop = backdropObject.AddComponent<Backdrop>();
		backdrop.looks = new[] {
			Look("light1", Color.white, new Vector3(0, 0, 0), 0.5f, 0, 0.3f, 0),
			Look("dusk", new Color(0.8f, 0.6f, 0.5f), new Vector3(1, 0, 0), 0, 0.6f, 0.2f, 0),
			Look("rain", new Color(0.5f, 0.6f, 0.7f), new Vector3(-1, 0, 0), 0, 0, 0.2f, 0.7f),
		};
		backdrop.fadeOutDuration = 1;
		backdrop.fadeInDuration = 1;
		backdrop.movementSpeed = 1;
		backdrop.arrivalDistance = 0.5f;
		foreach (string name in ambientNames) {
			GameObject ambient = Make(name, backdropObject);
			ambient.AddComponent<AudioSource>().clip = Clip(name, 20);
			ambient.AddComponent<AmbientSound>();
		}

		GameObject trackingLight = Make("TrackingLight");
		trackingLight.AddComponent<Light>();
		trackingLight.AddComponent<TargetTracker>().offset = new Vector3(0, 1, 0);
		Make("HelpText").AddComponent<TextMesh>();

		foreach (string name in new[] { "PhotoCredit", "TitleInfo", "GameCredits", "SampleCredits", "ClickPrompt", "PuzzleNumber", "EndingText1", "EndingText2", "EndingText3", "EndingText4" }) {
			Text(name, name);
		}
		GameObject title = Text("Title", "Title");
		title.AddComponent<Collider>();
		title.AddComponent<TitleTrigger>().info = GameObject.Find("TitleInfo").GetComponent<FadeMover>();

		Picker picker = Make("Picker").AddComponent<Picker>();
		picker.logic = logic;
		picker.spotlight = Make("Spotlight").AddComponent<Light>();
		picker.pickerItemPrefab = PickerItemPrefab();
		picker.origin = new Vector3(-5.25f, 0, -4);
		picker.offset = 0.5f;
		logic.picker = picker;

		GameObject cheat = Make("Cheat");
		cheat.AddComponent<Collider>();
		cheat.AddComponent<CheatListener>().logic = logic;
	}

	static Backdrop.LookType Look(string name, Color light, Vector3 offset, float birds, float crickets, float water, float rain) {
		return new Backdrop.LookType {
			name = name, material = Blank(name), ambientLightColor = light, taskLightColor = light, fadeColor = light,
			appearOffset = offset * 2, stayOffset = offset, disappearOffset = offset * -1,
			birds = birds, crickets = crickets, water = water, rain = rain, forest = 0.1f, wind = 0.1f,
			photoName = name, photoLicense = "CC0", photoCredit = "blank placeholder", photoUsername = "nobody",
		};
	}

	static GameObject Text(string name, string text) {
		GameObject go = Make(name);
		go.AddComponent<Renderer>();
		go.AddComponent<TextMesh>().text = text;
		go.AddComponent<FadeMover>();
		return go;
	}

	static GameObject CellPrefab() {
		GameObject cell = Make("Cell");
		cell.AddComponent<Cell>();
		GameObject gridlines = Make("Gridlines", cell);
		gridlines.AddComponent<Renderer>();
		gridlines.AddComponent<Collider>();
		gridlines.AddComponent<CellClickProxy>();
		return Engine.Prefab(cell);
	}

	static GameObject TilePrefab(string name, Tile.TileType kind, bool fixedTile) {
		GameObject go = Make(name);
		Tile tile = kind == Tile.TileType.Lock ? go.AddComponent<Lock>() : go.AddComponent<Tile>();
		tile.tileType = kind;
		tile.staticTile = fixedTile;
		go.AddComponent<Tweaker>();
		GameObject body = Make("Body", go);
		body.AddComponent<Renderer>().materials = new[] { Blank(name), Blank("Tint") };
		Make("Label", go).AddComponent<TextMesh>();
		if (tile is Lock stones) {
			stones.stoneMaterials = Enumerable.Range(1, 5).Select(k => Blank("Stone" + (Tile.TileType)k)).ToArray();
			foreach (string stone in stoneNames) Make(stone, body).AddComponent<Renderer>();
		}
		return Engine.Prefab(go);
	}

	static GameObject PickerItemPrefab() {
		GameObject go = Make("PickerItem");
		PickerItem item = go.AddComponent<PickerItem>();
		go.AddComponent<Renderer>();
		go.AddComponent<Collider>();
		GameObject label = Make("Label", go);
		label.AddComponent<Renderer>();
		item.label = label.AddComponent<TextMesh>();
		return Engine.Prefab(go);
	}
}
