// The start: runs the game in a console. Frames run in real time; each line typed on standard input
// is one command (see Host.Help). Saved data goes to player.prefs in the working directory.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		PlayerPrefs.path = args.Length > 0 ? args[0] : "player.prefs";
		Console.WriteLine(Host.Help + "\npromo codes given out: PROMO100, PROMO200");
		Host.Start();
		Engine.Run(1f);	// the boot scene hands over to the menu before the first command
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while(!Application.quitCalled && !lines.IsCompleted)
		{
			if(!lines.TryTake(out string command))
			{
				Engine.Step();
				continue;
			}
			if(Console.IsInputRedirected) Console.WriteLine("> " + command);
			if(command.Trim() == "quit") break;
			string output = Host.Execute(command);
			if(output != "") Console.WriteLine(output);
		}
		Host.servers.Stop();
	}
}
