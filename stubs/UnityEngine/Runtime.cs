// Stand-in for Unity's engine (no rendering, no audio output, no window):
// input, time, paths, on-screen labels and sound, all recorded for the host and tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();

        public static float GetAxis(string name)
        {
            lock (axes)
            {
                return axes.TryGetValue(name, out float value) ? value : 0f;
            }
        }

        public static bool GetButton(string name)
        {
            lock (buttons)
            {
                return buttons.TryGetValue(name, out bool down) && down;
            }
        }

        public static void SetAxis(string name, float value)
        {
            lock (axes)
            {
                axes[name] = value;
            }
        }

        public static void SetButton(string name, bool down)
        {
            lock (buttons)
            {
                buttons[name] = down;
            }
        }
    }

    public static class Time
    {
        // Set by the host each frame.
        public static float unscaledDeltaTime;
    }

    public static class Application
    {
        public static string dataPath => System.IO.Path.Combine(System.AppContext.BaseDirectory, "data");
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class GUI
    {
        // The labels drawn this frame; the host clears it before each OnGUI round. Lock it to use it.
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text)
        {
            lock (labels)
            {
                labels.Add(text);
            }
        }
    }

    public class AudioClip
    {
        public string name;

        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;

        // What was played, for the host and tests; lock it to use it. No sound is output.
        public readonly List<(string name, float volume, float pitch)> played
            = new List<(string name, float volume, float pitch)>();

        public void PlayOneShot(AudioClip clip, float volume)
        {
            if (clip == null)
            {
                return;
            }
            lock (played)
            {
                played.Add((clip.name, volume, pitch));
            }
        }
    }
}
