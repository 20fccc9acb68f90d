// The host program's console: frames run continuously at the game's frame rate in real time on
// this thread, while another thread reads commands from standard input (typed or piped), one a
// line. Each command runs between two frames; what changes on screen is printed.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Console.Write(Host.Start());
        Host.Register();
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) input.Add(line);
            input.Add("quit");
        }) { IsBackground = true }.Start();
        Console.Write(Host.Help + Host.Load("SceneLogin"));
        float resume = 0; // the game time at which the last wait ends
        while (true)
        {
            if (Time.time + 1e-4f >= resume && input.TryTake(out var line)) // one a frame, as a person clicks
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && words[0] == "quit")
                {
                    Host.Stop();
                    return;
                }
                if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    resume = Time.time + seconds;
                else Console.Write(Host.Command(line));
            }
            Host.Frame();
            Console.Write(Host.Changes());
        }
    }
}
