using System;
using System.Linq;
using UnityEngine;

// Starts the game as Unity did, then plays the commands typed on standard input, one a line.
public static class Program
{
	public static void Main(string[] args)
	{
		var scene = MainScene.Load(args.Contains("test"), !args.Contains("no-alert-prefab"));
		Console.WriteLine(scene.Show());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.WriteLine(scene.Run(line));
		PlayerPrefs.Save();
	}
}
