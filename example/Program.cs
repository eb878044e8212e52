// The host's part, which the Unity engine plays in the game: it builds the scenes in code, loads
// MainScene and runs the commands typed on standard input, one a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

// Scenes must be registered before the first load, because Engine.Load looks the name up in its
// builder table and an unregistered name throws there.
Scenes.Register();
Engine.Load("MainScene");
// Input ends when ReadLine gives null; each line is one command, and a blank line does nothing.
string line;
while ((line = Console.ReadLine()) != null) Host.Run(line);

/// <summary>Runs frames from commands, and tells the player of trigger contacts as physics would.</summary>
public static class Host
{
    /// <summary>
    /// Every frame advances Time.time by this step, so 50 frames make one second; the tests' frame
    /// counts rely on this.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Holds the collider last entered by "touch"; while it is set, every frame first sends
    /// OnTriggerStay2D. It is static and survives a scene load, so it can name an object no longer
    /// in the scene; Tell then refuses to send.
    /// </summary>
    static Collider2D touching;

    public static void Run(string line)
    {
        // Empty entries are dropped, so runs of spaces give no empty words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // The count is the second word when it parses as an integer, else 1: "right" and "right x"
        // both run one frame, "wait 50" runs fifty. A zero or negative count runs no frame, and
        // "jump" ignores it.
        int n = words.Length > 1 && int.TryParse(words[1], out var count) ? count : 1;
        switch (words[0])
        {
            // Engine.Step clears ButtonsDown at the end of the frame, so the button reads as
            // pressed in exactly one frame.
            case "jump": Input.ButtonsDown.Add("Jump"); Frames(1, 0); break;
            case "right": Frames(n, 1); break;
            case "left": Frames(n, -1); break;
            case "wait": Frames(n, 0); break;
            case "touch":
                var tag = words.Length > 1 ? words[1] : "";
                // The first active object with the tag is used, and only its own Collider2D; an
                // object without one is reported as untagged.
                var other = Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag)?.GetComponent<Collider2D>();
                if (other == null)
                {
                    Console.WriteLine($"no object is tagged {tag}");
                    return;
                }
                // A new contact replaces any earlier one without an exit message, and if the enter
                // message cannot be sent the earlier contact is dropped as well.
                touching = Tell("OnTriggerEnter2D", other) ? other : null;
                if (touching == null) Console.WriteLine("no contact: the player's body is not in the physics");
                break;
            case "leave":
                // With no contact, Tell gets null and sends nothing; the contact is cleared either
                // way.
                Tell("OnTriggerExit2D", touching);
                touching = null;
                break;
            case "show": Show(); break;
            default:
                // Unknown commands, like a failed touch, return before the status line.
                Console.WriteLine($"unknown command: {line}");
                return;
        }
        // After each known command a status line shows the scene, the time to two decimals and,
        // when an active object named Player exists, its position followed by the names of
        // PlayerMovement's own public bool fields that are true; inherited fields are left out.
        var player = GameObject.Find("Player");
        var flags = player == null ? "" : $" player {player.transform.position}" + string.Concat(typeof(PlayerMovement).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(f => f.FieldType == typeof(bool) && (bool)f.GetValue(player.GetComponent<PlayerMovement>())).Select(f => " " + f.Name));
        Console.WriteLine($"{Engine.Scene} t={Time.time:F2}{flags}");
    }

    static void Frames(int n, float horizontal)
    {
        // The axis holds for all n frames and is reset afterwards, so the next command starts with
        // no horizontal input.
        Input.Axes["Horizontal"] = horizontal;
        for (int i = 0; i < n; i++)
        {
            // Tell rechecks its conditions each frame, so stay messages stop once the player's
            // body or collider is off, while the contact stays recorded.
            if (touching != null) Tell("OnTriggerStay2D", touching);
            Engine.Step(FrameTime);
        }
        Input.Axes["Horizontal"] = 0;
    }

    /// <summary>Sends a trigger message while the player's body is simulated, its collider on and the other in the scene.</summary>
    static bool Tell(string message, Collider2D other)
    {
        var player = GameObject.Find("Player");
        // The player is checked before its components are read. Engine.Objects holds only the
        // current scene's objects, so a contact recorded before a load is not delivered.
        if (player == null || other == null || !player.GetComponent<Rigidbody2D>().simulated || !player.GetComponent<Collider2D>().enabled
            || !Engine.Objects().Contains(other.gameObject)) return false;
        // The message goes to the player object's own scripts, not to its children.
        player.SendMessage(message, other);
        return true;
    }

    static void Show()
    {
        // Objects are listed in scene order: each root, then its descendants depth-first.
        foreach (var g in Engine.Objects().Where(g => g.activeInHierarchy))
        {
            var s = $"{g.name} {g.transform.position}";
            var sprite = g.GetComponent<SpriteRenderer>();
            // A disabled renderer shows "hidden" in place of the sprite name; alpha is printed to
            // two decimals.
            if (sprite != null) s += $" sprite {(sprite.enabled ? sprite.sprite?.name : "hidden")} a={sprite.color.a:F2}";
            var text = g.GetComponent<TextMeshProUGUI>();
            if (text != null) s += $" text \"{text.text}\" a={text.color.a:F2}";
            var hinge = g.GetComponent<HingeJoint2D>();
            if (hinge != null) s += $" limits {hinge.limits.min}..{hinge.limits.max}";
            var body = g.GetComponent<Rigidbody2D>();
            if (body != null) s += $" velocity {body.velocity}";
            Console.WriteLine(s);
        }
    }
}

