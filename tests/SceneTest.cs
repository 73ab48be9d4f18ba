using System;
using System.IO;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine, an empty save folder, a fixed seed, a reachable ad network
/// and no music playing, and reads what the game writes (sounds, ads) from standard output.
/// </summary>
public abstract class SceneTest : IDisposable {
	static readonly TextWriter stdout = Console.Out;
	protected readonly StringWriter output = new StringWriter ();
	protected Scene scene;

	protected SceneTest() {
		Engine.Reset ();
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		UnityEngine.Random.InitState (4);
		MobileAds.NetworkReachable = true;
		SoundManager.Instance.stopMusic ();
		Console.SetOut (output);
	}

	public void Dispose() {
		Console.SetOut (stdout);
		Directory.Delete (Application.persistentDataPath, true);
	}

	protected static string SavePath(string name) => Path.Combine (Application.persistentDataPath, name);
	protected static void Save(string json) => File.WriteAllText (SavePath ("user.data"), json);
	protected static JObject Saved(string name = "user.data") => JObject.Parse (File.ReadAllText (SavePath (name)));

	protected void Launch() {
		Engine.Reset ();
		scene = Scene.Build ();
		scene.Run (0.5f);
	}

	protected void Play() {
		Launch ();
		scene.Click ("Play");
		scene.Run (1f);
	}

	protected void Hop(bool right) {
		scene.Tap (right);
		scene.Run (0.45f);
	}

	/// <summary>One hop starts the crumble clock; the ball's block crumbles and the panel opens.</summary>
	protected void Die() {
		Hop (false);
		scene.Run (8f);
	}

	protected GameObject Find(string name) => GameUtils.FindChildRecursive (scene.root.transform, name).gameObject;
	protected bool Shown(string name) => Find (name).activeInHierarchy;
	protected string Text(string name) => Find (name).GetComponent<Text> ().text;
	protected string Heard() {
		string heard = output.ToString ();
		output.GetStringBuilder ().Clear ();
		return heard;
	}
}
