using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Responsible for board generation, game mechanics, rules enforcement, etc.
/// </summary>
public class Board : BaseBehavior {
	//PREFABS (prefabs should always be uppercase)
	public GameObject cellPrefab;
	public GameObject lockPrefab;
	public GameObject[] tilePrefabs;

	//SOUNDS
	public string[] tilePickupSounds;
	public string[] tilePlaceSounds;
	public string winSound;

	//TEXTASSETS
	public TextAsset puzzleFile;

	//ARRAYS
	public string[] puzzles;
	protected Cell[,] cells;
	protected List<Tile> tiles;
	protected string[] lockPatterns;
	protected string[] puzzleHelpText;

	//EDITOR SETTINGS
	public string boardPattern; //read-only puzzle map
	public Camera puzzleCamera;
	public float puzzleActiveZOffset;
	public float puzzleInactiveZOffset = 0;
	protected float puzzleZOffset;
	protected string tilePattern;
	protected string lockCombinedPattern;

	public int xSize; //number of columns
	public int zSize; //number of rows
	public int lockCount = 0; //tracker
	public float xStep;
	public float zStep;
	public float rowOffset; //for hex shifting
	public Vector3 cameraOffsetPath;
	public float cameraSpeed = 1;
	protected Vector3 targetCameraPosition;
	public float cameraAltitude = 7;
	public float puzzleZSpeed = 1;

	//DEBUG TOOLS
	public bool debugRegenerate; //in-editor button
	public bool debugGeneratePattern; //in-editor button
	public int debugPuzzleIndex; //in-editor number selector
	public bool debugLoadPuzzle; //in-editor button
	

	//HELPERS
	protected bool puzzleActive;
	public bool IsActive {
		get { return puzzleActive; }
		set { puzzleActive = value; }
	}
	protected Tile selectedTile;
	public Tile SelectedTile {
		get { return selectedTile; }
	}
    protected bool locked = false;
    public bool IsLocked {
        get { return locked; }
    }
	protected MainSceneLogic scene;

	//METHODS
	protected void Awake () {
		//reset
		scene = GameObject.Find("SceneLogic").GetComponent<MainSceneLogic>();
	}

	void Start () {
		LoadPuzzles();
	}
	
	// Update is called once per frame
	void Update () {
		//debug
		if(debugRegenerate)
		{
			debugRegenerate = false;
			GenerateBoard();
		}
		if(debugGeneratePattern)
		{
			debugGeneratePattern = false;
			GenerateBoardPattern();
		}
		if(debugLoadPuzzle)
		{
			debugLoadPuzzle = false;
			boardPattern = puzzles[debugPuzzleIndex-1];
			GenerateBoard();
		}

		cameraAltitude = Mathf.Max(xSize,zSize) + 3;

		//camera
		if(IsActive)
		{
			cameraOffsetPath.z = Mathf.Lerp(cameraOffsetPath.z, puzzleActiveZOffset, localDeltaTime * puzzleZSpeed);
		}
		else
		{
			cameraOffsetPath.z = Mathf.Lerp(cameraOffsetPath.z, puzzleInactiveZOffset, localDeltaTime * puzzleZSpeed);
		}
		targetCameraPosition = transform.position + (cameraOffsetPath * cameraAltitude);
		puzzleCamera.transform.position = Vector3.Lerp(puzzleCamera.transform.position, targetCameraPosition, localDeltaTime * cameraSpeed);
	}

	public void LoadPuzzle(int index)
	{
		boardPattern = puzzles[index-1];
		helpText.text = puzzleHelpText[index-1];
		GenerateBoard();
	}

	protected void LoadPuzzles()
	{
		//split the map file into individual maps
		string[] lines = puzzleFile.text.Split('\n'); 

		//reserve the array
		int numOfPuzzles = lines.Length;
		puzzles = new string[numOfPuzzles];
		puzzleHelpText = new string[numOfPuzzles];

		//cache the puzzles in an array
		for(int i=0; i<numOfPuzzles; i++)
		{
			//split the line into fields
			string[] fields = lines[i].Split(';');

			//the first value is the puzzle map
			puzzles[i] = fields[0];

			//the second value is the help text
			if(fields.Length >= 2)
			{
				puzzleHelpText[i] = fields[1];
			}
		}
		Debug.Log("puzzles found: " + lines.Length);
	}

