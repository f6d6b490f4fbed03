/*
 * Plays named sound effects from a serialized catalog, spawning a throwaway GameObject with its
 * own AudioSource for each call. The overloads that take a name look up an entry and fill in any
 * volume, pitch, location or camera attachment the caller left out. All of them end in the clip
 * overload, which parents the object to the main camera or to this manager and destroys it once
 * the clip has played. Every call returns the new AudioSource, or null when the name is not in the
 * catalog.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioClipManager : BaseBehavior {
	[System.Serializable]
	public class AudioClipCatalogEntry {
		public string name;
		public AudioClip clip;
		public float volume;
		public float pitch;
		public Vector3? location;
		public bool playAtCamera;
		public bool attachToCamera;
		
		/// <summary>
		/// Defaults for a new entry: volume and pitch of 1, played at and attached to the camera,
		/// and no fixed location.
		/// </summary>
		private AudioClipCatalogEntry () {			
			this.volume = 1.0f;
			this.pitch = 1.0f;
			this.location = null;
			this.playAtCamera = true;
			this.attachToCamera = true;
		}
	}
	
	public List<AudioClipCatalogEntry> catalog;

	public AudioClipManager() {
	}
	
	public AudioSource Play(string name) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			// Every setting comes from the catalog entry; the location is resolved by
			// PickLocation.
			return Play(entry.clip, entry.volume, entry.pitch, PickLocation(entry), entry.attachToCamera);
		}

		return null;
	}
	
	public AudioSource Play(string name, Vector3 location) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, entry.volume, entry.pitch, location, entry.attachToCamera);
		}
		
		return null;
	}
	
	public AudioSource Play(string name, Vector3 location, bool attachToCamera) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, entry.volume, entry.pitch, location, attachToCamera);
		}
		
		return null;
	}	
	
	public AudioSource Play(string name, float volume) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, entry.pitch, PickLocation(entry), entry.attachToCamera);
		}
		
		return null;
	}

	public AudioSource Play(string name, float volume, Vector3 position) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, entry.pitch, position, entry.attachToCamera);
		}
		
		return null;
	}

	public AudioSource Play(string name, float volume, Vector3 position, bool attachToCamera) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, entry.pitch, position, attachToCamera);
		}
		
		return null;
	}
		
	public AudioSource Play(string name, float volume, float pitch) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, pitch, PickLocation(entry), entry.attachToCamera);
		}
		
		return null;
	}
	
	public AudioSource Play(string name, float volume, float pitch, Vector3 location) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, pitch, location, entry.attachToCamera);
		}
		
		return null;
	}

	public AudioSource Play(string name, float volume, float pitch, Vector3 location, bool attachToCamera) {
		AudioClipCatalogEntry entry = GetClipSettings (name);
		if (entry != null) {
			return Play(entry.clip, volume, pitch, location, attachToCamera);
		}
		
		return null;
	}

	/// <summary>
	/// Priority order: the main camera's position if playAtCamera is set and a main camera exists,
	/// then the entry's fixed location, then this manager's own position.
	/// </summary>
	protected Vector3 PickLocation(AudioClipCatalogEntry c) {
		if (c.playAtCamera && Camera.main != null) {
			return Camera.main.transform.position;
		} else if (c.location != null) {
			return c.location.Value;
		} else {
			return transform.position;
		}
	}

	public AudioClipCatalogEntry GetClipSettings (string name) {
		for (int i = 0; i < catalog.Count; i++) {
			// The first entry with an exactly matching, case-sensitive name wins.
			if (catalog[i].name.Equals(name)) {
				return catalog[i];
			}
		}
		
		// A missing name logs a warning. Every Play overload that takes a name then returns null
		// without playing anything.
		Debug.LogWarning ("AudioClipManager: requested clip name '"+name+"' not found.");
		return null;
	}

	public AudioSource Play(AudioClip clip, float volume, float pitch, Vector3 location, bool attachToCamera) {
		// The clip's own name is used for the spawned object's name.
		return Play (clip, clip.name, volume, pitch, location, attachToCamera);
	}
		
	public AudioSource Play(AudioClip clip, string name, float volume, float pitch, Vector3 location, bool attachToCamera) {
		GameObject effect = new GameObject("Effect-"+name);
		// When attached, the sound sits at the camera and follows it, and the location argument is
		// ignored. Otherwise it stays at the location as a child of this manager, so destroying
		// the manager destroys it too.
		if (attachToCamera && Camera.main) {
			effect.transform.position = Camera.main.transform.position;
			effect.transform.parent = Camera.main.transform;
		} else {
			effect.transform.position = location;
			effect.transform.parent = transform;
		} 

		AudioSource source = effect.AddComponent<AudioSource>();
		source.clip = clip;
		source.pitch = pitch;
		source.volume = volume;
		source.Play();

		// Higher pitch plays faster, so the lifetime is length divided by pitch; a 3 s clip at
		// pitch 1.5 is destroyed after 2 s.
		Destroy (effect, clip.length / pitch);

		return source;
	}
}
