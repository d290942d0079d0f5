using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes that example/ builds, with its typed commands, from a fresh start in the lobby.
public class JobTests
{
    public JobTests()
    {
        // Saved values from an earlier test would change scores, death counts and toggles, so they
        // are cleared before the lobby is built.
        PlayerPrefs.DeleteAll();
        Host.Start();
        // A script added during a frame first starts in the next one, so one wait runs the lobby's
        // Start methods.
        Run("wait 1");
    }

    static void Run(params string[] lines)
    {
        foreach (var line in lines)
            Assert.Null(Host.Do(line));
    }

    /// <summary>
    /// The load bar gains 0.1 a frame up to 0.9, then the next frame loads the game, and the frame
    /// after that starts its scripts; 20 frames leave a margin.
    /// </summary>
    static void ToGame() => Run("press start", "wait 20");
    static bool Shows(string panel) => Host.panels.Any(p => p.name == panel && p.activeInHierarchy);
    static object Saved(string key) => PlayerPrefs.values[key];
    static T Find<T>() where T : Object => Object.FindObjectsOfType<T>()[0];
    static ObstacleDestroy[] Obstacles() => Object.FindObjectsOfType<ObstacleDestroy>().OrderBy(o => o.transform.position.z).ToArray();
    static float RunnerZ() => Host.ui.player.position.z;
    static void MoveRunnerTo(float z) => Host.ui.player.position = new Vector3(0, 0, z);

    [Fact]
    public void StartShowsTheLoadingBarThenOpensTheGame()
    {
        Run("press start", "wait 1");
        Assert.False(Shows("TapToStart"));
        Assert.True(Shows("Loading"));
        // After one frame the progress is 0.1, shown as a share of 0.9, about 0.111.
        Assert.Equal(0.1f / 0.9f, Find<Scene>().slider.value, 3);
        Run("wait 8");
        // Eight more frames bring the progress to 0.9, a full bar.
        Assert.Equal(1, Find<Scene>().slider.value);
        // The frame after a full bar loads scene 1.
        Run("wait 1");
        Assert.Equal(1, SceneManager.activeScene);
    }

    [Fact]
    public void MusicToggleIsSavedAndComesBackInTheGame()
    {
        Run("press music");
        var lobby = Find<SoundManager>();
        Assert.Equal("music-off", lobby.backGroundAudioImage.sprite.name);
        Assert.Equal(0, lobby.backGroundAudioSource01.volume);
        Assert.Equal(0, Saved("BackGroundAudio"));
        ToGame();
        var game = Find<SoundManager>();
        Assert.Equal(0, game.backGroundAudioSource02.volume);
        Run("press settings", "press music");
        Assert.Equal(1, game.backGroundAudioSource03.volume);
        Assert.Equal(1, Saved("BackGroundAudio"));
    }

    [Fact]
    public void EffectsToggleChangesOnlyTheIconInTheLobbyAndTheVolumeInTheGame()
    {
        Run("press effects");
        var lobby = Find<SoundManager>();
        Assert.Equal("effects-off", lobby.soundEffectAudioImage.sprite.name);
        // In the lobby the effects toggle changes the icon and the saved value but leaves the
        // volume at 1.
        Assert.Equal(1, lobby.soundEffectAudioSource.volume);
        Assert.Equal(0, Saved("SoundEffectAudio"));
        ToGame();
        Assert.Equal(0, Find<SoundManager>().soundEffectAudioSource.volume);
    }

    [Fact]
    public void CreditsOpenAndClose()
    {
        Run("press credits");
        Assert.True(Shows("Credits"));
        Run("press close-credits");
        Assert.False(Shows("Credits"));
    }

    [Fact]
    public void QuitPromptInTheLobby()
    {
        Run("escape");
        Assert.True(Shows("QuitPrompt"));
        Assert.False(Shows("Menu"));
        // The quit prompt pauses the game with a time scale of 0.
        Assert.Equal(0, Time.timeScale);
        Run("press no-quit");
        Assert.True(Shows("Menu"));
        Run("escape", "press quit");
        Assert.True(Application.quitRequested);
        Assert.False(PlayerPrefs.values.ContainsKey("bestScore"));
    }

