// Does the engine's part on the stand-in in stubs/: the build list with each scene built in code
// from the real scripts, and the frame loop fed with keys and clicks from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene in code and drives frames from text commands. clicks holds only the buttons
/// of the scene built last, because each builder clears it first, so a click name resolves only in
/// the scene that made it.
/// </summary>
public static class Game
{
    /// <summary>
    /// Each step in Do advances game time by this much times Time.timeScale. So "wait 60" is one
    /// second of game time, and no time at all while the scale is 0.
    /// </summary>
    public const float Frame = 1f / 60f;
    /// <summary>
    /// Only the player gets this layer. The masks handed to enemies are 1 &lt;&lt; 6 = 64, the bit
    /// OverlapCircleAll tests against each collider's layer.
    /// </summary>
    public const int PlayerLayer = 6;
    /// <summary>
    /// Scene names in menu order. Both the registration below and the menu buttons take their names
    /// from this array, so the two always agree.
    /// </summary>
    public static readonly string[] Levels = { "Level1", "Level2", "Level3", "Level4" };
    /// <summary>
    /// Keeps each button with its action, so Do can refuse a click on a button that is hidden or
    /// not interactable before running the action.
    /// </summary>
    static readonly Dictionary<string, (GameObject button, Action click)> clicks = new Dictionary<string, (GameObject, Action)>();

    static Game()
    {
        // The menu is registered ahead of the levels. Main opens scene 0, and Status takes build
        // index 0 to be the menu.
        SceneManager.Add("MenuPrincipal", BuildMenu);
        for (int i = 1; i <= Levels.Length; i++)
        {
            // A for loop shares one i across iterations, so a lambda capturing i would see 5 after
            // the loop and every level would build as BuildLevel(5). The copy gives each lambda
            // its own value from 1 to 4.
            int index = i;
            SceneManager.Add(Levels[i - 1], () => BuildLevel(index));
        }
    }