	/// <summary>
	/// Creates a board based on the string "boardPattern."
	/// </summary>
	protected void GenerateBoard()
	{
		UnlockBoard();
		string[] inputPattern = boardPattern.Split('?');
		tilePattern = inputPattern[0];
		lockCombinedPattern = inputPattern[1];

		//clear out the previous board
		DestroyBoard();

		//establish locking tiles
		lockCount = 0;
		lockPatterns = lockCombinedPattern.Split('|');

		//calculate the board size and origin
		Vector3 origin;
		bool evaluatingRow = false; //pass one to calc x,y dimensions
		int index = 0;
		char[] patternArray = tilePattern.ToCharArray();
		xSize = 0;
		zSize = 1;
		foreach(char c in patternArray)
		{
			if(c.Equals('|')) //new row
			{
				zSize += 1;
				evaluatingRow = true;
			}
			if(!evaluatingRow)
			{
				xSize += 1;
			}
		}
		origin = board.transform.position + new Vector3(1 - (xSize/2f) * xStep, 0, -(zSize/2f) * zStep);

		//reset containers
		cells = new Cell[xSize,zSize];
		tiles = new List<Tile>();

		//pass two, create the cells and tilesfrom the map pattern
		char item;
		for(int y=0; y<zSize; y++)
		{
			for(int x=0; x<xSize; x++)
			{
				item = patternArray[index];

				switch(item)
				{
				case '_':
					//no cell
					break;
				case '0':
					//cell, no tile
					cells[x,y] = SpawnCell(origin, x,y, item, false);
					break;
				default:
					//cell and a tile
					cells[x,y] = SpawnCell(origin, x,y, item, true);
					break;
				}
				index += 1;
			}
			index += 1; //skip the delimiter
		}
	}

	protected void LockBoard()
	{
		locked = true;
	}

	protected void UnlockBoard()
	{
		locked = false;
	}

	protected void CheckBoard()
	{
		StartCoroutine(BoardChecker());

	}