    [Fact]
    public void QuitInTheGameSavesTheBestScore()
    {
        ToGame();
        MoveRunnerTo(100);
        Run("wait 1", "escape", "press quit");
        // Runner z 100 gives 30 as the saved best, matching the "30m" of the score test.
        Assert.Equal(30, Saved("bestScore"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RunnerSpeedsUpToMaxSpeed()
    {
        ToGame();
        float z = RunnerZ(), speed = Host.move.speed;
        Run("wait 1");
        // In one 1/60 s frame the runner moves speed/60 and the speed grows by 2/60.
        Assert.Equal(z + speed / 60, RunnerZ(), 3);
        Assert.Equal(speed + 2f / 60, Host.move.speed, 4);
        Run("wait 1200");
        // 1200 frames are 20 s, more than the 15 s needed from 10 to 40; the top bound allows one
        // frame's step past the cap.
        Assert.InRange(Host.move.speed, 40, 40 + 2f / 60);
    }

    [Fact]
    public void SwipeTurnsTheRing()
    {
        ToGame();
        Run("swipe 30");
        // One frame of swipe 30 turns the ring by -30 × 50 / 60 = -25 degrees.
        Assert.Equal(-30 * 50 / 60f, Host.move.obstacles.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void SensitivityIsSavedAndRestoredInANewGame()
    {
        ToGame();
        Run("press settings", "slide 0.37");
        Assert.Equal("37", Host.move.Sensitivity.text);
        // The scrollbar holds 0.37 while the saved value and the label use 37.
        Assert.Equal(37, (float)Saved("sensitivity"), 3);
        // The hit opens the revive panel, whose restart button reloads the scene; the wait runs
        // the new Start methods.
        Run("press close-settings", "hit", "press restart", "wait 1");
        Assert.Equal(0.37f, Host.move.scrollbar.value, 3);
        Assert.Equal("37", Host.move.Sensitivity.text);
    }

    [Fact]
    public void SettingsScreenStopsTheRunnerUntilClosed()
    {
        ToGame();
        Run("press settings");
        float z = RunnerZ();
        Run("wait 5");
        Assert.Equal(z, RunnerZ());
        Assert.False(Shows("SettingButton"));
        Run("escape", "escape", "press close-settings");
        Assert.True(Shows("SettingButton"));
        Assert.Equal(1, Time.timeScale);
        Run("wait 1");
        Assert.True(RunnerZ() > z);
    }

    [Fact]
    public void SpawnerKeepsSixAheadAndRefillsOnlyAfterTheCleanupCollider()
    {
        ToGame();
        // Six obstacles stand 20 apart, from 30 to 130.
        Assert.Equal(new float[] { 30, 50, 70, 90, 110, 130 }, Obstacles().Select(o => o.transform.position.z));
        // A hit removes no obstacle, so nothing is refilled.
        Run("hit", "wait 5");
        Assert.Equal(new float[] { 30, 50, 70, 90, 110, 130 }, Obstacles().Select(o => o.transform.position.z));
        // At z 40 only the obstacle at 30 is more than 5 behind; it reaches the cleanup collider
        // and one new obstacle appears at 150.
        MoveRunnerTo(40);
        Run("wait 2");
        Assert.Equal(new float[] { 50, 70, 90, 110, 130, 150 }, Obstacles().Select(o => o.transform.position.z));
    }

    [Fact]
    public void OnlyHardObstaclesSpawnFrom400m()
    {
        ToGame();
        Assert.All(Obstacles(), o => Assert.StartsWith("Easy", o.gameObject.name));
        MoveRunnerTo(1334);
        // Ninety frames give the spawner time to replace every obstacle near the runner.
        Run("wait 90");
        Assert.All(Obstacles(), o => Assert.StartsWith("Hard", o.gameObject.name));
    }

    [Fact]
    public void ScoreShowsTheDistanceAndBestFollowsItOnceReached()
    {
        PlayerPrefs.SetInt("bestScore", 20);
        ToGame();
        var score = Find<ScoreManager>();
        Assert.Equal("Best:20m", score.bestScoreTextUI.text);
        MoveRunnerTo(100);
        Run("wait 1");
        Assert.Equal("30m", score.scoreTextUI.text);
        Assert.Equal("Best:30m", score.bestScoreTextUI.text);
    }

    [Fact]
    public void HitKillsTheRunnerAndOffersARevive()
    {
        ToGame();
        Run("hit");
        float z = RunnerZ();
        Run("wait 5");
        Assert.Equal(z, RunnerZ());
        Assert.True(Shows("DeathEffect"));
        Assert.False(Host.ui.playerModel.activeSelf);
        Assert.Equal(1, Saved("playerDeathCount"));
        Assert.True(Shows("RevivePanel"));
    }

    [Theory]
    [InlineData(1000, 3)]
    [InlineData(1400, 4)]
    public void DeathsWeighMoreFurtherOn(float z, int count)
    {
        // The count starts at 1, so a hit at z 1000 adds 2 and one at z 1400 adds 3.
        PlayerPrefs.SetInt("playerDeathCount", 1);
        ToGame();
        MoveRunnerTo(z);
        Run("wait 90", "hit");
        Assert.Equal(count, Saved("playerDeathCount"));
    }

    [Fact]
    public void AtTheDeathLimitTheCountResetsAndTheVideoAdPlaysButRevivesNoOne()
    {
        PlayerPrefs.SetInt("playerDeathCount", 3);
        ToGame();
        // With the count at 3, the revive ad plays, then a second hit reaches the limit: the count
        // goes back to 0 and a plain video ad plays.
        Run("hit", "press revive", "wait 1", "hit");
        Assert.Equal(0, Saved("playerDeathCount"));
        Assert.Equal(new[] { "rewardedVideo", "video" }, Advertisement.played);
        Run("wait 1");
        Assert.False(Host.ui.playerModel.activeSelf);
        Assert.True(Shows("RestartPanel"));
    }

    [Fact]
    public void OfflineDeathShowsTheRestartPanelAndPlaysNoAd()
    {
        PlayerPrefs.SetInt("playerDeathCount", 4);
        ToGame();
        // With no network no ad is ready, so even at the limit the restart panel shows in place of
        // the revive panel.
        Run("net none", "hit", "wait 1");
        Assert.True(Shows("RestartPanel"));
        Assert.False(Shows("RevivePanel"));
        Assert.Equal(0, Saved("playerDeathCount"));
        Assert.Empty(Advertisement.played);
    }

    [Fact]
    public void FinishedRewardedAdRevivesFortyBack()
    {
        ToGame();
        Run("hit");
        float z = RunnerZ();
        Run("press revive", "wait 1");
        Assert.Equal(new[] { "rewardedVideo" }, Advertisement.played);
        // A revive puts the runner 40 back; the frame after it may already have moved it up to
        // half a unit on.
        Assert.InRange(RunnerZ(), z - 40, z - 39.5f);
        Assert.True(Host.ui.playerModel.activeSelf);
        Assert.False(Shows("RevivePanel"));
        Assert.False(Host.move.stop);
    }

    [Fact]
    public void SkippedRewardedAdLeavesTheDeathScreen()
    {
        ToGame();
        Run("ad skipped", "hit", "press revive", "wait 1");
        Assert.True(Shows("RevivePanel"));
        Assert.False(Host.ui.playerModel.activeSelf);
    }

    [Fact]
    public void ReviveIsOfferedOncePerSceneLoad()
    {
        ToGame();
        Run("hit", "press revive", "wait 1", "hit");
        Assert.True(Shows("RestartPanel"));
        Run("press restart", "wait 20", "hit");
        Assert.True(Shows("RevivePanel"));
    }

    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(50, 100, 50)]
    [InlineData(20, 100, 30)]
    public void RestartSavesTheBestScoreAndReloadsTheGame(int best, float z, int saved)
    {
        // A best of 0 means no saved key at all.
        if (best > 0)
            PlayerPrefs.SetInt("bestScore", best);
        ToGame();
        MoveRunnerTo(z);
        Run("wait 1", "hit");
        var old = Host.ui;
        Run("press restart");
        Assert.Equal(saved, Saved("bestScore"));
        Assert.NotSame(old, Host.ui);
    }

    [Theory]
    [InlineData("press settings", "Settings", "escape", 0)]
    [InlineData("press settings", "Settings", "press no-quit", 0)]
    [InlineData("hit", "RevivePanel", "escape", 1)]
    [InlineData("hit", "RevivePanel", "press no-quit", 1)]
    [InlineData("net none,hit", "RestartPanel", "escape", 1)]
    [InlineData("net none,hit", "RestartPanel", "press no-quit", 1)]
    public void EscapeHidesEachOverlayAndClosingThePromptBringsItBack(string setup, string overlay, string close, float timeScale)
    {
        ToGame();
        // The setup may hold several commands separated by commas.
        Run(setup.Split(','));
        Run("escape");
        Assert.False(Shows(overlay));
        Assert.True(Shows("QuitPrompt"));
        Run(close);
        Assert.True(Shows(overlay));
        Assert.False(Shows("SettingButton"));
        // The game stays paused when the settings panel comes back, but runs at full time scale
        // behind a death panel.
        Assert.Equal(timeScale, Time.timeScale);
    }
}
