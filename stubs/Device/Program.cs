// Stand-in for the phone's screen and touch: starts the app's MainLauncher activity on
// Android.StandIn.Device, then reads one command a line (README.md lists them) and prints the
// screen after each. It ends when the app's last activity finishes or its input ends.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.StandIn;

var app = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(Launcher).FirstOrDefault(a => a != null)
	?? throw new InvalidOperationException("no app with a MainLauncher activity beside this program");
using var device = new Device(args.Length > 0 ? args[0] : "device", app);
device.Printed += line => Console.WriteLine("> " + line);
device.Launch();
device.Settle();
Console.Write(device.Screen());
for (string line; !device.Ended.IsSet && (line = Console.ReadLine()) != null;)
{
	var word = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
	if (word.Length == 0) continue;
	string Rest(int from) => string.Join(' ', word.Skip(from));
	try
	{
		switch (word[0])
		{
			case "screen": break;
			case "tap": device.Tap(word[1]); break;
			case "item": device.Item(word[1], int.Parse(word[2])); break;
			case "pick": device.Pick(word[1], int.Parse(word[2])); break;
			case "type": device.Type(word[1], word.Length > 2 ? word[2] : ""); break;
			case "swipe": device.Swipe(word[1], word[2] == "left" ? true : word[2] == "right" ? false : throw new FormatException("swipe ID left|right")); break;
			case "back": device.Back(); break;
			case "ok": device.Ok(); break;
			case "date": device.Date(DateTime.ParseExact(word[1], "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
			case "time": var hora = TimeSpan.ParseExact(word[1], @"hh\:mm", CultureInfo.InvariantCulture); device.Time(hora.Hours, hora.Minutes); break;
			case "photo": device.Photo(Rest(1)); break;
			case "scan": device.Scan(Rest(1)); break;
			case "cancel": device.Cancel(); break;
			case "gps": device.Gps(double.Parse(word[1], CultureInfo.InvariantCulture), double.Parse(word[2], CultureInfo.InvariantCulture)); break;
			case "start": device.Start(word[1]); break;
			default: Console.WriteLine("unknown command: " + word[0]); continue;
		}
	}
	catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException || e is IOException)
	{
		Console.WriteLine("error: " + e.Message);
		continue;
	}
	device.Settle();
	if (!device.Ended.IsSet) Console.Write(device.Screen());
}

static Assembly Launcher(string file)
{
	try
	{
		var assembly = Assembly.LoadFrom(file);
		return assembly.GetTypes().Any(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true) ? assembly : null;
	}
	catch (Exception e) when (e is BadImageFormatException || e is ReflectionTypeLoadException || e is FileLoadException || e is FileNotFoundException)
	{
		return null;
	}
}
