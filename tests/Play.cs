using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One player's phone for a test: its own saved data, the app launched through the example's start,
/// and the example's commands.
/// </summary>
public sealed class Play : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly Dictionary<string, string> oldEnvironment = new Dictionary<string, string>();

	public Play(params string[] environment)
	{
		Directory.CreateDirectory(Folder);
		Set("UNITY_PREFS", Path.Combine(Folder, "prefs.json"));
		Set("PARSE_STORE", Path.Combine(Folder, "parse.json"));
		Set("UNITY_WWW_REDIRECT", "http://=http://127.0.0.1:9/,https://=http://127.0.0.1:9/");
		foreach (string pair in environment)
			Set(pair.Substring(0, pair.IndexOf('=')), pair.Substring(pair.IndexOf('=') + 1));
	}

	public void Set(string name, string value)
	{
		if (!oldEnvironment.ContainsKey(name))
			oldEnvironment[name] = Environment.GetEnvironmentVariable(name);
		Environment.SetEnvironmentVariable(name, value);
	}

	/// <summary>The app is (re)launched: a fresh process as far as the game can tell.</summary>
	public Play Launch()
	{
		Fresh();
		Program.Start();
		return this;
	}

	/// <summary>A fresh process with no level loaded: the test registers and loads its own.</summary>
	public Play Fresh()
	{
		Host.Shutdown();
		ResetStatics(typeof(Game).Assembly);
		ResetStatics(typeof(FB).Assembly);
		Host.Reset();
		Parse.ParseStore.Reset();
		return this;
	}

	static Dictionary<FieldInfo, object> initialStatics;

	/// <summary>
	/// The game's static fields back at their values of a fresh process (collections emptied again).
	/// </summary>
	static void ResetStatics(Assembly assembly)
	{
		if (initialStatics == null)
			initialStatics = new Dictionary<FieldInfo, object>();
		foreach (Type type in assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition)
				continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral)
					continue;
				if (!initialStatics.ContainsKey(field))
					initialStatics[field] = field.GetValue(null);
				object value = initialStatics[field];
				if (value is IEnumerable && !(value is Array) && !(value is string))
				{
					if (field.IsInitOnly)
						value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
					else
						field.SetValue(null, Activator.CreateInstance(value.GetType()));
				}
				else if (!field.IsInitOnly)
					field.SetValue(null, value);
			}
		}
	}

	/// <summary>Runs the example's commands, one a line, and returns what they print.</summary>
	public string Do(string commands)
	{
		List<string> output = new List<string>();
		foreach (string line in commands.Split('\n'))
		{
			string answer = Program.Command(line);
			if (!string.IsNullOrEmpty(answer))
				output.Add(answer);
		}
		return string.Join("\n", output);
	}

	/// <summary>A player who has done the tutorial and had the first launch's refill.</summary>
	public static Play Veteran(params string[] environment)
	{
		Play play = new Play(environment);
		PlayerPrefs.SetInt("Tutorial_Completed", 1);
		PlayerPrefs.SetInt("lives_gave", 1);
		return play;
	}

	/// <summary>A veteran's run from the menu: the boosts window drops in and is closed.</summary>
	public void StartRun()
	{
		Do("wait 1\nsend Game playGame\nwait 1\nhide BoostsWindow\nsend Game DropCameraAfterBoosts\nwait 0.5");
	}

	public static GameObject Runner
	{
		get { return Game.instance.character; }
	}

	/// <summary>An item of the scene's prefab, named as PlayDirector names it, where the runner is.</summary>
	public static GameObject Touch(GameObject prefab, string name)
	{
		GameObject item = (GameObject)UnityEngine.Object.Instantiate(prefab);
		item.name = name;
		item.transform.position = Runner.transform.position;
		Host.Step();
		return item;
	}

	public static GameObject Find(string name)
	{
		return Host.Find(name);
	}

	public static T Get<T>(string name) where T : Component
	{
		return Host.Find(name).GetComponent<T>();
	}

	public static bool Shown(string name)
	{
		return Host.Find(name).activeInHierarchy;
	}

	public static bool Until(Func<bool> condition, float seconds = 60)
	{
		return Host.RunUntil(condition, seconds);
	}

	Process server;

	/// <summary>
	/// Starts stubs/WebServer on a free port of this machine, serving the files of this test's folder
	/// "www" (and the time), and points the game's URL prefixes at it ("prefix", or "prefix=/path").
	/// </summary>
	public string Serve(params string[] prefixes)
	{
		string www = Path.Combine(Folder, "www");
		Directory.CreateDirectory(www);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string dll = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/WebServer/bin/Debug/net10.0/WebServer.dll");
		server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + www + "\"") { RedirectStandardOutput = true });
		server.StandardOutput.ReadLine();
		string local = "http://127.0.0.1:" + port;
		List<string> redirect = new List<string>();
		foreach (string prefix in prefixes)
			redirect.Add(prefix.Contains("=") ? prefix.Replace("=", "=" + local) : prefix + "=" + local);
		Set("UNITY_WWW_REDIRECT", string.Join(",", redirect) + "," + Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT"));
		return www;
	}

	public void Dispose()
	{
		if (server != null)
			server.Kill();
		Host.Reset();
		foreach (var pair in oldEnvironment)
			Environment.SetEnvironmentVariable(pair.Key, pair.Value);
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
