/*
 * Plays the built scene from the console. After clearing the engine and building the level, it
 * finds the GameMngr, prints every object once, and then reads one command per line until input
 * ends or the line is quit. Key names are collected, the first number gives the time, and any
 * other word rejects the whole line. After the frames run, it prints the time and the level and
 * reprints only the objects whose description changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Prisma.Example
{
    /// <summary>
    /// Unity's window, played from the console: each line names keys held together, for the
    /// seconds given or one frame; then they are let go for a frame. After each line it prints
    /// the time, the level and every object whose picture or sound changed.
    /// </summary>
    public static class Program
    {
        static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
        {
            ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow,
            ["w"] = KeyCode.W, ["e"] = KeyCode.E, ["s"] = KeyCode.S, ["d"] = KeyCode.D,
        };

        public static void Main()
        {
            Engine.Clear();
            Level.Build();
            var game = Engine.Objects.Select(o => o.GetComponent<GameMngr>()).First(g => g != null);
            Console.WriteLine("Keys: left right up down w e s d, held together for the seconds given (e.g. 'w right 1'); a number alone waits; quit ends.");
            var seen = Engine.Objects.Select(Look).ToArray();
            Console.WriteLine(string.Join(Environment.NewLine, seen));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var held = words.Where(keys.ContainsKey).Select(w => keys[w]).ToArray();
                // The first number wins, so 'w right 1 2' holds the keys for 1 s; with no number
                // the time is 0, which gives a single frame.
                var seconds = words.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : (float?)null)
                    .FirstOrDefault(s => s != null) ?? 0;
                var unknown = words.Where(w => !keys.ContainsKey(w) && !float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                if (unknown.Any())
                {
                    Console.WriteLine($"unknown: {string.Join(" ", unknown)}");
                    continue;
                }
                // For example, 0.5 s gives 30 frames, while 0.005 s rounds to 0 frames and still
                // runs one.
                for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds * 60)); frame++)
                {
                    Engine.Step(held);
                }
                if (held.Length > 0)
                {
                    // The extra frame with nothing held lets Input report the keys as released, so
                    // the same keys on the next line count as a new press.
                    Engine.Step();
                }
                Console.WriteLine($"t {Time.time:0.00} s, level {game.RLevel()}");
                // seen keeps the starting object count, so objects made after the first listing
                // are never printed.
                for (int i = 0; i < seen.Length; i++)
                {
                    var now = Look(Engine.Objects[i]);
                    if (now != seen[i])
                    {
                        Console.WriteLine("  " + now);
                        seen[i] = now;
                    }
                }
            }
        }

        /// <summary>What a player sees and hears of one object.</summary>
        static string Look(GameObject shown) =>
            $"{shown.name}: {string.Join("; ", shown.GetComponents<Component>().Select(c => c.ToString()).Where(s => s != "").Prepend(shown.activeSelf ? "" : "inactive").Where(s => s != ""))}";
    }
}
