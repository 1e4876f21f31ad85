// The start: loads the scene named on the command line as the engine would, then runs one typed
// command a line (stick H V N, wait N, click, click ui, press NAME) until the end of input.
using System;
using UnityEngine;

string scene = args.Length > 0 ? args[0] : "Level";
Application.logMessageReceived += (message, stackTrace, type) =>
{
	if (type == LogType.Error)
		Console.WriteLine(message);
};
Scenes.Load(scene);
Console.WriteLine(Scenes.Status(true));
string line;
while ((line = Console.ReadLine()) != null)
	if (line.Trim() != "")
		Console.WriteLine(Scenes.Command(line));
