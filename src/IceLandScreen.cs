/*
 * Defines an ice level: InitWaves sets levelEnd and schedules enemy generators, GenerateLevel
 * builds striped ground, noise-shaped side walls, sphere clusters, falling debris and rows of
 * objects, and DoSpecialUpdate adds snow each update. GenerateLevel reads levelEnd for the object
 * rows, so it relies on InitWaves having set it.
 */
using System;
using UnityEngine;

public class IceLandScreen : GameplayScreen
{

    public override void InitWaves()
    {
        levelEnd = 9680;

        // Ten iterations add mirrored pairs on path 9: the first line starts at i with x offset
        // i*11 - 56 (-56 up to 43), the second at 64 + 2i with x offset 44 - 11i (44 down to -55),
        // so the second sweep starts later and runs in the opposite order.
        for (int i = 0; i < 10; i++)
        {
            generators.Add(new EnemyGenerator(0, i + 0, 2, 128, gameController.Pathes[9], new Vector3(i*11 - 56, 0, 48), new Enemy(VoxelMeshName.TinyEnemy)));
            generators.Add(new EnemyGenerator(0, i * 2 + 64, 2, 128, gameController.Pathes[9], new Vector3(100-i*11 - 56, 0, 48), new Enemy(VoxelMeshName.TinyEnemy)));
        }

        generators.Add(new EnemyGenerator(0, 450, 8, 4, gameController.Pathes[6], Vector3.zero, new Enemy(VoxelMeshName.TinySnowEnemy)));
        generators.Add(new EnemyGenerator(0, 450, 8, 4, gameController.Pathes[7], Vector3.back * 32, new Enemy(VoxelMeshName.TinySnowEnemy)));

        generators.Add(new EnemyGenerator(0, 600, 32, 4, gameController.Pathes[12], Vector3.zero, new Enemy(VoxelMeshName.TinySnowEnemy), true));

        generators.Add(new EnemyGenerator(0, 650, 4, 16, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy), true));
    }

    public override void GenerateLevel()
    {
        System.Random random = new System.Random();

        GenerateGround(9, 10);

        int sign = -1;
        // sign starts at -1 and flips at every multiple of 16, so z 0 to 15 use colour 164, z 16
        // to 31 use 162, and so on.
        for (int z = 0; z < voxelRender.Depth * Global.levelSize; z++)
        {
            if (z % 16 == 0)
                sign *= -1;

            // Both noise coordinates scale z, so height (about 8 to 24) and width (about 4 to 8)
            // vary only along the level, giving each z slice one profile on both sides.
            float height = 8 + 16 * Mathf.PerlinNoise(z * 0.025f, z * 0.0125f);
            float width = 4 + 4 * Mathf.PerlinNoise(z * 0.125f, z * 0.025f);

            voxelRender.DrawBox(new Vector3(1, 0, z), new Vector3(width, height, 1), (byte)(163 + sign), Layer.Static);
            // A half-width step at 70% height sits against the inner face of each wall; on the
            // right side it starts at Width - 2*width.
            voxelRender.DrawBox(new Vector3(1 + width, 0, z), new Vector3(width/2f, height * 0.7f, 1), (byte)(163 + sign), Layer.Static);

            voxelRender.DrawBox(new Vector3(voxelRender.Width - width - 1, 0, z), new Vector3(width, height, 1), (byte)(163 + sign), Layer.Static);
            voxelRender.DrawBox(new Vector3(voxelRender.Width - width - width, 0, z), new Vector3(width / 2f, height * 0.7f, 1), (byte)(163 + sign), Layer.Static);
        }


        for (int i = 0; i < 256; i++)
        {
            Vector3 pos = new Vector3(random.Next(16, voxelRender.Width - 16), 4, random.Next(16, voxelRender.Depth * Global.levelSize - 16));


            for (int j = 0; j < 4; j++)
            {
                voxelRender.DrawSphere(new Vector3(pos.x + random.Next(-6, 6), 4, pos.z + random.Next(-6, 6)), 4, 0, Layer.Static);
                voxelRender.DrawSphere(new Vector3(pos.x + random.Next(-6, 6), 4, pos.z + random.Next(-6, 6)), 5, 0, Layer.Static);
            }
        }

        //Particle
        for (int i = 0; i < 4096; i++)
        {
            Vector3 pos = new Vector3(random.Next(0, voxelRender.Width), 8, random.Next(0, voxelRender.Depth * Global.levelSize));
            voxelRender.SpawnDebris(pos, Vector3.down, 163);
        }

        for (int i = 0; i < levelEnd - 256; i += 64)
        {
            float s = 5;
            voxelRender.AddVoxelObject(new Vector3(s, 10, i + 8), VoxelMeshName.China, 100);
            voxelRender.AddVoxelObject(new Vector3(voxelRender.Width - s + 1, 10, i + 32 + 8), VoxelMeshName.China, 100);
        }
    }

    /// <summary>
    /// Runs every update and drops four snow flakes from the top of the volume within 256 ahead of
    /// levelPosition, across the playfield width.
    /// </summary>
    public override void DoSpecialUpdate()
    {
        for (int i = 0; i < 4; i++)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(0, voxelRender.Width), voxelRender.Height, UnityEngine.Random.Range(levelPosition.z, levelPosition.z + 256));
            voxelRender.SpawnDebris(pos, Vector3.down, 8);
        }
    }
}
