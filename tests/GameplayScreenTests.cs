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
        screen.generators.Add(new EnemyGenerator(0, 2, 1, 4, middle, Vector3.zero, new Enemy(VoxelMeshName.TinyEnemy)));
        screen.generators.Add(new EnemyGenerator(1, 2, 1, 4, middle, Vector3.left * 20, new Enemy(VoxelMeshName.TinyShotEnemy)));

        Game.Frames(5);
        Assert.Empty(screen.enemies);
        Game.Frames(1);
        Enemy enemy = screen.enemies.Single();
        Assert.Equal(VoxelMeshName.TinyEnemy, enemy.enemyMesh);
        Assert.Single(screen.generators);
        Vector3 start = enemy.position - screen.levelPosition;
        Assert.Equal(76, start.x, 3);
        Assert.Equal(14, start.y, 3);
        Game.Frames(20);
        Assert.Equal(start.z - 20 * 0.7f, (enemy.position - screen.levelPosition).z, 2);
        Assert.Equal(0, screen.currentWave);

        enemy.energy = 0;
        Game.Frames(1);
        Assert.Empty(screen.enemies);
        Game.Frames(1);
        Assert.Equal(1, screen.currentWave);
        Game.Frames(6);
        Assert.Equal(56, screen.enemies.Single().position.x, 3);
        Assert.Empty(screen.generators);
        Game.Frames(1);
        Assert.Equal(1, screen.currentWave);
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
        Assert.Equal(0, ship.level);
        // The frame of the level up, as GameController runs it: the popup is in the dynamic layer.
        screen.Update();
        Assert.Equal(1, ship.level);
        Assert.Contains(("PrizeSound", 0.4f, 2.6f), Game.played);
        int popupZ = (int)screen.voxelRender.viewPos.z + 80;
        Assert.True(screen.voxelRender.dynamicVoxels.Count(voxel => voxel.z == popupZ && voxel.y >= 32) > 50);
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
        Assert.True(ship.count > 40);
        Game.Frames(1);
        Assert.True(ship.position.z > 32);

        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        Assert.Equal(240, ship.energy);
        Game.Frames(60);
        screen.shots.Clear();
        screen.shots.Add(new Shot(ship.realPosition, Vector3.zero, true));
        Game.Frames(1);
        Assert.Equal(235, ship.energy);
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
        Assert.IsType<MenuScreen>(Game.controller.screen);
    }

    [Fact]
    public void TheBossGoesThroughItsPhasesAndItsDeathFinishesGreenLandForIceLand()
    {
        GameplayScreen screen = Game.Play();
        screen.ship.energy = 100000;
        screen.levelPosition.z = screen.levelEnd;
        OctaBoss boss = (OctaBoss)screen.bosses.Single();
        // Short phases: each still ends at the boss's next action.
        foreach (Phase phase in boss.phases.Where(phase => phase.phaseEnergy < 100000))
        {
            phase.phaseEnergy = 5;
        }
        HashSet<int> phasesSeen = new HashSet<int>();
        for (int i = 0; i < 2000 && !screen.levelFinished; i++)
        {
            phasesSeen.Add(boss.currentPhase);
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
        Assert.Equal(new[] { 0, 1, 2, 3 }, phasesSeen.OrderBy(phase => phase));
        Assert.True(Game.Sounded("BossDie"));
        Assert.True(screen.tentacles.Count >= 3);

        Game.Frames(181);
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
        controller.voxelRender.AddVoxelMesh(Game.WriteVox(16, 16, 32, column), VoxelMeshName.Tree);
        GameplayScreen screen = Game.PlayFromTitle();
        VoxelRender render = screen.voxelRender;
        Assert.Equal(9, render.GetVoxel(5, 35, 72, Layer.Static));

        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.Equal(9, render.GetVoxel(5, 35, 72, Layer.Static));
            screen.shots.Add(new Shot(new Vector3(5, 14, 70), Vector3.forward, false));
            Game.Frames(2);
            Assert.Empty(screen.shots);
        }
        // It breaks from the hit upward, into debris.
        Assert.Equal(0, render.GetVoxel(5, 35, 72, Layer.Static));
        Assert.Equal(9, render.GetVoxel(5, 13, 72, Layer.Static));
    }
}
