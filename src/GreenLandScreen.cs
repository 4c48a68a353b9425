/*
 * Fills the generators and bosses lists with a scripted enemy schedule and builds the static voxel
 * scenery for the same stretch of level. InitWaves sets levelEnd. GenerateLevel reads levelEnd to
 * place the tree rows and the closing walls, so InitWaves must run first for that scenery to land
 * near the boss. Enemy entries use two constructor shapes: a fixed Vector3 position, or a longer
 * form taking two numbers, a path from gameController.Pathes, an offset, an enemy template and an
 * optional trailing flag.
 */
using System;
using UnityEngine;

public class GreenLandScreen : GameplayScreen
{
    public override void InitWaves()
    {
        // The boss z position and GenerateLevel's tree and wall positions all derive from this
        // value; with 9680 the tree loop runs 148 times and the end walls sit at z 9928.
        levelEnd = 9680;


        // The first argument is 0 for every entry above the SECOND LEVEL heading, 1 below it and 2
        // below THIRD LEVEL; the second argument rises through each group but is not strictly
        // ordered, and equal values such as the two 960s add entries side by side. This short form
        // takes only a fixed position, here at y -22 and z 192 or 224.
        generators.Add(new EnemyGenerator(0, 100, new Vector3(76, -22, 192)));
        generators.Add(new EnemyGenerator(0, 125, new Vector3(32, -22, 192)));
        generators.Add(new EnemyGenerator(0, 150, new Vector3(108, -22, 192)));
        generators.Add(new EnemyGenerator(0, 200, 8, 8, gameController.Pathes[6], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));

        generators.Add(new EnemyGenerator(0, 380, new Vector3(76, -22, 192)));
        // Path 7 gets a StrongTinyEnemy entry at 410 and another at 466, with a TinyEnemy entry at
        // 418 between them.
        generators.Add(new EnemyGenerator(0, 410, 1, 8, gameController.Pathes[7], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy)));
        generators.Add(new EnemyGenerator(0, 418, 6, 8, gameController.Pathes[7], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(0, 466, 1, 8, gameController.Pathes[7], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy)));

        generators.Add(new EnemyGenerator(0, 600, new Vector3(124, -22, 192)));
        generators.Add(new EnemyGenerator(0, 680, new Vector3(28, -22, 192)));
        // Both lines share path 0, a zero offset and the same third and fourth arguments,
        // differing only in template and a start value 8 later; this offset-by-8 pairing recurs
        // through the whole schedule.
        generators.Add(new EnemyGenerator(0, 700, 6, 16, gameController.Pathes[0], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(0, 708, 6, 16, gameController.Pathes[0], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy)));

