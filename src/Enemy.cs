/*
 * Models one enemy that follows a path. Update moves it along a PathCreator path offset by
 * localDelta from the level position, steers some types toward the ship, cuts terrain voxels when
 * it flies low, fires shots and explodes once its energy runs out. Draw renders the mesh with four
 * orbiting spheres and, for laser enemies, a beam that carves voxels under it. The one-argument
 * constructor only records a mesh. EnemyGenerator reads that mesh and builds real enemies through
 * the four-argument constructor, whose switch sets the energy, orbit and weapon for each mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathCreation;

public class Enemy
{
  public Vector3 position;
  Vector3 localDelta;
  float speed = 0.07f;
  /// <summary>
  /// Animation phase, advanced by 0.25 per Draw rather than per Update; Explode reuses it to place
  /// particles.
  /// </summary>
  float localCount;


  public int energy = 10;
  public VoxelMeshName enemyMesh;
  PathCreator path;
  Vector3 levelPosition;
  float distanceTravaled;
  bool isShoter;
  public bool isLazer;
  bool isFollow;

  /// <summary>
  /// Updates left before the next shot; Update counts it down.
  /// </summary>
  int shotDelay;
  /// <summary>
  /// Nonzero after a crunch until the enemy leaves the 4–12 height band.
  /// </summary>
  int crunchDelay;

  public Vector3 targetPosition;
  public bool disabled;
  public bool hitted;

  public float orbitRadius = 5;
  float orbitSpeed = 1;
  byte orbitColor = 133;
  int shotWaveInterval = 16;

  Vector3 shotVelocity = Vector3.back * 0.6f;

  public Enemy(VoxelMeshName enemyMesh)
  {
    this.enemyMesh = enemyMesh;
  }

  public Enemy(Vector3 levelDelta, VoxelMeshName enemyMesh, PathCreation.PathCreator path, int localCount)
  {
    // Staggers the first shot by spawn order: localCount 1 waits 22 updates and 3 waits 18, while
    // from 12 upward the value is 0 or less and the enemy fires at once.
    this.shotDelay = 24 - localCount * 2;
    this.path = path;
    this.enemyMesh = enemyMesh;
    this.localDelta = levelDelta;

    switch (enemyMesh)
    {
      case VoxelMeshName.StrongTinyEnemy:
        orbitRadius = 7;
        orbitSpeed = -1.25f;
        energy = 25;
        break;
      case VoxelMeshName.TinyShotEnemy:
        isShoter = true;
        shotWaveInterval = 16;
        orbitSpeed = -1.2f;
        energy = 15;
        orbitColor = 140;
        break;

      case VoxelMeshName.TinySnowEnemy:
        orbitSpeed = -1.2f;
        energy = 15;
        orbitColor = 76;
        isFollow = true;
        break;
      case VoxelMeshName.SuperShotEnemy:
        isShoter = true;
        shotWaveInterval = 4;
        orbitSpeed = 1.3f;
        energy = 15;
        orbitColor = 140;
        // A SuperShotEnemy placed higher than 14 becomes a laser enemy that fires no shots.
        if (levelDelta.y > 14)
        {
          shotVelocity = Vector3.down * 0.4f;
          isShoter = false;
          isLazer = true;
        }
        break;
    }
  }
  public void Hit(Shot shot)
  {
    // At five per hit, the default energy of 10 takes 2 hits and StrongTinyEnemy's 25 takes 5.
    energy -= 5;
    hitted = true;
    shot.disabled = true;
  }

  public void Kill(VoxelRender voxelRender)
  {
    energy = 0;
    disabled = true;
    Explode(voxelRender);
  }


  public virtual void Draw(VoxelRender voxelRender)
  {
    if (!this.hitted)
      voxelRender.DrawMesh(this.enemyMesh, this.position, Layer.Dynamic);
    else
    {
      voxelRender.DrawMesh(this.enemyMesh, this.position, Layer.Dynamic, 133);
      hitted = false;
    }
    // Draw drives the orbit animation, so the spheres move only while the enemy is drawn.
    localCount += 0.25f;
    for (int i = 0; i < 4; i++)
    {

      // Four spheres 90 degrees apart; a negative orbitSpeed turns them the other way.
      float x = orbitRadius * Mathf.Sin(localCount * orbitSpeed + i * 90 * 0.0174f);
      float z = orbitRadius * Mathf.Cos(localCount * orbitSpeed + i * 90 * 0.0174f);
      float y = -1.5f + orbitRadius / 2 * Mathf.Cos(localCount * 0.5f * orbitSpeed + i * 90 * 0.0174f);
      Vector3 orbitPosition = new Vector3(position.x + x, position.y + y, position.z + z);
      voxelRender.DrawSphere(orbitPosition, 2, this.orbitColor, Layer.Dynamic);
    }

    // Toggles between 1 and −1 on each Draw, so the value passed to DrawLine alternates between
    // 124 and 140.
    flip *= -1;
    if (isLazer)
    {
      // The beam end circles 2 units around a point at height 3 under the enemy's x and z.
      targetPosition = new Vector3(position.x + 2 * Mathf.Sin(localCount), 3, position.z + 2 * Mathf.Cos(localCount));
      voxelRender.DrawLine(position, targetPosition, (byte)(132 + 8 * flip), Layer.Dynamic);
      List<Voxel> voxels = voxelRender.CutGetVoxels(targetPosition, 3);
      if (voxels.Count > 0)
        for (int i = 0; i < voxels.Count; i += 8)
        {
          // Every 8th cut voxel becomes debris thrown upward.
          voxelRender.SpawnDebris(
            voxels[i].position,
            new Vector3(UnityEngine.Random.Range(-2, 2) * 0.1f, 0.6f, UnityEngine.Random.Range(-2, 2) * 0.1f),
            voxels[i].color
            );

        }

      voxelRender.DrawSphere(targetPosition, 3, 0, Layer.Static);

      // After drawing, the public targetPosition is left at height 14.
      targetPosition.y = 14;

    }
  }


  int flip = 1;

  /// <summary>
  /// Explodes the mesh, then throws 16 particles in all, four from each orbit sphere, outward along
  /// ±x and ±z at speeds scaled by orbitRadius.
  /// </summary>
  public virtual void Explode(VoxelRender voxelRender)
  {
    voxelRender.ExplodeMesh(position, enemyMesh, orbitRadius);

    for (int i = 0; i < 4; i++)
    {
      float x = orbitRadius * Mathf.Sin(localCount * orbitSpeed + i * 90 * 0.0174f);
      float z = orbitRadius * Mathf.Cos(localCount * orbitSpeed + i * 90 * 0.0174f);
      float y = -1.5f + orbitRadius / 2 * Mathf.Cos(localCount * 0.5f * orbitSpeed + i * 90 * 0.0174f);
      Vector3 orbitPosition = new Vector3(position.x + x, position.y + y, position.z + z);

      voxelRender.SpawnParticle(
                              orbitPosition + Vector3.left,
                              new Vector3(UnityEngine.Random.Range(0.1f, 0.2f) * orbitRadius, UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(-0.1f, 0.1f)),
                              240
                                );
      voxelRender.SpawnParticle(
                              orbitPosition + Vector3.right,
                              new Vector3(UnityEngine.Random.Range(-0.1f, -0.2f) * orbitRadius, UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(-0.1f, 0.1f)),
                              240
                                );
      voxelRender.SpawnParticle(
                              orbitPosition + Vector3.forward,
                              new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(0.1f, 0.2f) * orbitRadius),
                              240
                                );
      voxelRender.SpawnParticle(
                              orbitPosition + Vector3.back,
                              new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(-0.1f, -0.2f) * orbitRadius),
                              240
                                );
    }
  }

  void DropPrize(GameplayScreen screen)
  {
    // Range(1, 15) gives 1 to 14: energy 2/14 (only when the ship is damaged), shield 1/14
    // and upgrade otherwise.
    switch (UnityEngine.Random.Range(1, 15))
    {
      case 3:
        if (screen.ship.energy < screen.ship.maxEnergy)
          screen.prizes.Add(new Prize(new Vector3(this.position.x, 14, this.position.z), PrizeType.Energy, VoxelMeshName.PrizeEnergy));
        break;
      case 13:
        if (screen.ship.energy < screen.ship.maxEnergy)
          screen.prizes.Add(new Prize(new Vector3(this.position.x, 14, this.position.z), PrizeType.Energy, VoxelMeshName.PrizeEnergy));
        break;
      case 4:
        screen.prizes.Add(new Prize(new Vector3(this.position.x, 14, this.position.z), PrizeType.Shield, VoxelMeshName.PrizeShield));
        break;

      default:
        screen.prizes.Add(new Prize(new Vector3(this.position.x, 14, this.position.z), PrizeType.Upgrade, VoxelMeshName.China));
        break;
    }
  }

  public virtual void Update(Vector3 levelPosition, GameplayScreen screen)
  {
    // Advances by 0.07 before sampling; Loop wraps the sample, and the length check below disables
    // the enemy at the end.
    distanceTravaled += this.speed;
    Vector3 curPos = path.path.GetPointAtDistance(this.distanceTravaled, EndOfPathInstruction.Loop);
    position = levelPosition + curPos + localDelta;
    // Within 224 units ahead of the level position, the enemy shifts by 2.5% of its x gap to the
    // ship per update, capped at 0.6: a gap of 40 gives 1.0, clamped to 0.6.
    if (isFollow && position.z < levelPosition.z + 224)
    {
      var dx = (screen.ship.position.x - position.x) * 0.025f;
      dx = Mathf.Clamp(dx, -0.6f, 0.6f);
      localDelta.x += dx;
    }

    if (distanceTravaled >= path.path.length)
    {
      disabled = true;
    }

    if (energy <= 0)
    {
      Explode(screen.gameController.voxelRender);
      screen.gameController.addShake(24);
      disabled = true;
      // Among the constructor's cases only StrongTinyEnemy sets orbitRadius above 6, so it alone
      // can drop a prize.
      if (orbitRadius > 6)
        DropPrize(screen);
    }
    // Voxels are cut on every update in this band, but crunchDelay is cleared only on leaving it,
    // so the sound and particles fire once per entry.
    if (position.y < 12 && position.y > 4)
    {
      // The (int) cast truncates, so radius 5 cuts 7 and radius 7 cuts 9.
      List<Voxel> voxels = screen.gameController.voxelRender.CutGetVoxels(position, (int)orbitRadius + 2);
      if (voxels.Count > 0 && this.crunchDelay == 0 && position.y > orbitRadius)
      {
        screen.gameController.PlayClip(screen.gameController.Crunch, 0.5f, 1.7f);
        crunchDelay = 20;
        for (int i = 0; i < voxels.Count; i += 4)
        {
          screen.gameController.voxelRender.SpawnParticle(
                                voxels[i].position,
                                new Vector3(UnityEngine.Random.Range(-5, 5) * 0.1f, UnityEngine.Random.Range(5, 10) * 0.1f, UnityEngine.Random.Range(-5, 5) * 0.1f),

                                voxels[i].color
                                  );
        }

      }

    }
    else
    {
      crunchDelay = 0;
    }
    if (isLazer)
    {
      screen.gameController.PlayFastLaser();
    }


    // The shot fires when shotDelay reaches 0, then the countdown restarts at shotWaveInterval.
    // The period is therefore interval + 1 updates: 17 for TinyShotEnemy and 5 for SuperShotEnemy.
    if (isShoter)
    {
      if (shotDelay > 0)
      {
        shotDelay--;
      }
      else
      {

        // Spawned orbitRadius units in front along −z, moving with shotVelocity.
        screen.shots.Add(
        new Shot(
          this.position + Vector3.back * orbitRadius,
          shotVelocity,
          true
          )
        );
        screen.gameController.voxelRender.SpawnParticle(position + Vector3.left, new Vector3(UnityEngine.Random.Range(0.1f, 0.2f) * orbitRadius, 0.1f, UnityEngine.Random.Range(-0.1f, 0.1f)), 77, UnityEngine.Random.Range(60, 120));
        screen.gameController.voxelRender.SpawnParticle(position + Vector3.right, new Vector3(UnityEngine.Random.Range(-0.1f, -0.2f) * orbitRadius, 0.1f, UnityEngine.Random.Range(-0.1f, 0.1f)), 77, UnityEngine.Random.Range(60, 120));
        shotDelay = this.shotWaveInterval;
        screen.gameController.PlayEnemyShot();
      }
    }
  }

}
