using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The jobs of shared/JOBS.md, through the example's scenes and commands.</summary>
public class JobTests
{
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Output is redirected before the load, so the scene line is captured too.
        Console.SetOut(output);
        Scenes.Register();
        Engine.Load("MainScene");
    }

    static void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Run(c);
    }

    /// <summary>
    /// Eight jumps leave the player buried and the ninth frees it, as the first test shows.
    /// </summary>
    static void Release() => Run(Enumerable.Repeat("jump", 9).ToArray());

    /// <summary>
    /// The player is looked up again on every use, so after a reload this is the new scene's
    /// instance.
    /// </summary>
    static PlayerMovement Player => GameObject.Find("Player").GetComponent<PlayerMovement>();

    static GameObject[] Tagged(string tag) => Engine.Objects().Where(g => g.tag == tag).ToArray();

    /// <summary>
    /// A single value means all head hinges share the same upper limit.
    /// </summary>
    static float[] Limits() => Player.GetComponentsInChildren<HingeJoint2D>().Select(j => j.limits.max).Distinct().ToArray();

    /// <summary>The scene stays for the first frames, and the given scene has loaded after the rest.</summary>
    static void LoadsAfter(int frames, int more, string scene)
    {
        var now = Engine.Scene;
        Run($"wait {frames}");
        Assert.Equal(now, Engine.Scene);
        Run($"wait {more}");
        Assert.Equal(scene, Engine.Scene);
    }

    /// <summary>
    /// Lines are compared whole, so "Jump" matches only a line that is exactly Jump, never a status
    /// line.
    /// </summary>
    int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    [Fact]
    public void BuriedStartNeedsNineJumps()
    {
        var rest = GameObject.Find("Rest").GetComponent<TextMeshProUGUI>();
        var title = GameObject.Find("Title").GetComponent<SpriteRenderer>();
        rest.text = "?";
        Run(Enumerable.Repeat("jump", 8).ToArray());
        Assert.True(Player.IsBuried);
        Assert.Equal(1.67f + 0.8f, Player.transform.position.y, 3);
        Assert.Equal(8, Count("[sound] start_kyu"));
        // The distance text is cleared while the player is buried.
        Assert.Equal("", rest.text);
        Assert.Equal(1f, title.color.a);

        Run("jump", "wait 1");
        var body = Player.GetComponent<Rigidbody2D>();
        Assert.False(Player.IsBuried);
        Assert.True(body.simulated && !body.isKinematic && body.velocity.y > 0);
        Assert.Equal(1, Count("[sound] start_pon"));
        Assert.Equal(0.9f, title.color.a, 3);
    }

    [Fact]
    public void RunMovesFollowsAndCountsDown()
    {
        Release();
        var renderer = GameObject.Find("Body").GetComponent<SpriteRenderer>();
        var sprites = new[] { renderer.sprite.name }.ToList();
        for (int i = 0; i < 110; i++)
        {
            Run("right 1");
            if (renderer.sprite.name != sprites.Last()) sprites.Add(renderer.sprite.name);
        }
        var x = Player.transform.position.x;
        Assert.Equal(1f, Player.GetComponent<Rigidbody2D>().velocity.x);
        // 2.18 is 109 frames of 0.02 at speed 1, one frame fewer than the 110 stepped.
        Assert.Equal(2.18f, x, 3);
        Assert.Equal(new[] { "running01", "running02", "running03", "running04", "running01" }, sprites.Take(5));
        Assert.InRange(Count("[sound] se_footstep"), 9, 10);
        // The camera keeps offset_x, 3, ahead of the player.
        Assert.Equal(x + 3, GameObject.Find("Main Camera").transform.position.x);
        // The goal trigger is at 70 + 5 = 75; 75 - 2.18 = 72.82 is shown as 72, so the fraction is
        // dropped rather than rounded.
        Assert.Equal("のこり 72m", GameObject.Find("Rest").GetComponent<TextMeshProUGUI>().text);

        Player.Set("Speed", 20f);
        Run("right 1");
        // Even with Speed 20, the horizontal velocity is expected to stop at 10.
        Assert.Equal(10f, Player.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void JumpOnlyFromATriggerAndHeadLimitsFollow()
    {
        Release();
        var body = Player.GetComponent<Rigidbody2D>();
        Run("touch Ground", "wait 1");
        Assert.Equal(new[] { 5f }, Limits());
        var vy = body.velocity.y;
        Run("jump");
        // After leaving the ground, the second jump logs nothing, so jumps need a trigger contact.
        Assert.Equal(1, Count("Jump"));
        Assert.Equal(1, Count("[sound] se_jump"));
        Assert.True(body.velocity.y > vy);

        Run("leave", "jump");
        Assert.Equal(1, Count("Jump"));
        Assert.Equal(new[] { 50f }, Limits());
        Run("right 1");
        Assert.Equal(new[] { 30f }, Limits());
    }

    [Fact]
    public void StageIsLaidEndToEnd()
    {
        Run("wait 1");
        var blocks = Engine.Objects().Where(g => g.GetComponent<StageBlock>() != null).Select(g => g.name + " " + g.transform.position.x);
        // The start block is 10 wide and each hazard block 20, so blocks begin at 0, 10, 30, 50
        // and the goal at 70.
        Assert.Equal(new[] { "StartBlock(Clone) 0", "HazardBlock(Clone) 10", "HazardBlock(Clone) 30", "HazardBlock(Clone) 50", "GoalBlock(Clone) 70" }, blocks);
    }

    [Fact]
    public void HookCarriesThePlayerToGameOver1()
    {
        Release();
        Run("right 1", "touch Hook", "right 20");
        var hook = Tagged("Hook")[0].transform;
        // The player must end within 0.05 of the hook plus the scene's hook_offset of (0, -0.5,
        // 0).
        Assert.True((Player.transform.position - (hook.position + new Vector3(0, -0.5f, 0))).magnitude < 0.05f);
        Assert.False(Player.IsRunning);
        Assert.Equal(1, Count("[sound] se_hook"));
        var body = GameObject.Find("Body").transform;
        Assert.Equal("hook_dead", body.GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotEqual(0f, body.rotation.z);
        // Skip(1) drops the player's own body, first in depth-first order, leaving the head parts.
        Assert.All(Player.GetComponentsInChildren<Rigidbody2D>().Skip(1), b => Assert.True(b.isKinematic));
        Assert.Equal(new[] { 30f }, Limits());

        LoadsAfter(130, 2, "GameOver1");
    }

    [Fact]
    public void SwampSinksToGameOver2()
    {
        Release();
        var y = Player.transform.position.y;
        var body = GameObject.Find("Body").transform;
        Run("touch Nuka");
        Assert.Equal(y - 0.2f, Player.transform.position.y, 3);
        Assert.Equal(1, Count("[sound] se_nuka"));
        Run("jump");
        Assert.Equal(0.1f, body.localPosition.y, 3);
        Run("wait 12");
        Assert.Equal(0f, body.localPosition.y, 3);
        // Thirteen frames (the jump and twelve waits) at 0.1 a second sink 0.1 × 13 × 0.02 = 0.026
        // below the first drop of 0.2.
        Assert.Equal(y - 0.2f - 0.1f * 13 * Host.FrameTime, Player.transform.position.y, 3);

        LoadsAfter(620, 40, "GameOver2");
    }

    [Fact]
    public void GuillotineSpawnsPartsOnceThenGameOver3To5()
    {
        Release();
        Run("touch Guillotine");
        var parts = Engine.Objects().Single(g => g.name == "GuillotineParts(Clone)");
        Assert.Equal(Player.transform.position, parts.transform.position);
        Run("wait 1");
        Assert.Equal(1, Count("[sound] se_guillotine"));
        Assert.False(GameObject.Find("Body").GetComponent<SpriteRenderer>().enabled);
        Assert.False(Player.GetComponent<Collider2D>().enabled);

        // The message is sent directly because the host would refuse it with the player's collider
        // off; a second contact must not spawn a second set of parts.
        Player.SendMessage("OnTriggerEnter2D", Tagged("Guillotine")[0].GetComponent<Collider2D>());
        Assert.Single(Engine.Objects(), g => g.name == "GuillotineParts(Clone)");

        Run("wait 155");
        // The screen is picked at random among the three.
        Assert.Contains(Engine.Scene, new[] { "GameOver3", "GameOver4", "GameOver5" });
    }

    [Fact]
    public void StoneKnocksBackAndIgnoresInput()
    {
        Release();
        Run("touch Stone");
        var body = Player.GetComponent<Rigidbody2D>();
        Assert.False(body.freezeRotation);
        Assert.True(body.velocity.x > 0 && body.velocity.y > 0 && body.angularVelocity < 0);
        var v = body.velocity;
        Run("left 5");
        // While knocked back, left input leaves the velocity unchanged.
        Assert.Equal(v, body.velocity);
        Assert.False(Player.IsRunning);

        LoadsAfter(480, 30, "GameOver1");
        Assert.Equal(0, Count("[sound] se_footstep"));
    }

    [Fact]
    public void GoalSinksBloomsAndJumpRestarts()
    {
        Release();
        Run("touch Goal");
        var player = Player;
        Assert.False(player.GetComponent<Rigidbody2D>().simulated);
        var y = player.transform.position.y;
        Run("wait 10");
        // 0.2 over 10 frames is a sink of one unit a second.
        Assert.Equal(y - 0.2f, player.transform.position.y, 3);
        Run("wait 50");
        Assert.True(player.IsClearBuried);
        Assert.Equal(1, Count("Clear!!!"));
        Assert.Equal(1, Count("[sound] se_goal"));
        Assert.All(Enumerable.Range(1, 3), i =>
        {
            Assert.NotNull(GameObject.Find("Flower" + i));
            Assert.Null(GameObject.Find("HeadPart" + i));
        });

        Run("jump");
        // Jump reloads MainScene, so a new PlayerMovement is found.
        Assert.NotSame(player, Player);
        Assert.True(Player.IsBuried);
    }

    [Fact]
    public void GameOverWaitsTwoSecondsThenFadesAndRestarts()
    {
        // The constructor has already loaded MainScene; this replaces it.
        Engine.Load("GameOver3");
        var sprite = GameObject.Find("Sprite").GetComponent<SpriteRenderer>();
        var text = GameObject.Find("Text").GetComponent<TextMeshProUGUI>();
        // The jump within the first 50 frames (one second) is ignored, so 60 frames later the
        // sprite is still opaque.
        Run("wait 50", "jump", "wait 60");
        Assert.Equal(1f, sprite.color.a);
        Run("jump", "wait 25");
        // Half a second after the accepted jump both alphas are at 0.5.
        Assert.Equal(0.5f, sprite.color.a, 3);
        Assert.Equal(0.5f, text.color.a, 3);
        LoadsAfter(220, 10, "MainScene");
    }

    [Fact]
    public void MoversVisitTheirWaypointsAndWait()
    {
        Run("wait 1");
        var movers = new[] { Tagged("Hook")[0].transform, Tagged("Guillotine")[0].transform };
        var start = movers.Select(m => m.position).ToArray();
        Run("wait 56");
        // Hook and guillotine move one unit down to their first waypoint, wait there, return to
        // the start, then go down again.
        Assert.All(movers, (m, i) => Assert.Equal(start[i].y - 1, m.position.y, 3));
        Run("wait 38");
        Assert.All(movers, (m, i) => Assert.Equal(start[i].y - 1, m.position.y, 3));
        Run("wait 65");
        Assert.All(movers, (m, i) => Assert.Equal(start[i], m.position));
        Run("wait 110");
        Assert.All(movers, (m, i) => Assert.Equal(start[i].y - 1, m.position.y, 3));
    }

    [Fact]
    public void MoversWithoutWaypointsStay()
    {
        // These objects are created with no waypoint list set.
        var movers = new Component[] { new GameObject("A").AddComponent<Hook>(), new GameObject("B").AddComponent<MoveCtrl>() };
        Run("wait 5");
        Assert.All(movers, m => Assert.Equal(Vector3.zero, m.transform.position));
    }

    [Fact]
    public void CloudDriftsLeftAndWraps()
    {
        var kumo = GameObject.Find("Kumo").transform;
        var x = kumo.localPosition.x;
        Run("wait 50");
        // Fifty frames, one second, move the cloud 0.1 left.
        Assert.Equal(x - 0.1f, kumo.localPosition.x, 3);
        kumo.localPosition = new Vector3(-11.999f, 3, 0);
        Run("wait 1");
        // One frame of 0.002 takes -11.999 to -12.001; the expected 11.999 is that plus 24.
        Assert.Equal(12f - 0.001f, kumo.localPosition.x, 3);
    }

    [Theory]
    [InlineData("ja-JP", "ジャンプで引っこ抜く")]
    [InlineData("fr-FR", "Press Jump to pull it out")]
    public void TextFollowsTheSystemLanguage(string culture, string expected)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Run("wait 1");
        Assert.Equal(expected, GameObject.Find("Guide").GetComponent<TextMeshProUGUI>().text);
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void RestKeepsItsTextUntilItFindsTheGoal()
    {
        Release();
        var text = GameObject.Find("Rest").GetComponent<TextMeshProUGUI>();
        var goal = GameObject.Find("Goal");
        goal.SetActive(false);
        // With the field cleared and the goal inactive, GameObject.Find cannot see it either, so
        // the text must stay as it was.
        GameObject.Find("Rest").GetComponent<Rest>().Set("Goal", null);
        text.text = "?";
        Run("wait 1");
        Assert.Equal("?", text.text);
        goal.SetActive(true);
        Run("wait 2");
        // Still near x 0 after release, the player is 75 from the goal trigger.
        Assert.Equal("のこり 75m", text.text);
    }
}
