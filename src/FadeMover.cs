using UnityEngine;

public class FadeMover : BaseBehavior {

	public Vector3 visiblePosition;
	public Vector3 fadeToPosition;
	public Color visibleColor = Color.white;
	public Color fadeColor = Color.clear;
	
	public float targetVisibility = 0.0f;
	protected float visibility = 0.0f;
	public float speed = 1.0f;
	public float arrivalDistance = .001f;

	// Update is called once per frame
	protected void Update () {
		
		if (visibility != targetVisibility) {
			// do we need to keep moving?
			if (Mathf.Abs(visibility - targetVisibility) > arrivalDistance) {
				// yep...head that direction
				visibility = Mathf.Lerp(visibility, targetVisibility, localDeltaTime * speed);
			}
			// no...just jump to the correct value
			else {
				visibility = targetVisibility;
			}
		}
		
		// set the material to the correct blend of fade/visible
		renderer.material.color = Color.Lerp(fadeColor, visibleColor, visibility);
		
		// set the position to the correct blend of fade/visible
		transform.localPosition = Vector3.Lerp(fadeToPosition, visiblePosition, visibility);
	}
}
