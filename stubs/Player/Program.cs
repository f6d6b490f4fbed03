// Stand-in for the Unity player: starts the scene Start, runs frames and takes typed commands
// from standard input, one a line (see the README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player {
	public static void Main(string[] args) {
		Start(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
		string line;
		while ((line = Console.ReadLine()) != null && Run(line)) { }
	}

	/// <summary>Starts the game afresh, keeping PlayerPrefs in the given file.</summary>
	public static void Start(string prefsFile) {
		Engine.Reset();
		// Unity's PlayerPrefs has no path to set and keeps its data wherever the platform decides;
		// here it goes to the given file.
		PlayerPrefs.path = prefsFile;
		Scenes.Register();
		Engine.Load("Start");
	}

	/// <summary>Runs one typed command; false on quit.</summary>
	public static bool Run(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1] : null;
		switch (words[0]) {
		case "quit":
			return false;
		case "wait":
			Wait(float.Parse(arg, CultureInfo.InvariantCulture));
			break;
		case "click":
		case "rightclick":
			if (!Point(arg)) break;
			int button = words[0] == "click" ? 0 : 1;
			Engine.Press(button);
			Engine.Step();
			Engine.Release(button);
			Engine.Step();
			break;
		case "hover":
			if (arg == null) Engine.pointer = null;
			else if (!Point(arg)) break;
			Engine.Step();
			break;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
			Engine.Step();
			break;
		case "get":
		case "set":
			Member(words, line);
			break;
		default:
			Console.WriteLine("Unknown command: " + words[0]);
			break;
		}
		return true;
	}

	public static void Wait(float seconds) {
		// Frames are stepped back to back, each Engine.FrameTime long, so a wait takes no real
		// time, unlike the Unity player, whose frames follow the clock.
		for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) Engine.Step();
	}

	// puts the pointer on the object, or on its first child that has a collider
	static bool Point(string name) {
		GameObject go = Find(name);
		if (go == null) return false;
		Collider collider = go.GetComponentInChildren<Collider>();
		Engine.pointer = collider ? collider.gameObject : go;
		return true;
	}

	static GameObject Find(string name) {
		GameObject go = name == null ? null : GameObject.Find(name);
		if (go == null) Console.WriteLine("No object named " + name);
		return go;
	}

	static void Member(string[] words, string line) {
		if (words.Length < (words[0] == "get" ? 4 : 5)) {
			Console.WriteLine("Usage: get NAME COMPONENT MEMBER / set NAME COMPONENT MEMBER VALUE");
			return;
		}
		GameObject go = Find(words[1]);
		if (go == null) return;
		Component component = go.GetComponent(words[2]);
		if (component == null) {
			Console.WriteLine("No component " + words[2] + " on " + words[1]);
			return;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		FieldInfo field = component.GetType().GetField(words[3], flags);
		PropertyInfo property = field == null ? component.GetType().GetProperty(words[3], flags) : null;
		Type type = field?.FieldType ?? property?.PropertyType;
		if (type == null) {
			Console.WriteLine("No member " + words[3] + " on " + words[2]);
			return;
		}
		if (words[0] == "get") {
			object value = field != null ? field.GetValue(component) : property.GetValue(component);
			Console.WriteLine(Convert.ToString(value, CultureInfo.InvariantCulture));
			return;
		}
		string text = string.Join(" ", words.Skip(4));
		object parsed = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		if (field != null) field.SetValue(component, parsed);
		else property.SetValue(component, parsed);
	}
}
