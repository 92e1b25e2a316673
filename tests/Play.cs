using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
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

	/// <summary>
	/// Frames paced in real time until the condition holds, for an answer that comes on another thread
	/// (a download, a Parse answer): false once the deadline has passed.
	/// </summary>
	public static bool Wait(Func<bool> condition, int milliseconds = 10000)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition() && clock.ElapsedMilliseconds < milliseconds)
		{
			Host.Step();
			Thread.Sleep(1);
		}
		return condition();
	}

	LocalServer server;

	/// <summary>
	/// Starts this machine's stand-in for the game's servers, answering the time as the time server
	/// does, and points the game's URL prefixes at it ("prefix", or "prefix=/path").
	/// </summary>
	public LocalServer Serve(params string[] prefixes)
	{
		server = new LocalServer();
		server.Files["/actualtime.cgi"] = Encoding.ASCII.GetBytes("<timestamp time=\"" + (DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks / 10 + "\" delay=\"0\"/>");
		List<string> redirect = new List<string>();
		foreach (string prefix in prefixes)
			redirect.Add(prefix.Contains("=") ? prefix.Replace("=", "=" + server.Url.TrimEnd('/')) : prefix + "=" + server.Url.TrimEnd('/'));
		Set("UNITY_WWW_REDIRECT", string.Join(",", redirect) + "," + Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT"));
		return server;
	}

	public void Dispose()
	{
		if (server != null)
			server.Dispose();
		Host.Reset();
		foreach (var pair in oldEnvironment)
			Environment.SetEnvironmentVariable(pair.Key, pair.Value);
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}

/// <summary>
/// This machine's stand-in for the game's servers in a test: answers the paths of Files (404 for
/// others, 503 for all while Fail), holding back the second half of a body while Hold is reset.
/// </summary>
public sealed class LocalServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	public readonly List<string> Requests = new List<string>();
	public readonly ManualResetEventSlim Hold = new ManualResetEventSlim(true);
	public volatile bool Fail;
	public readonly string Url;

	public LocalServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string path = context.Request.Url.AbsolutePath;
				lock (Requests)
					Requests.Add(context.Request.Url.PathAndQuery);
				byte[] body = null;
				context.Response.StatusCode = Fail ? 503 : Files.TryGetValue(path, out body) ? 200 : 404;
				if (!Fail && body != null)
				{
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length / 2);
					context.Response.OutputStream.Flush();
					Hold.Wait();
					context.Response.OutputStream.Write(body, body.Length / 2, body.Length - body.Length / 2);
				}
				context.Response.Close();
			}
		}
		catch (Exception)
		{
		}
	}

	public int Count(string path)
	{
		lock (Requests)
			return Requests.Count(p => p.Split('?')[0] == path);
	}

	public void Dispose()
	{
		Hold.Set();
		listener.Close();
	}
}
