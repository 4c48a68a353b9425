/*
 * Spawns enemies, or a single tentacle, for one wave. Update counts down startTimeDelay only while
 * screen.currentWave matches wave, then spawns one every spawnInterval updates and lowers
 * enemiesCount, which it does not check itself. A null enemy selects tentacle mode, where
 * pathPosition is an offset from the level position.
 */
using System;
using UnityEngine;
using PathCreation;

public class EnemyGenerator
{
  int startTimeDelay;
  int spawnInterval = 8;
  int spawnCount;
  public int wave;
  public int enemiesCount = 8;
  Vector3 pathPosition = Vector3.zero;
  PathCreator path;
  bool randomX;
  Enemy enemy;
  Tentacle tentacle;
  int localCount;
  public EnemyGenerator(int wave, int startTimeDelay, int enemiesCount, int spawnInterval, PathCreation.PathCreator path, Vector3 pathPosition, Enemy enemy)
  {
    this.wave = wave;
    this.startTimeDelay = startTimeDelay;
    this.enemiesCount = enemiesCount;
    this.spawnInterval = spawnInterval;
    this.path = path;
    this.pathPosition = pathPosition;
    this.enemy = enemy;
  }

  public EnemyGenerator(int wave, int startTimeDelay, Vector3 position)
  {
    spawnCount = 0;
    // Interval 1 spawns the tentacle on the first update after the delay.
    spawnInterval = 1;
    enemiesCount = 1;
    this.startTimeDelay = startTimeDelay;
    this.wave = wave;
    this.pathPosition = position;
    this.enemy = null;
  }


  public EnemyGenerator(int wave, int startTimeDelay, int enemiesCount, int spawnInterval, PathCreation.PathCreator path, Vector3 pathPosition, Enemy enemy, bool randomX)
  {
    this.wave = wave;
    this.startTimeDelay = startTimeDelay;
    this.enemiesCount = enemiesCount;
    this.spawnInterval = spawnInterval;
    this.path = path;
    this.pathPosition = pathPosition;
    this.enemy = enemy;
    this.randomX = randomX;
  }

  void SpawnEnemy(GameplayScreen screen)
  {
    if (enemy != null)
    {
      // Counts spawns from 1; Enemy uses the count to stagger first shots.
      localCount++;
      if (!randomX)
      {
        screen.enemies.Add(new Enemy(pathPosition, this.enemy.enemyMesh, path, localCount));
      }
      else
      {
        // Spreads x by 12 × Range(−4.8, 4.8), up to ±57.6 units.
        screen.enemies.Add(new Enemy(pathPosition + Vector3.right * 12 * UnityEngine.Random.Range(-4.8f, 4.8f), this.enemy.enemyMesh, path, localCount));
      }
    }
    else
    {
      screen.tentacles.Add(new Tentacle(pathPosition + screen.levelPosition, 7));
      screen.gameController.PlayTentacle();
      screen.gameController.addShake(48);
    }
  }

  public void Update(GameplayScreen screen)
  {
    if (wave == screen.currentWave)
    {
      if (startTimeDelay == 0)
      {
        spawnCount++;
        // With interval 32, the first spawn comes on the 32nd update after the delay.
        if (spawnCount == spawnInterval)
        {
          spawnCount = 0;
          SpawnEnemy(screen);
          enemiesCount--;
        }
      }
      else
      {
        startTimeDelay--;
      }
    }
  }
}
