// Stand-in for the engine's scene loading: each scene is built by the builder the host registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
		static Scene active;
		static (string name, AsyncOperation op)? pending;

		// Host-facing: the scenes in build order.
		public static void Register(string name, Action build)
		{
			builders.RemoveAll(b => b.name == name);
			builders.Add((name, build));
		}

		public static Scene GetActiveScene() => active;

		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
		public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) =>
			LoadSceneAsync(sceneBuildIndex >= 0 && sceneBuildIndex < builders.Count ? builders[sceneBuildIndex].name : "#" + sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			// An unknown name or out-of-range index throws here, unlike Unity, which logs an error
			// and loads nothing.
			if (builders.All(b => b.name != sceneName))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			var op = new AsyncOperation();
			pending = (sceneName, op);
			return op;
		}

		// Host-facing: builds a scene now, replacing the objects not kept across loads.
		public static void Open(string sceneName)
		{
			int index = builders.FindIndex(b => b.name == sceneName);
			if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			foreach (var root in Engine.RootObjects)
				if (!root.keep) Engine.DestroyNow(root);
			active = new Scene { name = sceneName, buildIndex = index };
			Engine.Load(builders[index].build);
			Engine.SendAll("OnLevelWasLoaded", index);
		}

		internal static void EndOfFrame()
		{
			if (pending == null) return;
			var (name, op) = pending.Value;
			pending = null;
			Open(name);
			op.Complete();
		}

		internal static void Reset()
		{
			pending = null;
			active = default;
		}
	}
}
