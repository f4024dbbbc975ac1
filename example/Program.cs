// The player: plays the app's scene at about 60 frames a second and runs one command a line from
// standard input, until the input ends or the app quits.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string dataDir = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--data") {
					dataDir = args[i + 1];
				}
			}
			using Game game = new Game(dataDir);
			Console.WriteLine("player: server on " + game.server.Address + ", data in " + Application.persistentDataPath);

			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null) {
					lines.Add(line);
				}
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			while (!PlayerLoop.quit && !lines.IsCompleted) {
				PlayerLoop.Frame();
				if (lines.TryTake(out string command)) {
					game.Run(command);
				}
			}
		}
	}
}
