/*
 * Runs a boss as a script of phases, each with an energy pool and a list of actions that loops,
 * advancing one step per Update. The Boss builder methods act on the last phase and its last
 * action, so a script calls AddPhase before SetEnergy or AddAction, and AddAction before AddPath.
 * OctaBoss builds its script in InitBehaviour, which reads screen, so Init must run first. Update
 * dispatches the current action, actions hand over through NextAction, Hit drains the phase
 * energy, and the boss dies when the last phase is drained or the script runs past its end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using PathCreation;

/// <summary>
/// One scripted step: its type picks a branch in OctaBoss.Update, and path with pathRepeat are read
/// only by the actions that follow a path.
/// </summary>
public class Action
{
  public ActionType actionType;
  public PathCreator path;
  /// <summary>
  /// Number of full passes MoveByPath makes over path before the action ends; 1 unless AddPath sets
  /// it.
  /// </summary>
  public int pathRepeat = 1;
  public Action(ActionType actionType)
  {
    this.actionType = actionType;
  }
  public void AddPath(PathCreator path, int repeats)
  {
    this.path = path;
    this.pathRepeat = repeats;
  }

}

public class Phase
{
  public List<Action> actionsList = new List<Action>();

  /// <summary>
  /// Hits drain this in 5-point steps, and NextAction leaves the phase once it reaches 0, so the
  /// default 1000 takes 200 hits.
  /// </summary>
  public int phaseEnergy = 1000;
  public Phase()
  {

  }
  public void AddAction(Action action)
  {
    actionsList.Add(action);
  }

  public void AddPath(PathCreator path, int repeats)
  {
    // Attaches to the most recently added action; with an empty list the index is -1 and the
    // indexer throws.
    actionsList[actionsList.Count - 1].AddPath(path, repeats);
  }
}

public class Boss
{
  protected GameplayScreen screen;
  public int phase;
  public int pattern;
  public int currentPhase;
  public int currentAction;
  public int energy;
  public bool disabled;
  public float maxSpeed = 0.07f;
  public int shotDelay = 2;
  public int waitInterval = 30;
  /// <summary>
  /// Drawn and collision position: pathPosition plus worldPosition plus a sine bob of up to 2
  /// units.
  /// </summary>
  public Vector3 position;
  public Vector3 worldPosition;
  /// <summary>
  /// Last point sampled on the current path; SmallWait keeps hovering over it.
  /// </summary>
  public Vector3 pathPosition;
  /// <summary>
  /// Distance along the current action's path; NextAction resets it to 0 when it moves within a
  /// phase.
  /// </summary>
  public float distanceTravaled;
  /// <summary>
  /// Step per Update, eased toward maxSpeed or 0.01 by MoveByPath; it starts at 0, so the first
  /// move covers no distance.
  /// </summary>
  public float speed;
  public int shotCount;
  /// <summary>
  /// Passes finished on the current path, compared with pathRepeat.
  /// </summary>
  protected int pathCount;
  /// <summary>
  /// Update counter for SmallWait, compared with waitInterval.
  /// </summary>
  protected int localCount;
  
  /// <summary>
  /// Advanced by 0.25 per Update; it sets the phase of the bobbing and of the arm and ring
  /// animation.
  /// </summary>
  protected float sinCount;

  public List<Phase> phases = new List<Phase>();

  /// <summary>
  /// Set by Hit and cleared by the next Draw, so the hit mesh shows for one frame.
  /// </summary>
  protected bool hitted;
  
  public void AddPhase()
  {
    phases.Add(new Phase());
  }


  public void SpeedUp(float mult)
  {
    // Scales the boss-wide maxSpeed, so calling it while building a later phase also speeds up the
    // earlier phases.
    maxSpeed *= mult;
  }
  
  public void SetEnergy(int energy)
  {
    phases[phases.Count - 1].phaseEnergy = energy;
  }

  public void AddAction(ActionType actionType)
  {
    phases[phases.Count - 1].AddAction(new Action(actionType));
  }

  public void AddPath(PathCreator path, int repeats)
  {
    phases[phases.Count - 1].AddPath(path, repeats);
  }

  public void Init(GameplayScreen screen, int energy)
  {
    this.screen = screen;
    this.energy = energy;
  }

  public virtual void Draw()
  {

  }


  public virtual bool CheckCollision(Vector3 checkPosition, int radius)
  {
    return false;
  }

  public virtual void Hit(Shot shot)
  {

  }
  public virtual void InitBehaviour()
  {

  }

  public virtual void Update()
  {

  }

  public virtual void Init()
  {

  }
}

public class OctaBoss : Boss
{

  /// <summary>
  /// Phase 0 flies path 0 twice, then forces NextPhase. Phase 1 loops shooting, enemy spawning and
  /// waits until its 1000 energy is gone. Phase 2 raises tentacles, waits three times and forces
  /// NextPhase. Phase 3, with 800 energy, is the last, and draining it kills the boss. Phases 0 and
  /// 2 carry 100000 so that they end through NextPhase rather than through damage.
  /// </summary>
  public override void InitBehaviour()
  {
    this.shotDelay = 2;
    this.AddPhase();
    this.SetEnergy(100000);
    this.AddAction(ActionType.FlyByPath);
    this.AddPath(screen.gameController.bossPathes[0], 2);
    this.AddAction(ActionType.NextPhase);
    this.AddPhase();
    this.SetEnergy(1000);
    this.AddAction(ActionType.FlyByPathAndShoot4);
    this.AddPath(screen.gameController.bossPathes[1], 2);
    this.AddAction(ActionType.SmallWait);
    this.AddAction(ActionType.Attack01);
    this.AddPath(screen.gameController.bossPathes[2], 2);
    this.AddAction(ActionType.SmallWait);
    this.AddAction(ActionType.FlyByPathAndShoot4);
    this.AddPath(screen.gameController.bossPathes[3], 2);
    this.AddAction(ActionType.SmallWait);
    this.AddPhase();
    this.SetEnergy(100000);
    this.AddAction(ActionType.Attack02);
    this.AddAction(ActionType.SmallWait);
    this.AddAction(ActionType.SmallWait);
    this.AddAction(ActionType.SmallWait);
    this.AddAction(ActionType.NextPhase);
    this.AddPhase();
    this.SetEnergy(800);
    // Runs at build time, so maxSpeed becomes 0.07 × 1.2 = 0.084 for every phase, not only this
    // one.
    this.SpeedUp(1.2f);
    this.AddAction(ActionType.FlyByPathAndShoot4);
    this.AddPath(screen.gameController.bossPathes[1], 2);
    this.AddAction(ActionType.FlyByPathAndShoot4);
    this.AddPath(screen.gameController.bossPathes[3], 2);
    this.AddAction(ActionType.SmallWait);
  }

  /// <summary>
  /// Completes in a single Update: it spawns three tentacles at fixed offsets from the level
  /// position and advances at once.
  /// </summary>
  private void Attack02(Action activeAction)
  {
    Tentacle tentacle = new Tentacle(screen.levelPosition + new Vector3(16, -22, 24), 8);
    screen.tentacles.Add(tentacle);
    tentacle = new Tentacle(screen.levelPosition + new Vector3(136, -22, 24), 8);
    screen.tentacles.Add(tentacle);
    tentacle = new Tentacle(screen.levelPosition + new Vector3(76, -22, 224), 10);
    screen.tentacles.Add(tentacle);

    this.NextAction();

    screen.gameController.addShake(48);
    screen.gameController.PlayTentacle();
  }



  /// <summary>
  /// Follows the path like FlyByPath. Inside the window from 2·maxSpeed to length − 112·maxSpeed,
  /// it adds one enemy generator every shotDelay × 4 counted frames, which is every 8th frame with
  /// shotDelay 2. Range(1, 100) returns 1 to 99, so the 19 rolls from 81 to 99 give a
  /// StrongTinyEnemy. Each generator has no delay, one enemy and interval 32, so its enemy appears
  /// 32 updates later in the current wave.
  /// </summary>
  private void Attack01(Action activeAction)
  {
    this.MoveByPath(activeAction);
    if (this.distanceTravaled > 2 * maxSpeed && this.distanceTravaled < activeAction.path.path.length - 112 * maxSpeed)
    {
      this.shotCount++;
      if (this.shotCount % (this.shotDelay * 4) == 0)
      {

        if (UnityEngine.Random.Range(1, 100) > 80)
        {
          screen.generators.Add(
            new EnemyGenerator
            (
              screen.currentWave, 0, 1, 32,
              screen.gameController.Pathes[9],
              new Vector3(0, 0, -2),
              new Enemy(VoxelMeshName.StrongTinyEnemy),
              true
            )
          );
        }
        else
        {
          screen.generators.Add(
            new EnemyGenerator
            (
              screen.currentWave, 0, 1, 32,
              screen.gameController.Pathes[9],
              new Vector3(0, 0, -2),
              new Enemy(VoxelMeshName.TinyEnemy),
              true
            )
          );
        }
      }
    }
  }

  /// <summary>
  /// Draws four arms of five spheres, then two rings of eight spheres at radius 12 turning in
  /// opposite directions (the second at half speed), then the body mesh.
  /// </summary>
  public override void Draw()
  {
    float r = 12;
    float speed = 0.8f;
    byte color = 161;
    for (int x = 0; x < 4; x++)
    {
      float segmentOffset = 0;
      for (int i = 0; i < 5; i++)
      {
        // Cumulative arm reach is 11, 20, 27, 32 and 35 for i = 0 to 4, while the size 6 − i
        // shrinks from 6 to 2.
        segmentOffset += ((5 - i) * 2 + 1);
        // Multiplying degrees by 0.0174 approximates radians, so the arms point at 45, 135, 225
        // and 315 degrees.
        float angle = (x * 90 + 45) * 0.0174f;
        float dev = (0.0696f * i) * Mathf.Sin(sinCount + 45 * x * 0.0174f);
        Vector3 delta = new Vector3(
          segmentOffset * Mathf.Sin(angle + dev),
          -4 + 2 * Mathf.Sin(sinCount + i * 0.1f + x * 0.2f + position.z * 0.1f),
          segmentOffset * Mathf.Cos(angle + dev)
        );

        // % binds before -, so the byte is 98 − (8i mod 32): 98, 90, 82, 74, then 98 again at i =
        // 4.
        screen.gameController.voxelRender.DrawSphere(position + delta, 6 - i, (byte)(98 - 8 * i % 32), Layer.Dynamic);
      }
    }

    for (int i = 0; i < 8; i++)
    {

      float x = r * Mathf.Sin(sinCount * speed + i * 45 * 0.0174f);
      float z = r * Mathf.Cos(sinCount * speed + i * 45 * 0.0174f);
      float y = -1.5f + r / 2 * Mathf.Cos(sinCount * 0.5f * speed + i * 45 * 0.0174f);
      Vector3 tpos = new Vector3(position.x + x, position.y + y, position.z + z);
      screen.gameController.voxelRender.DrawSphere(tpos, 3, color, Layer.Dynamic);
    }

    for (int i = 0; i < 8; i++)
    {
      float x = r * Mathf.Sin(-sinCount * speed * 0.5f + i * 45 * 0.0174f);
      float z = r * Mathf.Cos(-sinCount * speed * 0.5f + i * 45 * 0.0174f);
      float y = -1.5f + r / 2 * Mathf.Cos(-sinCount * 0.25f * speed + i * 45 * 0.0174f);
      Vector3 tpos = new Vector3(position.x + x, position.y + y, position.z + z);
      screen.gameController.voxelRender.DrawSphere(tpos, 3, color, Layer.Dynamic);
    }

    if (!hitted)
    {
      screen.gameController.voxelRender.DrawMesh(VoxelMeshName.Boss01, position, Layer.Dynamic);
    }
    else
    {
      hitted = false;
      screen.gameController.voxelRender.DrawMesh(VoxelMeshName.Boss01, position, Layer.Dynamic, 132);
    }

  }

  private void NextPhase()
  {
    currentPhase++;
    currentAction = 0;
  }

  /// <summary>
  /// Energy is checked only at action boundaries, so a drained phase finishes its current action
  /// first, and that branch returns before distanceTravaled is reset. Otherwise the index wraps to
  /// 0 after the last action, which is what makes each phase loop.
  /// </summary>
  private void NextAction()
  {
    Phase phase = phases[currentPhase];
    if (phase.phaseEnergy <= 0)
    {
      NextPhase();
      return;
    }
    distanceTravaled = 0;
    if (currentAction < phase.actionsList.Count - 1)
    {
      currentAction++;
    }
    else
    {
      currentAction = 0;
    }
  }

  public override void Hit(Shot shot)
  {
    // At five per hit, phase 1's 1000 energy lasts 200 hits and the last phase's 800 lasts 160.
    phases[currentPhase].phaseEnergy -= 5;
    hitted = true;
    shot.disabled = true;

    for (int i = 0; i < 1; i++)
      screen.gameController.voxelRender.SpawnParticle(position, new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.1f, UnityEngine.Random.Range(-0.5f, 0.5f)), 241, UnityEngine.Random.Range(60, 120));
  }

  public override bool CheckCollision(Vector3 checkPosition, int radius)
  {
    // Sphere test with a body radius of 12; a radius-4 shot hits within 16 units of position.
    if (Vector3.Distance(position, checkPosition) < 12 + radius)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Replays Draw's arm geometry with ExplodeSphere, so the pieces break up where they were drawn,
  /// then explodes the body mesh.
  /// </summary>
  private void Die()
  {

    for (int x = 0; x < 4; x++)
    {
      float segmentOffset = 0;
      for (int i = 0; i < 5; i++)
      {
        segmentOffset += ((5 - i) * 2 + 1);
        float angle = (x * 90 + 45) * 0.0174f;
        float dev = (0.0696f * i) * Mathf.Sin(sinCount + 45 * x * 0.0174f);
        Vector3 delta = new Vector3(
          segmentOffset * Mathf.Sin(angle + dev),
          -4 + 2 * Mathf.Sin(sinCount + i * 0.1f + x * 0.2f + position.z * 0.1f),
          segmentOffset * Mathf.Cos(angle + dev)
        );

        screen.gameController.voxelRender.ExplodeSphere(position + delta, 6 - i, (byte)(98 - 8 * i % 32));
      }
    }

    screen.gameController.voxelRender.ExplodeMesh(position, VoxelMeshName.Boss01);

    screen.gameController.addMegaShake(128);
  }

  public override void Update()
  {
    // Reached when NextPhase runs past the last phase, for example through a NextPhase action.
    if (currentPhase >= phases.Count)
    {
      disabled = true;
      Die();
      return;
    }

    sinCount += 0.25f;
    Phase phase = phases[currentPhase];
    // Only the last phase kills the boss through damage; earlier phases are left through
    // NextAction or a NextPhase action.
    if (currentPhase == phases.Count - 1 && phase.phaseEnergy <= 0)
    {
      disabled = true;
      Die();
      screen.gameController.PlayClip(screen.gameController.BossDie, 1.0f, 1.4f);
      return;
    }
    Action action = phase.actionsList[currentAction];

    switch (action.actionType)
    {

      case ActionType.NextPhase:
        this.NextPhase();
        break;

      case ActionType.SmallWait:

        // Hovers over the last path point with the same bob as MoveByPath, and advances after
        // waitInterval (30) updates.
        position = pathPosition + worldPosition + Vector3.up * 2 * Mathf.Sin(sinCount);
        localCount++;
        if (localCount == waitInterval)
        {
          localCount = 0;
          this.NextAction();
        }
        break;
      case ActionType.FlyByPath:
        this.MoveByPath(action);
        break;
      case ActionType.FlyByPathAndShoot4:
        this.MoveByPath(action);
        Shot4(action, false);
        break;
      case ActionType.FlyByPathAndShoot4Fast:
        this.MoveByPath(action);
        Shot4(action, true);
        break;
      case ActionType.Attack01:
        this.Attack01(action);
        break;
      case ActionType.Attack02:
        this.Attack02(action);
        break;

    }
  }

  /// <summary>
  /// Fires four shots 8 units out along ±x and ±z at speed 0.6, inside a window 16·maxSpeed from
  /// each end of the path. The period is shotDelay / interval in integer division. With shotDelay 2
  /// that is every 2nd counted frame normally and every frame when fast. A shotDelay below interval
  /// makes the divisor 0, and the modulo throws.
  /// </summary>
  private void Shot4(Action activeAction, bool fast)
  {
    int interval = 1;
    if (fast)
    {
      interval = 2;
    }

    if (this.distanceTravaled > 16 * maxSpeed && this.distanceTravaled < activeAction.path.path.length - 16 * maxSpeed)
    {
      this.shotCount++;

      if (this.shotCount % (this.shotDelay / interval) == 0)
      {
        screen.gameController.addShake(16);
        screen.shots.Add(
          new Shot(position + Vector3.back * 8, Vector3.back * 0.6f, true)
        );
        screen.shots.Add(
          new Shot(position - Vector3.back * 8, -Vector3.back * 0.6f, true)
        );
        screen.shots.Add(
          new Shot(position + Vector3.left * 8, Vector3.left * 0.6f, true)
        );
        screen.shots.Add(
        new Shot(position + Vector3.right * 8, Vector3.right * 0.6f, true)
        );
        for (int i = 0; i < 8; i++)
          screen.gameController.voxelRender.SpawnParticle(position, new Vector3(UnityEngine.Random.Range(-4.2f, 4.2f), 0.1f, UnityEngine.Random.Range(-4.6f, 4.6f)), 77, UnityEngine.Random.Range(60, 120));
        screen.gameController.PlayEnemyShot();
      }
    }
  }

  /// <summary>
  /// Accelerates toward maxSpeed at the start and brakes toward 0.01 near the end of each pass,
  /// then moves to the next action once the path has been covered pathRepeat times.
  /// </summary>
  private void MoveByPath(Action activeAction)
  {
    // Samples before advancing, so position lags distanceTravaled by one step; Loop wraps any
    // overshoot.
    pathPosition = activeAction.path.path.GetPointAtDistance(this.distanceTravaled, EndOfPathInstruction.Loop);
    position = pathPosition + worldPosition + Vector3.up * 2 * Mathf.Sin(sinCount);
    this.distanceTravaled += this.speed;

    if (this.distanceTravaled < 16 * maxSpeed)
    {
      // Closes 10% of the gap per call; starting from 0 with maxSpeed 0.07, speed goes to 0.007,
      // then 0.0133.
      this.speed = Mathf.Lerp(this.speed, maxSpeed, 0.1f);
    }

    if (this.distanceTravaled > activeAction.path.path.length - 16 * maxSpeed)
    {
      // Near the end it closes 5% of the gap per call toward 0.01 rather than 0, so the end is
      // still reached.
      this.speed = Mathf.Lerp(this.speed, 0.01f, 0.05f);
    }

    if (this.distanceTravaled >= activeAction.path.path.length)
    {
      pathCount++;
      if (pathCount < activeAction.pathRepeat)
      {
        // The next pass starts again from the beginning of the path.
        distanceTravaled = 0;
      }
      else
      {
        // This value survives only when NextAction changes phase; otherwise NextAction sets
        // distanceTravaled back to 0.
        distanceTravaled = activeAction.path.path.length - this.speed;
        pathCount = 0;
        this.NextAction();
      }
    }
  }
}
