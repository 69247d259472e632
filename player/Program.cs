// The start: builds the scene and plays commands from standard input (see README).
using System;
using System.IO;

string data = Path.Combine(Environment.CurrentDirectory, "save");
if (args.Length > 1 && args[0] == "--data") data = Path.GetFullPath(args[1]);
Directory.CreateDirectory(data);
var host = new Host(data);
foreach (string output in host.Do("wait 0.5")) Console.WriteLine("  " + output);
Console.WriteLine("save folder: " + data);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim() == "") continue;
    Console.WriteLine("> " + line.Trim());
    foreach (string output in host.Do(line)) Console.WriteLine("  " + output);
}
