/*
 * Runs the title screen. Load prepares the two title meshes and the ground on the loading thread.
 * Update waits for a fresh fire press to switch Global.gameState to Gameplay and feeds drifting
 * particles, while Draw animates a ring of spheres, the wavy titles and a blinking prompt from the
 * count it advances.
 */
using System;
using UnityEngine;

public class MenuScreen : Screen
{
    VoxelMesh voxa;
    VoxelMesh blast;

    /// <summary>
    /// Starts false, so a fire input already held when the menu appears does not start the game;
    /// the input must first drop below both thresholds.
    /// </summary>
    bool wasFireUp;


    public override void Load()
    {
        voxelRender.SetViewportPosition(0, 16);

        voxa = new VoxelMesh("Voxa.vox");
        blast = new VoxelMesh("Blast.vox");

        GenerateGround(184, 163);

        // Keeps loading true for at least one more second after the ground is built.
        System.Threading.Thread.Sleep(1000);

        loading = false;
    }

    public override void Update()
    {

        if (!Input.GetButton("Fire1") && Input.GetAxis("FireTrigger") < 0.5)
        {
            wasFireUp = true;
        }

        bool isFire = false;
        if (Input.GetAxis("FireTrigger") > 0.5f || Input.GetButton("Fire1")) isFire = true;
        if(isFire && wasFireUp)
        {
            Global.gameState = GameState.Gameplay;
            gameController.PlayClip(gameController.EnemyShot, 0.6f, 1f);
        }

        voxelRender.SetViewportPosition(0, 16 + 8 * Mathf.Sin(count * 0.25f));

        for (int i = 0; i < 4; i++)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(0, voxelRender.Width), UnityEngine.Random.Range(4, voxelRender.Height), levelPosition.z + 256);
            voxelRender.SpawnParticle(pos, new Vector3(0, 0, -UnityEngine.Random.Range(1, 4)), (byte)(132 + UnityEngine.Random.Range(0, 7) * 8), 128, -0f);
        }

        voxelRender.WaitGeometry();
    }

    float count;
    public override void Draw()
    {
        count += 0.25f;

        voxelRender.BeginDraw();

        for (int i = 0; i < 20; i++)
        {
            // 18 * 0.0174 approximates 18 degrees in radians, so the 20 spheres span a full circle
            // around x 76, z 128.
            float sx = 76 + 50 * Mathf.Sin(18 * i * 0.0174f + count * 0.35f);
            float sz = 128 + 64 * Mathf.Cos(18 * i * 0.0174f + count * 0.35f);
            float sy = 24 + 16 * Mathf.Sin(18 * i * 0.0174f + count * 0.1f + sx*0.025f);

            voxelRender.DrawSphere(new Vector3(sx, sy, sz), 4, (byte)(187 - 8*(i%9)), Layer.Dynamic);
        }

        DrawSinMesh(voxa, new Vector3(76 + 8*Mathf.Sin(count*0.6f), 34 + 6*Mathf.Sin(count * 0.2f), 128), Layer.Dynamic, count);
        DrawSinMesh(blast, new Vector3(76 + 8 * Mathf.Sin(-count * 0.4f), 18 + 6 * Mathf.Sin(count * 0.2f), 128), Layer.Dynamic, -count);

        // count grows by 0.25 per Draw, so (int)count holds each integer for four frames and the
        // prompt is hidden for 4 of every 16 frames.
        if ((int)count%4 != 0)
        {
            voxelRender.DrawMesh(VoxelMeshName.PushFire, new Vector3(76, 10, 36), Layer.Dynamic);
        }

        voxelRender.EndDraw();
    }

    void DrawSinMesh(VoxelMesh voxelMesh, Vector3 position, Layer layer, float sinCount)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            Vector3 pos = voxel.position - new Vector3(voxelMesh.width / 2, voxelMesh.height / 2, voxelMesh.depth / 2);
            voxelRender.SetVoxel(pos + position + new Vector3(0, 0, 4 * Mathf.Sin(sinCount + pos.x * 0.1f)), voxel.color, layer);
        }
    }
}
