// The start: what the Unity player does for the game. It loads the game scene and turns a player's
// input, one command a line on standard input, into what the phone's touches and keys would do.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		ZenrefenHolder.OnZenrefenClick += url => Console.WriteLine("[phone] ad wall: " + url);
		PluginsManager.OnShare += text => Console.WriteLine("[phone] share: " + text);
		Start();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string answer = Command(line);
			if (answer == null)
				break;
			if (answer.Length > 0)
				Console.WriteLine(answer);
		}
		Host.Shutdown();
		return 0;
	}

	/// <summary>The app is launched: the first level loads and its first frame is shown.</summary>
	public static void Start()
	{
		GameScene.Register();
		Host.LoadLevelNow(GameScene.LEVEL);
		Host.Step();
	}

	/// <summary>
	/// One command; returns what it prints ("" for nothing), or null for quit.
	/// </summary>
	public static string Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return string.Empty;
		switch (words[0])
		{
		case "wait":
			// Frame by frame, with a breath between frames as on the phone, so that the SDKs'
			// answers from their background threads come in between.
			float until = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
			while (Time.time < until - 0.001f)
			{
				Host.Step();
				Thread.Sleep(1);
			}
			return string.Empty;
		case "send":
			Send(Target(words[1]), words[2], words.Length > 3 ? words[3] : null);
			return string.Empty;
		case "hide":
		case "show":
			Target(words[1]).SetActive(words[0] == "show");
			return string.Empty;
		case "key":
			Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			Host.Step();
			return string.Empty;
		case "screen":
			return Screen();
		case "quit":
			return null;
		default:
			return "unknown command: " + words[0];
		}
	}

	static GameObject Target(string name)
	{
		GameObject go = Host.Find(name);
		if (go == null)
			throw new ArgumentException("no object " + name);
		return go;
	}

	/// <summary>What a tapped button does: the method gets the button's argument, as an int when it takes one.</summary>
	static void Send(GameObject go, string method, string arg)
	{
		object value = arg;
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
		{
			MethodInfo info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null && arg != null && info.GetParameters().Length == 1 && info.GetParameters()[0].ParameterType == typeof(int))
				value = int.Parse(arg, CultureInfo.InvariantCulture);
		}
		Host.Call(go, method, value);
	}

	/// <summary>The renderer's part: the texts on screen.</summary>
	public static string Screen()
	{
		StringWriter text = new StringWriter();
		text.Write("--- screen (" + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s)");
		foreach (var shown in Host.Texts())
		{
			if (shown.Value.Length > 0)
				text.Write("\n" + shown.Key + ": " + shown.Value);
		}
		return text.ToString();
	}
}
