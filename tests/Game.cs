using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Global and the stand-in scene are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: one scene for all tests, Start, then frames of Update and
/// OnGUI.
/// </summary>
static class Game
{
    public static readonly GameObject camera;
    public static GameController controller => camera.GetComponent<GameController>();
    public static List<(string name, float volume, float pitch)> played => camera.GetComponent<AudioSource>().played;
    public static List<string> labels = new List<string>();

    static Game()
    {
        // Before any renderer is made: it finds its meshes in the scene.
        camera = SceneSetup.Build();
    }

    public static GameController Start()
    {
        Press(false);
        played.Clear();
        camera.SendMessage("Start");
        return controller;
    }

    public static void Press(bool fire, float horizontal = 0, float vertical = 0)
    {
        Input.SetButton("Fire1", fire);
        Input.SetAxis("Horizontal", horizontal);
        Input.SetAxis("Vertical", vertical);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            camera.SendMessage("Update");
            GUI.labels.Clear();
            camera.SendMessage("OnGUI");
            labels = GUI.labels.ToList();
        }
    }

    public static void WaitLoaded()
    {
        while (controller.screen.loading)
        {
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// From the title into GreenLand, loaded, with no waves of its own.
    /// </summary>
    public static GameplayScreen Play()
    {
        Start();
        return PlayFromTitle();
    }

    public static GameplayScreen PlayFromTitle()
    {
        WaitLoaded();
        Frames(1);
        Press(true);
        Frames(2);
        Press(false);
        WaitLoaded();
        GameplayScreen screen = (GameplayScreen)controller.screen;
        screen.generators.Clear();
        return screen;
    }

    public static bool Sounded(string name) => played.Any(sound => sound.name == name);

    public static VoxelRender NewRender() => new VoxelRender(32, 64, 16, 1, 2);

    public static int[] VertexCounts() => Enumerable.Range(0, 8)
        .Select(i => GameObject.Find("VoxelChunks").transform.GetChild(i).gameObject.GetComponent<MeshFilter>().mesh.vertexCount).ToArray();

    /// <summary>
    /// Writes a .vox file: SIZE, XYZI with the voxels (x, y, z, index, in the file's axes) and
    /// an RGBA chunk when colors are given.
    /// </summary>
    public static string WriteVox(int sizeX, int sizeY, int sizeZ, byte[][] voxels, byte[][] colors = null)
    {
        string file = Path.GetTempFileName();
        using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
        {
            writer.Write("VOX ".ToCharArray());
            writer.Write(150);
            writer.Write("MAIN".ToCharArray());
            writer.Write(0);
            writer.Write(24 + 16 + voxels.Length * 4 + (colors == null ? 0 : 12 + 1024));
            writer.Write("SIZE".ToCharArray());
            writer.Write(12);
            writer.Write(0);
            writer.Write(sizeX);
            writer.Write(sizeY);
            writer.Write(sizeZ);
            writer.Write("XYZI".ToCharArray());
            writer.Write(4 + voxels.Length * 4);
            writer.Write(0);
            writer.Write(voxels.Length);
            foreach (byte[] voxel in voxels)
            {
                writer.Write(voxel);
            }
            if (colors != null)
            {
                writer.Write("RGBA".ToCharArray());
                writer.Write(1024);
                writer.Write(0);
                for (int i = 0; i < 256; i++)
                {
                    writer.Write(i < colors.Length ? colors[i] : new byte[4]);
                }
            }
        }
        return file;
    }
}
