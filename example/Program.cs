using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs each command typed on standard input and prints the screen.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		Console.WriteLine("saved files: " + Application.persistentDataPath);
		Console.WriteLine(Scene.LEGEND);
		Scene scene = Scene.Build ();
		scene.Run (0.5f);
		Console.WriteLine (scene.Render ());
		string line;
		while ((line = Console.ReadLine ()) != null) {
			if (line.Trim () == "")
				continue;
			Console.WriteLine ("> " + line.Trim ());
			string error = scene.Execute (line.Trim ());
			if (error != null)
				Console.WriteLine (error);
			Console.WriteLine (scene.Render ());
		}
	}
}
