// Stand-in for the Unity engine: time, input, physics, rendering, audio, animation, settings and
// logging. Rendering and audio keep the values set on them and draw or sound nothing; each
// AudioSource.Play prints one line naming its clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

public static class Time {
	public static float deltaTime { get; internal set; }
	/// <summary>
	/// The value is fixed and read-only here. Unity's fixedDeltaTime can be set.
	/// </summary>
	public static float fixedDeltaTime { get { return 0.02f; } }
	public static float timeScale = 1;
}

public sealed class WaitForSeconds {
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

/// <summary>
/// Only these four keys exist here, whereas Unity defines many more.
/// </summary>
public enum KeyCode { Keypad0, KeypadMinus, KeypadMultiply, KeypadPlus }

public static class Input {
	public static bool simulateMouseWithTouches;
	/// <summary>
	/// Always zero here. Unity gives the pointer's position in screen pixels.
	/// </summary>
	public static Vector3 mousePosition { get { return Vector3.zero; } }
	public static bool GetMouseButtonDown(int button) { return Engine.buttonsDown[button]; }
	public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
}

public struct RaycastHit {
	public Collider collider { get; internal set; }
}

public static class Physics {
	// the ray goes through the pointer, so it hits the collider of the object under it
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance) {
		// Ray and distance are ignored, and only a collider on the pointer object itself counts.
		GameObject over = Engine.pointer;
		hit = new RaycastHit { collider = over && over.activeInHierarchy ? over.GetComponent<Collider>() : null };
		return hit.collider;
	}
}

public class Collider : Component {
	public bool isTrigger;
	// the box the collider fills, centred on its transform
	public Vector3 size = Vector3.one;
}

public class Camera : Behaviour {
	/// <summary>
	/// Gives the first camera on an active object. Unity's Camera.main looks for a camera tagged
	/// MainCamera.
	/// </summary>
	public static Camera main { get { return Engine.FindComponent<Camera>(); } }
	/// <summary>
	/// Ignores the screen point and the camera's rotation and always points along world forward,
	/// unlike Unity.
	/// </summary>
	public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, Vector3.forward); }
}

public class Light : Behaviour {
	public Color color = Color.white;
}

public class Material : Object {
	public Color color = Color.white;
	public Vector2 mainTextureOffset;
	readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

	public Material() { }
	public Material(Material source) {
		name = source.name;
		color = source.color;
		mainTextureOffset = source.mainTextureOffset;
	}

	public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
}

public class Renderer : Component {
	public bool enabled = true;
	Material[] shared = { new Material() };
	bool instanced;

	// as in Unity, reading materials gives this renderer its own copies
	public Material[] materials {
		get {
			if (!instanced) {
				shared = shared.Select(m => new Material(m)).ToArray();
				instanced = true;
			}
			return shared;
		}
		set { shared = value; instanced = false; }
	}
	public Material material { get { return materials[0]; } set { materials[0] = value; } }
}

public class TextMesh : Component {
	public string text = string.Empty;
}

public class TextAsset : Object {
	public TextAsset(string text) { this.text = text; }
	public string text { get; private set; }
}

public static class RenderSettings {
	public static Color ambientLight;
}

public class Texture : Object { }

public enum FilterMode { Point }
public enum TextureWrapMode { Repeat }
public enum ScaleMode { StretchToFill }

public class Texture2D : Texture {
	Color[] pixels, applied;
	public FilterMode filterMode;
	public TextureWrapMode wrapMode;

	public Texture2D(int width, int height) {
		pixels = new Color[width * height];
		applied = new Color[width * height];
	}

	/// <summary>
	/// Ignores y and writes entry x of the pixel array. Unity sets the pixel at x, y.
	/// </summary>
	public void SetPixel(int x, int y, Color c) { pixels[x] = c; }
	public Color[] GetPixels() { return (Color[])pixels.Clone(); }
	public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
	// only applied pixels are drawn
	public void Apply() { applied = (Color[])pixels.Clone(); }
	internal Color Shown { get { return applied[0]; } }
}

public static class GUI {
	public static int depth;
	// host side: the first pixel of each texture drawn this frame
	public static readonly List<Color> drawn = new List<Color>();

	public static void DrawTexture(Rect position, Texture texture, ScaleMode mode) { drawn.Add(((Texture2D)texture).Shown); }
	public static void DrawTextureWithTexCoords(Rect position, Texture texture, Rect texCoords) { drawn.Add(((Texture2D)texture).Shown); }
}

public class AudioClip : Object {
	public float length { get; private set; }
	public int frequency { get; private set; }

	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
		return new AudioClip { name = name, frequency = frequency, length = (float)lengthSamples / frequency };
	}
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1;
	public float pitch = 1;
	public bool isPlaying { get; private set; }

	public void Play() { Play(0); }
	/// <summary>
	/// The delay is ignored, and isPlaying stays true until Stop or Pause. In Unity it turns false
	/// when the clip ends.
	/// </summary>
	public void Play(ulong delay) {
		isPlaying = true;
		Console.WriteLine("Sound: " + (clip ? clip.name : "(no clip)"));
	}
	public void Stop() { isPlaying = false; }
	public void Pause() { isPlaying = false; }
}

public struct AnimatorStateInfo {
	internal string name, tag;
	public bool IsName(string name) { return this.name == name; }
	public bool IsTag(string tag) { return this.tag == tag; }
}

public class Animator : Behaviour {
	readonly List<AnimatorStateInfo> layers = new List<AnimatorStateInfo> { new AnimatorStateInfo() };
	readonly Dictionary<int, float> weights = new Dictionary<int, float>();
	readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
	readonly Dictionary<string, float> values = new Dictionary<string, float>();

	public int layerCount { get { return layers.Count; } }
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return layers[layer]; }
	public void SetBool(string name, bool value) { flags[name] = value; }
	public bool GetBool(string name) { return flags.TryGetValue(name, out bool v) && v; }
	public void SetFloat(string name, float value) { values[name] = value; }
	public float GetFloat(string name) { return values.TryGetValue(name, out float v) ? v : 0; }
	public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
	public float GetLayerWeight(int layer) { return weights.TryGetValue(layer, out float w) ? w : 0; }

	// host side: puts a layer (adding layers up to it) into a named, tagged state
	public void SetState(int layer, string name, string tag) {
		while (layers.Count <= layer) layers.Add(new AnimatorStateInfo());
		layers[layer] = new AnimatorStateInfo { name = name, tag = tag };
	}
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
	public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	public static void LogError(object message) { Console.WriteLine("Error: " + message); }
}

public static class Application {
	public static string loadedLevelName { get; internal set; }
	public static void LoadLevel(string name) { Engine.LoadLevel(name); }
}

public enum ScreenOrientation { AutoRotation }

public static class Screen {
	public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
	public static ScreenOrientation orientation;
	public static int width = 1024, height = 768;
}

public static class PlayerPrefs {
	// host side: the file the settings are kept in
	public static string path = "PlayerPrefs.txt";
	static Dictionary<string, string> values;

	static Dictionary<string, string> Values {
		get {
			if (values == null) {
				values = File.Exists(path)
					? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1])
					: new Dictionary<string, string>();
			}
			return values;
		}
	}

	internal static void Reload() { values = null; }

	public static int GetInt(string key, int defaultValue) {
		return Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
	}

	public static void SetInt(string key, int value) {
		Values[key] = value.ToString();
		// Each SetInt rewrites the file at once, whereas Unity writes PlayerPrefs to disk on Save
		// or on quit.
		File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
	}
}

}
