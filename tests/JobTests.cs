/*
 * Tests drive the game through its scenes: Game.Open loads a scene by build index, Game.Do plays a
 * command (a key or "wait" with a frame count, or "click" with a button name), and the test then
 * asserts on objects found by tag or type. The helper properties look objects up again on every
 * read, because a scene load destroys every object at the end of the frame and builds new ones.
 * All tests share one world and one PlayerPrefs store, so they run one at a time, and tests that
 * depend on saved progress set or delete the key first. Until advances single frames and polls a
 * condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of the game, played through the example's scenes with keys and frames.</summary>
public class JobTests
{
    static GameObject Player => GameObject.FindWithTag("Player");
    static float X => Player.transform.position.x;
    static GameManager Manager => Object.FindObjectOfType<GameManager>();
    static HealthUI Health => Object.FindObjectOfType<HealthUI>();
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    static int Stock()
    {
        var hud = Object.FindObjectOfType<shurikenUI>();
        // A slot counts as stock only while it shows the available sprite, so a spent slot showing
        // any other sprite is not counted.
        return hud.shurikens.Count(slot => slot.sprite == hud.availableShuriken);
    }

    /// <summary>
    /// The condition is checked before each frame and once more at the end, so a condition that
    /// turns true on the last frame still counts; with frames at 0 it only returns done().
    /// </summary>
    static bool Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
            Game.Do("wait 1");
        return done();
    }

    // Enough hearts to outlast the gunship's missiles while a boss is awaited.
    static void Sturdy() => Health.currentHealth = Health.maxHealth = 99;

    [Fact]
    public void MoveFacesTheWayItGoesAndStopsAtAWall()
    {
        Game.Open(1);
        // The player starts at x -6, so 12 frames of D reaching -4 means 1/6 unit a frame; 6
        // frames of Q then move back 1 unit, to -5.
        Game.Do("D 12");
        Assert.Equal(-4f, X, 2);
        Assert.Equal(0f, Player.transform.eulerAngles.y);
        Game.Do("Q 6");
        Assert.Equal(-5f, X, 2);
        Assert.Equal(180f, Player.transform.eulerAngles.y, 2);
        Game.Do("A 60");
        // Sixty frames would carry the player 10 units left, but it stops near -8.3.
        Assert.InRange(X, -8.4f, -8.2f);
    }

    [Fact]
    public void JumpTwiceInTheAirThenOnlyAfterLanding()
    {
        Game.Open(1);
        var body = Player.GetComponent<Rigidbody2D>();
        Game.Do("Space 1");
        Assert.Equal(8f, body.velocity.y);
        Game.Do("wait 5");
        Game.Do("Space 1");
        // The second jump in the air gets the full 8 again; the third, 5 frames later and still
        // airborne, does not.
        Assert.Equal(8f, body.velocity.y);
        Game.Do("wait 5");
        Game.Do("Space 1");
        Assert.NotEqual(8f, body.velocity.y);
        Game.Do("wait 120");
        Game.Do("Space 1");
        // After 120 frames the player has landed, so the jump count is reset.
        Assert.Equal(8f, body.velocity.y);
    }

    [Fact]
    public void ThrowFollowsFacingCooldownAndStock()
    {
        Game.Open(1);
        Game.Do("J");
        Assert.True(Tagged("Shuriken").Single().GetComponent<Rigidbody2D>().velocity.x > 0f);
        // The first throw goes right, the way the player faces at the start, and costs one of four
        // slots.
        Assert.Equal(3, Stock());
        Game.Do("J");
        // A second throw at once is refused by the cooldown, so stock stays at 3.
        Assert.Equal(3, Stock());
        Game.Do("wait 40");
        Assert.Single(Tagged("baseEnemy"));
        // Within 40 frames the shuriken has hit one of the two turrets and its slot is back.
        Assert.Equal(4, Stock());
        Game.Do("A 1");
        for (int i = 0; i < 4; i++)
        {
            Game.Do("J");
            Assert.True(Tagged("Shuriken").Last().GetComponent<Rigidbody2D>().velocity.x < 0f);
            Game.Do("wait 20");
        }
        // Four throws 20 frames apart empty the stock, and by then every shuriken has left the
        // scene.
        Assert.Equal(0, Stock());
        Assert.Empty(Tagged("Shuriken"));
        Game.Do("J");
        Assert.Empty(Tagged("Shuriken"));
        // Thrown above the camera's box at the top of a double jump, it is removed at once.
        Game.Open(3);
        Game.Do("Space 30");
        Game.Do("wait 1");
        Game.Do("Space 30");
        Game.Do("J");
        Assert.Single(Tagged("Shuriken"));
        Game.Do("wait 1");
        // The shuriken is counted on the frame it is thrown and is gone one frame later.
        Assert.Empty(Tagged("Shuriken"));
    }

    [Fact]
    public void DashCutsTurretsOnItsWayOnceEveryTwoSeconds()
    {
        Game.Open(1);
        Game.Do("D 30");
        Game.Do("K");
        // From -6, 30 frames of D reach -1, and the dash adds 5 units to 4, cutting the turret
        // passed on the way.
        Assert.Equal(4f, X, 2);
        Assert.Single(Tagged("baseEnemy"));
        Game.Do("K");
        Assert.Equal(4f, X, 2);
        Game.Do("wait 120");
        Game.Do("K");
        // This dash ends at 8.4, not at the full 9.
        Assert.Equal(8.4f, X, 2);
        Assert.Empty(Tagged("baseEnemy"));
        // A wall on the way ends the dash against it.
        Game.Open(1);
        var wall = new GameObject("Wall") { tag = "Wall" };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
        wall.transform.position = new Vector3(-3f, -3f, 0f);
        Game.Do("K");
        // Without the wall the dash from -6 would end at -1; the wall at x -3 stops it at -4.
        Assert.Equal(-4f, X, 2);
    }

    [Fact]
    public void TurretFiresAtThePlayerOnlyInRange()
    {
        Game.Open(1);
        // From the start position no shot comes in 150 frames, so the player is out of range.
        Assert.False(Until(() => Tagged("Projectile").Any(), 150));
        float start = Time.time;
        Game.Do("D 30");
        Game.Do("Space 20");
        Game.Do("K");
        var turret = Tagged("baseEnemy").First();
        Game.Do("wait 1");
        // The turret has turned to face the player, who is now past it on the left.
        Assert.Equal(180f, turret.transform.eulerAngles.y, 2);
        Assert.True(Until(() => Tagged("Projectile").Any(), 200));
        Assert.True(Time.time - start > 1.9f);
        foreach (var bullet in Tagged("Projectile"))
        {
            Vector2 aim = (Player.transform.position - bullet.transform.position).normalized;
            Vector2 flight = bullet.GetComponent<Rigidbody2D>().velocity.normalized;
            // A dot product above 0.9 between unit vectors keeps each bullet within about 26
            // degrees of the line to the player.
            Assert.True(aim.x * flight.x + aim.y * flight.y > 0.9f);
        }
        // Stepping out of range and back in before the shot keeps one shot a cycle.
        Game.Open(1);
        Sturdy();
        Game.Do("D 4");
        Game.Do("A 4");
        Game.Do("D 4");
        var shots = new HashSet<GameObject>();
        // The lambda only collects each projectile seen and returns false, so all 270 frames run;
        // HashSet keeps each bullet once.
        Until(() => { shots.UnionWith(Tagged("Projectile")); return false; }, 270);
        Assert.Equal(2, shots.Count);
    }

    [Fact]
    public void ShotThatReachesThePlayerCostsOneHeartAndIsGone()
    {
        Game.Open(1);
        Game.Do("D 30");
        Assert.True(Until(() => Health.currentHealth < 3, 300));
        Assert.Equal(2, Health.currentHealth);
        // The shot that hit is gone: no projectile remains within 1 unit of the player.
        Assert.DoesNotContain(Tagged("Projectile"), b => Math.Abs(b.transform.position.x - X) < 1f);
    }

    [Fact]
    public void GameOverAtNoHeartsThenRestart()
    {
        Game.Open(1);
        Game.Do("D 30");
        // The player object is destroyed at zero hearts, so the tag lookup returns null.
        Assert.True(Until(() => Player == null, 900));
        Assert.True(Manager.gameOverObject.activeInHierarchy);
        Assert.True(Manager.restartButton.activeInHierarchy);
        Assert.Empty(Tagged("baseEnemy"));
        Assert.NotNull(GameObject.Find("Main Camera"));
        Game.Do("click restart");
        // Restart reloads the same build index with a fresh player at 3 hearts.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(3, Health.currentHealth);
        Assert.False(Manager.gameOverObject.activeInHierarchy);
    }

    [Fact]
    public void WinSavesProgressThenTheDoorShowsTheWinScreenAndNext()
    {
        PlayerPrefs.DeleteKey("LastCompletedLevel");
        ClearLevelOne();
        // Clearing build index 1 saves 0, and -1 would mean nothing was saved.
        Assert.Equal(0, PlayerPrefs.GetInt("LastCompletedLevel", -1));
        Assert.True(Manager.door.GetComponent<Animator>().GetBool("isLevelWon"));
        // A child placed under the next button must survive showing the win screen.
        new GameObject("Label").transform.SetParent(Manager.nextButton.transform);
        Game.Do("D 90");
        Assert.True(Manager.levelWinObject.activeInHierarchy);
        Assert.NotNull(GameObject.Find("Label"));
        Assert.Null(Player);
        Game.Do("click next");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Game.Open(4);
        Manager.NextLevel();
        // The load takes effect at the end of a frame, so one frame is played before the scene
        // name is read.
        Game.Do("wait 1");
        Assert.Equal("MenuPrincipal", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReplayingAnEarlierLevelKeepsTheFurthestProgress()
    {
        PlayerPrefs.SetInt("LastCompletedLevel", 2);
        ClearLevelOne();
        // A smaller level number does not overwrite the saved 2.
        Assert.Equal(2, PlayerPrefs.GetInt("LastCompletedLevel", -1));
    }

    // Two shurikens clear level 1's turrets, which wins it.
    static void ClearLevelOne()
    {
        Game.Open(1);
        // The two throws are 40 frames apart so the second one is not refused by the cooldown.
        Game.Do("J");
        Game.Do("wait 40");
        Game.Do("J");
        Game.Do("wait 60");
        Assert.True(Manager.hasWon);
    }

    [Fact]
    public void MiraiAppearsFiresAndFallsToTenShurikens()
    {
        Game.Open(2);
        Sturdy();
        var mirai = Manager.mirai;
        Game.Do("D 24");
        Game.Do("K");
        Game.Do("J");
        Assert.True(Until(() => mirai.activeInHierarchy, 30));
        Assert.True(Until(() => Health.currentHealth < Health.maxHealth, 60));
        var shuriken = Player.GetComponent<PlayerController>().shurikenPrefab;
        for (int hit = 0; hit < 10; hit++)
        {
            // A destroyed Unity object converts to false, so this checks Mirai still stands before
            // each hit.
            Assert.True(mirai);
            // Shurikens are spawned right on Mirai so every one hits, without using up the
            // player's stock.
            Object.Instantiate(shuriken, mirai.transform.position, Quaternion.identity);
            Game.Do("wait 2");
        }
        Assert.False(mirai);
        Game.Do("wait 1");
        // The win is set one frame after Mirai is destroyed.
        Assert.True(Manager.hasWon);
    }

    [Fact]
    public void FangComesThroughTheGateAndItsDashCostsAHeart()
    {
        Game.Open(3);
        Sturdy();
        var fang = Manager.fang;
        var body = Player.GetComponent<Rigidbody2D>();
        Game.Do("J");
        Game.Do("wait 40");
        Game.Do("J");
        Game.Do("D 12");
        // Fang stays hidden until it comes through the gate.
        Assert.False(fang.activeInHierarchy);
        int hearts = 0;
        // Only Fang's dash knocks the player back.
        Assert.True(Until(() => body.velocity.x < 0f || (hearts = Health.currentHealth) < 0, 900));
        // hearts holds the count from the frame before the knockback.
        Assert.True(fang.activeInHierarchy);
        // The knockback frame costs exactly one heart compared with the frame before.
        Assert.Equal(hearts - 1, Health.currentHealth);
    }

    [Fact]
    public void GunshipFliesItsPathFiresEveryTwoSecondsAndReleasesBothBosses()
    {
        Game.Open(4);
        Sturdy();
        var helico = Manager.helico.transform;
        var missiles = new HashSet<GameObject>();
        float first = 0f, last = 0f, lastX = helico.position.x;
        Assert.True(Until(() =>
        {
            // The gunship follows x = 9·sin(2t) and y = 2.5·sin(t) + 12.5, to three decimal
            // places; an assert failing inside the lambda ends the test at once.
            Assert.Equal(Mathf.Sin(Time.time * 2f) * 9f, helico.position.x, 3);
            Assert.Equal(Mathf.Sin(Time.time) * 2.5f + 12.5f, helico.position.y, 3);
            if (Math.Abs(helico.position.x - lastX) > 0.01f)
                Assert.Equal(Math.Sign(helico.position.x - lastX), Math.Sign(helico.localScale.x));
            lastX = helico.position.x;
            // Where(missiles.Add) passes only missiles not seen before, since Add returns false
            // for duplicates.
            foreach (var missile in Tagged("helicoMissile").Where(missiles.Add))
            {
                // The product is positive only when the missile's x velocity points toward the
                // player.
                Assert.True(missile.GetComponent<Rigidbody2D>().velocity.x * (Player.transform.position.x - missile.transform.position.x) > 0f);
                first = missiles.Count == 1 ? Time.time : first;
                last = Time.time;
            }
            return Manager.mirai.activeInHierarchy && Manager.fang.activeInHierarchy && missiles.Count >= 3;
        }, 900));
        Assert.True(Manager.door.GetComponent<Animator>().GetBool("timeToSpawn"));
        // The mean gap between first and last missile is checked: missiles at 2, 4 and 6 seconds
        // give (6-2)/2 = 2.
        Assert.Equal(2f, (last - first) / (missiles.Count - 1), 1);
    }

    [Fact]
    public void CameraFollowsThePlayersHeightBetweenZeroAndTen()
    {
        Game.Open(1);
        var camera = GameObject.Find("Main Camera").transform;
        Game.Do("wait 1");
        Assert.Equal(0f, camera.position.y);
        Game.Do("Space 20");
        Game.Do("wait 3");
        Game.Do("Space 20");
        Assert.InRange(Player.transform.position.y, 0.1f, 9.9f);
        // Between heights 0 and 10 the camera's y equals the player's y.
        Assert.Equal(Player.transform.position.y, camera.position.y);
        Game.Open(3);
        Game.Do("Space 20");
        Assert.True(Player.transform.position.y > 10.5f);
        // Above 10 the camera's height is held at 10.
        Assert.Equal(10f, GameObject.Find("Main Camera").transform.position.y);
    }

    [Fact]
    public void EscapePausesAndResumesAndMenuLeavesWithTimeRunning()
    {
        Game.Open(1);
        Game.Do("Escape");
        Assert.Equal(0f, Time.timeScale);
        Game.Do("D 10");
        // With timeScale at 0, holding D leaves the player at its start, x -6.
        Assert.Equal(-6f, X);
        Game.Do("Escape");
        Assert.Equal(1f, Time.timeScale);
        Game.Do("D 10");
        Assert.True(X > -6f);
        Game.Do("Escape");
        Game.Do("click menu");
        Assert.Equal("MenuPrincipal", SceneManager.GetActiveScene().name);
        // Leaving for the menu from the pause sets time running again.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MenuUnlocksLevelsFromSavedProgress()
    {
        PlayerPrefs.DeleteKey("LastCompletedLevel");
        Game.Open(0);
        Assert.EndsWith("unlocked levels 1", Game.Status());
        // Game.Do answers with a message when the named button is not interactable.
        Assert.Equal("'level2' cannot be clicked now", Game.Do("click level2"));
        PlayerPrefs.SetInt("LastCompletedLevel", 1);
        Game.Open(0);
        // Saving 1 unlocks levels 2 and 3 as well.
        Assert.EndsWith("unlocked levels 1 2 3", Game.Status());
        Game.Do("click reset");
        Assert.EndsWith("unlocked levels 1", Game.Status());
        Game.Do("click level1");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EffectsAreRemovedASecondAfterTheyAppear()
    {
        Game.Open(1);
        Game.Do("D 30");
        Game.Do("K");
        Game.Do("wait 55");
        // Fifty-five frames after the dash the slash and blood effects still exist; ten frames
        // later both are gone.
        Assert.NotNull(GameObject.Find("Slash(Clone)"));
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
        Game.Do("wait 10");
        Assert.Null(GameObject.Find("Slash(Clone)"));
        Assert.Null(GameObject.Find("Blood(Clone)"));
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrTheError()
    {
        var sample = new GameObject("Dropdowns").AddComponent<DropdownSample>();
        var text = sample.gameObject.AddComponent<TextMeshProUGUI>();
        var without = new GameObject("Without").AddComponent<TMP_Dropdown>();
        var with = new GameObject("With").AddComponent<TMP_Dropdown>();
        // Game.Serialize sets the named field on the sample, as the editor would.
        Game.Serialize(sample, "text", text);
        Game.Serialize(sample, "dropdownWithoutPlaceholder", without);
        Game.Serialize(sample, "dropdownWithPlaceholder", with);
        without.value = 2;
        with.value = 1;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
        with.value = -1;
        sample.OnButtonClick();
        // A value of -1 on the dropdown with a placeholder means nothing is chosen, and the error
        // replaces the values.
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
