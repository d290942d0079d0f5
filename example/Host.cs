// The host's part, in place of the Unity engine and the two scenes: builds the lobby (scene 0) and the
// game (scene 1) from src/'s scripts with blank placeholder art, runs the frames on the stand-in in
// stubs/, stands in for physics, touch and screen, and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public const string Usage = "usage: wait N | swipe DX | escape | press NAME | slide V | hit | net none|carrier|lan | ad finished|skipped|failed";
    public static List<(string name, GameObject panel, Action act)> buttons = new List<(string, GameObject, Action)>();
    public static List<GameObject> panels = new List<GameObject>();
    public static UIManager ui;
    public static MoveManager move;
    public static Collider cleanup;
    static float slide;

    public static void Main()
    {
        // Interpolated numbers in Screen format with the current culture, so this keeps decimal
        // points as dots whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        Console.WriteLine(Screen());
        string line;
        // The loop ends when a script calls Application.Quit or when input runs out.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
                continue;
            var said = Do(line);
            Console.WriteLine((said == null ? "" : said + "\n") + Screen());
        }
    }

    public static void Start()
    {
        Engine.Reset();
        // The list index is the build index: 0 builds the lobby and 1 the game, which is why the
        // start button asks for scene 1.
        SceneManager.scenes = new List<Action> { Lobby, Game };
        SceneManager.LoadScene(0);
    }

    static void Lobby()
    {
        // The buttons and panels lists are rebuilt with each scene, so commands reach only the
        // scene now loaded.
        buttons.Clear();
        panels.Clear();
        // A null move marks the lobby, where Frame skips the obstacle pass and Hit refuses.
        move = null;
        var tap = Panel("TapToStart", true);
        var loading = Panel("Loading", false);
        var menu = Panel("Menu", true);
        var credits = Panel("Credits", false);
        var scene = Add<Scene>("Scene");
        scene.tabToStartUI = tap;
        scene.silderUI = loading;
        scene.slider = Add<Slider>("LoadingBar", loading);
        var sound = Sound(true, menu);
        ui = Add<UIManager>("UIManager");
        // QuitPrompt writes ui.quit, so it must run after ui is assigned.
        QuitPrompt();
        ui.credit = credits;
        ui.SettingButton = menu;
        Button("start", tap, () => scene.GameStart(1));
        Button("music", menu, sound.BackGroundAudio);
        Button("effects", menu, sound.SoundEffectAudio);
        Button("credits", menu, ui.ShowCredit);
        Button("close-credits", credits, ui.HideCredit);
    }

    static void Game()
    {
        buttons.Clear();
        panels.Clear();
        var runner = new GameObject("Runner");
        var player = Add<Player>("Model", runner);
        // The model needs a Collider because Touch passes each side's Collider to the other.
        player.gameObject.AddComponent<Collider>();
        player.playerDeathEffect = Panel("DeathEffect", false, runner);
        // Frame sends every passed obstacle to this object.
        cleanup = Add<Collider>("Cleanup", runner);
        cleanup.gameObject.tag = "ObstacleDestroyCollider";
        var ring = new GameObject("Ring");
        var prefabs = new GameObject("Prefabs");
        // The templates sit under an inactive parent, so FindObjectsOfType, which lists active
        // objects only, never counts them as obstacles and their scripts never run.
        prefabs.SetActive(false);
        var spawner = Add<ObstacleSpawnManager>("ObstacleSpawnManager");
        spawner.obstacles = ring;
        spawner.obstacle_Easy = new[] { Obstacle("Easy1", prefabs), Obstacle("Easy2", prefabs) };
        spawner.obstacle_Hard = new[] { Obstacle("Hard1", prefabs), Obstacle("Hard2", prefabs) };
        var settingButton = Panel("SettingButton", true);
        var settings = Panel("Settings", false);
        var restart = Panel("RestartPanel", false);
        var revive = Panel("RevivePanel", false);
        ui = Add<UIManager>("UIManager");
        QuitPrompt();
        var score = Add<ScoreManager>("ScoreManager");
        score.player = runner.transform;
        score.scoreTextUI = Add<Text>("Score");
        score.bestScoreTextUI = Add<Text>("Best");
        score.obstacleSpawnManager = spawner;
        move = Add<MoveManager>("MoveManager");
        move.player = runner;
        move.obstacles = ring;
        // Speed 10 rising by 2 a second reaches 40 after 15 seconds, which is 900 frames at 1/60
        // s.
        move.speed = 10;
        move.acceleration = 2;
        move.maxSpeed = 40;
        move.scrollbar = Add<Scrollbar>("SensitivityBar", settings);
        move.Sensitivity = Add<Text>("Sensitivity", settings);
        ui.player = runner.transform;
        ui.playerModel = player.gameObject;
        ui.backGrundUI = restart;
        ui.backGrundUI_Ads = revive;
        ui.SettingUI = settings;
        ui.SettingButton = settingButton;
        ui.maxPlayerDeathCount = 5;
        ui.scoreManager = score;
        ui.moveManager = move;
        player.uIManager = ui;
        var sound = Sound(false, settings);
        Button("settings", settingButton, ui.Setting);
        Button("close-settings", settings, ui.QuitSetting);
        Button("music", settings, sound.BackGroundAudio);
        Button("effects", settings, sound.SoundEffectAudio);
        // Setting the value raises no change event here, so the button calls ValueChangeCheck
        // itself after copying in the number from the last slide command.
        Button("slide", settings, () => { move.scrollbar.value = slide; move.ValueChangeCheck(); });
        Button("revive", revive, ui.ShowRewardedAds);
        // Both panels carry a button named restart; Press takes the first whose panel shows, so
        // either one answers.
        Button("restart", revive, ui.ReStart);
        Button("restart", restart, ui.ReStart);
    }

    static void QuitPrompt()
    {
        ui.quit = Panel("QuitPrompt", false);
        Button("quit", ui.quit, ui.Quit);
        Button("no-quit", ui.quit, ui.NoQuit);
    }

    static SoundManager Sound(bool lobby, GameObject panel)
    {
        var sound = Add<SoundManager>("SoundManager");
        sound.Lobby = lobby;
        sound.backGroundAudioImage = Add<Image>("MusicIcon", panel);
        sound.soundEffectAudioImage = Add<Image>("EffectsIcon", panel);
        sound.backGroundAudioSource01 = Add<AudioSource>("Music01");
        if (!lobby)
        {
            sound.backGroundAudioSource02 = Add<AudioSource>("Music02");
            sound.backGroundAudioSource03 = Add<AudioSource>("Music03");
        }
        sound.soundEffectAudioSource = Add<AudioSource>("Effects");
        sound.backGroundAudio_Image = new Sprite { name = "music-on" };
        sound.muteBackGroundAudio_Image = new Sprite { name = "music-off" };
        sound.soundEffectAudio_Image = new Sprite { name = "effects-on" };
        sound.muteSoundEffectAudio_Image = new Sprite { name = "effects-off" };
        return sound;
    }

    static ObstacleDestroy Obstacle(string name, GameObject prefabs)
    {
        var obstacle = Add<ObstacleDestroy>(name, prefabs);
        obstacle.gameObject.AddComponent<Collider>();
        return obstacle;
    }

    static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root.
        go.transform.parent = parent?.transform;
        return go;
    }

    /// <summary>
    /// Each call makes a new GameObject holding just the one component.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static GameObject Panel(string name, bool active, GameObject parent = null)
    {
        var panel = Make(name, parent);
        panel.SetActive(active);
        // Only panels made here appear in the "shows:" list of Screen.
        panels.Add(panel);
        return panel;
    }

    static void Button(string name, GameObject panel, Action act) => buttons.Add((name, panel, act));

    // Runs one typed command; returns what it has to say, or null.
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing argument becomes "", which int.Parse and float.Parse reject with a
        // FormatException, so the command answers with Usage.
        var arg = words.ElementAtOrDefault(1) ?? "";
        try
        {
            // An empty, unknown or badly argued command falls out of the switch and gets Usage
            // back.
            switch (words.FirstOrDefault())
            {
                case "wait":
                    // Zero or a negative count runs no frames.
                    for (int i = int.Parse(arg); i > 0; i--)
                        Frame();
                    return null;
                case "swipe":
                    // The touch and the axis last for this one frame only; Frame clears them at
                    // its end.
                    Input.touches.Add(new Touch { phase = TouchPhase.Moved });
                    Input.axes["Mouse X"] = float.Parse(arg, CultureInfo.InvariantCulture);
                    Frame();
                    return null;
                case "escape":
                    Input.keysDown.Add(KeyCode.Escape);
                    Frame();
                    return null;
                case "press":
                    return Press(arg);
                case "slide":
                    slide = float.Parse(arg, CultureInfo.InvariantCulture);
                    return Press("slide");
                case "hit":
                    return Hit();
                case "net" when arg is "none" or "carrier" or "lan":
                    // The setting holds until the next net command and decides whether ads count
                    // as ready.
                    Application.internetReachability = arg == "none" ? NetworkReachability.NotReachable
                        : arg == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork
                        : NetworkReachability.ReachableViaLocalAreaNetwork;
                    return null;
                case "ad" when arg is "finished" or "skipped" or "failed":
                    // The last argument, true, ignores case, so "finished" matches
                    // ShowResult.Finished; the value stays for every later ad.
                    Advertisement.result = Enum.Parse<ShowResult>(arg, true);
                    return null;
            }
        }
        catch (FormatException) { }
        return Usage;
    }

    // A button works only while the panel it sits on shows.
    static string Press(string name)
    {
        // With no match the tuple is the default one, whose act is null.
        var button = buttons.FirstOrDefault(b => b.name == name && b.panel.activeInHierarchy);
        if (button.act == null)
            return name + " is not on the screen";
        try
        {
            button.act();
        }
        catch (Exception e)
        {
            return name + ": " + e.Message;
        }
        return null;
    }

    // One frame, then the physics: every obstacle the runner has passed by 5 touches the cleanup collider.
    static void Frame()
    {
        Engine.Frame(1f / 60);
        if (move == null)
            return;
        // An obstacle counts as passed only when strictly more than 5 behind: with the runner at
        // 40, one at 30 is sent (30 < 35) but one at 35 is not. It is sent again every frame until
        // it leaves the scene.
        foreach (var obstacle in Object.FindObjectsOfType<ObstacleDestroy>())
            if (obstacle.transform.position.z < ui.player.position.z - 5)
                Touch(obstacle.gameObject, cleanup.gameObject);
    }

    static string Hit()
    {
        // An inactive model is how the game shows the runner dead.
        if (move == null || !ui.playerModel.activeSelf)
            return "the runner is not in play";
        // Obstacles level with the runner count as ahead; the nearest one is hit.
        var ahead = Object.FindObjectsOfType<ObstacleDestroy>().Where(o => o.transform.position.z >= ui.player.position.z);
        var next = ahead.OrderBy(o => o.transform.position.z).FirstOrDefault();
        if (next == null)
            return "no obstacle ahead";
        Touch(ui.playerModel, next.gameObject);
        return null;
    }

    static void Touch(GameObject a, GameObject b)
    {
        // Each side gets OnTriggerEnter with the other's Collider, as both members of a trigger
        // pair would.
        a.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
        b.SendMessage("OnTriggerEnter", a.GetComponent<Collider>());
    }

    public static string Screen()
    {
        // Only components on objects that show in the hierarchy are listed.
        var shown = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Select(c => c switch
        {
            Text t => $"{c.gameObject.name} \"{t.text}\"",
            Slider s => $"{c.gameObject.name} {s.value:0.###}",
            Scrollbar s => $"{c.gameObject.name} {s.value:0.###}",
            Image i => $"{c.gameObject.name} {i.sprite?.name}",
            AudioSource a => $"{c.gameObject.name} volume {a.volume}",
            _ => null,
        }).Where(s => s != null);
        var screen = $"scene {SceneManager.activeScene} | timeScale {Time.timeScale} | shows: "
            + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name))
            + "\n" + string.Join(" | ", shown) + "\n";
        if (move != null)
            screen += $"runner z {ui.player.position.z:0.##} speed {move.speed:0.##}{(ui.playerModel.activeSelf ? "" : " (dead)")}"
                + $" | ring {move.obstacles.transform.eulerAngles.z:0.##} | obstacles: "
                + string.Join(" ", Object.FindObjectsOfType<ObstacleDestroy>().Select(o => $"{o.gameObject.name}@{o.transform.position.z}"))
                + "\n";
        return screen + $"net {Application.internetReachability} | next ad {Advertisement.result} | ads played: "
            + string.Join(", ", Advertisement.played) + " | saved: "
            + string.Join(", ", PlayerPrefs.values.Select(p => $"{p.Key}={p.Value}"));
    }
}
