// The start: plays the game's part around the plugin - not the game. Loads Husbandry.dll through the stand-in
// chainloader into a world (stubs/Valheim/World.cs), then reads a world script from standard input, a step a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
using World world = new World(Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Husbandry.dll")));
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "client": world.JoinAsClient(); break;
        case "leave": world.Leave(); break;
        case "peer": world.Connect(long.Parse(words[1])); break;
        case "spawn":
            string Option(string name) => words.Skip(4).FirstOrDefault(w => w.StartsWith(name + "="))?.Substring(name.Length + 1);
            world.Spawn(words[1], float.Parse(words[2]), float.Parse(words[3]), words.Contains("tamed"), words.Contains("fed"),
                        float.Parse(Option("health") ?? "-1"), int.Parse(Option("love") ?? "0"), long.Parse(Option("owner") ?? "-1"));
            break;
        case "wait": world.Wait(float.Parse(words[1])); break;
        case "use": world.Use(int.Parse(words[1]), words.Contains("hold"), words.Contains("alt")); break;
        case "list": foreach (string one in world.List()) Console.WriteLine(one); break;
        default: world.Command(line.Trim()); break;
    }
}
