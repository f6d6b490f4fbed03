/*
 * Checks board, backdrop and music rules by calling their methods directly instead of clicking.
 * For most tests Game.Begin starts the game, and Load rebuilds the board from a pattern string
 * through the board's editor field. The last test resets the engine and needs no running game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests {
	// loads a board pattern with the board's editor button, in a running game
	static Board Load(string pattern) {
		Board board = Game.Board;
		// Setting debugRegenerate asks the board to rebuild from boardPattern, and the short wait
		// gives it time to do so, so the board must belong to a game already running.
		board.boardPattern = pattern;
		board.debugRegenerate = true;
		Game.Do("wait 0.1");
		return board;
	}

	static bool Holds(string pattern, string lockCell = "Cell(0,0)") {
		Load(pattern);
		// The cell must hold a Lock. Any other tile fails the cast, and an empty cell causes a
		// NullReferenceException.
		return ((Lock)Game.TileIn(lockCell)).RequirementsAreMet();
	}

	[Fact]
	public void LockRequirements() {
		Game.Begin();
		Assert.True(Holds("L1|00?__1___0"));
		Assert.False(Holds("L2|00?__1___0"));
		Assert.True(Holds("L1|20?__1___0"));
		Assert.True(Holds("L1|20?______2"));
		Assert.False(Holds("L1|00?______2"));
		Assert.True(Holds("L0|00?______0"));
		Assert.False(Holds("L1|00?______0"));
		Assert.True(Holds("LL|00?______1|_____1_0"));
		// The same pattern holds for the lock in Cell(0,0) but not for the one in Cell(1,0).
		Assert.False(Holds("LL|00?______1|_____1_0", "Cell(1,0)"));
	}

	[Fact]
	public void CanCellAcceptTile() {
		Game.Begin();
		Board board = Load("1000|LL01?______0|______0");
		Tile tree = Game.TileIn("Cell(0,0)");
		List<Cell> objectors;
		// A refusal fills objectors with the cells whose tiles forbid the move, here only
		// Cell(3,1).
		Assert.False(board.CanCellAcceptTile(Game.Get<Cell>("Cell(2,1)"), tree, out objectors));
		Assert.Equal(new[] { "Cell(3,1)" }, objectors.Select(c => c.name));
		Assert.True(board.CanCellAcceptTile(Game.Get<Cell>("Cell(1,0)"), tree, out objectors));
		Assert.True(board.CanCellAcceptTile(Game.Get<Cell>("Cell(2,1)"), Game.TileIn("Cell(0,1)"), out objectors));
	}

	[Fact]
	public void GetNeighborsOnEvenAndOddRowsAndEdges() {
		Game.Begin();
		Board board = Load("000|000|000?");
		string Around(string cell) {
			// Lists the six neighbours in a fixed order, with a dash for each position off the
			// board, so even rows, odd rows and edges can be compared.
			return string.Join(" ", board.GetNeightbors(Game.Get<Cell>(cell)).Select(c => c == null ? "-" : c.name.Substring(4)));
		}
		Assert.Equal("(0,1) (1,1) (2,0) - - (0,0)", Around("Cell(1,0)"));
		Assert.Equal("(1,2) (2,2) (2,1) (2,0) (1,0) (0,1)", Around("Cell(1,1)"));
		Assert.Equal("(2,2) - - - (2,0) (1,1)", Around("Cell(2,1)"));
		Assert.Equal("- - (1,2) (0,1) - -", Around("Cell(0,2)"));
	}

	[Fact]
	public void GenerateBoardNamesAndLabels() {
		Game.Begin();
		Load("_AL|L1L?______0|______2|__1___0");
		Assert.Null(GameObject.Find("Cell(0,0)"));
		Assert.Equal("Tree-Static", Game.TileIn("Cell(1,0)").name);
		Assert.False(GameObject.Find("Cell(1,0)").transform.FindChild("Gridlines").renderer.enabled);
		Assert.Equal("Tree", Game.TileIn("Cell(1,1)").name);
		Assert.Equal(new[] { "Lock 0", "Lock 1", "Lock 2" }, new[] { "Cell(2,0)", "Cell(0,1)", "Cell(2,1)" }.Select(c => Game.TileIn(c).name));
		Assert.Equal(new[] { "Ø", "2", "" }, new[] { "Lock 0", "Lock 1", "Lock 2" }.Select(l => Game.Get<Lock>(l).labelText));
		Assert.Equal("", Game.TileIn("Cell(1,1)").labelText);
	}

	[Fact]
	public void SelectTileIsRefusedWhileTheBoardChecks() {
		Game.Begin();
		Tile tree = Game.TileIn("Cell(2,0)");
		Game.Do("click Cell(2,0)", "wait 2", "click Cell(2,1)");
		// The second click comes with no wait after it, so the board is still checking the move:
		// it is locked and SelectTile returns null until the check ends.
		Assert.True(Game.Board.IsLocked);
		Assert.Null(Game.Board.SelectTile(tree));
		Game.Do("wait 3");
		Assert.False(Game.Board.IsLocked);
		Assert.True(Game.Board.SelectTile(tree) == tree);
	}

	[Fact]
	public void BackdropIgnoresASecondSwitchDuringOne() {
		Game.Start();
		Game.Do("wait 6");
		Backdrop backdrop = Game.Get<Backdrop>("Backdrop");
		// The second switch arrives while the first holds the lock, so dusk wins. A switch to an
		// unknown look name leaves the backdrop unlocked.
		backdrop.SwitchTo("dusk");
		backdrop.SwitchTo("rain");
		Assert.True(backdrop.IsLocked);
		Game.Do("wait 3");
		Assert.Contains("\"dusk\"", Game.Text("PhotoCredit"));
		backdrop.SwitchTo("nope");
		Assert.False(backdrop.IsLocked);
	}

	[Fact]
	public void CrossFadeWithNothingPlayingKeepsTheChannel() {
		MusicManager music = Scene.Music();
		// With nothing playing, the cross fade starts A on channel 0 instead of moving to channel
		// 1, and fades it in to about half volume after 0.5 of its 1.
		music.CrossFadeTo("A", 1, 0);
		Assert.True(music.currentSource == Scene.Channel(0));
		Assert.False(Scene.Channel(1).isPlaying);
		Player.Wait(0.5f);
		Assert.InRange(Scene.Channel(0).volume, 0.45f, 0.55f);
	}
}
