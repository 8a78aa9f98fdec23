// The start: `dotnet run --project host [--log] [FILE]` runs the game as the engine would, with commands one a line from
// the file or standard input; it ends at quit, at the end of the input or when the scripts call Application.Quit.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		bool log = false;
		string file = null;
		foreach (string arg in args)
			if (arg == "--log")
				log = true;
			else
				file = arg;
		if (file != null && !File.Exists(file))
		{
			Console.Error.WriteLine("no such file: " + file);
			return 1;
		}
		TextReader input = file != null ? File.OpenText(file) : Console.In;
		bool echo = file != null || Console.IsInputRedirected;
		using (Session session = new Session(log))
		{
			Console.Write(session.TakeOutput());
			string line;
			while (!session.Ended && (line = input.ReadLine()) != null)
			{
				if (echo && line.Trim().Length > 0)
					Console.WriteLine("> " + line);
				Console.Write(session.Run(line));
			}
		}
		return 0;
	}
}
