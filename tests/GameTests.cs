/*
 * Plays the whole game end to end through Player, which runs typed commands such as wait, click,
 * rightclick, hover, key and set, and then checks the scene by finding objects by name. Game.Start
 * deletes the prefs file or seeds it with a reached challenge. It then swaps the console for a
 * fresh StringWriter, so that the Sound lines the game writes can be searched in Log, and only
 * after that starts the player. Begin adds the clicks that leave the title and open a challenge,
 * so each test runs Start or Begin first, then Do, then its asserts. The prefs path and the
 * captured output are static and shared by every test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Starts the game through the player and drives it with its typed commands.
static class Game {
	/// <summary>
	/// Start deletes this file first, so no progress saved by an earlier test carries over.
	/// </summary>
	public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "hex-puzzle-test-prefs.txt");
	static StringWriter output;

	/// <summary>
	/// Holds everything written to the console since the last Start, and throws a
	/// NullReferenceException if Start has not run yet.
	/// </summary>
	public static string Log { get { return output.ToString(); } }

	public static void Start(int reached = 0) {
		File.Delete(Prefs);
		// A positive value saves progress before the game loads: Start(3) writes
		// MaxPuzzleReached=3, so challenges up to 3 can be picked. Zero or less leaves no file at
		// all.
		if (reached > 0) File.WriteAllText(Prefs, "MaxPuzzleReached=" + reached);
		output = new StringWriter();
		// Redirected before Player.Start so anything logged while the game starts is captured as
		// well.
		System.Console.SetOut(output);
		Player.Start(Prefs);
	}

	public static void Do(params string[] commands) {
		// Runs the commands one after another in the given order. The set command takes an object
		// name, a component type, a field and a value.
		foreach (string command in commands) Player.Run(command);
	}

	// starts, leaves the title screen and opens the given challenge with the picker
	public static void Begin(int challenge = 1, int reached = 0) {
		Start(reached);
		// The picker only opens challenges already reached, so a challenge above 1 needs reached
		// at least as high, as in Begin(3, 3).
		Do("wait 6", "click Title", "wait 5");
		if (challenge > 1) Do("click Picker." + challenge, "wait 4");
	}

	/// <summary>
	/// Uses the object found under that name and its first live component of type T. A missing
	/// object makes this throw a NullReferenceException rather than return null.
	/// </summary>
	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	public static string Text(string name) { return Get<TextMesh>(name).text; }
	public static float Visibility(string name) { return Get<FadeMover>(name).targetVisibility; }
	/// <summary>
	/// Null when the cell holds no tile.
	/// </summary>
	public static Tile TileIn(string cell) { return Get<Cell>(cell).ChildTile; }
	public static MainSceneLogic Logic { get { return Get<MainSceneLogic>("SceneLogic"); } }
	public static Board Board { get { return Get<Board>("Board"); } }
}

public class GameTests {
	[Fact]
	public void StartKeepsOneAppLogicShowsTheTitleAndPlaysBothTracks() {
		Game.Start();
		// Fetched before the title loads, so the test can check that the same AppLogic object
		// survives into the Title level.
		GameObject app = GameObject.Find("AppLogic");
		Game.Do("wait 3");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(GameObject.Find("AppLogic") == app);
		// Deactivating the object must hide it from Find. It is turned back on at once, so the
		// rest of the test runs with it.
		app.SetActive(false);
		Assert.Null(GameObject.Find("AppLogic"));
		app.SetActive(true);
		// Visibility is the fade's target, not its current value: 1 means the object is heading to
		// shown, 0 means it is heading to hidden.
		Assert.Equal(1, Game.Visibility("Title"));
		Assert.Equal(1, Game.Visibility("GameCredits"));
		Assert.Equal(1, Game.Visibility("SampleCredits"));
		Assert.Equal(0, Game.Visibility("ClickPrompt"));
		Game.Do("wait 3");
		Assert.Equal(1, Game.Visibility("ClickPrompt"));
		Assert.Equal(1, Game.Visibility("PhotoCredit"));
		Assert.Contains("\"light1\"", Game.Text("PhotoCredit"));
		Assert.Equal("A", app.GetComponent<MusicManager>().currentTrackName);
		// The long wait lets the music move on from track A to track B, and each start must leave
		// a Sound line in the log.
		Game.Do("wait 56");
		Assert.Contains("Sound: A\n", Game.Log);
		Assert.Contains("Sound: B\n", Game.Log);
	}

	[Fact]
	public void ClickOnTheTitleBeginsChallengeOne() {
		Game.Begin();
		Assert.Equal(MainSceneLogic.SceneState.Puzzle, Game.Logic.CurrentState);
		Assert.DoesNotContain("\"light1\"", Game.Text("PhotoCredit"));
		Assert.Equal(Vector3.zero, GameObject.Find("Picker").transform.position);
		Assert.Equal("Tree", Game.TileIn("Cell(2,0)").name);
		Assert.Equal("A lock shows what it needs beside it.", Game.Text("HelpText"));
		Assert.Equal("Challenge 1 of 20", Game.Text("PuzzleNumber"));
	}

	[Fact]
	public void ClicksLiftAndPutBackMovableTilesOnly() {
		Game.Begin();
		Tile tree = Game.TileIn("Cell(2,0)");
		// Two clicks on the same movable tile first select it and then drop it. A click on
		// Cell(0,0) must select nothing.
		Game.Do("click Cell(2,0)", "wait 2");
		Assert.True(tree.IsSelected);
		Assert.Contains("Sound: Pickup", Game.Log);
		Game.Do("click Cell(2,0)", "wait 2");
		Assert.False(tree.IsSelected);
		Game.Do("click Cell(0,0)", "wait 2");
		Assert.Null(Game.Board.SelectedTile);
		// A right click on another cell while a tile is lifted drops the selection, and by the end
		// of the wait the tile's rotation is back to identity.
		Game.Do("click Cell(2,0)", "wait 2", "rightclick Cell(0,1)", "wait 4");
		Assert.Null(Game.Board.SelectedTile);
		Assert.False(tree.IsSelected);
		Assert.Equal(Quaternion.identity, tree.transform.rotation);
	}

	[Fact]
	public void MoveIsRefusedBesideItsOwnKindAndAllowedElsewhere() {
		Game.Begin(3, 3);
		Tile earth = Game.TileIn("Cell(0,1)"), neighbour = Game.TileIn("Cell(2,1)");
		// In challenge 3 the earth tile may not go beside its own kind. Right after the refused
		// click the tile stays put and the target stays empty, and within 0.1 the objecting tile
		// in Cell(2,1) rises above the board.
		Game.Do("click Cell(0,1)", "wait 2", "click Cell(2,0)");
		Assert.True(Game.TileIn("Cell(0,1)") == earth);
		Assert.Null(Game.TileIn("Cell(2,0)"));
		Game.Do("wait 0.1");
		Assert.True(neighbour.transform.localPosition.y > 0);
		// The neighbour itself may move to that cell, so the same target is accepted and the Place
		// sound plays.
		Game.Do("wait 2", "click Cell(2,1)", "wait 2", "click Cell(2,0)", "wait 3");
		Assert.True(Game.TileIn("Cell(2,0)") == neighbour);
		Assert.Contains("Sound: Place", Game.Log);
	}

	[Fact]
	public void SolvingLoadsTheNextChallengeAndSavesProgress() {
		Game.Begin();
		// Moving the tree from Cell(2,0) to Cell(1,0) solves challenge 1. The next challenge loads
		// only after the further wait, and the prefs file then holds the new reached count.
		Game.Do("click Cell(2,0)", "wait 2", "click Cell(1,0)", "wait 3");
		Assert.Contains("Sound: Win", Game.Log);
		Game.Do("wait 3");
		Assert.Equal("Challenge 2 of 20", Game.Text("PuzzleNumber"));
		Assert.Equal("A lock may ask for any of its six sides.", Game.Text("HelpText"));
		Assert.Contains("MaxPuzzleReached=2", File.ReadAllText(Game.Prefs));
	}

	[Fact]
	public void PickerLoadsReachedChallengesAndMarksTheCurrentOne() {
		Game.Begin(3, 3);
		Assert.Equal("Challenge 3 of 20", Game.Text("PuzzleNumber"));
		Assert.True(Game.Get<PickerItem>("Picker.3").isCurrent);
		Assert.False(Game.Get<PickerItem>("Picker.1").isCurrent);
		// Challenge 5 is past the reached count of 3, so this click leaves challenge 3 loaded.
		Game.Do("click Picker.5", "wait 4");
		Assert.Equal("Challenge 3 of 20", Game.Text("PuzzleNumber"));
	}

	[Fact]
	public void SavedProgressOpensThePickerAfterARestart() {
		Game.Begin(1, 4);
		// With four challenges reached, picker items 1 to 4 are active and item 5 is not.
		Game.Do("wait 1");
		Assert.True(Game.Get<PickerItem>("Picker.4").isActive);
		Assert.False(Game.Get<PickerItem>("Picker.5").isActive);
	}

	[Fact]
	public void FiveQuickClicksOnTheCheatOpenAllChallenges() {
		Game.Begin();
		// No wait falls between the five clicks, so they count as quick. Afterwards every item up
		// to 20 is active.
		Game.Do("click Cheat", "click Cheat", "click Cheat", "click Cheat", "click Cheat", "wait 1");
		Assert.Contains("Sound: Bell1", Game.Log);
		Assert.True(Game.Get<PickerItem>("Picker.20").isActive);
	}

	[Fact]
	public void DebugKeysChangeSolveAndEnd() {
		Game.Begin();
		// The keys do nothing until debugKeysEnabled is set. After that, KeypadPlus moves on,
		// KeypadMinus goes back, Keypad0 solves the current challenge and KeypadMultiply starts
		// the ending.
		Game.Do("key KeypadPlus", "wait 4");
		Assert.Equal("Challenge 1 of 20", Game.Text("PuzzleNumber"));
		Game.Do("set SceneLogic MainSceneLogic debugKeysEnabled true", "key KeypadPlus", "wait 4");
		Assert.Equal("Challenge 2 of 20", Game.Text("PuzzleNumber"));
		Game.Do("key KeypadMinus", "wait 4");
		Assert.Equal("Challenge 1 of 20", Game.Text("PuzzleNumber"));
		Game.Do("key Keypad0", "wait 4");
		Assert.Equal("Challenge 2 of 20", Game.Text("PuzzleNumber"));
		Game.Do("key KeypadMultiply", "wait 7");
		Assert.Equal(MainSceneLogic.SceneState.Ending, Game.Logic.CurrentState);
		// Setting the state back to Puzzle reloads the challenge that was current before the
		// ending.
		Game.Do("set SceneLogic MainSceneLogic CurrentState Puzzle", "wait 4");
		Assert.Equal("Challenge 2 of 20", Game.Text("PuzzleNumber"));
	}

	[Fact]
	public void EndingShowsItsTextsOneByOne() {
		Game.Begin();
		// The ending texts appear one at a time: after 3.5 only the first is shown, and 3 later
		// the fourth is shown too.
		Game.Do("set SceneLogic MainSceneLogic CurrentState Ending", "wait 3.5");
		Assert.Equal(1, Game.Visibility("EndingText1"));
		Assert.Equal(0, Game.Visibility("EndingText2"));
		Game.Do("wait 3");
		Assert.Equal(1, Game.Visibility("EndingText4"));
		Assert.StartsWith("A Game by", Game.Text("HelpText"));
		Assert.Contains("\"light1\"", Game.Text("PhotoCredit"));
	}

	[Fact]
	public void BackdropLookSwitchFadesSwapsAndGlides() {
		Game.Start();
		// Setting both debug fields asks the backdrop for the rain look. Halfway through, the
		// screen fader is partly opaque and the old photo credit still shows.
		Game.Do("wait 6", "set Backdrop Backdrop debugLookName rain", "set Backdrop Backdrop debugSetLook true", "wait 0.5");
		GlobalFader fader = Game.Get<GlobalFader>("AppLogic");
		Assert.InRange(fader.currentOpacity, 0.3f, 0.7f);
		Assert.Contains("\"light1\"", Game.Text("PhotoCredit"));
		// Once the swap happens under cover of the fade, the material, ambient light, tracking
		// light colour and rain volume all take the rain look's values.
		Game.Do("wait 1");
		Assert.Contains("\"rain\"", Game.Text("PhotoCredit"));
		Assert.Equal("rain", Game.Get<Renderer>("Backdrop").material.name);
		Assert.Equal(new Color(0.5f, 0.6f, 0.7f), RenderSettings.ambientLight);
		Assert.Equal(new Color(0.5f, 0.6f, 0.7f), Game.Get<Light>("TrackingLight").color);
		Assert.Equal(0.7f, Game.Get<AmbientSound>("Rain").volume);
		// By then the fader has cleared and the backdrop has glided to its new position.
		Game.Do("wait 5");
		Assert.Equal(0, fader.currentOpacity);
		Assert.Equal(new Vector3(-1, 0, 0), GameObject.Find("Backdrop").transform.position);
	}

	[Fact]
	public void AmbientSoundsFollowTheirLookVolumes() {
		Game.Start();
		Game.Do("wait 6");
		AudioSource birds = Game.Get<AudioSource>("Birds"), crickets = Game.Get<AudioSource>("Crickets");
		Assert.True(birds.isPlaying);
		// The starting look plays birds near half volume and keeps crickets silent, and the dusk
		// look reverses that.
		Assert.InRange(birds.volume, 0.45f, 0.5f);
		Assert.False(crickets.isPlaying);
		Game.Do("set Backdrop Backdrop debugLookName dusk", "set Backdrop Backdrop debugSetLook true", "wait 8");
		Assert.False(birds.isPlaying);
		Assert.True(crickets.isPlaying);
		Assert.InRange(crickets.volume, 0.5f, 0.6f);
	}

	[Fact]
	public void TrackingLightFollowsTheCellUnderThePointer() {
		Game.Begin();
		TargetTracker tracker = Game.Get<TargetTracker>("TrackingLight");
		// The tracker takes the hovered cell as its target at once but moves toward it over time,
		// reaching it within the next wait to four decimals.
		Game.Do("hover Cell(1,1)", "wait 0.1");
		Assert.True(tracker.target == GameObject.Find("Cell(1,1)"));
		Assert.True(tracker.distanceToTarget > 0.25f);
		Game.Do("wait 3");
		Assert.Equal(0, tracker.distanceToTarget, 4);
	}

	[Fact]
	public void HoveringTheTitleShowsItsInfoUntilDisplayTimeAfterLeaving() {
		Game.Start();
		// After the pointer leaves, the info stays visible for a while: it is still shown 2.5
		// later and hidden after 1 more.
		Game.Do("wait 6", "hover Title", "wait 1");
		Assert.Equal(1, Game.Visibility("TitleInfo"));
		Game.Do("hover", "wait 2.5");
		Assert.Equal(1, Game.Visibility("TitleInfo"));
		Game.Do("wait 1");
		Assert.Equal(0, Game.Visibility("TitleInfo"));
	}

	[Fact]
	public void ScreenFaderFadesAndDrawsWhileOpaque() {
		Game.Start();
		Game.Do("wait 6");
		GlobalFader fader = Game.Get<GlobalFader>("AppLogic");
		// GUI.drawn holds the colours the fader drew. Nothing is drawn while the fader is fully
		// transparent, and FadeOut(2) is about half opaque after 1.
		Assert.Empty(GUI.drawn);
		fader.FadeOut(2);
		Game.Do("wait 1");
		Assert.InRange(GUI.drawn.Single().a, 0.45f, 0.55f);
		fader.FadeIn();
		Game.Do("wait 1.1");
		Assert.Equal(0, fader.currentOpacity);
		Assert.Empty(GUI.drawn);
		fader.FadeTo(new Color(1, 0, 0), 0.5f, 1);
		Game.Do("wait 1.5");
		Assert.Equal(0.5f, fader.currentOpacity);
		Assert.Equal(new Color(1, 0, 0), fader.currentColor);
		// SetOpacityImmediately overrides the FadeTo just started, so a single engine step draws
		// white at 0.8 alpha.
		fader.SetColorImmediately(Color.white);
		fader.FadeTo(0.8f, 1);
		fader.SetOpacityImmediately(0.8f);
		Engine.Step();
		Assert.Equal(new Color(1, 1, 1, 0.8f), GUI.drawn.Single());
	}

	[Fact]
	public void BoardEditorButtonsLoadRegenerateAndWriteThePattern() {
		Game.Begin();
		// Loads challenge 3 through the editor fields, moves the earth tile, writes the board back
		// into boardPattern and rebuilds from it, so the move survives the rebuild.
		Game.Do("set Board Board debugPuzzleIndex 3", "set Board Board debugLoadPuzzle true", "wait 0.1");
		Assert.Equal("Earth", Game.TileIn("Cell(2,1)").name);
		Game.Do("click Cell(2,1)", "wait 2", "click Cell(2,0)", "wait 0.1", "set Board Board debugGeneratePattern true", "wait 0.1");
		Assert.Equal("0L3|300?__3___2", Game.Board.boardPattern);
		Game.Do("set Board Board debugRegenerate true", "wait 0.1");
		Assert.Equal("Earth", Game.TileIn("Cell(2,0)").name);
		Assert.Null(Game.TileIn("Cell(2,1)"));
	}

	[Fact]
	public void PickerEditorButtonRebuildsItsItems() {
		Game.Begin();
		GameObject first = GameObject.Find("Picker.1");
		// Regenerating destroys the old items, which then compare as false, and builds all 20
		// again with the current one marked.
		Game.Do("set Picker Picker debugRegenerate true", "wait 1");
		Assert.False(first);
		Assert.True(Game.Get<PickerItem>("Picker.1").isCurrent);
		Assert.Equal("20", Game.Get<PickerItem>("Picker.20").label.text);
	}

	[Fact]
	public void PauseStopsGameTimeAndMasterScaleScalesFlexibleTime() {
		Game.Start();
		// While the game is paused the waits do not count toward the click prompt's delay, so the
		// prompt stays hidden until after the pause ends.
		Game.Do("wait 2", "set AppLogic AppLogic isPaused true", "wait 5");
		Assert.Equal(0, Game.Visibility("ClickPrompt"));
		Game.Do("set AppLogic AppLogic isPaused false", "wait 3");
		Assert.Equal(1, Game.Visibility("ClickPrompt"));
		// A FlexibleTime added at run time with a local scale of 1 gets half the frame time once
		// the master scale is 0.5.
		FlexibleTime flexible = GameObject.Find("HelpText").AddComponent<FlexibleTime>();
		flexible.localTimeScale = 1;
		Game.Do("set AppLogic AppLogic masterFlexibleTimeScale 0.5", "wait 0.1");
		Assert.Equal(Time.deltaTime * 0.5f, flexible.localDeltaTime);
	}
}
