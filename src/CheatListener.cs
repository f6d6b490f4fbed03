/*
 * Counts left clicks that a main-camera raycast of up to 100 units lands on this object. Each hit
 * restarts a resetThreshold countdown, and when the countdown runs out the count returns to zero.
 * Reaching clicksRequired sends OnPuzzleCheat to logic once, then the listener stops.
 */
using UnityEngine;

public class CheatListener : BaseBehavior {
	
	public MainSceneLogic logic;
	public int clicksRequired = 5;
	public float resetThreshold = 0.5f;
	
	public int currentClicks;
	public float clickWindowRemaining;
	public bool triggered;
	
	protected void Update () {
		
		if (!triggered) {
			if (Input.GetMouseButtonDown(0)) {
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100)) {
					if (hit.collider.gameObject == gameObject) {
						currentClicks += 1;
						// With the defaults, five hits each within 0.5 seconds of the previous one
						// trigger the cheat.
						clickWindowRemaining = resetThreshold;
					}
				}
			}
			if (currentClicks == clicksRequired) {
				Trigger();
			}
			if (clickWindowRemaining > 0.0f) {
				clickWindowRemaining -= localDeltaTime;
				if (clickWindowRemaining <= 0.0f) {
					currentClicks = 0;
				}
			}
		}
	}
	
	protected void Trigger () {
		triggered = true;
		logic.SendMessage("OnPuzzleCheat", SendMessageOptions.DontRequireReceiver);
	}
}
