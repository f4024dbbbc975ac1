// The tests' helper: a fresh player (server stand-in and scene) per test, with its output lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly Game game;
	public readonly List<string> lines = new List<string>();

	/// <summary>The player on the sample data, or on a copy whose user has the points and applied background given, or that lacks the file missing.</summary>
	public Play(int points = 0, bool signedIn = false, int background = 0, string missing = null)
	{
		PlayerLoop.output = line => { lock (lines) lines.Add(line); };
		string data = null;
		if (points > 0 || background > 0 || missing != null) {
			data = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
			string sample = Path.Combine(Game.RepoRoot(), "stubs", "Server", "data");
			foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories)) {
				string copy = Path.Combine(data, Path.GetRelativePath(sample, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			string users = Path.Combine(data, "users.json");
			File.WriteAllText(users, File.ReadAllText(users).Replace("\"points\": 0", "\"points\": " + points)
				.Replace("\"active_bg\": 0", "\"active_bg\": " + background));
			if (missing != null) {
				File.Delete(Path.Combine(data, missing));
			}
		}
		game = new Game(data);
		Until(() => Text("UI Root/Charge/Pack1/Points") != string.Empty);
		if (signedIn) {
			Run("send Manager SetSession s1001;1001");
			Until(() => Text("UI Root/Main/Points") == points.ToString());
		}
	}

	public void Dispose()
	{
		game.Dispose();
		PlayerLoop.output = Console.WriteLine;
	}

	/// <summary>Runs the commands, each followed by a frame.</summary>
	public void Run(params string[] commands)
	{
		foreach (string command in commands) {
			game.Run(command);
			PlayerLoop.Frame();
		}
	}

	/// <summary>Plays frames until the condition holds; fails the test after the time given.</summary>
	public void Until(Func<bool> condition, float seconds = 5f)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (!condition()) {
			Assert.True(Time.realtimeSinceStartup < end, "timed out; output:\n" + string.Join("\n", lines));
			PlayerLoop.Frame();
		}
	}

	public static GameObject Find(string path) => Game.Find(path);

	public static T Get<T>(string path) where T : Component => Game.Find(path).GetComponent<T>();

	public static string Text(string path) => Get<UILabel>(path).text;

	public static bool Shown(string path) => Game.Find(path) != null && Game.Find(path).activeInHierarchy;

	public bool Said(string line)
	{
		lock (lines) return lines.Contains(line);
	}

	public static Transform[] Items(string grid)
	{
		return Find(grid).transform.Cast<Transform>().ToArray();
	}

	public static bool Worn(string asset)
	{
		return Find("Avatar").GetComponentsInChildren<ObjectValue>().Any(v => v.stringValue == asset);
	}

	public static bool Background(string asset)
	{
		return Find("Background").GetComponentsInChildren<ObjectValue>().Any(v => v.stringValue == asset);
	}

	public static Texture2D FaceTexture()
	{
		return Find("Avatar/Body/Face").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture as Texture2D;
	}
}
