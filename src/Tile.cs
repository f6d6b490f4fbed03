/*
 * A board piece that eases toward targetPosition and targetRotation each frame. MoveToCell hands
 * cell ownership over, selection lifts and tints the tile, and Pulse bobs it. atHome, set on
 * arrival, gates whether the tile can be selected. Subclasses set labelText, which Update copies
 * into the label every frame.
 */
using UnityEngine;
using System.Collections;

public class Tile : BaseBehavior {
	
	#region Public Attributes
	
	public enum TileType {
		Tree = 1,
		Fire = 2,
		Earth = 3,
		Metal = 4,
		Water = 5,
		Lock = 100
	}
	
	public TileType tileType = TileType.Water;
	public bool staticTile = false;
	public int tintMaterialIndex = 1;
	public Color tintColor = new Color32(64,64,64,100);
	public Color tintResetColor = new Color32(64,64,64,100);
	public string labelText = "X";
	public Cell currentCell;
	public float moveSpeed = 2;
	#endregion
	
	#region Protected Attributes
	
	protected GameObject body;
	protected GameObject label;
	protected Material tintMaterial;
	protected TextMesh labelMesh;
	protected bool selected = false;
	
	protected bool atHome = false;
	protected bool pulsing = false;
	protected Vector3 targetPosition;
	protected Vector3 tileVelocity = Vector3.zero;
	protected Quaternion targetRotation;
	protected Tweaker tweaker;
	protected char patternCode;
	#endregion
	
	#region Initialization
	
	protected void Awake () {
		// The prefab needs Body and Label children; a tintMaterialIndex of -1 skips tinting.
		body = transform.FindChild("Body").gameObject;
		label = transform.FindChild("Label").gameObject;
		tweaker = GetComponentInChildren<Tweaker>();
		
		if (tintMaterialIndex > -1) {
			tintMaterial = body.renderer.materials[tintMaterialIndex];
		}
		labelMesh = label.GetComponent<TextMesh>();
	}

	// Use this for initialization
	protected void Start () {
		if (currentCell != null) {
			// Without a cell, the target stays at the origin.
			targetPosition = currentCell.transform.localPosition;
		}
		targetRotation = Quaternion.identity;
		atHome = true;
	}
	#endregion
	
	#region Properties
	
	public bool IsAtHome {
		get { return atHome; }
	}
	
	public bool IsSelectable {
		// A tile is selectable only at rest, when not static and not mid-pulse.
		get { return IsAtHome && !staticTile && !pulsing; }
	}
	
	public bool IsSelected {
		get { return selected; }
		// Every assignment reruns Select or Deselect, even when the value is unchanged.
		set {
			selected = value;
			if (selected) {
				Select ();
			}
			else {
				Deselect ();
			}
		}
	}
	
	public char PatternCode {
		get { return patternCode; }
		set { patternCode = value; }
	}
	
	#endregion
	
	#region Update
	
	// Update is called once per frame
	protected void Update () {
		
		float distance = (targetPosition - transform.localPosition).magnitude;
		if (tintMaterial != null) {
			tintMaterial.color = tintColor;
		}
		labelMesh.text = labelText;
		if (distance < 0.01f) {
			if (!atHome) {
				atHome = true;
				// The place sound plays only on arrival at a target whose y is exactly 0.
				if (targetPosition.y == 0) {
					board.PlayPlaceSound();
				}
			}
		}
		else {
			atHome = false;
			// Lerp slows near the target and never quite reaches it, so the last 0.04 units use
			// MoveTowards at a fixed rate to land within 0.01.
			if (distance > 0.04f) {
				transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, localDeltaTime * moveSpeed);
			}
			else {
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, localDeltaTime * moveSpeed);
			}
		}
		
		float rotationDistance = Quaternion.Angle(transform.rotation, targetRotation);
		if (rotationDistance > 0.01f) {
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, localDeltaTime * moveSpeed);
		}
		else {
			transform.rotation = targetRotation;
		}
	}
	#endregion
	#region Pulse Worker
	
	public void Pulse () {
		if (!pulsing) {
			StartCoroutine(PulseWorker());
		}
	}
	
	protected IEnumerator PulseWorker () {
		Vector3 startPosition = transform.localPosition;
		Vector3 pulsePosition = transform.localPosition + new Vector3(0, 0.25f, 0);
		
		// A selected tile waits one frame before pulsing.
		if (selected) {
			yield return null;
		}
		
		pulsing = true;
		targetPosition = pulsePosition;
		yield return new WaitForSeconds(0.25f);
		// pulsing clears only after the tile is back home, so it stays unselectable for the whole
		// bob.
		if (pulsing) {
			targetPosition = startPosition;
			while (!atHome) {
				yield return null;
			}
		}
		pulsing = false;
	}
	#endregion
	#region Move Worker
	
	public void MoveToCell (Cell newCell) {
		if (currentCell != null) {
			// The old cell is released before the new one is claimed, so a null newCell just
			// detaches the tile and leaves its target unchanged.
			currentCell.ChildTile = null;
		}
		currentCell = newCell;
		if (currentCell != null) {
			currentCell.ChildTile = this;
		
			// The resting spot is jittered by up to 0.2 units in x and y; z gets no offset.
			targetPosition = currentCell.transform.localPosition + (Vector3)Random.insideUnitCircle * 0.2f;
		}
	}
	#endregion
	#region Selection
	
	private void Select () {
		tintColor = new Color32(164,164,0,100);
		// Needs a currentCell. The tile lifts 0.6 units plus up to 0.05 of jitter and tilts by up
		// to 5 degrees either way on each axis.
		targetPosition = currentCell.transform.localPosition + new Vector3(0, 0.6f, 0) + Random.insideUnitSphere / 20;
		targetRotation = Quaternion.Euler (5 - Random.Range(0f,10f), 5 - Random.Range(0f,10f), 5 - Random.Range(0f,10f));
		tweaker.TweakRotationGradually();
		board.PlayPickupSound();
	}
	
	private void Deselect () {
		tintColor = tintResetColor;
		// Returns to the cell's exact spot, without the MoveToCell jitter.
		targetPosition = currentCell.transform.localPosition;
		targetRotation = Quaternion.identity;
		tweaker.TweakRotationGradually();
	}
	#endregion
	
	#region Destructor
	
	public void Despawn () {
		Destroy(gameObject);
	}
	
	#endregion
	
}
