using System;
using System.IO;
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

	// Ends the program and starts it again on the same saved data.
	public Session Restart(string profile = null)
	{
		session?.Dispose();
		return Start(profile);
	}

	public void Dispose()
	{
		session?.Dispose();
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
