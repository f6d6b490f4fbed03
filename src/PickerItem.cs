/*
 * One numbered picker button. It is hidden while inactive, its label is coloured by whether it is
 * current, and when clicked while active it sends OnPickerItemClick with its number to its parent.
 */
using UnityEngine;

public class PickerItem : BaseBehavior {

	public int number;
	public bool isActive = false;
	public bool isCurrent = false;
	
	public TextMesh label;
	
	public Color inactiveColor = Color.yellow;
	public Color activeColor = Color.grey;
	
	protected void Update () {
		renderer.enabled = isActive;
		label.renderer.enabled = isActive;
		if (isCurrent) {
			label.renderer.material.color = activeColor;
		}
		else {
			label.renderer.material.color = inactiveColor;
		}
	}
	
	public void Setup () {
		label.text = number.ToString();
	}

	protected void OnMouseUpAsButton () {
		if (isActive) {
			transform.parent.SendMessage("OnPickerItemClick", number, SendMessageOptions.DontRequireReceiver);
		}
	}
}