/// <summary>The scenes that the scripts load by name, built in code; art is blank named placeholders.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Register("MainScene", MainScene);
        for (int i = 1; i <= 5; i++)
        {
            // A for loop has one variable shared by all iterations, so without this copy every
            // lambda would see i after the loop ends and build GameOver(6).
            int n = i;
            Engine.Register("GameOver" + n, () => GameOver(n));
        }
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y end up relative to the parent: Head at
    /// (0, 0.5) sits half a unit above Body wherever Body is.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        if (parent != null) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static SpriteRenderer Sprite(GameObject g, string sprite)
    {
        var renderer = g.AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite { name = sprite };
        return renderer;
    }

    static TextMeshProUGUI Text(GameObject g, string ja, string en)
    {
        var text = g.AddComponent<TextMeshProUGUI>();
        // Both language strings go to a TextSelector on the same object; the text component itself
        // starts empty.
        g.AddComponent<TextSelector>().Set("jaText", ja).Set("enText", en);
        return text;
    }

    /// <summary>A stage block prefab with its width and its ground.</summary>
    static GameObject Block(string name, int width)
    {
        // The block is a prefab and stays out of the scene. Its Ground child is created in the
        // scene, and parenting then takes it off the roots. Ground sits at half the width, e.g. x
        // 10 for width 20.
        var block = new GameObject(name, prefab: true);
        block.AddComponent<StageBlock>().Width = width;
        Obj("Ground", block, width / 2f, 0, "Ground").AddComponent<Collider2D>();
        return block;
    }

    static GameObject Trigger(GameObject block, string tag, float x, float y)
    {
        // Each trigger is named and tagged after its hazard, which is how the host's "touch" finds
        // it.
        var g = Obj(tag, block, x, y, tag);
        g.AddComponent<Collider2D>();
        return g;
    }

    public static void MainScene()
    {
        var player = Obj("Player");
        player.AddComponent<Rigidbody2D>().freezeRotation = true;
        player.AddComponent<Collider2D>();
        player.AddComponent<AudioSource>();
        var movement = player.AddComponent<PlayerMovement>();
        // Set finds a field by name and throws if there is none, so each clip name must match a
        // PlayerMovement field.
        foreach (var clip in new[] { "se_jump", "se_nuka", "se_hook", "se_guillotine", "start_kyu", "start_pon", "se_goal" })
            movement.Set(clip, new AudioClip { name = clip });
        player.AddComponent<PlayerSound>().Set("Clip", new AudioClip { name = "se_footstep" });

        var body = Obj("Body", player);
        var animator = body.AddComponent<PlayerAnimator>().Set("HookDead", new Sprite { name = "hook_dead" });
        for (int i = 1; i <= 4; i++) animator.Set("Running0" + i, new Sprite { name = "running0" + i });
        Sprite(body, "running01");

        var head = Obj("Head", body, 0, 0.5f);
        head.AddComponent<HeadCtrl>();
        for (int i = 1; i <= 3; i++)
        {
            // The three parts sit at x -1, 0 and 1 (i - 2). The matching flowers hang from the
            // player at the same x and start inactive.
            var part = Obj("HeadPart" + i, head, i - 2, 0.3f);
            part.AddComponent<Rigidbody2D>();
            part.AddComponent<HingeJoint2D>();
            Sprite(part, "head" + i);
            var flower = Obj("Flower" + i, player, i - 2, 0.8f);
            Sprite(flower, "flower" + i);
            flower.SetActive(false);
            movement.Set("HeadSprite" + i, part).Set("FlowerSprite" + i, flower);
        }
        // The guillotine pieces form a prefab, out of the scene until something instantiates them.
        var parts = new GameObject("GuillotineParts", prefab: true);
        Sprite(Obj("Blade", parts), "guillotine_blade");
        Sprite(Obj("Pieces", parts), "body_pieces");
        movement.Set("GuillotineParts", parts).Set("hook_offset", new Vector3(0, -0.5f, 0));

        var camera = Obj("Main Camera", null, 0, 1);
        camera.AddComponent<CameraMovement>().Set("player", player).Set("offset_x", 3f);
        Sprite(Obj("Kumo", camera, 4, 3), "kumo").gameObject.AddComponent<Kumo>();

        var start = Block("StartBlock", 10);
        var hazards = Block("HazardBlock", 20);
        // The hook's waypoints are an offset one unit down and the zero offset, each at speed 1
        // with a stop time of 1; the guillotine below gets the same pair.
        Trigger(hazards, "Hook", 4, 3).AddComponent<Hook>().Set("ParamList", new List<Hook.Param>
        {
            new Hook.Param { speed = 1, stopTime = 1, posOffset = new Vector3(0, -1, 0) },
            new Hook.Param { speed = 1, stopTime = 1 },
        });
        Trigger(hazards, "Nuka", 8, 0);
        Trigger(hazards, "Guillotine", 12, 4).AddComponent<MoveCtrl>().Set("ParamList", new List<MoveCtrl.Param>
        {
            new MoveCtrl.Param { speed = 1, stopTime = 1, posOffset = new Vector3(0, -1, 0) },
            new MoveCtrl.Param { speed = 1, stopTime = 1 },
        });
        Trigger(hazards, "Stone", 16, 1);
        var goal = Block("GoalBlock", 10);
        Trigger(goal, "Goal", 5, 1);
        // Only the hazard block is offered as a middle block. With widths 10 and 20, the tests
        // expect clones at x 0, 10, 30, 50 and 70.
        Obj("StageGenerator").AddComponent<StageGenerator>().Set("BlockCount", 3).Set("StageBlocks", new List<GameObject> { hazards })
            .Set("StartStageBlock", start).Set("GoalStageBlock", goal);

        var rest = Obj("Rest");
        rest.AddComponent<Rest>().Set("Text", rest.AddComponent<TextMeshProUGUI>()).Set("Player", movement);
        var title = Obj("Title");
        title.AddComponent<Title>().Set("Sprite", Sprite(title, "title")).Set("Player", movement);
        Text(Obj("Guide"), "ジャンプで引っこ抜く", "Press Jump to pull it out");
    }

    public static void GameOver(int n)
    {
        var text = Text(Obj("Text"), "ジャンプでもう一度", "Press Jump to try again");
        // The prompt starts fully transparent (alpha 0).
        text.color = new Color(1, 1, 1, 0);
        // Each game-over scene shows its own sprite, gameover1 to gameover5.
        Obj("GameOver").AddComponent<GameOver>().Set("Text", text).Set("Sprite", Sprite(Obj("Sprite"), "gameover" + n));
    }
}
