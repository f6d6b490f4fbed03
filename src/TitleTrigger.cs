/*
 * While the pointer is over this object, info copies this object's fader target; once the pointer
 * leaves, info fades out after displayTime seconds.
 */
using UnityEngine;

public class TitleTrigger : BaseBehavior {
	
	public float displayTime = 3.0f;
	public FadeMover info;
	
	protected float timeLeft;
	protected FadeMover myFader;
	protected bool isHovering;
	
	protected void Awake () {
		myFader = GetComponent<FadeMover>();
	}
	
	protected void Update () {
		if (isHovering) {
			info.targetVisibility = myFader.targetVisibility;
			timeLeft = displayTime;
		}
		// The timer restarts on every hovered frame, so the countdown begins only after the
		// pointer leaves.
		if (timeLeft > 0.0f) {
			timeLeft -= localDeltaTime;
			if (timeLeft <= 0.0f) {
				info.targetVisibility = 0.0f;
			}
		}
	}
	
	protected void OnMouseOver () {
		isHovering = true;
	}
	
	protected void OnMouseEnter () {
		isHovering = true;
	}
	
	protected void OnMouseExit () {
		isHovering = false;
	}
}
