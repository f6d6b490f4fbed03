/*
 * Every frame, eases an AudioSource's volume toward the public volume, pauses it once nearly
 * silent, and resumes it whenever the target is above zero.
 */
using UnityEngine;

public class AmbientSound : BaseBehavior {
	public float volume;

	protected AudioSource source;

	public float fadeDuration = 1.0f;

	protected void Awake () {
		source = GetComponent<AudioSource>();
	}
	
	protected void Start () {
		source.volume = 0;
		source.Stop();
	}

	protected void Update () {
		source.volume = Mathf.Lerp (source.volume, volume, localDeltaTime / fadeDuration);
		if (source.isPlaying && source.volume < 0.01) {
			source.Pause();
		} else if (!source.isPlaying && volume > 0.0f) {
			source.Play();
		}
	}
}
