/*
 * Plays GreenLand through the Game helpers: each test gets a loaded screen with its generators
 * removed, puts enemies, shots, prizes or generators straight into the screen's lists, runs whole
 * frames and checks positions, voxels, the ship's fields and the recorded sounds. Most positions
 * are in level space, the offset from screen.levelPosition, where path 9 starts at x 76 and height
 * 14.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayScreenTests
{
    [Fact]
    public void GeneratorsSpawnAlongTheirPathOnlyInTheirWaveAndTheWaveAdvancesWhenItIsOver()
    {
        GameplayScreen screen = Game.Play();
        PathCreation.PathCreator middle = Game.controller.Pathes[9];
        // Two generators on the same path, one for wave 0 and one for wave 1 shifted 20 to the
        // left; neither may spawn outside its own wave.
        screen.generators.Add(new EnemyGenerator(0, 2, 1, 4, middle, Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        screen.generators.Add(new EnemyGenerator(1, 2, 1, 4, middle, Vector3.left * 20, new Enemy(VoxelMeshName.TinyShotEnemy)));

        Game.Frames(5);
        Assert.Empty(screen.enemies);
        Game.Frames(1);
        // The wave-0 enemy appears on the sixth frame, and its generator is gone by then while the
        // wave-1 one waits.
        Enemy enemy = screen.enemies.Single();
        Assert.Equal(VoxelMeshName.TinyEnemy, enemy.enemyMesh);
        Assert.Single(screen.generators);
        Vector3 start = enemy.position - screen.levelPosition;
        Assert.Equal(76, start.x, 3);
        Assert.Equal(14, start.y, 3);
        Game.Frames(20);
        // Over 20 frames it moves 20 × 0.7 = 14 toward the ship along z relative to the scrolling
        // level, and the wave stays 0 as long as it lives.
        Assert.Equal(start.z - 20 * 0.7f, (enemy.position - screen.levelPosition).z, 2);
        Assert.Equal(0, screen.currentWave);

        enemy.energy = 0;
        Game.Frames(1);
        // Zero energy removes the enemy on the next frame, and the wave moves on only one frame
        // after the list is empty.
        Assert.Empty(screen.enemies);
        Game.Frames(1);
        Assert.Equal(1, screen.currentWave);
        Game.Frames(6);
        // Six frames into wave 1, its enemy appears at x 56, the path's 76 less the generator's
        // offset of 20.
        Assert.Equal(56, screen.enemies.Single().position.x, 3);
        Assert.Empty(screen.generators);
        Game.Frames(1);
        // With no generators left but its enemy alive, wave 1 does not advance.
        Assert.Equal(1, screen.currentWave);
    }

    [Fact]
    public void EachEnemyKindShootsLasersFollowsOrCutsTheGround()
    {
        GameplayScreen screen = Game.Play();
        VoxelRender render = screen.voxelRender;
        PathCreation.PathCreator middle = Game.controller.Pathes[9];
        // Solid ground where the enemies start, so that a cut shows.
        void FillGround() => render.DrawBox(60, 0, (int)screen.levelPosition.z + 224, 32, 8, 32, 9, Layer.Static);

        // The first of a wave fires after 22 frames.
        screen.enemies.Add(new Enemy(Vector3.zero, VoxelMeshName.TinyShotEnemy, middle, 1));
        // Clearing the recorded sounds makes Sounded see only what this enemy does.
        Game.played.Clear();
        Game.Frames(22);
        Assert.Empty(screen.shots);
        Game.Frames(1);
        // Its shot comes on the 23rd frame and is marked as an enemy shot.
        Assert.True(screen.shots.Single().isEnemy);
        Assert.True(Game.Sounded("EnemyShot"));

        screen.enemies.Clear();
        FillGround();
        // Starts 16 above the path, over the filled box spanning x 60 to 91, y 0 to 7 and z 224 to
        // 255 in level space.
        Enemy laser = new Enemy(Vector3.up * 16, VoxelMeshName.SuperShotEnemy, middle, 1);
        screen.enemies.Add(laser);
        Game.played.Clear();
        Game.Frames(1);
        Assert.True(laser.isLazer);
        // Within one frame the laser cuts the filled ground under its target from y 1 to 5.
        for (int y = 1; y < 6; y++)
        {
            Assert.Equal(0, render.GetVoxel((int)laser.targetPosition.x, y, (int)laser.targetPosition.z, Layer.Static));
        }
        Assert.True(Game.Sounded("FastLaserSound"));

        screen.enemies.Clear();
        // Path 9 keeps to x 76, as does the ship; this one starts 40 to the right, within reach.
        Enemy snow = new Enemy(new Vector3(40, 0, -32), VoxelMeshName.TinySnowEnemy, middle, 1);
        screen.enemies.Add(snow);
        Game.Frames(1);
        float startX = snow.position.x;
        Game.Frames(10);
        // Ten frames move it 10 × 0.6 = 6 toward the ship's x, from 116 down toward 76.
        Assert.Equal(startX - 10 * 0.6f, snow.position.x, 3);

        screen.enemies.Clear();
        FillGround();
        // Path 12 runs low, at height 8.
        Enemy low = new Enemy(Vector3.zero, VoxelMeshName.TinyEnemy, Game.controller.Pathes[12], 1);
        screen.enemies.Add(low);
        Game.played.Clear();
        Game.Frames(1);
        Assert.Equal(0, render.GetVoxel(low.position + Vector3.down * 4, Layer.Static));
        // At height 8 the enemy clears the ground 4 below it at y 4 but leaves y 0, the bottom of
        // the box.
        Assert.Equal(9, render.GetVoxel(low.position + Vector3.down * 8, Layer.Static));
        Assert.True(Game.Sounded("Crunch"));
    }

    [Fact]
    public void ATentacleRisesOutOfTheGroundAndStopsShotsWhereItsSwayingSpheresAreDrawn()
    {
        GameplayScreen screen = Game.Play();
        // A generator that raises a tentacle from y -22 at x 76 and z 192.
        screen.generators.Add(new EnemyGenerator(0, 0, new Vector3(76, -22, 192)));
        Game.played.Clear();
        Game.Frames(120);
        Tentacle tentacle = screen.tentacles.Single();
        // After 120 frames it has risen 26, from -22 to 4.
        Assert.Equal(4, tentacle.position.y);
        Assert.True(Game.Sounded("TentacleSound"));

        // The tip is the topmost sphere of colour 82, swayed far from the tentacle's axis.
        List<Voxel> drawn = screen.voxelRender.dynamicVoxels.Where(voxel => voxel.color == 82).ToList();
        int top = drawn.Max(voxel => voxel.y);
        List<Voxel> tip = drawn.Where(voxel => voxel.y == top).ToList();
        // Averaging the top layer's x and z finds the tip sphere's centre, and top - 2 puts the
        // shot just inside it.
        Shot onTip = new Shot(new Vector3((float)tip.Average(voxel => voxel.x), top - 2, (float)tip.Average(voxel => voxel.z)), Vector3.zero, false);
        Shot onAxis = new Shot(tentacle.position + Vector3.up * 22, Vector3.zero, false);
        screen.shots.Add(onTip);
        screen.shots.Add(onAxis);
        Game.Frames(1);
        Assert.True(onTip.disabled);
        // Both shots stand still, and only the one inside a drawn sphere is stopped, so collisions
        // follow the swayed spheres and the point 22 above the base on the straight axis is passed
        // by.
        Assert.False(onAxis.disabled);
    }

    [Fact]
    public void SteeringMovesTheShipAtMost2Point1AFrameAndKeepsItInThePlayfield()
    {
        GameplayScreen screen = Game.Play();
        Ship ship = screen.ship;
        float longestStep = 0;
        // Held diagonally, each axis runs into its edge.
        void Hold(float steer, int frames)
        {
            Game.Press(false, steer, steer);
            for (int i = 0; i < frames; i++)
            {
                Vector3 before = ship.position;
                Game.Frames(1);
                // Distance measures the whole step, so with both axes held this bounds the
                // diagonal move, not each axis alone.
                longestStep = System.Math.Max(longestStep, Vector3.Distance(before, ship.position));
            }
        }

        Hold(-1, 45);
        // The lower corner of the playfield, x 16 and z 8, with the height still 14.
        Assert.Equal(new Vector3(16, 14, 8), ship.position);
        Hold(1, 160);
        // The upper corner, x 135 and z 239; at 2.1 a frame the 231 units from z 8 to 239 take at
        // least 110 frames, within the 160 held.
        Assert.Equal(new Vector3(135, 14, 239), ship.position);
        Assert.Equal(2.1f, longestStep, 3);
    }

    [Fact]
    public void FireHeldSendsAVolleyEveryThirdFrameThatGrowsWithTheLevelAndShotsLast360Frames()
    {
        GameplayScreen screen = Game.Play();
        Game.Press(true);
        Game.Frames(1);
        // The first held frame fires a volley of 2 at level 0.
        Assert.Equal(2, screen.shots.Count);
        Game.Frames(2);
        Assert.Equal(2, screen.shots.Count);
        Game.Frames(1);
        // Nothing on the next two frames, then another 2 on the fourth: one volley every third
        // frame.
        Assert.Equal(4, screen.shots.Count);

        for (int level = 1; level <= 2; level++)
        {
            screen.ship.level = level;
            screen.shots.Clear();
            Game.Frames(3);
            // Three frames after clearing hold exactly one volley, 3 shots at level 1 and 5 at
            // level 2.
            Assert.Equal(level == 1 ? 3 : 5, screen.shots.Count);
        }
        Game.Press(false);
        Game.Frames(359);
        // Held frames 1, 4, 7 and 10 fired, so the last volley came on the final held frame; its 5
        // shots remain 359 frames later and are gone on the 360th.
        Assert.Equal(5, screen.shots.Count);
        Game.Frames(1);
        Assert.Empty(screen.shots);
    }

    [Fact]
    public void ShotsKillAStrongEnemyAndItLeavesAPrize()
    {
        GameplayScreen screen = Game.Play();
        // A damaged ship, so that every drop is a prize.
        screen.ship.energy = 100;
        screen.enemies.Add(new Enemy(Vector3.zero, VoxelMeshName.StrongTinyEnemy, Game.controller.Pathes[9], 1));
        Game.Press(true);
        for (int i = 0; i < 300 && screen.enemies.Count > 0; i++)
        {
            Game.Frames(1);
        }
        Game.Press(false);
        Assert.Empty(screen.enemies);
        Assert.Single(screen.prizes);
        // Energy stays 100, so the ship took no damage, and the prize is still lying in the list
        // uncollected.
        Assert.Equal(100, screen.ship.energy);
        Assert.True(Game.Sounded("shootSound"));
    }

    [Fact]
    public void PrizesUpgradeTheShipCapItsEnergyAndShieldIt()
    {
        GameplayScreen screen = Game.Play();
        Ship ship = screen.ship;
        Game.Frames(1);

        ship.upgradeEnergy = ship.preUpgradeEnergy = 240;
        screen.prizes.Add(new Prize(ship.realPosition, PrizeType.Upgrade, VoxelMeshName.China));
        Game.Frames(10);
        Assert.Empty(screen.prizes);
        // Ten frames collect the prize, yet the level is still 0, since the level up waits for a
        // later Update.
        Assert.Equal(0, ship.level);
        // The frame of the level up, as GameController runs it: the popup is in the dynamic layer.
        screen.Update();
        Assert.Equal(1, ship.level);
        Assert.Contains(("PrizeSound", 0.4f, 2.6f), Game.played);
        int popupZ = (int)screen.voxelRender.viewPos.z + 80;
        // More than 50 voxels in the plane 80 ahead of the view and from y 32 up belong to the
        // level-up popup.
        Assert.True(screen.voxelRender.dynamicVoxels.Count(voxel => voxel.z == popupZ && voxel.y >= 32) > 50);
        // Draw completes the frame begun by the direct Update call before Frames takes over again.
        screen.Draw();

        ship.energy = 245;
        screen.prizes.Add(new Prize(ship.realPosition, PrizeType.Energy, VoxelMeshName.PrizeEnergy));
        Game.Frames(1);
        Assert.Equal(250, ship.energy);

        screen.prizes.Add(new Prize(ship.realPosition, PrizeType.Shield, VoxelMeshName.PrizeShield));
        Game.Frames(1);
        Assert.True(ship.isImmunity());
        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        // The enemy shot placed on the shielded ship leaves the energy at 250.
        Assert.Equal(250, ship.energy);
    }

    [Fact]
    public void TheShipTakesHitsBlinksImmuneDiesAndPlayReturnsToTheTitle()
    {
        GameplayScreen screen = Game.Play();
        Ship ship = screen.ship;
        Game.Frames(1);

        // An enemy in the ship's way: path 9 starts at z 240, the ship stands at 32.
        screen.enemies.Add(new Enemy(new Vector3(0, 0, -208), VoxelMeshName.TinyEnemy, Game.controller.Pathes[9], 1));
        Game.Frames(1);
        Assert.Empty(screen.enemies);
        Assert.Equal(240, ship.energy);
        // The crash removes the enemy and costs energy at once, and count jumps above 40.
        Assert.True(ship.count > 40);
        Game.Frames(1);
        // One frame later the ship has been pushed forward past z 32.
        Assert.True(ship.position.z > 32);

        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        // A shot right after the crash does no damage.
        Assert.Equal(240, ship.energy);
        Game.Frames(60);
        // Clearing drops the earlier shot if it is still there, so the hit counted is the new one.
        screen.shots.Clear();
        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        Assert.Equal(235, ship.energy);
        // Sixty frames on, the same hit costs 5, and count is left lower than after the crash.
        Assert.InRange(ship.count, 1, 39);

        ship.energy = 2;
        Game.Frames(30);
        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        Assert.True(ship.isDead);
        Assert.True(Game.Sounded("DeadSound"));
        Game.Frames(178);
        Assert.Equal(GameState.Gameplay, Global.gameState);
        Game.Frames(2);
        // The title returns within 180 frames of the death: after 178 the state is still Gameplay,
        // two more show the menu.
        Assert.IsType<MenuScreen>(Game.controller.screen);
    }

    [Fact]
    public void TheBossGoesThroughItsPhasesAndItsDeathFinishesGreenLandForIceLand()
    {
        GameplayScreen screen = Game.Play();
        // Energy far above anything the fight can take keeps the ship alive throughout.
        screen.ship.energy = 100000;
        screen.levelPosition.z = screen.levelEnd;
        OctaBoss boss = (OctaBoss)screen.bosses.Single();
        // Short phases: each still ends at the boss's next action.
        foreach (Phase phase in boss.phases.Where(phase => phase.phaseEnergy < 100000))
        {
            phase.phaseEnergy = 5;
        }
        HashSet<int> phasesSeen = new HashSet<int>();
        // Capped at 2000 frames, so a boss that never finishes fails the assertions rather than
        // hanging.
        for (int i = 0; i < 2000 && !screen.levelFinished; i++)
        {
            phasesSeen.Add(boss.currentPhase);
            // Each frame a player shot placed on the boss wears its phase energy down.
            screen.shots.Add(new Shot(boss.position, Vector3.zero, false));
            // The boss flies on to the end of its path.
            PathCreation.PathCreator path = boss.phases[boss.currentPhase].actionsList[boss.currentAction].path;
            if (path != null && boss.distanceTravaled < path.path.length - 0.5f)
            {
                boss.distanceTravaled = path.path.length - 0.5f;
            }
            Game.Frames(1);
        }
        Assert.True(screen.levelFinished);
        Assert.Empty(screen.bosses);
        // Every phase from 0 to 3 was current at some frame.
        Assert.Equal(new[] { 0, 1, 2, 3 }, phasesSeen.OrderBy(phase => phase));
        Assert.True(Game.Sounded("BossDie"));
        Assert.True(screen.tentacles.Count >= 3);

        Game.Frames(181);
        // 181 frames after the finish the state is IceLand; the screen follows once loading ends
        // and a frame runs.
        Assert.Equal(GameState.IceLand, Global.gameState);
        Game.WaitLoaded();
        Game.Frames(1);
        GameplayScreen iceLand = Assert.IsType<IceLandScreen>(Game.controller.screen);
        Assert.Equal(0.5f, iceLand.levelPosition.z);
    }

    [Fact]
    public void AShotBreaksATreeOnItsThirdHit()
    {
        GameController controller = Game.Start();
        // A tree 16 x 16 wide and 32 high with one column of voxels, standing at (5, 20, 72).
        byte[][] column = Enumerable.Range(0, 32).Select(z => new byte[] { 8, 8, (byte)z, 9 }).ToArray();
        // Loaded into the controller's render before leaving the title, so GreenLand builds its
        // trees from this mesh.
        controller.voxelRender.AddVoxelMesh(Game.WriteVox(16, 16, 32, column), VoxelMeshName.Tree);
        GameplayScreen screen = Game.PlayFromTitle();
        VoxelRender render = screen.voxelRender;
        Assert.Equal(9, render.GetVoxel(5, 35, 72, Layer.Static));

        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.Equal(9, render.GetVoxel(5, 35, 72, Layer.Static));
            // A player shot at y 14 moving along +z from z 70 reaches the column at z 72, and each
            // hit removes the shot within two frames.
            screen.shots.Add(new Shot(new Vector3(5, 14, 70), Vector3.forward, false));
            Game.Frames(2);
            Assert.Empty(screen.shots);
        }
        // It breaks from the hit upward, into debris.
        Assert.Equal(0, render.GetVoxel(5, 35, 72, Layer.Static));
        // y 13, below the hit, stays standing.
        Assert.Equal(9, render.GetVoxel(5, 13, 72, Layer.Static));
    }
}
