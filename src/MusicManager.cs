/*
 * Plays named music tracks on two AudioSource channels found as children, one of them marked
 * current, so a cross-fade can fade the old channel out while the new one fades in. The public
 * methods only set per-channel fade flags, durations and target volumes. Update does the fading
 * each frame, keeps both sources at the main camera, stops a channel and clears its track once it
 * fades to zero, and caps volume at masterVolume. The current* properties read and write the slot
 * at currentChannel, so flipping the channel redirects them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : BaseBehavior {
	[System.Serializable]
	public class MusicTrack {
		public string name;
		public AudioClip clip;
	}
	
	public List<MusicTrack> tracks;

	public float masterVolume = 1;

	private AudioSource[] source;
	private float[] fadeTime;
	private bool[] fading;
	private float[] targetVolume;
	private MusicTrack[] track;
	private int currentChannel;

	public AudioSource currentSource { get { return source[currentChannel]; } }
	public bool currentlyFading { get { return fading[currentChannel]; } set { fading[currentChannel] = value; } }
	public float currentFadeDuration { get { return fadeTime[currentChannel]; } set { fadeTime[currentChannel] = value; } }
	public float currentTargetVolume { get { return targetVolume[currentChannel]; } set { targetVolume[currentChannel] = value; } }
	public MusicTrack currentTrack { get { return track[currentChannel]; } private set { track[currentChannel] = value; } }
	public string currentTrackName { 
		get { 
			if (currentTrack != null) {
				return currentTrack.name;
			} else {
				return string.Empty;
			}
		} 
	}
	
	/// <summary>
	/// Returns whichever of channels 0 and 1 is not current.
	/// </summary>
	public int offChannel {
		get {
			if (currentChannel == 0) { return 1; } else { return 0; }
		}
	}
	
	private void flipChannel() {
		currentChannel = offChannel;
	}

	private void Awake() {	
		source = new AudioSource[2];
		fadeTime = new float[2];
		fading = new bool[2];
		targetVolume = new float[2];
		track = new MusicTrack[2];

		// Both children must exist under these exact names.
		source[0] = transform.FindChild("MusicChannel0").gameObject.GetComponent<AudioSource>();
		source[1] = transform.FindChild("MusicChannel1").gameObject.GetComponent<AudioSource>();

	}
	
	private void Start() {
	}
	
	private void Update() {
		for (int i = 0; i < 2; i++) {
			if (source[i] != null) {
				// don't bother updating position over time... this is simply a safety check.
				if (Camera.main != null) {
					source[i].gameObject.transform.position = Camera.main.transform.position;
				}
				
				if (fading[i] && source[i].isPlaying) {
				
					// Each step is localDeltaTime / fadeTime * masterVolume, so a full fade
					// between 0 and masterVolume takes fadeTime. For example, with masterVolume
					// 0.8, fadeTime 2 and a frame of 0.02, the step is 0.008 and reaching 0.8
					// takes 100 frames. Fading advances only while the source is playing.
					source[i].volume = Mathf.MoveTowards (source[i].volume, targetVolume[i], localDeltaTime / fadeTime[i] * masterVolume);
					
					// Within 0.01 the volume snaps to the target and the fade ends. A fade to zero
					// also stops the source and clears its track, so currentTrackName becomes
					// empty.
					if (Mathf.Abs(source[i].volume - targetVolume[i]) < 0.01f) {
						source[i].volume = targetVolume[i];
						fading[i] = false;
						if (targetVolume[i] == 0) {
							source[i].Stop();
							track[i] = null;
						}
					}
				}
				
				// Applied even when no fade is running, so lowering masterVolume clamps both
				// channels on the next frame.
				if (source[i].volume > masterVolume) {
					source[i].volume = masterVolume;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Play and Pause act only on the current channel, while Stop halts both.
	/// </summary>
	public void Play() {
		currentSource.Play ();	
	}
	
	public void Pause() {
		currentSource.Pause ();
	}

	public void Stop() {
		for (int i = 0; i < 2; i++) {
			if (source[i].isPlaying) { source[i].Stop(); }
		}
	}
	
	public void PlayTrack(string name) {
		PlayTrack(name, 0);
	}
	
	public void PlayTrack(string name, float delay) {	
		MusicTrack t = GetTrackByName (name);
		if (t != null) {
			// Stop the track, kinda abruptly but oh well.
			if (currentSource.isPlaying) { currentSource.Stop (); }
			
			// play track immediately
			currentTrack = t;
			currentSource.clip = t.clip;
			// The track plays at masterVolume, and a fade still running on the channel ends.
			currentSource.volume = masterVolume;
			currentlyFading = false;
			// Play counts the delay in samples at 44100 Hz, whatever the clip's own rate, so 0.5 s
			// gives 22050.
			currentSource.Play ((ulong)(delay * 44100));
		}
	}
	
	public void StopAndFadeIn(string name, float fadeDuration, float delay) {
		MusicTrack t = GetTrackByName (name);
		if (t != null) {
			// Stop the track, kinda abruptly but oh well.
			if (currentSource.isPlaying) { currentSource.Stop (); }
			
			// play track immediately
			currentTrack = t;
			currentSource.clip = t.clip;
			// The track starts silent and Update raises it to masterVolume over fadeDuration.
			currentSource.volume = 0;
			currentFadeDuration = fadeDuration;
			currentTargetVolume = masterVolume;
			currentlyFading = true;
			
			currentSource.Play ((ulong)(delay * 44100));
		}
	}
	
	public void FadeOut(float duration) {
		// Does nothing when the current channel is silent. Once the volume reaches zero, Update
		// stops the channel.
		if (currentSource.isPlaying) {
			// No need to call PlayTrack() since we are already playing.
			currentlyFading = true;
			currentFadeDuration = duration;
			currentTargetVolume = 0;
		}
	}
	
	public void CrossFadeTo(string name, float fadeDuration, float delay) {
		MusicTrack t = GetTrackByName (name);
		if (t != null) {
			// Fade out the current track if it's playing
			if (currentSource.isPlaying){
				// The old channel is given a zero target before the flip. After flipChannel, every
				// current* property refers to the other channel.
				currentFadeDuration = fadeDuration;
				currentTargetVolume = 0;
				currentlyFading = true;

				// If nothing was playing, there is no flip and the new track reuses the current
				// channel.
				flipChannel();
			}
			
			// Set up the new track and fade it in
			currentTrack = t;
			currentSource.clip = t.clip;
			currentFadeDuration = fadeDuration;
			// If this channel is still sounding from an earlier cross-fade, its clip and fade
			// settings are replaced here.
			currentSource.volume = 0;
			currentTargetVolume = masterVolume;
			currentlyFading = true;
			
			currentSource.Play ((ulong)(delay * 44100));
		}
	}
	
	public MusicTrack GetTrackByName(string name) {
		// Returns the first exact name match, or null. Callers then do nothing for an unknown
		// name.
		foreach (MusicTrack m in tracks) {
			if (m.name.Equals (name)) {
				return m;
			}
		}
		
		return null;
	}

}
