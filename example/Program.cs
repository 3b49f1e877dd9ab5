using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;
using Phase = UnityEngine.InputSystem.InputActionPhase;

/// <summary>
/// Does the host's part that Unity does: loads the menu, reads one typed command a line and delivers
/// it as PlayerInput would, runs the frames and prints what a player would see.
/// </summary>
public static class Program
{
    const string Usage = "usage: move X Y | interact | inventory | cursor left|right | nav left|right | skip | gamepad on|off | wait N";
    /// <summary>
    /// True while the last delivered move was nonzero. A further move then sends only Performed, so
    /// Started comes once per hold, as with a held stick.
    /// </summary>
    static bool moving;

    public static void Main()
    {
        Scenes.Register();
        Host.LoadScene(Scenes.Menu);
        Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                Console.WriteLine(Usage);
            Show();
        }
    }

    /// <summary>Delivers one command, then runs a frame; "wait N" runs N frames.</summary>
    public static bool Run(string[] words)
    {
        PlayerController player = Scenes.player;
        // A missing or destroyed player converts to false. In the menu, level commands are still
        // accepted and still run a frame, but deliver nothing.
        bool inLevel = player;
        // words[0] needs at least one word. Main skips blank lines, so it never passes an empty
        // array.
        switch (words[0])
        {
            // "wait 0" is accepted and runs no frame. A negative or unparsed count falls through
            // to the usage text.
            case "wait" when words.Length == 2 && int.TryParse(words[1], out int frames) && frames >= 0:
                for (int i = 0; i < frames; i++)
                    StepAndTell();
                return true;
            // Number gives null for NaN and infinities, so this case rejects them.
            case "move" when words.Length == 3 && Number(words[1]) is float x && Number(words[2]) is float y:
                // In the level, "move 0 0" sends Canceled, which is how a released stick reads.
                if (inLevel && (x != 0 || y != 0))
                {
                    if (!moving)
                        player.OnMove(new InputAction.CallbackContext(Phase.Started, new Vector2(x, y)));
                    player.OnMove(new InputAction.CallbackContext(Phase.Performed, new Vector2(x, y)));
                }
                else if (inLevel)
                    player.OnMove(new InputAction.CallbackContext(Phase.Canceled, new Vector2(0, 0)));
                moving = x != 0 || y != 0;
                break;
            case "interact" when words.Length == 1:
                if (inLevel) Press(player.OnInteract, 0);
                break;
            case "inventory" when words.Length == 1:
                if (inLevel) Press(player.OnInventory, 0);
                break;
            case "cursor" when words.Length == 2 && Side(words[1]) is int side:
                if (inLevel) Press(player.CursorAdjust, side);
                break;
            case "nav" when words.Length == 2 && Side(words[1]) is int way:
                if (inLevel) Press(Scenes.inventory.OnInventoryNavigate, way);
                break;
            case "skip" when words.Length == 1:
                if (inLevel) player.Skip();
                break;
            // The pattern groups as words[1] is ("on" or "off").
            case "gamepad" when words.Length == 2 && words[1] is "on" or "off":
                Gamepad.current = words[1] == "on" ? new Gamepad() : null;
                break;
            default:
                return false;
        }
        StepAndTell();
        return true;
    }

    /// <summary>Runs a frame and prints each line that a speaker finished or cut short in it.</summary>
    static void StepAndTell()
    {
        // The texts are taken before the step because the step may replace a line or destroy its
        // speaker.
        UICharacter[] speakers = Scenes.player ? new[] { Scenes.dialogs.lost, Scenes.dialogs.found } : new UICharacter[0];
        string[] before = speakers.Select(s => s.textMesh.text).ToArray();
        Host.Step();
        // A line counts as said once the new text no longer continues it. "Hello?" becoming
        // "Hello? Where" is still being typed and prints nothing, while "Hello?" becoming "" or
        // "Lost, like" prints "Hello?".
        for (int i = 0; i < speakers.Length; i++)
            if (before[i].Length > 0 && (!speakers[i] || !speakers[i].textMesh.text.StartsWith(before[i])))
                Console.WriteLine($"  {speakers[i].name.ToLower()} said \"{before[i]}\"");
    }

    /// <summary>
    /// With the invariant culture, "0.5" parses the same on any locale.
    /// </summary>
    static float? Number(string word) =>
        float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) && float.IsFinite(n) ? n : null;

    static int? Side(string word) => word == "left" ? -1 : word == "right" ? 1 : null;

    /// <summary>A button press, or a press of left or right: started, performed, then canceled.</summary>
    static void Press(Action<InputAction.CallbackContext> action, int x)
    {
        // All three phases go out before the frame runs, so a handler sees both press and release
        // ahead of the same frame.
        action(new InputAction.CallbackContext(Phase.Started, new Vector2(x, 0)));
        action(new InputAction.CallbackContext(Phase.Performed, new Vector2(x, 0)));
        action(new InputAction.CallbackContext(Phase.Canceled, new Vector2(0, 0)));
    }

    static void Show()
    {
        Console.WriteLine($"  scene {Host.SceneName} at {Time.time:0.00}s, fade alpha {Scenes.fade.GetComponent<UnityEngine.UI.Image>().color.a:0.00}");
        PlayerController player = Scenes.player;
        if (!player)
            return;
        SpriteRenderer cursor = player.interactCursor;
        // The cursor counts as on an interactable only while it is mostly opaque and within 0.01
        // of that interactable's position.
        Interactable on = Object.FindObjectsOfType<Interactable>()
            .FirstOrDefault(i => cursor.color.a > 0.5f && (i.transform.position - cursor.transform.position).magnitude < 0.01f);
        string selected = on ? on.name : "nothing";
        Console.WriteLine($"  player at {player.transform.position}, cursor on {selected}");
        Console.WriteLine($"  lost says \"{Scenes.dialogs.lost.textMesh.text}\", found says \"{Scenes.dialogs.found.textMesh.text}\"");
        InventoryManager inventory = Scenes.inventory;
        Console.WriteLine($"  inventory {(inventory.IsInventoryOpen() ? "open" : "closed")}: slots "
            + string.Join(", ", inventory.slots.Select(s => s.sprite.name)) + $"; detail {inventory.detailItem.sprite.name}");
        string lit = string.Join(", ", Object.FindObjectsOfType<EnergyTotem>().Where(t => t.animator.GetBool("On")).Select(t => t.name));
        Console.WriteLine($"  totems lit: {(lit.Length > 0 ? lit : "none")}; gated wall door {(Scenes.gatedWall.hasDoor ? "open" : "shut")}");
        MovingInteractable gate = Scenes.gate;
        // The gate reads as open once the slab is within 0.5 of its opened position.
        string gateState = (gate.toBeMoved.transform.localPosition - gate.opened).magnitude < 0.5f ? "open" : "closed";
        Console.WriteLine($"  door {(Scenes.door ? $"at {Scenes.door.rotZ:0}°" : "gone")}, gate {gateState} ({(gate.locked ? "locked" : "unlocked")}), "
            + $"walls hidden: {Object.FindObjectsOfType<SizeableWall>().Count(w => w.hidden)}");
    }
}
