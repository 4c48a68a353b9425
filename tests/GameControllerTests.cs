/*
 * Checks the controller's screen flow, labels, sounds and camera shake through the Game helpers,
 * which send Start, Update and OnGUI to the one camera object of the static scene. Each test
 * begins with Game.Start to put the title back. Game.labels keeps only the last frame's labels,
 * and Game.played keeps every sound since that Start as name, volume and pitch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameControllerTests
{
    [Fact]
    public void StartShowsTheTitleLoadingThenTheTitleWithItsLabels()
    {
        Game.Start();
        // Each frame then counts as 0.02 s, which the FPS label must show as 20.0 ms and 1 / 0.02
        // = 50 fps; the field is static, so it stays set for later tests.
        Time.unscaledDeltaTime = 0.02f;
        Game.Frames(2);
        Assert.Equal(GameState.Menu, Global.gameState);
        Assert.IsType<MenuScreen>(Game.controller.screen);
        Assert.Contains("Loading...", Game.labels);

        Game.WaitLoaded();
        // FPSDisplay moves 10% of the way to each frame's time.
        Game.Frames(100);
        // Easing 10% a frame leaves 0.9^100, about 0.00003, of the starting gap, far below the 0.1
        // ms the label shows.
        Assert.DoesNotContain("Loading...", Game.labels);
        Assert.Contains(Game.labels, label => label.StartsWith("Total Voxels: "));
        Assert.Contains("20.0 ms (50 fps)", Game.labels);
        Assert.True(Game.VertexCounts().Sum() > 0);
    }

    [Fact]
    public void InPlayTheLabelsShowTheShipsEnergyEasingUpgradeAndLevel()
    {
        Ship ship = Game.Play().ship;
        ship.upgradeEnergy = 25;
        ship.level = 1;
        // The displayed energy starts at 10 and moves 2 a frame toward the energy.
        Game.Frames(1);
        Assert.Contains("Energy: 12", Game.labels);
        Assert.Contains("Upgrade: 1", Game.labels);
        Assert.Contains("Level: 1", Game.labels);
        ship.energy = 11;
        Game.Frames(1);
        // From 12 a full step of 2 would give 10, so showing 11 means the easing stops at the
        // energy rather than passing it.
        Assert.Contains("Energy: 11", Game.labels);
    }

    [Fact]
    public void FireStartsGreenLandOnlyOnceItHasBeenReleased()
    {
        Game.Start();
        Game.Press(true);
        Game.WaitLoaded();
        Game.Frames(5);
        Assert.Equal(GameState.Menu, Global.gameState);
        Assert.Empty(Game.played);

        Game.Press(false);
        Game.Frames(1);
        Game.Press(true);
        Game.Frames(1);
        Assert.Equal(GameState.Gameplay, Global.gameState);
        Assert.Equal(("EnemyShot", 0.6f, 1f), Game.played.Single());
        Game.Frames(1);
        Assert.IsType<GreenLandScreen>(Game.controller.screen);
        Assert.True(Game.controller.screen.loading);
    }

    [Fact]
    public void SoundsReachTheAudioSourceAndTheLaserWaitsForItsLastOne()
    {
        GameController controller = Game.Start();
        controller.PlayClip(controller.BossDie, 0.5f, 1.4f);
        // This AudioSource records its pitch at the moment of playing, so 1.4 here shows that
        // PlayClip sets the pitch before it plays.
        Assert.Equal(("BossDie", 0.5f, 1.4f), Game.played.Last());

        for (int i = 0; i < 3; i++)
        {
            controller.PlayFastLaser();
        }
        Game.Frames(1);
        controller.PlayFastLaser();
        // Three calls in one frame and a fourth a frame later yield a single laser sound, because
        // each call waits while the last one still counts as playing.
        Assert.Equal(1, Game.played.Count(sound => sound.name == "FastLaserSound"));
        Game.Frames(6);
        controller.PlayFastLaser();
        Assert.Equal(2, Game.played.Count(sound => sound.name == "FastLaserSound"));
    }

    [Fact]
    public void AShakeMovesTheCameraAndDiesAway()
    {
        GameController controller = Game.Start();
        Vector3 rest = controller.transform.position;
        controller.addShake(48);
        Game.Frames(1);
        Assert.NotEqual(rest, controller.transform.position);
        Game.Frames(60);
        Assert.Equal(rest, controller.transform.position);
    }
}
