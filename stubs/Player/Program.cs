// Stand-in for the Unity player: starts the game at its first scene and reads commands, one a line.
//   dotnet run --project stubs/Player -- [--seed N] [--data DIR] [--phone]
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int seed = Environment.TickCount;
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ShamanProject");
			bool phone = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--seed":
						seed = int.Parse(args[++i]);
						break;
					case "--data":
						data = args[++i];
						break;
					case "--phone":
						phone = true;
						break;
					default:
						System.Console.Error.WriteLine("usage: Player [--seed N] [--data DIR] [--phone]");
						return 2;
				}
			}
			var session = new Session(data, seed, phone, System.Console.Out);
			session.Start("publisher_logo");
			string line;
			while (!session.quit && (line = System.Console.ReadLine()) != null)
			{
				session.Execute(line);
			}
			session.Stop();
			return 0;
		}
	}
}
