// The host example: it plays Unity's part for the game, and no more. It builds the scene, sends
// Start, then each frame Update and OnGUI, paced at 60 frames a second, and reads the player's
// input from a script on standard input: each line "<frames> [left] [right] [up] [down] [fire]"
// holds those inputs for that many frames. After each line it prints what a player would see.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    static readonly string[] inputNames = { "left", "right", "up", "down", "fire" };

    public static void Main()
    {
        GameObject camera = SceneSetup.Build();
        GameController game = camera.GetComponent<GameController>();
        AudioSource audio = camera.GetComponent<AudioSource>();
        Transform voxelChunks = GameObject.Find("VoxelChunks").transform;

        camera.SendMessage("Start");
        Stopwatch clock = Stopwatch.StartNew();
        double lastFrame = 0;
        int frame = 0;
        int soundsPrinted = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int frames;
            if (words.Length == 0 || !int.TryParse(words[0], out frames) || frames < 0 || words.Skip(1).Any(word => !inputNames.Contains(word)))
            {
                Console.WriteLine("cannot read the line \"" + line + "\"; skipped");
                continue;
            }
            Input.SetAxis("Horizontal", (words.Contains("right") ? 1 : 0) - (words.Contains("left") ? 1 : 0));
            Input.SetAxis("Vertical", (words.Contains("up") ? 1 : 0) - (words.Contains("down") ? 1 : 0));
            Input.SetButton("Fire1", words.Contains("fire"));

            for (int i = 0; i < frames; i++)
            {
                double now = clock.Elapsed.TotalSeconds;
                Time.unscaledDeltaTime = (float)(now - lastFrame);
                lastFrame = now;
                camera.SendMessage("Update");
                lock (GUI.labels)
                {
                    GUI.labels.Clear();
                }
                camera.SendMessage("OnGUI");
                frame++;
                // Vsync: the next frame starts 1/60 s after this one started.
                double wait = now + 1.0 / 60 - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }

            string status = "frame " + frame + " " + Global.gameState + " " + game.screen.GetType().Name;
            GameplayScreen play = game.screen as GameplayScreen;
            if (play != null && !play.loading)
            {
                status += " z=" + play.levelPosition.z + " wave=" + play.currentWave + " enemies=" + play.enemies.Count
                    + " tentacles=" + play.tentacles.Count + " bosses=" + play.bosses.Count + " shots=" + play.shots.Count
                    + " prizes=" + play.prizes.Count + " energy=" + play.ship.energy + " level=" + play.ship.level
                    + " dead=" + play.ship.isDead;
            }
            Console.WriteLine(status);
            lock (GUI.labels)
            {
                Console.WriteLine("  labels: " + string.Join(" | ", GUI.labels));
            }
            lock (audio.played)
            {
                IEnumerable<string> sounds = audio.played.Skip(soundsPrinted).GroupBy(sound => sound.name)
                    .Select(group => group.Key + " x" + group.Count());
                soundsPrinted = audio.played.Count;
                Console.WriteLine("  sounds: " + string.Join(", ", sounds));
            }
            Console.WriteLine("  vertices: " + string.Join(" ", Enumerable.Range(0, 8)
                .Select(i => voxelChunks.GetChild(i).gameObject.GetComponent<MeshFilter>().mesh.vertexCount)));
        }
    }
}