        generators.Add(new EnemyGenerator(0, 960, new Vector3(28, -22, 192)));
        generators.Add(new EnemyGenerator(0, 960, new Vector3(124, -22, 192)));
        // The trailing true (randomX) moves each spawn a random distance along x. It is used here
        // on the long 24-enemy line and on later lines built from paths 8 and 9.
        generators.Add(new EnemyGenerator(0, 980, 24, 16, gameController.Pathes[8], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy), true));
        // Same path and trailing flag as the line above, but with StrongTinyEnemy and the fourth
        // argument doubled to 32.
        generators.Add(new EnemyGenerator(0, 1020, 10, 32, gameController.Pathes[8], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy), true));

        //SECOND LEVEL
        generators.Add(new EnemyGenerator(1, 20, new Vector3(124, -22, 192)));

        generators.Add(new EnemyGenerator(1, 40, new Vector3(28, -22, 224)));
        generators.Add(new EnemyGenerator(1, 64, new Vector3(76, -22, 224)));

        generators.Add(new EnemyGenerator(1, 110, 8, 16, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy), true));
        // First TinyShotEnemy entry in the schedule, following the TinyEnemy line on path 9 by 24.
        generators.Add(new EnemyGenerator(1, 134, 4, 32, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.TinyShotEnemy), true));

        generators.Add(new EnemyGenerator(1, 320, new Vector3(43, -22, 224)));
        generators.Add(new EnemyGenerator(1, 350, new Vector3(107, -22, 224)));

        generators.Add(new EnemyGenerator(1, 380, 4, 16, gameController.Pathes[4], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 388, 4, 16, gameController.Pathes[4], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy)));

        // Paths 4 and 5 start at the same values 380 and 388, so both pairs run together; the path
        // 5 lines get Vector3.back*16, an offset of 16 toward negative z.
        generators.Add(new EnemyGenerator(1, 380, 4, 16, gameController.Pathes[5], Vector3.back*16, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 388, 4, 16, gameController.Pathes[5], Vector3.back*16, new Enemy(VoxelMeshName.StrongTinyEnemy)));

        generators.Add(new EnemyGenerator(1, 580, new Vector3(76, -22, 192)));
        generators.Add(new EnemyGenerator(1, 605, new Vector3(108, -22, 192)));
        generators.Add(new EnemyGenerator(1, 630, new Vector3(32, -22, 192)));

        // Later pairs reuse paths 10 and 11 with growing negative-z offsets: back*32 here, back*48
        // at 890 and back*128 at 990.
        generators.Add(new EnemyGenerator(1, 690, 4, 16, gameController.Pathes[10], Vector3.back*32, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 698, 4, 16, gameController.Pathes[10], Vector3.back*32, new Enemy(VoxelMeshName.TinyShotEnemy)));

        generators.Add(new EnemyGenerator(1, 790, 4, 16, gameController.Pathes[11], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 798, 4, 16, gameController.Pathes[11], Vector3.zero, new Enemy(VoxelMeshName.TinyShotEnemy)));

        generators.Add(new EnemyGenerator(1, 890, 4, 16, gameController.Pathes[11], Vector3.back*48, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 898, 4, 16, gameController.Pathes[11], Vector3.back*48, new Enemy(VoxelMeshName.TinyShotEnemy)));

        generators.Add(new EnemyGenerator(1, 990, 4, 16, gameController.Pathes[10], Vector3.back*128, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(1, 998, 4, 16, gameController.Pathes[10], Vector3.back * 128, new Enemy(VoxelMeshName.TinyShotEnemy)));

        generators.Add(new EnemyGenerator(1, 1110, new Vector3(76, -22, 224)));
        // Paths 2 and 3 each get a TinyShotEnemy line with matching third and fourth arguments,
        // started 8 apart.
        generators.Add(new EnemyGenerator(1, 1180, 12, 16, gameController.Pathes[2], Vector3.zero, new Enemy(VoxelMeshName.TinyShotEnemy)));
        generators.Add(new EnemyGenerator(1, 1188, 12, 16, gameController.Pathes[3], Vector3.zero, new Enemy(VoxelMeshName.TinyShotEnemy)));
        generators.Add(new EnemyGenerator(1, 1440, new Vector3(76, -22, 192)));

        //THIRD LEVEL

        generators.Add(new EnemyGenerator(2, 20, new Vector3(28, -22, 192)));

        generators.Add(new EnemyGenerator(2, 40, new Vector3(76, -22, 224)));
        generators.Add(new EnemyGenerator(2, 64, new Vector3(124, -22, 224)));

        // Path 9 is reused three times, 50 apart, with offsets of zero, 48 toward negative x
        // (Vector3.left) and 48 toward positive x.
        generators.Add(new EnemyGenerator(2, 100, 8, 8, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 150, 8, 8, gameController.Pathes[9], Vector3.left*48, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 200, 8, 8, gameController.Pathes[9], Vector3.right*48, new Enemy(VoxelMeshName.TinyEnemy)));

        generators.Add(new EnemyGenerator(2, 350, new Vector3(76, -22, 192)));
        generators.Add(new EnemyGenerator(2, 390, 4, 16, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 398, 4, 16, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy)));

        // Equal start values put paths 4 and 5 together again, now with a fourth argument of 8
        // instead of the 16 used in group 1.
        generators.Add(new EnemyGenerator(2, 420, 4, 8, gameController.Pathes[4], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 420, 4, 8, gameController.Pathes[5], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));

        generators.Add(new EnemyGenerator(2, 590, new Vector3(76, -22, 192)));
        // Each SuperShotEnemy line whose third argument is 1 is followed 8 later by a TinyEnemy
        // line on the same path and offset; the three pairs step the offset from zero to left*32
        // to right*32, 50 apart.
        generators.Add(new EnemyGenerator(2, 610, 1, 8, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 618, 3, 8, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 660, 1, 8, gameController.Pathes[9], Vector3.left*32, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 668, 3, 8, gameController.Pathes[9], Vector3.left*32, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 710, 1, 8, gameController.Pathes[9], Vector3.right*32, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 718, 3, 8, gameController.Pathes[9], Vector3.right*32, new Enemy(VoxelMeshName.TinyEnemy)));

        // Both sides use start values 760 and 768, so the left*16 and right*16 pairs mirror each
        // other.
        generators.Add(new EnemyGenerator(2, 760, 1, 8, gameController.Pathes[9], Vector3.left*16, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 768, 5, 8, gameController.Pathes[9], Vector3.left*16, new Enemy(VoxelMeshName.TinyEnemy)));
        generators.Add(new EnemyGenerator(2, 760, 1, 8, gameController.Pathes[9], Vector3.right*16, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 768, 5, 8, gameController.Pathes[9], Vector3.right*16, new Enemy(VoxelMeshName.TinyEnemy)));


        generators.Add(new EnemyGenerator(2, 860, new Vector3(76, -22, 192)));
        generators.Add(new EnemyGenerator(2, 880, new Vector3(124, -22, 224)));
        generators.Add(new EnemyGenerator(2, 900, new Vector3(28, -22, 224)));
        generators.Add(new EnemyGenerator(2, 950, 8, 16, gameController.Pathes[8], Vector3.up*24 + Vector3.forward*64, new Enemy(VoxelMeshName.SuperShotEnemy), true));
        generators.Add(new EnemyGenerator(2, 1200, 8, 8, gameController.Pathes[10], Vector3.zero, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 1300, 8, 8, gameController.Pathes[11], Vector3.zero, new Enemy(VoxelMeshName.SuperShotEnemy)));
        generators.Add(new EnemyGenerator(2, 1500, 8, 16, gameController.Pathes[9], Vector3.zero, new Enemy(VoxelMeshName.StrongTinyEnemy), true));


        // Init receives this screen and 1000 before InitBehaviour runs; the boss is then placed at
        // x 0, y 0 and z levelEnd, at the end of the scripted stretch.
        OctaBoss boss = new OctaBoss();
        boss.Init(this, 1000);
        boss.InitBehaviour();
        boss.worldPosition = new Vector3(0, 0, levelEnd);
        bosses.Add(boss);

    }

    public override void GenerateLevel()
    {
        // Written in full because, with both System and UnityEngine imported, a bare Random would
        // be ambiguous; it is created without a seed, so roots, debris and sphere clusters change
        // from run to run.
        System.Random random = new System.Random();

        GenerateGround(156, 154);

        //Trees
        for (int i = 0; i < levelEnd - 256; i += 64)
        {
            float s = 5;
            // Left tree at x 5; its root is drawn at y 4 with x jittered by Next(-12, 16), that is
            // -12 to 15, since the upper bound is exclusive.
            voxelRender.AddVoxelObject(new Vector3(s, 20, i + 8), VoxelMeshName.Tree, 3);
            voxelRender.DrawMesh(VoxelMeshName.Root01, new Vector3(s + random.Next(-12, 16), 4, i + 8), Layer.Static);

            // Right tree at Width - 4, 32 further along z than the left one so the two rows
            // alternate every 32 units; Root02 is still drawn at i + 8, with x jittered by -16 to
            // 11.
            voxelRender.AddVoxelObject(new Vector3(voxelRender.Width - s + 1, 20, i + 32 + 8), VoxelMeshName.Tree, 3);
            voxelRender.DrawMesh(VoxelMeshName.Root02, new Vector3((voxelRender.Width - s + 1) + random.Next(-16, 12), 4, i + 8), Layer.Static);
        }

        //Particle
        for (int i = 0; i < 512; i++)
        {
            // Scatters 512 debris voxels over the full width and the whole level depth Depth *
            // levelSize at y 8, each given Vector3.down and the value 106.
            Vector3 pos = new Vector3(random.Next(0, voxelRender.Width), 8, random.Next(0, voxelRender.Depth * Global.levelSize));
            voxelRender.SpawnDebris(pos, Vector3.down, 106);
        }


        for (int i = 0; i < 256; i++)
        {
            // Cluster centres stay 16 in from each edge; with offsets of -6 to 5 and radius up to
            // 5, the lowest x a sphere reaches is 16 - 6 - 5 = 5, inside the fence line at x 3,
            // and the highest is Width - 7.
            Vector3 pos = new Vector3(random.Next(16, voxelRender.Width - 16), 4, random.Next(16, voxelRender.Depth * Global.levelSize - 16));

            for (int j = 0; j < 4; j++)
            {
                // Each pass draws spheres of radius 4 and 5 with colour value 0, so one cluster is
                // eight overlapping spheres at y 4.
                voxelRender.DrawSphere(new Vector3(pos.x + random.Next(-6, 6), 4, pos.z + random.Next(-6, 6)), 4, 0, Layer.Static);
                voxelRender.DrawSphere(new Vector3(pos.x + random.Next(-6, 6), 4, pos.z + random.Next(-6, 6)), 5, 0, Layer.Static);
            }
        }


        // Fence meshes every 16 z on both sides run the full level depth, unlike the tree rows,
        // which stop at levelEnd - 256.
        for (int i = 0; i < voxelRender.Depth * Global.levelSize; i += 16)
        {
            voxelRender.DrawMesh(VoxelMeshName.Fence, new Vector3(3, 8, i), Layer.Static);
            voxelRender.DrawMesh(VoxelMeshName.Fence, new Vector3(voxelRender.Width - 3, 8, i), Layer.Static);
        }

        // Two walls at z levelEnd + 248, 38 in from each side, with two more trees 16 nearer at z
        // levelEnd + 232.
        voxelRender.DrawMesh(VoxelMeshName.WallPink, new Vector3(38, 12, levelEnd + 256 - 8), Layer.Static);
        voxelRender.DrawMesh(VoxelMeshName.WallPink, new Vector3(voxelRender.Width - 38, 12, levelEnd + 256 - 8), Layer.Static);

        voxelRender.AddVoxelObject(new Vector3(24, 20, levelEnd + 256 - 24), VoxelMeshName.Tree, 3);
        voxelRender.AddVoxelObject(new Vector3(voxelRender.Width - 24, 20, levelEnd + 256 - 24), VoxelMeshName.Tree, 3);
    }

}
