using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds what the game's Unity scene holds: "VoxelChunks" with the 8 mesh objects the renderer
/// fills, and the camera with GameController, AudioSource and FPSDisplay, each sound of
/// GameController given a blank clip named after its field.
/// </summary>
public static class SceneSetup
{
    public static GameObject Build()
    {
        GameObject voxelChunks = new GameObject("VoxelChunks");
        for (int i = 0; i < 8; i++)
        {
            GameObject chunk = new GameObject("Chunk" + i);
            chunk.AddComponent<MeshFilter>();
            chunk.transform.parent = voxelChunks.transform;
        }

        GameObject camera = new GameObject("Main Camera");
        GameController gameController = camera.AddComponent<GameController>();
        camera.AddComponent<AudioSource>();
        camera.AddComponent<FPSDisplay>();
        foreach (FieldInfo field in typeof(GameController).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(gameController, new AudioClip(field.Name));
            }
        }
        return camera;
    }
}
