// Starts the game as Unity would: lays out the lobby, types the name from the command line, presses Start, then runs
// about two seconds of frames holding the keys named after the name (W A S D LeftShift Space) and prints what the
// player did. Usage: dotnet run --project example -- NAME [KEY ...]
using System;
using System.Linq;
using UnityEngine;

var lobby = new Lobby();
var player = lobby.Join(args.FirstOrDefault() ?? "");
if (player == null)
{
    Console.WriteLine(lobby.invalidText.activeSelf ? "Invalid name: the menu shows its invalid text; nothing joined." : "No player joined.");
    return;
}
foreach (var key in args.Skip(1)) Input.Hold(Enum.Parse<KeyCode>(key, true));
Host.Run(2f);
var steps = player.stepsManager;
Console.WriteLine($"Name tag: {player.playernametag.text}");
Console.WriteLine($"Position: {player.transform.position}");
Console.WriteLine($"Move mode: {player.playerMoveMode} ({new[] { "standing", "walking", "running" }[player.playerMoveMode]})");
Console.WriteLine($"Field of view: {player.playerCamera.fieldOfView:F1}");
Console.WriteLine($"Footsteps on {steps.mat}: grass {steps.grassSteps.Sum(s => s.timesPlayed)}, wood {steps.woodSteps.Sum(s => s.timesPlayed)}, cloud {steps.cloudSteps.Sum(s => s.timesPlayed)}");
