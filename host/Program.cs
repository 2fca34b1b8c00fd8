using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: builds the scene, runs its first frame, then follows the commands on standard input.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			// The server stand-in on this machine, unless the setting names another.
			if (Environment.GetEnvironmentVariable("SERVER_URL") == null)
			{
				Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:8080/frontend");
			}
			GameObject scene = SceneBuilder.build();
			FrameDriver.Step();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(' ', 2);
				string arg = parts.Length > 1 ? parts[1].Trim() : null;
				switch (parts[0])
				{
					case "click":
						Console.WriteLine(Commands.click(scene, arg) ? "clicked " + arg : "cannot click " + arg);
						FrameDriver.Step();
						break;
					case "wait":
						float seconds;
						if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) FrameDriver.Run(seconds);
						else Console.WriteLine("wait SECONDS");
						break;
					case "print":
						Console.Write(Commands.print(scene, arg));
						break;
					case "quit":
						return;
					case "":
						break;
					default:
						Console.WriteLine("commands: click PATH, wait SECONDS, print [PATH], quit");
						break;
				}
			}
		}
	}
}