	protected IEnumerator BoardChecker()
	{
		bool solved = true;
		LockBoard();
        yield return null; //wait for current animations to finish

		//ensure every lock has its requirements met
		int i = tiles.Count-1;
		while(i > -1)
		{
			if(tiles[i].tileType == Tile.TileType.Lock)
			{
				Lock tileLock = tiles[i].GetComponent<Lock>();
				if(!tileLock.RequirementsAreMet())
				{
					solved = false;
					break;
				}
			}
			yield return null;
			i--;
		}

		//confirm tiles have stopped moving
		i = tiles.Count-1;
		while(i > -1)
		{
			while(!tiles[i].IsAtHome)
			{
				yield return null;
			}
			i--;
		}

		//report the result
		if(solved)
		{
			PlaySolvedSound();
			scene.SendMessage("OnPuzzleSolved", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			UnlockBoard();
		}

	}

	protected void GenerateBoardPattern()
	{
		//store the builder
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		//build the tile portion of the pattern
		for(int y=0; y<=cells.GetUpperBound(1); y++)
		{
			for(int x=0; x<=cells.GetUpperBound(0); x++)
			{
				if(cells[x,y] != null)
				{
					if(cells[x,y].ChildTile == null)
					{
						builder.Append( '0' );
					}
					else
					{
						builder.Append( cells[x,y].ChildTile.PatternCode );
					}
				}
				else
				{
                    builder.Append( '_' );
				}
			}
			if(y < cells.GetUpperBound(1))
			{
				builder.Append( '|' );
			}
		}

		//add the lock patterns to the end
		builder.Append('?');
		foreach(Tile t in tiles)
		{
			Lock l = t.GetComponent<Lock>();
			if(l != null)
			{
				builder.Append(l.lockPattern);
				builder.Append('|');
			}
		}

		//store the new pattern
		boardPattern = builder.ToString();

		//trim off any trailing delimiters
		if(boardPattern.EndsWith("|"))
		{
			boardPattern = boardPattern.Substring(0,boardPattern.Length-1);
		}
	}

	protected Cell SpawnCell(Vector3 origin, int x, int z, char cellType, bool spawnTile)
	{
		//check to see if it's a tiled cell
		int tileIndex = 0;
		GameObject temp;
		Cell cTemp;
		Tile tTemp;

		//adjust for hexagon non-linearity
		float offset = (z%2) * rowOffset; //number 2 is "odd tile width" calc

		//determine the tile type from the text code
		switch(cellType)
		{
		case '1':
		case '2':
		case '3':
		case '4':
		case '5':
			tileIndex = int.Parse(cellType.ToString()) -1;	//zero indexed
			break;
		case 'A':
		case 'B':
		case 'C':
		case 'D':
		case 'E':
			tileIndex = cellType - 60; //'A' maps to index 5
			break;
		case 'L':
			//protected lock, not a tileType
			break;
		}

		//create the cell
		temp = (GameObject)Instantiate(cellPrefab);
		temp.transform.localPosition = origin + new Vector3(x * xStep + offset, 0, z * zStep);
		cTemp = temp.GetComponent<Cell>();

		//set the grid coordinates
		cTemp.xCoordinate = x;
		cTemp.yCoordinate = z;

		//give it a meaningful name in the hierarchy
		cTemp.name = string.Format("Cell({0},{1})", x, z);

		//parent it
		cTemp.transform.parent = transform;

		if(spawnTile)
		{
			//spawn a tile, if needed
			if(cellType.Equals('L'))
			{
				temp = (GameObject)Instantiate(lockPrefab);

				//set the lock pattern
				Lock l = temp.GetComponent<Lock>();
				l.lockPattern = lockPatterns[lockCount];
				temp.name = "Lock " + lockCount;
				lockCount++;
			}
			else
			{
				temp = (GameObject)Instantiate(tilePrefabs[tileIndex]);
			}
			
			//assign it its tilePattern code
			tTemp = temp.GetComponent<Tile>();
			tTemp.PatternCode = cellType;

			//give it a gentler name
			if(!cellType.Equals('L'))
			{
				if(!tTemp.staticTile)
				{
					temp.name = tTemp.tileType.ToString();
				}
				else
				{
					temp.name = tTemp.tileType.ToString() + "-Static";
				}
			}

			//parent the tile to cell so it follows
			tTemp.transform.parent = transform;
			cTemp.ChildTile = tTemp;

			//erase label text
			tTemp.labelText = string.Empty;

			//move the tile to "home"
			tTemp.MoveToCell(cTemp);
			tTemp.transform.localPosition = cTemp.transform.localPosition;

			//house it
			tiles.Add(tTemp);
		}

		return cTemp;
	}

	public Tile SelectTile(Tile target)
	{
        if (board.IsLocked)
        {
            return null;
        }

		//check for a collision between two selected tiles
		if(selectedTile != null)
		{
			//deselect current selection
			if(selectedTile.Equals(target))
			{
				selectedTile.IsSelected = false;
				selectedTile = null;
				return null;
			}
			if(!selectedTile.IsSelectable)
			{
				//don't allow selection of a tile that is unable to
				//be moved anywhere
				return null;
			}
		}

		//deselect current selection
		if(selectedTile != null)
		{
			selectedTile.IsSelected = false;
		}

		//assign selection
		selectedTile = target;

		//update selected renderer
		if(selectedTile != null)
		{
			selectedTile.IsSelected = true;
		}

		return selectedTile;
	}

	public List<Cell> GetNeightbors(Cell rootCell)
	{
		int rowOffset = rootCell.yCoordinate % 2 == 0? -1 : 1;
		int x,y;
		List<Cell> neighbors = new List<Cell>();

		x = rootCell.xCoordinate;
		y = rootCell.yCoordinate;

		//clockwise from top
		if(rowOffset == 1)
		{
			if( CellExists(x,y+1) )
				neighbors.Add( cells[x,y+1] );
			else
				neighbors.Add( null );

			if( CellExists(x + rowOffset, y+1) )
				neighbors.Add( cells[x + rowOffset, y+1] );
			else
				neighbors.Add( null );
		}
		else
		{
			if( CellExists(x + rowOffset, y+1) )
				neighbors.Add( cells[x + rowOffset, y+1] );
			else
				neighbors.Add( null );

			if( CellExists(x, y+1) )
				neighbors.Add( cells[x, y+1] );
			else
				neighbors.Add( null );
		}

		if( CellExists(x + 1, y) )
			neighbors.Add( cells[x + 1, y] );
		else
			neighbors.Add( null );

		if(rowOffset == 1)
		{
			if( CellExists(x + rowOffset, y-1) )
				neighbors.Add( cells[x + rowOffset, y-1] );
			else
				neighbors.Add( null );

			if( CellExists(x, y-1) )
				neighbors.Add( cells[x, y-1] );
			else
				neighbors.Add( null );
		}
		else
		{
			if( CellExists(x, y-1) )
				neighbors.Add( cells[x, y-1] );
			else
				neighbors.Add( null );

			if( CellExists(x + rowOffset, y-1) )
				neighbors.Add( cells[x + rowOffset, y-1] );
			else
				neighbors.Add( null );
		}

		if( CellExists(x - 1, y) )
			neighbors.Add( cells[x - 1, y] );
		else
			neighbors.Add( null );


		return neighbors;
	}

	public bool CellExists(int x, int y)
	{
		if(x < 0 || y < 0)
		{
			return false;
		}

		if(x > cells.GetUpperBound(0) || y > cells.GetUpperBound(1))
		{
			return false;
		}

		return (cells[x,y] != null);
	}

	public void MoveSelectedTileTo(Cell cell)
	{
		List<Cell> objectors;
		if( CanCellAcceptTile(cell, selectedTile, out objectors) )
		{
			//allow the movement
			board.selectedTile.MoveToCell(cell);
			board.selectedTile.IsSelected = false;
			board.selectedTile = null;

			//evalute the board
			CheckBoard();
		}
		else
		{
			//invalid move
			foreach(Cell c in objectors)
			{
				c.ChildTile.Pulse();
			}

		}
	}

	public bool CanCellAcceptTile(Cell cell, Tile tile, out List<Cell> objectors)
	{
		//do neighboring tiles stop us from moving to the target cell?
		objectors = new List<Cell>();
		List<Cell> neighbors;
		Cell onWhichTile = tile.currentCell;
		neighbors = GetNeightbors(cell);
		foreach(Cell neighbor in neighbors)
		{
			if(neighbor != null)
			{
				if(neighbor.ChildTile != null) //the cell exists and contains a tile
				{
					if(neighbor.ChildTile.tileType == tile.tileType) //it is the same type as the board piece
					{
						if(tile.tileType != Tile.TileType.Lock) //not a lock piece
						{
							if(neighbor != onWhichTile) //not on the tile it started on
							{
								objectors.Add(neighbor);
							}
						}
					}
				}
			}
		}


		return (objectors.Count == 0);
	}

    public void ClearSelection() {
        SelectTile(null);
    }

	private void DestroyBoard()
	{
		//check if we have a board
		if(cells == null)
			return;

		int startX = cells.GetUpperBound(0);
		int startY = cells.GetUpperBound(1);
		for(int x=startX; x>-1; x--)
		{
			for(int y=startY; y>-1; y--)
			{
				Cell cell = cells[x,y];
				if(cell != null)
				{
					cell.Despawn();
				}
			}
		}
	}

	public void PlayPickupSound()
	{
		audioClipManager.Play( tilePickupSounds[ Random.Range(0,tilePickupSounds.Length) ], 1, Random.Range(0.5f, 1f) );
	}

	public void PlayPlaceSound()
	{
		audioClipManager.Play( tilePlaceSounds[ Random.Range(0,tilePlaceSounds.Length) ], 1, Random.Range(0.5f, 1f) );
	}

	public void PlaySolvedSound()
	{
		audioClipManager.Play(winSound);
	}

}
