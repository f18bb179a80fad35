/*
 * Stand-in for the game's own server (the JSON API that Online.API.ServerJsonAPI posts to):
 * `dotnet run --project stubs/GameServer [port] [data-folder]` listens on 127.0.0.1 (port 5080 by
 * default) until stopped. See GameServer.cs.
 */
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
			string folder = args.Length > 1 ? args[1] : null;
			using (GameServer server = new GameServer(port, folder))
			{
				server.Start();
				Console.WriteLine("game server stand-in listening on " + server.Url + (folder != null ? ", data in " + folder : ", data in memory"));
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				stop.Wait();
			}
			return 0;
		}
	}
}
