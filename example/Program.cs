using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the scene, plays its first frame, then one command a line from standard
/// input, printing the board after each, until the game quits or the input ends.
/// </summary>
public static class Program {
  public static void Main(string[] args) {
    var scene = new Scene(args.Contains("--touch"));
    Engine.PlayFrame();
    Console.Write(scene.Board());
    string line;
    while ((line = Console.ReadLine()) != null) {
      if (!scene.Run(line)) {
        Console.Error.WriteLine("cannot read: " + line);
        continue;
      }
      if (Engine.quit) {
        Console.WriteLine("quit");
        return;
      }
      Console.Write(scene.Board());
    }
  }
}
