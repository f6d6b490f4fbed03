/*
 * Builds a row of 20 PickerItems as children and keeps them in step with current and maxReached:
 * items up to maxReached are shown, and the current one is marked and gets the spotlight. Item
 * clicks reach OnPickerItemClick through SendMessage on this object and go on to
 * logic.SwitchToPuzzle. Show and Hide move the whole row. UpdateLoop refreshes the items every
 * half second, besides the refresh on each CurrentPuzzle change.
 */
using UnityEngine;
using System.Collections;

public class Picker : BaseBehavior {

	public int CurrentPuzzle {
		get { return current; }
		set {
			current = value;
			// For example, with maxReached at 3, setting 5 raises maxReached to 5.
			if (current > maxReached) {
				maxReached = current;
			}
			UpdatePicker();
		}
	}
	
	public Light spotlight;
	public Vector3 spotlightOffset;
	
	public MainSceneLogic logic;
	
	public GameObject pickerItemPrefab;
	
	public int maxReached = 0;
	public int current = 0;
	
	public Vector3 origin;
	public float offset;
	private PickerItem[] pickerItems;

	public bool debugRegenerate = false;
	
	protected Vector3 targetPosition;
	
	protected void Awake () {
		pickerItems = new PickerItem[20];
	}
	
	// Use this for initialization
	protected void Start () {
		transform.position = new Vector3(0.0f, -3.0f, 0.0f);
		Hide();
		Setup ();
		StartCoroutine(UpdateLoop());
	}
	
	// Update is called once per frame
	protected void Update () {
		// Position jumps straight to the target, so Show and Hide do not animate.
		transform.position = targetPosition;
		if (debugRegenerate) {
			for (int i = 0; i < 20; i++) {
				Destroy(pickerItems[i].gameObject);
			}
			Setup ();
			debugRegenerate = false;
		}
	}
	
	public void Hide () {
		targetPosition = new Vector3(0.0f, -3.0f, 0.0f);
	}
	
	public void Show () {
		targetPosition = Vector3.zero;
	}
	
	private IEnumerator UpdateLoop () {
		while(true) {
			UpdatePicker();
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	protected void UpdatePicker () {
		for (int i = 0; i < 20; i++) {
			pickerItems[i].isCurrent = pickerItems[i].number == current;
			pickerItems[i].isActive = pickerItems[i].number <= maxReached;
			if (pickerItems[i].isCurrent) {
				// If current matches no item, e.g. 0, the spotlight stays where it was.
				spotlight.transform.position = pickerItems[i].transform.position + spotlightOffset;
			}
		}
	}
	
	protected void Setup () {
		
		Vector3 itemPosition = origin;
		
		for (int i = 0; i < 20; i++) {
			GameObject go = (GameObject)Instantiate(pickerItemPrefab);
			PickerItem item = go.GetComponent<PickerItem>();
			
			go.name = "Picker." + (i+1);
			go.transform.parent = transform;
			// x grows before placement, so item 1 sits one offset past origin; with origin.x 0 and
			// offset 1, the items sit at x 1 to 20.
			itemPosition.x += offset;
			go.transform.localPosition = itemPosition;
			item.isActive = false;
			item.isCurrent = false;
			item.number = i+1;
			item.Setup();
		
			pickerItems[i] = item;
		}
	}
	
	protected void OnPickerItemClick (int number) {
		logic.SwitchToPuzzle(number);
	}
}
