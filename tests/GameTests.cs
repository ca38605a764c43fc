/*
 * Plays the game scene through World.game, Engine frames and Program click commands, then checks
 * GameManager's clock, score, layout, pausing, dinosaur switching, enemy spawning, camera and
 * timed video ads. Each test starts its own game, and printed lines are read back from World.log.
 * The offline test stops the shared World.server and starts it again in a finally block, so the
 * tests after it still reach the web.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Counts Advertisement.Show calls for the placement "video", since each call prints "Unity
    /// Ads: video " + placementId + " shown" once.
    /// </summary>
    static int videos() => Regex.Matches(World.log.ToString(), "Unity Ads: video video shown").Count;

    /// <summary>
    /// Float rounding in rotated offsets means positions are compared within a distance of 0.01,
    /// not exactly.
    /// </summary>
    static void near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

    [Fact]
    public void ARoundRunsTheClockScoreBannerPauseAndVideoAds()
    {
        GameManager gameManager = World.game();
        Assert.False(gameManager.IsPlaying());
        // The game opens paused, after an interstitial, and is playing one frame later.
        Assert.Contains("AdMob: interstitial shown", World.log.ToString());
        Engine.frame();
        Assert.True(gameManager.IsPlaying());
        Assert.Equal(720 - 50, World.find("topStuffs").transform.position.y);

        gameManager.addScore(5);
        gameManager.addScore(2);
        Engine.run(1.5f);
        Assert.Equal("00:02", gameManager.textTimeLeft.text);
        Assert.Equal("Score : 7", gameManager.textScore.text);
        Input.buttonUp = "Fire1";
        Input.mousePosition = new Vector3(3, 4, 0);
        Assert.True(gameManager.Clicked());
        Assert.Equal(new Vector2(3, 4), gameManager.GetCurrentPosition());
        // An offset of 10 lowers the score text from 720 - 50 - 40 = 630 to 620, and btnDino3Sel
        // from 60 to 50.
        gameManager.setBgTop(10);
        Assert.Equal(720 - 50 - 40 - 10, gameManager.textScore.transform.position.y);
        Assert.Equal(60 - 10, World.find("btnDino3Sel").transform.position.y);

        Program.command("click Pause");
        Assert.False(gameManager.IsPlaying());
        Assert.Null(GameObject.Find("Pause"));
        Engine.run(2);
        // Two paused seconds leave the clock at 00:02.
        Assert.Equal("00:02", gameManager.textTimeLeft.text);
        Program.command("click play");
        Assert.True(gameManager.IsPlaying());
        Assert.NotNull(GameObject.Find("Pause"));

        // The first video comes within the 0.2 seconds after 27.4 more seconds of play, and the
        // second only in the last second of the next 60, so videos are spaced by play time.
        Engine.run(27.4f);
        Assert.Equal(0, videos());
        Engine.run(0.2f);
        Assert.Equal(1, videos());
        Engine.frame();
        Assert.True(gameManager.IsPlaying());
        Engine.run(59);
        Assert.Equal(1, videos());
        Engine.run(1);
        Assert.Equal(2, videos());
    }

    [Fact]
    public void OfflineNoVideoAdIsTimed()
    {
        // Other tests share the server, so finally restarts it even when an assertion fails.
        World.server.stop();
        try
        {
            GameManager gameManager = World.game();
            Assert.False(gameManager.IsConnected());
            Assert.False(World.find("WebDBHelper").GetComponent<InternetChecker>().isInternetAvailable());
            Engine.run(31);
            Assert.Equal(0, videos());
            Assert.True(gameManager.IsPlaying());
        }
        finally
        {
            World.server.start();
        }
        // The same components report a connection once the server answers again, so their check
        // follows the server's current state.
        Assert.True(World.find("WebDBHelper").GetComponent<InternetChecker>().isInternetAvailable());
        Assert.True(Object.FindObjectOfType<GameManager>().IsConnected());
    }

    [Fact]
    public void SwitchingTheDinosaurMovesPlayerCameraAndSelectedButton()
    {
        GameManager gameManager = World.game();
        GameObject ovi = World.find("ovi"), rap = World.find("rap");
        Assert.True(ovi.GetComponent<ovi_cs>().isPlayer);

        // Clicking btnDino3 hands the Player tag, player flag, position and camera target to rap,
        // and shows only btnDino3Sel; alpha is capped at 1 before comparing.
        Program.command("click btnDino3");
        Assert.Equal("Dino1", ovi.tag);
        Assert.False(ovi.GetComponent<ovi_cs>().isPlayer);
        Assert.Equal("Player", rap.tag);
        Assert.True(rap.GetComponent<rap_cs>().isPlayer);
        Assert.Equal(rap.transform.position, gameManager.getPlayerPosition());
        Assert.Same(rap.transform, World.find("Main Camera").GetComponent<cam_cs>().target);
        Assert.Equal(new[] { 0f, 0f, 1f, 0f }, Enumerable.Range(1, 4).Select(i => System.Math.Min(1, World.find("btnDino" + i + "Sel").GetComponent<Image>().color.a)));

        // A dinosaur that stops being the player gets back the tag "Dino" plus its button number.
        Program.command("click btnDino1");
        Assert.Equal("Dino3", rap.tag);
        Assert.False(rap.GetComponent<rap_cs>().isPlayer);
        Assert.Equal("Player", ovi.tag);
    }

    [Fact]
    public void EnemiesSpawnWhilePlayingUpToFiftyWithTheirSpawnPointsHeading()
    {
        GameManager gameManager = World.game();
        EnemyManager enemyManager = Object.FindObjectOfType<EnemyManager>();
        // One enemy appears on the first frame, and a paused second adds none.
        Engine.frame();
        Program.command("click Pause");
        Engine.run(1);
        Assert.Equal(1, enemyManager.GetEnemyCnt());

        Program.command("click play");
        Engine.run(2);
        Assert.Equal(50, enemyManager.GetEnemyCnt());
        // Every enemy stands at height 100 with no roll; its x equals its yaw of 0, 90 or 225,
        // which ties each enemy to the heading of the spawn point it came from.
        GameObject[] enemies = Engine.objects.Where(o => o.name == "Enemy(Clone)").ToArray();
        Assert.Equal(50, enemies.Length);
        foreach (GameObject enemy in enemies)
        {
            Vector3 angles = enemy.transform.eulerAngles;
            Assert.Equal(100, enemy.transform.position.y);
            Assert.Contains(System.Math.Round(angles.y), new[] { 0.0, 90, 225 });
            Assert.Equal(enemy.transform.position.x, (float)System.Math.Round(angles.y));
            Assert.Equal(0, angles.z, 3);
        }

        // subEnemyCnt lowers the count without removing an object, so the next frame refills it to
        // 50 and 51 clones exist.
        gameManager.subEnemyCnt();
        Assert.Equal(49, enemyManager.GetEnemyCnt());
        Engine.frame();
        Assert.Equal(50, enemyManager.GetEnemyCnt());
        Assert.Equal(51, Engine.objects.Count(o => o.name == "Enemy(Clone)"));
    }

    [Fact]
    public void TheCameraFollowsBehindThePlayerAndTogglesToTheFartherView()
    {
        World.game();
        Transform player = World.find("ovi").transform;
        Transform camera = World.find("Main Camera").transform;
        // With the player at yaw 90, one frame turns the camera only to yaw 4 to 5; after 5
        // seconds it sits at pitch 15 behind the player, offset (0, 5, -9).
        player.rotation = Quaternion.Euler(0, 90, 0);
        Engine.frame();
        Assert.InRange(camera.eulerAngles.y, 4, 5);
        Engine.run(5);
        near(Quaternion.Euler(15, 90, 0) * new Vector3(0, 5, -9) + player.position, camera.position);

        // The farther view (pitch 30, yaw 120, offset (0, 5, -27)) and the way back are each
        // reached in a single frame.
        Program.command("click btnCamera");
        Engine.frame();
        near(Quaternion.Euler(30, 120, 0) * new Vector3(0, 5, -27) + player.position, camera.position);
        near(new Vector3(30, 120, 0), camera.eulerAngles);
        Program.command("click btnCamera");
        Engine.frame();
        near(Quaternion.Euler(15, 90, 0) * new Vector3(0, 5, -9) + player.position, camera.position);

        // A player pitch of 10 adds to the camera's 15, giving 25.
        player.rotation = Quaternion.Euler(10, 90, 0);
        Engine.frame();
        near(Quaternion.Euler(25, 90, 0) * new Vector3(0, 5, -9) + player.position, camera.position);
    }
}
