// Stand-in for the Android phone: starts the real App as MainActivity does, then shows each page
// as text and reads one command a line (see README.md). "quit" or the end of the input sends the
// app to sleep, so that it saves, and ends the program.
using System;
using CurlDistance;
using CurlDistance.Host;

var loop = Phone.Init();
var app = new App();
var screen = new Screen(loop);
app.SendStart();
screen.Settle();
Console.WriteLine(screen.Render());

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	if (Console.IsInputRedirected)
		Console.WriteLine("> " + line);
	string error = screen.Execute(line);
	if (error != null)
		Console.WriteLine("(" + error + ")");
	screen.Settle();
	Console.WriteLine(screen.Render());
}
app.SendSleep();
loop.Pump();
Console.WriteLine("[app asleep: values saved]");
