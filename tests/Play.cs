/*
 * Test helpers that load the registered scenes and drive the game through text commands, with each
 * command asserted to succeed. A test calls Level or Menu first, then advances play with Type and
 * Frames, which both go through Program.Run. The remaining members build dialogs and executors or
 * read results back from the dialogs, GameState and vectors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes and plays them through its typed input.</summary>
public static class Play
{
    static Play() => Scenes.Register();

    public static void Level(int seed = 7)
    {
        // Clearing the gamepad and seeding Random before the load makes a run start from the same
        // state for a given seed.
        Gamepad.current = null;
        Random.InitState(seed);
        Host.LoadScene(Scenes.Level);
        Host.Step();
    }

    public static void Menu() => Host.LoadScene(Scenes.Menu);

    /// <summary>
    /// Splits on single spaces, so "wait 200" becomes ["wait", "200"]; if Run returns false, the
    /// test fails.
    /// </summary>
    public static void Type(string command) => Assert.True(Program.Run(command.Split(' ')));

    public static void Frames(int count) => Type("wait " + count);

    public static string Lost => Scenes.dialogs.lost.textMesh.text;
    public static string Found => Scenes.dialogs.found.textMesh.text;

    public static Dialog Say(params (int character, string text)[] speeches) =>
        new Dialog(speeches.Select(s => new Dialog.Speech { speech = s.text, character = s.character, lettersPerSecond = 20 }).ToList());

    public static Interactable.Executor Do(Interactable.Executor.Operation operation, string key, int value = 0, int speechIndex = 0) =>
        new Interactable.Executor { operation = operation, key = key, value = value, speechIndex = speechIndex };

    /// <summary>
    /// Compares by distance, not per component: (0,0,0) against (0.006,0,0.006) is about 0.0085
    /// apart and passes the default 0.01.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True((expected - actual).magnitude < within, $"expected {expected}, got {actual}");

    public static Vector2 Flat(Vector3 v) => new Vector2(v.x, v.z);

    public static List<string> Inventory => GameState.GetInventory();
}
