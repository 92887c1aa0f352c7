using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh launch of the engine stand-in for each test, with its own data folder and ad server copy, and the log collected.</summary>
public abstract class GameTest : IDisposable {
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected readonly List<string> log = new List<string>();
	protected string server;
	readonly Application.LogCallback onLog;

	protected GameTest() {
		server = Path.Combine(data, "server");
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ads"), "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(server, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "ads"), f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Launch();
		onLog = (m, s, t) => log.Add(m);
		Application.logMessageReceived += onLog;
	}

	/// <summary>A new launch of the game on the same data folder.</summary>
	protected void Launch() {
		Engine.Reset(Path.Combine(data, "app"));
		Screen.width = 1080;
		Screen.height = 1920;
		Scenes.Register(server);
	}

	public void Dispose() {
		Application.logMessageReceived -= onLog;
		Engine.Reset(Path.Combine(data, "app"));
		Directory.Delete(data, true);
	}

	/// <summary>Sets META keys ("KEY=VALUE") in the served settings, loads the menu and lets the settings and the own ad download.</summary>
	protected AdsController Start(params string[] meta) {
		string file = Path.Combine(server, "settings", "com.example.game");
		foreach (string[] kv in meta.Select(m => m.Split('=')))
			File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "<" + kv[0] + ">.*</", "<" + kv[0] + ">" + kv[1] + "</"));
		Load(0);
		Engine.Wait(0.2f);
		return Find<AdsController>();
	}

	protected void Load(object scene) {
		if (scene is int i) Application.LoadLevel(i); else Application.LoadLevel((string)scene);
		Engine.Frame();
	}

	protected static void Press(KeyCode key) {
		Engine.HeldKeys.Add(key);
		Engine.Frame();
		Engine.HeldKeys.Clear();
	}

	protected void Build(Action scene) {
		Engine.AddScene("Test", scene);
		Load("Test");
	}

	protected int Count(string part) { return log.Count(l => l.Contains(part)); }
	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