    public static void Main()
    {
        // Runs until standard input ends, answering each line with exactly one line.
        Open(0);
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Do(line));
    }

    /// <summary>Loads a scene of the build list and starts it, as the engine does at its start.</summary>
    public static void Open(int scene)
    {
        SceneManager.LoadScene(scene);
        // These zero-second steps run frames without moving Time.time, so the opened scene's
        // scripts get their first messages before any command is read.
        Engine.Step(0f);
        Engine.Step(0f);
    }

    /// <summary>
    /// One line of input: keys held for a number of frames ("D 30", "A Space 20", "J"), "wait N",
    /// or "click NAME". Answers with the status line, or a line saying what was not understood.
    /// </summary>
    public static string Do(string line)
    {
        // Empty entries are dropped, so doubled spaces are harmless. A blank line has no words and
        // runs one frame with no keys, as "wait 1" does.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only exactly two words make a click. A lone "click" falls through to the key parsing and
        // is answered as an unknown key.
        if (words.Length == 2 && words[0] == "click")
        {
            // Names come from Clickable in the scene built last: level1 to level4 and reset on the
            // menu; resume, menu, restart and next in a level.
            if (!clicks.TryGetValue(words[1], out var target))
                return $"no button '{words[1]}' here";
            // activeInHierarchy also checks parents, so resume and menu are refused while
            // PausePanel is switched off.
            if (!target.button.activeInHierarchy || !target.button.GetComponent<Button>().interactable)
                return $"'{words[1]}' cannot be clicked now";
            target.click();
            // One frame for the click, one for a scene it loads to start.
            Engine.Step(Frame);
            Engine.Step(Frame);
            return Status();
        }
        // The last number wins, so "D 30 10" holds D for 10 frames, and 0 runs no frame.
        // Enum.TryParse also accepts numbers, which IsDefined rejects, so "-5" is reported as
        // unknown. It is case-sensitive too, so "d" is unknown. "wait" is accepted and does
        // nothing.
        int frames = 1;
        var keys = new List<KeyCode>();
        foreach (var word in words)
        {
            if (int.TryParse(word, out int count) && count >= 0)
                frames = count;
            else if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key))
                keys.Add(key);
            else if (word != "wait")
                return $"unknown key or command '{word}'";
        }
        // Press and Release only queue keys. The first step makes the keys down and then held for
        // every frame, and the release shows as up in the first frame of the next command. "J"
        // alone gives one frame with J down.
        keys.ForEach(Engine.Press);
        for (int i = 0; i < frames; i++)
            Engine.Step(Frame);
        keys.ForEach(Engine.Release);
        return Status();
    }

    /// <summary>The state of the scene, read from the scripts and objects.</summary>
    public static string Status()
    {
        var scene = SceneManager.GetActiveScene();
        // The menu has no player, so it reports only which level buttons are interactable, ending
        // in "unlocked levels 1 2" when the first two are open. This relies on clicks still
        // holding the menu's level1 to level4.
        if (scene.buildIndex == 0)
        {
            var open = Enumerable.Range(1, Levels.Length).Where(i => clicks["level" + i].button.GetComponent<Button>().interactable);
            return $"{scene.name}: unlocked levels {string.Join(" ", open)}";
        }
        // FindWithTag searches only live, active objects, so a destroyed player reads as "gone".
        var player = GameObject.FindWithTag("Player");
        // Every level made by BuildLevel has a GameManager, and the lines below use it without a
        // check.
        var manager = Object.FindObjectOfType<GameManager>();
        var health = Object.FindObjectOfType<HealthUI>();
        var hud = Object.FindObjectOfType<shurikenUI>();
        // The player starts unrotated at x = -6 on y = -3 or 10, which reads "(-6.00, -3.00)
        // facing right". A y angle within rounding of 180 reads as left.
        string where = player ? $"({player.transform.position.x:0.00}, {player.transform.position.y:0.00}) facing {(Mathf.Approximately(player.transform.eulerAngles.y, 180f) ? "left" : "right")}" : "gone";
        // The screens are checked in this order, so game over is reported even while the win
        // screen or the pause panel is also up. A scene without a PauseMenu gives null, which "==
        // true" turns into play.
        string screen = manager.gameOverObject.activeInHierarchy ? "game over" : manager.levelWinObject.activeInHierarchy ? "win"
            : Object.FindObjectOfType<PauseMenu>()?.pauseMenuUI.activeInHierarchy == true ? "pause" : "play";
        // Hearts is the HealthUI's currentHealth, and shurikens counts the four images showing the
        // available sprite. "-" means that UI object is gone. Turrets counts live objects tagged
        // baseEnemy, two at the start of each level.
        return $"{scene.name}: player {where}, hearts {(health ? health.currentHealth.ToString() : "-")}, " +
            $"shurikens {(hud ? hud.shurikens.Count(s => s.sprite == hud.availableShuriken).ToString() : "-")}, " +
            $"turrets {GameObject.FindGameObjectsWithTag("baseEnemy").Length}, mirai {Boss(manager.mirai)}, fang {Boss(manager.fang)}, " +
            $"won {manager.hasWon}, paused {Time.timeScale == 0f}, screen {screen}";
    }

    /// <summary>
    /// The cast skips Object's own ==, so a field never set gives "none" (Level1 has neither boss).
    /// A destroyed boss, still referenced but false as a bool, gives "dead". Bosses are built
    /// inactive, so "waiting" lasts until a script switches one on.
    /// </summary>
    static string Boss(GameObject boss) => (object)boss == null ? "none" : !boss ? "dead" : boss.activeInHierarchy ? "active" : "waiting";

    /// <summary>Sets a [SerializeField] field, as a scene file would.</summary>
    public static void Serialize(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    static void BuildMenu()
    {
        // Clearing first drops the previous scene's buttons, so their actions cannot run on
        // objects that are gone.
        clicks.Clear();
        var canvas = Make("Canvas", 0f, 0f);
        var menu = canvas.AddComponent<Menu>();
        var locks = canvas.AddComponent<LevelLockManager>();
        for (int i = 1; i <= Levels.Length; i++)
        {
            string scene = Levels[i - 1];
            // scene is declared inside the loop, so each button's lambda keeps its own level name.
            var button = Clickable("level" + i, canvas, () => menu.ChangerScene(scene)).AddComponent<UnlockableButton>();
            // These private sprite fields are set by name through Serialize. A name the script
            // does not declare makes GetField return null, and Serialize then throws.
            foreach (var sprite in new[] { "lockedSprite", "unlockedSprite", "lockedHighlighted", "lockedPressed", "unlockedHighlighted", "unlockedPressed" })
                Serialize(button, sprite, new Sprite { name = sprite });
            // The lock manager's fields count from zero: lvl0 holds button level1, and lvl3 holds
            // level4.
            Serialize(locks, "lvl" + (i - 1), button);
        }
        Clickable("reset", canvas, locks.ResetProgress);
    }

    // Levels 1 and 2 stand on low ground; 3 and 4 high up, where the gunship's missiles reach.
    static void BuildLevel(int index)
    {
        clicks.Clear();
        float y = index < 3 ? -3f : 10f;
        LayerMask playerMask = 1 << PlayerLayer;
        Make("Main Camera", 0f, 0f).AddComponent<CameraController>();
        var blood = Effect("Blood");
        var slash = Effect("Slash");
        // Prefabs stay out of the scene, so they get no messages and no physics. blood is shared
        // by the shuriken prefab and the player's controller.
        var shuriken = Shot("Shuriken", "Shuriken", 0.5f);
        shuriken.AddComponent<shurikenBehaviour>().bloodParticlePrefab = blood;
        var bullet = Shot("Bullet", "Projectile", 0.3f);

        var canvas = Make("Canvas", 0f, 0f);
        var hearts = Make("Hearts", 0f, 0f, canvas);
        var health = hearts.AddComponent<HealthUI>();
        health.hearts = Images(hearts, 3);
        health.fullHeart = new Sprite { name = "full heart" };
        health.emptyHeart = new Sprite { name = "empty heart" };
        var stock = Make("Shurikens", 0f, 0f, canvas);
        var hud = stock.AddComponent<shurikenUI>();
        hud.shurikens = Images(stock, 4);
        hud.availableShuriken = new Sprite { name = "shuriken" };
        hud.unavailableShuriken = new Sprite { name = "no shuriken" };
        var pause = canvas.AddComponent<PauseMenu>();
        pause.pauseMenuUI = Make("PausePanel", 0f, 0f, canvas);
        Clickable("resume", pause.pauseMenuUI, pause.Resume);
        Clickable("menu", pause.pauseMenuUI, pause.BackToMenu);
        // Hidden once its buttons are made, so Do refuses resume and menu until the panel is shown
        // again.
        pause.pauseMenuUI.SetActive(false);

        var manager = Make("GameManager", 0f, 0f).AddComponent<GameManager>();
        health.gameManager = manager;
        manager.heartPanel = hearts;
        manager.shurikenPanel = stock;
        manager.gameOverObject = Make("GameOver", 0f, 0f, canvas);
        manager.gameOverObject.AddComponent<GameOverScreenAnimation>();
        manager.levelWinObject = Make("LevelWin", 0f, 0f, canvas);
        manager.levelWinObject.AddComponent<LevelWinScreenAnimation>();
        manager.restartButton = Clickable("restart", canvas, manager.RestartGame);
        manager.nextButton = Clickable("next", canvas, manager.NextLevel);
        manager.door = Box(Make("Door", 8f, y, null, "Door"), 1f, 2f);
        manager.door.AddComponent<Animator>();
        // The ground's top is y - 1.5 + 0.5 = y - 1, exactly the player's bottom (y - 2 / 2). The
        // player therefore starts in contact, with no overlap to push out.
        Box(Make("Ground", 0f, y - 1.5f, null, "Ground"), 40f, 1f);
        // Walls centred at y = 5 and 30 tall span y = -10 to 20, which encloses both ground
        // heights. Their inner faces are at x = ±9.
        Box(Make("Wall", -9.5f, 5f, null, "Wall"), 1f, 30f);
        Box(Make("Wall", 9.5f, 5f, null, "Wall"), 1f, 30f);

        var player = Box(Make("Player", -6f, y, null, "Player"), 1f, 2f);
        player.layer = PlayerLayer;
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        var controller = player.AddComponent<PlayerController>();
        controller.gameManager = manager;
        controller.healthUI = health;
        controller.shurikenUI = hud;
        controller.shurikenPrefab = shuriken;
        // Children follow only their parent's position. These points move with the player, this
        // one starting 0.5 ahead of its centre at x = -5.5, but they do not turn with it.
        controller.shurikenSpawnPoint = Make("ShurikenSpawn", -5.5f, y, player).transform;
        controller.dashParticles = Make("DashParticles", -6f, y, player).AddComponent<ParticleSystem>();
        controller.slashParticlePrefab = slash;
        controller.bloodParticlePrefab = blood;

        // Turrets stand at x = 2 and x = 6, each with its bullet spawn 0.5 to its left, on the
        // player's side.
        foreach (float x in new[] { 2f, 6f })
        {
            var turret = Box(Make("Turret", x, y, null, "baseEnemy"), 1f, 2f);
            turret.AddComponent<Animator>();
            var gun = turret.AddComponent<BaseEnemyBehaviour>();
            gun.playerLayer = playerMask;
            gun.bulletsPrefab = bullet;
            gun.bulletsSpawnPoint = Make("BulletSpawn", x - 0.5f, y, turret).transform;
        }
        // Mirai appears in levels 2 and 4, Fang and the gunship in levels 3 and 4. So level 4 has
        // all three, and level 1 has neither boss.
        if (index == 2 || index == 4)
        {
            manager.mirai = Boss("Mirai", 4f, y);
            var mirai = manager.mirai.AddComponent<miraiBehaviour>();
            mirai.playerLayer = playerMask;
            mirai.bulletsPrefab = bullet;
            mirai.bulletsSpawnPoint = Make("BulletSpawn", 3.5f, y, manager.mirai).transform;
        }
        if (index >= 3)
        {
            manager.fang = Boss("Fang", 3f, y);
            manager.fang.AddComponent<FangBehaviour>().playerLayer = playerMask;
            // The gunship has no collider. It hangs at y = 12.5 with its missile spawn half a unit
            // below, over the level 3 and 4 ground at y = 10.
            manager.helico = Make("Helico", 0f, 12.5f);
            var helico = manager.helico.AddComponent<helicoBehaviour>();
            helico.playerLayer = playerMask;
            helico.missilsPrefab = Shot("Missile", "helicoMissile", 0.3f);
            helico.missilsSpawnPoint = Make("MissileSpawn", 0f, 12f, manager.helico).transform;
        }
    }

    /// <summary>
    /// Position is set after parenting, so x and y are world coordinates. ShurikenSpawn at -5.5
    /// under a player at -6 keeps a local offset of 0.5.
    /// </summary>
    static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged")
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent?.transform);
        made.transform.position = new Vector3(x, y, 0f);
        return made;
    }

    static GameObject Box(GameObject made, float width, float height)
    {
        made.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return made;
    }

    /// <summary>
    /// Built inactive, so the engine sends it no Update until something activates it. It gets a
    /// body and a 1 by 2 box, like the player, and the Boss tag.
    /// </summary>
    static GameObject Boss(string name, float x, float y)
    {
        var boss = Box(Make(name, x, y, null, "Boss"), 1f, 2f);
        boss.AddComponent<Rigidbody2D>();
        boss.AddComponent<Animator>();
        boss.SetActive(false);
        return boss;
    }

    // A flying shot: no gravity, culled by bulletBehaviour unless it is a shuriken.
    static GameObject Shot(string name, string tag, float size)
    {
        var shot = Box(Engine.Prefab(name), size, size);
        shot.tag = tag;
        // Zero gravity keeps a shot moving along the line of its velocity.
        shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
        if (tag != "Shuriken")
            shot.AddComponent<bulletBehaviour>();
        return shot;
    }

    /// <summary>
    /// The effect prefab carries DestroyAfterTime, so every copy instantiated from it carries it
    /// too.
    /// </summary>
    static GameObject Effect(string name)
    {
        var effect = Engine.Prefab(name);
        effect.AddComponent<DestroyAfterTime>();
        return effect;
    }

    /// <summary>
    /// Children are named after the panel and numbered from 1: Hearts1 to Hearts3, Shurikens1 to
    /// Shurikens4.
    /// </summary>
    static Image[] Images(GameObject panel, int count) =>
        Enumerable.Range(1, count).Select(i => Make(panel.name + i, 0f, 0f, panel).AddComponent<Image>()).ToArray();

    static GameObject Clickable(string name, GameObject parent, Action click)
    {
        var made = Make(name, 0f, 0f, parent);
        made.AddComponent<Button>().image = made.AddComponent<Image>();
        // A second button with the same name would replace the first entry; the names used in each
        // scene are all distinct.
        clicks[name] = (made, click);
        return made;
    }
}
