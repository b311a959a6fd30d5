using System;
using System.Linq;

// Starts the game on the menu (or, with "credits", on the credits screen through AppManager's debug
// start state) and applies the device lines read from standard input until it ends.
Scene.Build(args.Contains("credits"));

string line;
while ((line = Console.ReadLine()) != null)
{
    Scene.Apply(line);
}
