/*
 * A tile whose seven-character pattern states what must surround it: six per-neighbor symbols,
 * drawn as coloured stones, and a final digit for how many neighbors must be occupied. Start finds
 * the stones and configures them from the pattern, so lockPattern must be set before Start runs.
 * RequirementsAreMet then checks the board around currentCell.
 */
using UnityEngine;

public class Lock : Tile {

	public Material[] stoneMaterials;

	private string pattern;
	public string lockPattern {
		get { return pattern; }
		set { 
			pattern = value;
			labelText = value;
		}
	}
	private GameObject[] lockStones;
	
	private int targetNeighborCount;
	
	private bool currentlySolved = false;
	
	protected void Awake () {
		base.Awake();
		lockStones = new GameObject[6];
	}
	
	// Use this for initialization
	protected void Start () {
		base.Start();
		
		// This order fixes which pattern character each stone shows: index 0 is NW, going
		// clockwise to W at index 5.
		lockStones[0] = body.transform.FindChild("StoneNW").gameObject;
		lockStones[1] = body.transform.FindChild("StoneNE").gameObject;
		lockStones[2] = body.transform.FindChild("StoneE").gameObject;
		lockStones[3] = body.transform.FindChild("StoneSE").gameObject;
		lockStones[4] = body.transform.FindChild("StoneSW").gameObject;
		lockStones[5] = body.transform.FindChild("StoneW").gameObject;
		
		ConfigureLocks();
	}
	
	public bool RequirementsAreMet () {
		
		System.Collections.Generic.List<Cell> neighbors = board.GetNeightbors(currentCell);
		
		char[] lockChars = lockPattern.ToCharArray();
		char cellChar, lockChar;
		
		int i = 0;
		int contentTotal = 0;
		if (neighbors.Count == 0) {
			return false;
		}
		// The i-th neighbor from GetNeightbors is compared with pattern character i. A '_' in the
		// pattern accepts anything, while a digit needs a tile of that type number, e.g. '3' needs
		// Earth. Empty cells and locks both read as '_', but locks still count as occupied.
		foreach (Cell neighbor in neighbors) {
			if (neighbor == null || neighbor.ChildTile == null) {
				cellChar = '_';
			}
			else if (neighbor.ChildTile.GetComponent<Lock>() != null) {
				contentTotal++;
				cellChar = '_';
			}
			else {
				contentTotal++;
				cellChar = ((int)neighbor.ChildTile.tileType).ToString().ToCharArray()[0];
			}
			lockChar = lockChars[i];
			
			if (!lockChar.Equals('_') && !cellChar.Equals(lockChar)) {
				currentlySolved = false;
				return false;
			}
			i++;
		}
		// A count mismatch fails only when a count is required or the pattern is "______0". For
		// example, "1_3___2" needs Tree at neighbor 0, Earth at neighbor 2, and exactly two
		// occupied neighbors.
		if (contentTotal != targetNeighborCount) {
			if (targetNeighborCount > 0 || lockPattern.Equals("______0")) {
				currentlySolved = false;
				return false;
			}
		}
			
		if (!currentlySolved) {
			currentlySolved = true;
		}
		return true;
	}
	
	protected void ConfigureLocks () {
		char[] code = pattern.ToCharArray();
		char c;
		for (int i = 0; i < 6; i++) {
			c = code[i];
			if (c.Equals('_') || c.Equals('0')) {
				lockStones[i].SetActive(false);
			}
			else {
				lockStones[i].SetActive(true);
				// Stone digit d uses stoneMaterials[d - 1]; '_' and '0' hide the stone.
				int index = int.Parse(c.ToString()) - 1;
				lockStones[i].renderer.material = stoneMaterials[index];
			}
		}
		// This label replaces the one the lockPattern setter wrote: it shows the count, Ø for
		// "______0", or nothing.
		targetNeighborCount = int.Parse(code[6].ToString());
		if (targetNeighborCount > 0) {
			labelText = targetNeighborCount.ToString();
		}
		else if (lockPattern.Equals("______0")) {
			labelText = "Ø";
		}
		else {
			labelText = string.Empty;
		}
	}
}
