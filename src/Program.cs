using System;
using UnityEngine;

/// <summary>
/// The start: hands the scene table to the player, which loads scene 0 and plays the commands
/// read from standard input until quit or end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Player.Run(Scenes.Table, Console.In);
    }
}
