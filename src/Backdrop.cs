/*
 * Switches the scene's photographic backdrop between configured looks. Each switch fades out, then
 * swaps the material, the ambient and tracking-light colours, the nature-sound volumes and the
 * credit text, then fades back in. Switches run as one coroutine at a time, guarded by the locked
 * flag, so requests made during a switch are dropped. Update slides the backdrop toward
 * targetPosition, which each switch sets from startPosition plus the look's offsets. The backdrop
 * therefore drifts toward the disappear offset while fading out, jumps to the appear offset, and
 * glides to the stay offset.
 */
using UnityEngine;
using System.Collections;

public class Backdrop : BaseBehavior {
	[System.Serializable]
	public class LookType {
		public string name;
		
		public Material material;
		public Color ambientLightColor = Color.white;
		public Color taskLightColor = Color.yellow;
		public Color fadeColor = Color.white;
		
		public Vector3 appearOffset = Vector3.zero;
		public Vector3 stayOffset = Vector3.zero;
		public Vector3 disappearOffset = Vector3.zero;
		
		public float birds;
		public float crickets;
		public float forest;
		public float rain;
		public float water = 0.5f;
		public float wind;
		
		public string photoName;
		public string photoLicense;
		public string photoCredit;
		public string photoUsername;
	}
	
	/// <summary>
	/// Looks are found by exact name, and the first match wins. SwitchToRandom only picks from
	/// index 1 upward.
	/// </summary>
	public LookType[] looks;

	public float fadeOutDuration;
	public float fadeInDuration;
	public float movementSpeed;
	public float arrivalDistance;
	
	public string debugLookName;
	public bool debugSetLook;
	
	protected LookType currentLook;
	

	protected Light trackingLightBulb;
	
	protected Vector3 startPosition;
	protected Vector3 targetPosition;
	
	protected bool locked;

	protected TextMesh photoCredit;
	
	protected AmbientSound crickets;
	protected AmbientSound birds;
	protected AmbientSound forest;
	protected AmbientSound rain;
	protected AmbientSound water;
	protected AmbientSound wind; 

	public bool IsLocked { get { return locked; } }
	
	protected void Awake() {
		// All look offsets are relative to this position, captured once before any switch moves
		// the backdrop.
		startPosition = transform.position;

		trackingLightBulb = GameObject.Find ("TrackingLight").GetComponent<Light>();
		
		birds = transform.FindChild ("Birds").GetComponent<AmbientSound>();
		crickets = transform.FindChild ("Crickets").GetComponent<AmbientSound>();
		forest = transform.FindChild ("Forest").GetComponent<AmbientSound>();
		rain = transform.FindChild ("Rain").GetComponent<AmbientSound>();
		water = transform.FindChild ("Water").GetComponent<AmbientSound>();
		wind = transform.FindChild ("Wind").GetComponent<AmbientSound>();
		
		photoCredit = GameObject.Find("PhotoCredit").GetComponent<TextMesh>();
		
		// Start with the first backdrop
		SwitchTo ("light1");
	}
	
	protected void Update() {
		Vector3 currentPosition = transform.position;
		float targetDistance = (targetPosition - currentPosition).magnitude;
		Vector3 targetDirection = (targetPosition - currentPosition).normalized;
		
		// There are three bands: constant speed beyond arrivalDistance, a snap under 0.005, and an
		// easing lerp between them. For example, with speed 2 and localDeltaTime 0.02, a backdrop
		// 3 units away moves 0.04; one 0.5 units away (arrivalDistance 1) moves 0.01.
		if (targetDistance > arrivalDistance) {
			transform.position = currentPosition + targetDirection * movementSpeed * localDeltaTime;
		} else if (targetDistance < 0.005f) {
			transform.position = targetPosition;
		} else {
			transform.position = Vector3.Lerp (currentPosition, targetPosition, localDeltaTime);
		}
		
		// Lets the look be changed from the inspector. The flag is cleared so the switch starts
		// only once.
		if (debugSetLook) {
			SwitchTo(debugLookName);
			debugSetLook = false;
		}
	}

	public LookType GetLookByName(string lookName) {
		foreach (LookType l in looks) {
			// The comparison is case-sensitive, and the method returns null when no look has this
			// name.
			if (l.name.Equals (lookName)) {
				return l;
			}
		}
		return null;
	}

	public void SwitchToRandom() {
		if (locked) { return; }

		// The int overload of Random.Range excludes its maximum, so the index runs from 1 to
		// looks.Length - 1.
		StartCoroutine (SwitchWorker(looks[UnityEngine.Random.Range (1, looks.Length)].name));
	}
	
	public void SwitchTo(string lookName) {
		// A request made while a switch is running is ignored, not queued, as is one for a name
		// that matches no look.
		if (locked || GetLookByName(lookName) == null) { return; }

		StartCoroutine (SwitchWorker(lookName));
	}
	
	private IEnumerator SwitchWorker(string lookName) {
		// Set before the first yield so that calls arriving during the fades are rejected.
		locked = true;
		// On the very first switch there is nothing to fade out, so the fader is made opaque white
		// at once instead.
		if (currentLook != null) {
			targetPosition = startPosition + currentLook.disappearOffset;
			fader.FadeOut(fadeOutDuration);
			yield return new WaitForSeconds(fadeOutDuration);
		} else {
			fader.SetColorImmediately(Color.white);
			fader.SetOpacityImmediately(1f);
		}
		
		currentLook = GetLookByName(lookName);
		
		// The position jumps here while the screen is covered, then Update moves it toward the
		// stay offset.
		transform.position = startPosition + currentLook.appearOffset;
		targetPosition = startPosition + currentLook.stayOffset;

		renderer.material = currentLook.material;

		RenderSettings.ambientLight = currentLook.ambientLightColor;
		trackingLightBulb.color = currentLook.taskLightColor;
		
		birds.volume = currentLook.birds;
		crickets.volume = currentLook.crickets;
		forest.volume = currentLook.forest;
		rain.volume = currentLook.rain;
		water.volume = currentLook.water;
		wind.volume = currentLook.wind;
		
		// Produces text such as: Photo "Lake" CC-BY by Someone (user on Flickr).
		photoCredit.text = string.Format ("Photo \"{0}\" {1} {2} ({3} on Flickr)", currentLook.photoName, currentLook.photoLicense, currentLook.photoCredit, currentLook.photoUsername);
		
		fader.FadeIn(fadeInDuration);
		yield return new WaitForSeconds(fadeInDuration);
		// The fader colour is set only after the fade-in, so the next fade-out uses this look's
		// fadeColor.
		fader.SetColorImmediately(currentLook.fadeColor);
		// Unlocks only after the full fade-in wait, so one switch takes fadeOutDuration +
		// fadeInDuration.
		locked = false;
	}
	

}
