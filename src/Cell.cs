/*
 * A single board slot that records its grid coordinates and tile, hides its gridlines under static
 * tiles, and turns clicks into selection or move requests on the Board.
 */
using UnityEngine;

public class Cell : BaseBehavior {

    public int xCoordinate;
    public int yCoordinate;

    protected GameObject gridlines;
    protected Tile tile;
    public Tile ChildTile {
        get { return tile; }
        // Every assignment refreshes the gridlines, so this setter relies on Awake having already
        // found the Gridlines child.
        set
        {
            tile = value;
            UpdateCell();
        }
    }

    protected bool ShowGridlines {
        get
        {
            if (tile == null) {
                return true;
            }

            if (tile.staticTile) {
                return false;
            }

            return true;
        }
    }

    public bool IsOccupied {
        get { return tile != null; }
    }

    protected void Awake()
    {
        gridlines = transform.FindChild("Gridlines").gameObject;
    }

    protected void UpdateCell() {
        gridlines.renderer.enabled = ShowGridlines;
    }

    public void Despawn()
    {
        if (tile != null) {
            tile.Despawn();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// An occupied cell offers its tile for selection; an empty one asks the board to move the
    /// current selection here.
    /// </summary>
    void OnMouseDown()
    {
        if (tile != null) {
            if (tile.IsSelectable) {
                board.SelectTile(tile);
            }
        }
        else {
            if (board.SelectedTile != null) {
                board.MoveSelectedTileTo(this);
            }
        }
    }

    void OnMouseOver()
    {
        trackingLight.target = gameObject;
    }

    void OnRightClick()
    {
        board.ClearSelection();
    }
}
