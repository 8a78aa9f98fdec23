// One run of the program as the engine starts it (scenes registered, start-up methods called, the boot scene built),
// driven by command lines; what the commands and the scripts' errors print is collected as the output.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public sealed class Session : IDisposable
{
	readonly StringBuilder output = new StringBuilder();
	string lastLog;
	int repeats;
	internal bool quit;

	// Plain Debug.Log lines are shown too (with "log: "), and exceptions with their whole stack trace.
	public bool ShowLog;

	// After quit, or when the scripts called Application.Quit.
	public bool Ended => quit || Engine.QuitRequested;

	public Session(bool showLog = false)
	{
		ShowLog = showLog;
		End();
		Engine.Log += OnLog;
		Scenes.Register();
		foreach (Type t in typeof(Menu).Assembly.GetTypes())
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethod>() != null)
					Guard(() => m.Invoke(null, null));
		Guard(() => SceneManager.Open("boot"));
		Frames(1);
	}

	// Runs one command line and returns what was printed since the last call (the start's output comes with the first).
	public string Run(string commandLine)
	{
		if (Ended)
			Write("error: the program has ended");
		else
			Commands.Execute(this, commandLine);
		return TakeOutput();
	}

	// Runs the lines of a script one after the other, up to quit or Application.Quit; returns all they printed.
	public string RunScript(string script)
	{
		StringBuilder all = new StringBuilder();
		foreach (string line in script.Split('\n'))
		{
			if (Ended)
				break;
			all.Append(Run(line.TrimEnd('\r')));
		}
		return all.ToString();
	}

	public string TakeOutput()
	{
		FlushRepeats();
		string s = output.ToString();
		output.Clear();
		lastLog = null;
		return s;
	}

	// The program ends: its objects are destroyed (as at quit) and the engine starts afresh, saving PlayerPrefs first.
	public void Dispose()
	{
		Engine.Log -= OnLog;
		End();
	}

	static void End()
	{
		foreach (GameObject root in Engine.RootObjects)
			Object.DestroyImmediate(root);
		Engine.Reset();
	}

	internal void Write(string line)
	{
		FlushRepeats();
		lastLog = null;
		output.Append(line).Append('\n');
	}

	// Errors and exceptions from the engine's log are shown (an exception by its first lines unless ShowLog), a line
	// repeated frame after frame once with its count.
	void OnLog(string line)
	{
		line = line ?? "";
		bool error = line.StartsWith("error: ") || line.StartsWith("exception: ");
		if (!error && !ShowLog)
			return;
		if (!error)
			line = "log: " + line;
		else if (!ShowLog)
			line = line.Split('\n')[0].TrimEnd('\r') + At(line, "\n   ");
		if (line == lastLog)
		{
			repeats++;
			return;
		}
		Write(line);
		lastLog = line;
	}

	void FlushRepeats()
	{
		if (repeats > 0)
			output.Append("  (" + repeats + " more time" + (repeats > 1 ? "s" : "") + ")\n");
		repeats = 0;
	}

	// The first line of a stack trace that is in the game's or the engine's code (after the separator), else nothing.
	static string At(string trace, string separator)
	{
		string at = (trace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("at ") && !l.StartsWith("at System."));
		return at != null ? separator + "(" + at + ")" : "";
	}

	// Runs frames, stopping when the program is asked to quit; an exception out of a frame is reported.
	internal void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.QuitRequested; i++)
			Guard(Engine.Frame);
	}

	// Runs a step of the host's own, reporting an exception that comes out of it (e.g. an unknown scene name).
	internal void Guard(Action step)
	{
		try
		{
			step();
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Write("error: " + e.GetType().Name + ": " + e.Message + (ShowLog ? "\n" + e.StackTrace : At(e.StackTrace, " ")));
		}
	}
}
