using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PathCreation;
using UnityEngine;

/// <summary>
/// The start of the program: Unity calls Start, Update and OnGUI on it. It sits on the camera,
/// owns the renderer, the paths and the sounds, and opens a new screen when Global.gameState
/// changes.
/// </summary>
public class GameController : MonoBehaviour
{
    public VoxelRender voxelRender;
    public PathCreator[] Pathes;
    public PathCreator[] bossPathes;
    public Screen screen;

    public AudioClip EnemyShot;
    public AudioClip Crunch;
    public AudioClip ShieldSound;
    public AudioClip DeadSound;
    public AudioClip PrizeSound;
    public AudioClip shootSound;
    public AudioClip BossDie;
    public AudioClip TentacleSound;
    public AudioClip FastLaserSound;
    public AudioClip CrushSound;

    AudioSource audioSource;
    Vector3 cameraPosition;
    float shake;
    int fastLaserDelay;

    void Start()
    {
        voxelRender = new VoxelRender(152, 256, 64, 1, Global.levelSize);
        foreach (VoxelMeshName meshName in Enum.GetValues(typeof(VoxelMeshName)))
        {
            voxelRender.AddVoxelMesh(meshName + ".vox", meshName);
        }
        voxelRender.LoadPaletteFromMesh(new VoxelMesh("Palette.vox"));
        LoadPathes();
        audioSource = GetComponent<AudioSource>();
        cameraPosition = transform.position;

        Global.gameState = GameState.Menu;
        OpenScreen();
    }

    /// <summary>
    /// Reads paths.txt: per line, enemy or boss, the position and scale that place the path, then
    /// its points.
    /// </summary>
    void LoadPathes()
    {
        List<PathCreator> enemyPathes = new List<PathCreator>();
        List<PathCreator> bossPathList = new List<PathCreator>();
        foreach (string line in File.ReadAllLines(Path.Combine(Global.datapath, "paths.txt")))
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            float[] n = new float[words.Length - 1];
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = float.Parse(words[i + 1], CultureInfo.InvariantCulture);
            }
            Vector3[] points = new Vector3[(n.Length - 4) / 3];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Vector3(n[4 + i * 3], n[5 + i * 3], n[6 + i * 3]);
            }
            PathCreator path = new PathCreator(new VertexPath(points, new Vector3(n[0], n[1], n[2]), n[3]));
            if (words[0] == "boss")
            {
                bossPathList.Add(path);
            }
            else
            {
                enemyPathes.Add(path);
            }
        }
        Pathes = enemyPathes.ToArray();
        bossPathes = bossPathList.ToArray();
    }

    void OpenScreen()
    {
        Global.preGameState = Global.gameState;
        switch (Global.gameState)
        {
            case GameState.Gameplay:
                screen = new GreenLandScreen();
                break;
            case GameState.IceLand:
                screen = new IceLandScreen();
                break;
            default:
                screen = new MenuScreen();
                break;
        }
        screen.Init(this);
    }

    void Update()
    {
        if (Global.gameState != Global.preGameState)
        {
            OpenScreen();
        }
        if (!screen.loading)
        {
            screen.Update();
            screen.Draw();
        }
        if (fastLaserDelay > 0)
        {
            fastLaserDelay--;
        }

        // The camera jitters around its rest position by an amount that dies away.
        transform.position = cameraPosition + new Vector3(UnityEngine.Random.Range(-shake, shake), UnityEngine.Random.Range(-shake, shake), 0);
        shake *= 0.9f;
        if (shake < 0.01f)
        {
            shake = 0;
        }
    }

    void OnGUI()
    {
        if (screen.loading)
        {
            GUI.Label(new Rect(10, 10, 200, 20), "Loading...");
            return;
        }
        GameplayScreen gameplay = screen as GameplayScreen;
        if (gameplay != null)
        {
            GUI.Label(new Rect(10, 10, 200, 20), "Energy: " + gameplay.ship.preEnergy);
            GUI.Label(new Rect(10, 30, 200, 20), "Upgrade: " + gameplay.ship.preUpgradeEnergy);
            GUI.Label(new Rect(10, 50, 200, 20), "Level: " + gameplay.ship.level);
        }
        GUI.Label(new Rect(10, 120, 300, 20), voxelRender.lastRenderStat);
    }

    public void PlayClip(AudioClip clip, float volume, float pitch)
    {
        audioSource.pitch = pitch;
        audioSource.PlayOneShot(clip, volume);
    }

    public void PlayTentacle()
    {
        PlayClip(TentacleSound, 1.0f, 1.0f);
    }

    public void PlayEnemyShot()
    {
        PlayClip(EnemyShot, 0.4f, 1.0f);
    }

    public void PlayCrushSound()
    {
        PlayClip(CrushSound, 1.0f, 1.0f);
    }

    /// <summary>
    /// Each laser enemy calls this every frame; it sounds only once the last one has had time to
    /// play.
    /// </summary>
    public void PlayFastLaser()
    {
        if (fastLaserDelay == 0)
        {
            PlayClip(FastLaserSound, 0.3f, 1.0f);
            fastLaserDelay = 6;
        }
    }

    public void addShake(int power)
    {
        if (shake < power * 0.004f)
        {
            shake = power * 0.004f;
        }
    }

    public void addMegaShake(int power)
    {
        if (shake < power * 0.01f)
        {
            shake = power * 0.01f;
        }
    }
}
