using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A fresh program for one test: saved data in a temporary folder, the repo's assets (or a copy).
public sealed class TestGame : IDisposable
{
	public static readonly string RepoAssets = FindAssets();
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public TestGame(string assets = null)
	{
		Environment.SetEnvironmentVariable("GAME_ASSETS_PATH", assets ?? RepoAssets);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Engine.Reset();
	}

	static string FindAssets()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets"))) return Path.Combine(dir.FullName, "Assets");
		throw new DirectoryNotFoundException("Assets");
	}

	Session session;

	// The program started as the player starts it (boot scene, then the menu), with a profile when a name is given.
	public Session Start(string profile = null)
	{
		session = new Session();
		session.Run("wait 5");
		if (profile != null) session.RunScript("type newProfile/frame/input " + profile + "\ntap newProfile/frame/okCenter");
		session.TakeOutput();
		return session;
	}

	// Ends the program and starts it again on the same saved data: as in a new process, the profile is known only once
	// the menu has read it.
	public Session Restart(string profile = null)
	{
		session?.Dispose();
		typeof(Backend).GetField("_Profile", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
		return Start(profile);
	}

	// A returning player (intro seen) with the given saved keys, on the board.
	public Session Board(params string[] keys)
	{
		var s = Start("Ann");
		Backend.SetInt("chapter10_start", 1);
		foreach (var k in keys)
			Backend.SetInt(k.Split('=')[0], int.Parse(k.Split('=')[1]));
		s.RunScript("tap Menu/play\nwait 3");
		return s;
	}

	public void Dispose()
	{
		session?.Dispose();
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
