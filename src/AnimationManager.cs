/*
 * Watches an Animator every frame and sends messages on this GameObject when a layer changes
 * state, or when a layer enters or leaves one of the watched tags. It also wraps Animator
 * parameter calls. Update runs LoadStates, SendStateChangeNotifications and SaveStates in that
 * order, so the two per-layer arrays hold this frame's state info and the previous frame's. The
 * timed helpers change a bool or float parameter, wait in a coroutine, then undo the change.
 */
using UnityEngine;
using System.Collections;

public class AnimationManager : BaseBehavior {

	/// <summary>
	/// Payload of the OnNewAnimatorState message for one layer.
	/// </summary>
	public class AnimatorStateChangeArgs {
		public int layer;
		public AnimatorStateInfo lastState;
		public AnimatorStateInfo currentState;
		
		public AnimatorStateChangeArgs (int layer, AnimatorStateInfo lastState, AnimatorStateInfo currentState) {
			this.layer = layer;
			this.lastState = lastState;
			this.currentState = currentState;
		}
	}
	
	/// <summary>
	/// Payload of OnEnteredTag and OnExitedTag; active is true on entry and false on exit.
	/// </summary>
	public class TagChangeArgs {
		public int layer;
		public string tag;
		public bool active;
		public AnimatorStateInfo lastState;
		public AnimatorStateInfo currentState;
		
		public TagChangeArgs (int layer, string tag, bool active, AnimatorStateInfo lastState, AnimatorStateInfo currentState) {
			this.layer = layer;
			this.tag = tag;
			this.active = active;
			this.lastState = lastState;
			this.currentState = currentState;
		}		
	}
	
	public Animator animator;
	public bool notifyOnAllStateChanges;
	/// <summary>
	/// Update reads Length every frame, so this must be an array; an empty one turns tag checks
	/// off.
	/// </summary>
	public string[] notifyOnTags;
	/// <summary>
	/// Sized to the layer count in Awake. Until the first SaveStates it holds default values, so
	/// the first comparison is made against those.
	/// </summary>
	protected AnimatorStateInfo[] lastState;
	protected AnimatorStateInfo[] currentState;
	
	private void Awake() {
		if (!animator) {
			animator = GetComponent<Animator>();
			if (!animator) {
				Debug.LogWarning ("AnimationManager: no Animator component assigned or located.");
				enabled = false;
				return;
			}
		}
		lastState = new AnimatorStateInfo[animator.layerCount];
		currentState = new AnimatorStateInfo[animator.layerCount];
	}
	
	private void Update() {
		// When neither option is on, the saved states stop updating. If notifications are turned
		// on later, the first comparison uses the stale states.
		if (notifyOnAllStateChanges || notifyOnTags.Length > 0) {
			LoadStates ();
			SendStateChangeNotifications ();
			SaveStates ();
		}
	}
	
	protected void LoadStates() {
		for (int i = 0; i < animator.layerCount; i++) {
			currentState[i] = animator.GetCurrentAnimatorStateInfo(i);
		}
	}
	
	protected void SendStateChangeNotifications() {
		bool lastCheck = false;
		bool currentCheck = false;
		string subjectTag = null;
		for (int layer = 0; layer < animator.layerCount; layer++) {
			
			// To make life easier, since all state changes generate tag change notifications as well, just send
			// the custom OnNewAnimatorState notification method.
			if (notifyOnAllStateChanges && !lastState[layer].Equals (currentState[layer])) {
				// With the default options, SendMessage logs an error if no component on this
				// GameObject handles the message.
				SendMessage ("OnNewAnimatorState", new AnimatorStateChangeArgs(layer, lastState[layer], currentState[layer]));
			}
			
			for (int i = 0; i < notifyOnTags.Length; i++) {
				subjectTag = notifyOnTags[i];
				lastCheck = lastState[layer].IsTag (subjectTag);
				currentCheck = currentState[layer].IsTag (subjectTag);

				// Only transitions fire. If tag "Attack" is false on layer 0 last frame and true
				// now, OnEnteredTag is sent; when it later goes from true to false, OnExitedTag is
				// sent. Staying in the tag sends nothing.
				if (currentCheck && !lastCheck) {
					SendMessage ("OnEnteredTag", new TagChangeArgs(layer, subjectTag, currentCheck, lastState[layer], currentState[layer]));
				} else if (lastCheck && !currentCheck) {
					SendMessage ("OnExitedTag", new TagChangeArgs(layer, subjectTag, currentCheck, lastState[layer], currentState[layer]));
				}
			}
		}
	}
	
	protected void SaveStates() {
		for (int i = 0; i < animator.layerCount; i++) {
			// AnimatorStateInfo is a struct, so this stores a copy of each layer's state for the
			// next frame's comparison.
			lastState[i] = currentState[i];
		}
	}


