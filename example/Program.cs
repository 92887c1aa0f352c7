// The start: plays the engine's part for the game. It builds the scenes, loads scene 0 and runs
// frames from typed input, one line each: an empty line runs one frame; "wait SECONDS" runs frames
// for that much game time; a KeyCode name holds that key for one frame; "OBJECT.METHOD [ARG]"
// clicks, calling that public method on a component of the named active object, then runs a
// frame. It ends at the end of input or when the game quits. Every log line is printed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
	public static void Main() {
		Engine.Reset(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "com.example.game"));
		Screen.width = 1080;
		Screen.height = 1920;
		Scenes.Register(Path.Combine(AppContext.BaseDirectory, "ads"));
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene " + scene.buildIndex + " (" + scene.name + ") loaded");
		Application.LoadLevel(0);
		Engine.Frame();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
			Run(line.Trim());
		}
	}

	static void Run(string line) {
		KeyCode key;
		if (line.StartsWith("wait ")) {
			Engine.Wait(float.Parse(line.Substring(5), CultureInfo.InvariantCulture));
			return;
		}
		if (line.Length > 0 && Enum.TryParse(line, out key)) {
			Engine.HeldKeys.Add(key);
		} else if (line.Length > 0) {
			Click(line);
		}
		Engine.Frame();
		Engine.HeldKeys.Clear();
	}

	static void Click(string line) {
		string[] words = line.Split(new[] { ' ' }, 2);
		string[] target = words[0].Split('.');
		int number;
		object arg = words.Length < 2 ? null : int.TryParse(words[1], out number) ? (object)number : words[1];
		GameObject go = target.Length == 2 ? GameObject.Find(target[0]) : null;
		foreach (MonoBehaviour component in go == null ? new MonoBehaviour[0] : go.GetComponents<MonoBehaviour>()) {
			MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == target[1]
				&& m.GetParameters().Select(p => p.ParameterType).SequenceEqual(arg == null ? new Type[0] : new[] { arg.GetType() }));
			if (method != null) {
				try {
					method.Invoke(component, arg == null ? null : new[] { arg });
				} catch (TargetInvocationException e) {
					Debug.LogError(e.InnerException.ToString());
				}
				ShowLevels();
				return;
			}
		}
		Console.WriteLine("No active object with a public method for: " + line);
	}

	/// <summary>Draws the level-select screen's part that a click can change: which levels are open.</summary>
	static void ShowLevels() {
		SelectLevel select = UnityEngine.Object.FindObjectOfType<SelectLevel>();
		if (select != null) {
			Console.WriteLine("Levels open: " + string.Join(", ", select.buttonLevel.Where(b => b.interactable).Select(b => b.name)));
		}
	}
}
