// Stands in for the engine's player (Unity can't run here): it makes the assets and scenes and plays typed input.
using System;
using UnityEngine;

// The engine player: scene 0, then one typed command a line until the input ends or the game quits.
Game.Start();
string line;
while (Engine.Running && (line = Console.ReadLine()) != null)
{
    var reply = Commands.Run(line);
    if (reply != null)
    {
        Console.WriteLine(reply);
    }
}
// The input's end closes the player, as closing its window would.
if (Engine.Running)
{
    Application.Quit();
}
