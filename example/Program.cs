using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the scenes and prefabs, loads "login" and reads one command a line until quit
/// or the end of input. RANDOM_SEED (optional) makes a session repeatable.
/// </summary>
public static class Program
{
	public static void Main()
	{
		if (int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int seed))
			UnityEngine.Random.InitState(seed);
		Scenes.Register();
		SceneManager.LoadScene("login");
		Engine.Frame();
		Console.WriteLine("ready; " + Commands.Help);
		string line;
		while (!Commands.Quitting && (line = Console.ReadLine()) != null)
		{
			string answer = Commands.Run(line);
			if (answer.Length > 0)
				Console.WriteLine(answer);
		}
		if (!Commands.Quitting)
			Engine.Quit();
	}
}
