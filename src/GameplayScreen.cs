using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage: the level scrolls toward levelEnd while the generators send their waves, and the boss
/// fights at the end. Stages fill in InitWaves and GenerateLevel.
/// </summary>
public class GameplayScreen : Screen
{
    public int levelEnd;
    public List<EnemyGenerator> generators = new List<EnemyGenerator>();
    public List<Enemy> enemies = new List<Enemy>();
    public List<Tentacle> tentacles = new List<Tentacle>();
    public List<Boss> bosses = new List<Boss>();
    public List<Shot> shots = new List<Shot>();
    public List<Prize> prizes = new List<Prize>();
    public Ship ship;
    public int currentWave;
    public bool levelFinished;

    /// <summary>
    /// Frames since the ship died or the level finished; the next screen opens at 180.
    /// </summary>
    int endCount;

    public override void Load()
    {
        // The scenery and the boss derive from levelEnd, which InitWaves sets.
        InitWaves();
        GenerateLevel();
        ship = new Ship(new Vector3(76, 14, 32), new VoxelMesh("Ship.vox"), this);
        loading = false;
    }

    public virtual void InitWaves() { }
    public virtual void GenerateLevel() { }
    public virtual void DoSpecialUpdate() { }

    public override void Update()
    {
        // The scroll stays well below the shots' forward speed of 1.
        levelPosition.z += 0.5f;
        if (levelPosition.z > levelEnd)
        {
            levelPosition.z = levelEnd;
        }
        voxelRender.SetViewportPosition(levelPosition);

        ship.Update(levelPosition, shots, this);

        UpdateGenerators();
        UpdateEnemies();
        UpdateTentacles();
        UpdateBosses();
        UpdateShots();
        UpdatePrizes();
        DoSpecialUpdate();

        if (ship.isDead || levelFinished)
        {
            endCount++;
            // GreenLand (Gameplay) leads to IceLand, IceLand to the title; a dead ship to the title.
            if (endCount == 180)
            {
                if (ship.isDead || Global.gameState == GameState.IceLand)
                    Global.gameState = GameState.Menu;
                else
                    Global.gameState = GameState.IceLand;
            }
        }

        voxelRender.WaitGeometry();
    }

    void UpdateGenerators()
    {
        for (int i = 0; i < generators.Count; i++)
        {
            generators[i].Update(this);
        }
        // EnemyGenerator leaves the count check to the screen.
        generators.RemoveAll(generator => generator.enemiesCount <= 0);

        // Each wave restarts its triggers, so the next one starts when this one is over. With no
        // later wave it stays, so that the boss's generators in currentWave still run.
        if (enemies.Count == 0 && generators.Count > 0 && generators.TrueForAll(generator => generator.wave > currentWave))
        {
            currentWave++;
        }
    }

    void UpdateEnemies()
    {
        foreach (Enemy enemy in enemies)
        {
            enemy.Update(levelPosition, this);
            if (enemy.disabled)
            {
                continue;
            }
            foreach (Shot shot in shots)
            {
                if (!shot.isEnemy && !shot.disabled && Vector3.Distance(shot.position, enemy.position) < enemy.orbitRadius)
                {
                    enemy.Hit(shot);
                }
            }
            if (ShipCanBeHit() && Vector3.Distance(enemy.position, ship.realPosition) < enemy.orbitRadius + 4)
            {
                enemy.Kill(voxelRender);
                BodyHit(10, enemy.position);
            }
            if (enemy.isLazer && ShipCanBeHit() && Vector3.Distance(enemy.targetPosition, ship.realPosition) < 4)
            {
                ship.Hit(5);
                ship.count = 30;
            }
        }
        enemies.RemoveAll(enemy => enemy.disabled);
    }

    void UpdateTentacles()
    {
        foreach (Tentacle tentacle in tentacles)
        {
            tentacle.Update(voxelRender);
            foreach (Shot shot in shots)
            {
                if (!shot.isEnemy && !shot.disabled && tentacle.CheckCollision(shot.position, 1))
                {
                    shot.disabled = true;
                }
            }
            if (ShipCanBeHit() && tentacle.CheckCollision(ship.realPosition, 4))
            {
                BodyHit(10, tentacle.position);
            }
        }
        tentacles.RemoveAll(tentacle => tentacle.position.z < levelPosition.z - 32);
    }

    void UpdateBosses()
    {
        if (levelPosition.z < levelEnd)
        {
            return;
        }
        foreach (Boss boss in bosses)
        {
            boss.Update();
            if (boss.disabled)
            {
                continue;
            }
            foreach (Shot shot in shots)
            {
                if (!shot.isEnemy && !shot.disabled && boss.CheckCollision(shot.position, 1))
                {
                    boss.Hit(shot);
                }
            }
            if (ShipCanBeHit() && boss.CheckCollision(ship.realPosition, 4))
            {
                BodyHit(20, boss.position);
            }
        }
        bosses.RemoveAll(boss => boss.disabled);
        if (bosses.Count == 0)
        {
            levelFinished = true;
        }
    }

    void UpdateShots()
    {
        foreach (Shot shot in shots)
        {
            shot.Update(levelPosition);
            if (shot.isEnemy)
            {
                if (ShipCanBeHit() && Vector3.Distance(shot.position, ship.realPosition) < 4)
                {
                    ship.Hit(shot);
                    ship.count = 30;
                }
            }
            else if (voxelRender.GetVoxel(shot.position, Layer.Static) > 0)
            {
                voxelRender.CrushSphere(shot.position, 3);
                shot.disabled = true;
            }
        }
        shots.RemoveAll(shot => shot.disabled);
    }

    void UpdatePrizes()
    {
        for (int i = 0; i < prizes.Count; i++)
        {
            Prize prize = prizes[i];
            if (!ship.isDead && Vector3.Distance(prize.position, ship.realPosition) < 8)
            {
                ship.GetPrize(prize.prizeType);
                gameController.PlayClip(gameController.PrizeSound, 0.6f, 1.0f);
                prizes.RemoveAt(i--);
            }
            else if (prize.position.z < levelPosition.z)
            {
                prizes.RemoveAt(i--);
            }
        }
    }

    bool ShipCanBeHit()
    {
        return !ship.isDead && !ship.isImmunity();
    }

    /// <summary>
    /// An enemy, tentacle or boss hit pushes the ship away and takes its steering while count is
    /// 40 or more; a shot hit (count below 40) only makes it blink.
    /// </summary>
    void BodyHit(int power, Vector3 hitPosition)
    {
        ship.Hit(power);
        ship.VelocityHit(hitPosition);
        ship.count = 60;
    }

    public override void Draw()
    {
        voxelRender.BeginDraw();
        ship.Draw(levelPosition);
        foreach (Enemy enemy in enemies)
        {
            enemy.Draw(voxelRender);
        }
        foreach (Tentacle tentacle in tentacles)
        {
            tentacle.Draw(voxelRender);
        }
        if (levelPosition.z >= levelEnd)
        {
            foreach (Boss boss in bosses)
            {
                boss.Draw();
            }
        }
        foreach (Shot shot in shots)
        {
            shot.Draw(voxelRender);
        }
        foreach (Prize prize in prizes)
        {
            voxelRender.DrawMesh(prize.meshName, prize.position, Layer.Dynamic);
        }
        voxelRender.EndDraw();
    }
}
