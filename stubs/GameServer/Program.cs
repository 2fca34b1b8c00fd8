// Stand-in for the game's server process: starts ServerHost on 127.0.0.1 and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] pArgs)
		{
			var port = pArgs.Length > 0 ? pArgs[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			var host = new ServerHost();
			host.Start(string.IsNullOrEmpty(port) ? 8080 : int.Parse(port));
			Console.WriteLine("Game server stand-in listening on " + host.url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