	public void EnableAnimation() {
		if (!animator.enabled) { animator.enabled = true; }
	}
	
	public void DisableAnimation() {
		if (animator.enabled) { animator.enabled = false; }
	}
	
	/// <summary>
	/// Every layer weight is set to 1, including the base layer.
	/// </summary>
	public void ResetAnimationLayerWeights() {
		for (int i = 0; i < animator.layerCount; i++) {
			animator.SetLayerWeight (i, 1);
		}
	}


	/// <summary>
	/// Returns true if any layer's current state has the tag.
	/// </summary>
	public bool IsCurrentlyInTag(string tag) {
		for (int i = 0; i < animator.layerCount; i++) {
			if (IsCurrentlyInTag (tag, i)) { return true; }
		}
		return false;
	}
	
	public bool IsCurrentlyInTag(string tag, int layer) {
		return animator.GetCurrentAnimatorStateInfo (layer).IsTag (tag);
	}

	public bool IsCurrentlyInState(string name) {
		for (int i = 0; i < animator.layerCount; i++) {
			if (IsCurrentlyInState (name, i)) { return true; }
		}
		return false;
	}
	
	public bool IsCurrentlyInState(string name, int layer) {
		return animator.GetCurrentAnimatorStateInfo (layer).IsName (name);
	}

	/* General animator triggers */

	public void TriggerAnimation(string which) {
		ToggleAnimatorFlag (which);
	}

	class ToggleFlagArgs {
		public string which;
		public float delay;
		public bool toggleTo;
		
		public ToggleFlagArgs (string which, float delay, bool toggleTo) {
			this.which = which;
			this.delay = delay;
			this.toggleTo = toggleTo;
		}
	}
	
	protected void ToggleAnimatorFlag(string which) {
		// Starting the coroutine by its string name allows one argument only, hence the
		// ToggleFlagArgs wrapper. It also lets StopCoroutine stop the worker by that name.
		StartCoroutine ("ToggleAnimatorFlagWorker", new ToggleFlagArgs (which, 0, true));
	}
	
	protected void ToggleAnimatorFlag(string which, float delay) {
		StartCoroutine ("ToggleAnimatorFlagWorker", new ToggleFlagArgs (which, delay, true));
	}
	
	protected void ToggleAnimatorFlag (string which, float delay, bool toggleTo) {
		StartCoroutine ("ToggleAnimatorFlagWorker", new ToggleFlagArgs (which, delay, toggleTo));
	}
	
	/// <summary>
	/// Sets the bool, waits one frame plus args.delay seconds, then writes the opposite of
	/// toggleTo, not the earlier value. For example, TriggerAnimation("Jump") sets Jump true, then
	/// false a frame later.
	/// </summary>
	private IEnumerator ToggleAnimatorFlagWorker (ToggleFlagArgs args) {
		animator.SetBool (args.which, args.toggleTo);
		
		yield return null; // advance to next frame in case we are entering and exiting a state on the same frame
		
		yield return new WaitForSeconds (args.delay);
		
		animator.SetBool (args.which, !args.toggleTo);
	}

	public void SetFlag(string which) {
		animator.SetBool (which, true);
	}
	
	public void SetFlagTo(string which, bool value) {
		animator.SetBool (which, value);
	}
	
	public void ClearFlag(string which) {
		animator.SetBool(which, false);
	}

	public float GetValue(string which) {
		return animator.GetFloat (which);
	}

	public void SetValue(string which, float value) {
		animator.SetFloat (which, value);
	}

	class BumpFloatArgs {
		public string which;
		public float delay;
		public float bumpValue;
		
		public BumpFloatArgs (string which, float delay, float bumpValue) {
			this.which = which;
			this.delay = delay;
			this.bumpValue = bumpValue;
		}
	}
	
	public void BumpValue(string which) {
		BumpValue (which, 1);
	}
	
	public void BumpValue(string which, float bumpValue){
		BumpValue (which, 0, bumpValue);
	}
	
	public void BumpValue(string which, float delay, float bumpValue) {
		StartCoroutine ("BumpValueWorker", new BumpFloatArgs (which, delay, bumpValue));
	}
	
	/// <summary>
	/// The value is read again before subtracting, so changes made during the delay are kept. For
	/// example, a value of 2 bumped by 1 becomes 3; if it is set to 5 in the meantime, it ends at
	/// 4. Overlapping bumps each remove only their own amount.
	/// </summary>
	private IEnumerator BumpValueWorker(BumpFloatArgs args) {
		float currentValue = animator.GetFloat (args.which);
		animator.SetFloat (args.which, currentValue + args.bumpValue);
		yield return new WaitForSeconds (args.delay);
		currentValue = animator.GetFloat (args.which);
		animator.SetFloat (args.which, currentValue - args.bumpValue);
	}

}
