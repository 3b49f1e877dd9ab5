/*
 * Tests the rules that conditions, executors, dialogs, interaction and fading keep, each at its
 * boundary. The first two tests reset GameState and check values directly. The rest load the
 * level, then drive it with typed commands and frame waits.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;
using Is = Interactable.Condition.Operator;
using Op = Interactable.Executor.Operation;

/// <summary>The rules that the jobs rest on, each where it can break.</summary>
public class RuleTests
{
    [Fact]
    public void ConditionsReadAnUnsetKeyAsZeroAndEMeansOrEqual()
    {
        GameState.Reset();
        // The key is unset and read as 0, so GreaterThan -1 passes (0 > -1) and EGreaterThan 0
        // passes (0 >= 0), which shows that E adds equality.
        foreach ((Is operation, int value, bool passes) in new[]
        {
            (Is.Equals, 0, true), (Is.Equals, 1, false), (Is.NotEqual, 1, true), (Is.NotEqual, 0, false),
            (Is.GreaterThan, -1, true), (Is.GreaterThan, 0, false), (Is.EGreaterThan, 0, true), (Is.EGreaterThan, 1, false),
            (Is.LessThan, 1, true), (Is.LessThan, 0, false), (Is.ELessThan, 0, true), (Is.ELessThan, -1, false),
        })
            Assert.True(passes == new Interactable.Condition { key = "unset", operation = operation, value = value }.Evaluate(), $"{operation} {value}");
    }

    [Fact]
    public void ExecutorsCountFromZeroAndTheInventoryHoldsEachKeyOnce()
    {
        GameState.Reset();
        Do(Op.Add, "coins", 3).Execute();
        Do(Op.Subtract, "debt", 2).Execute();
        Assert.Equal((3, -2), (GameState.GetValue("coins", 9), GameState.GetValue("debt", 9)));
        Do(Op.AddInventory, "key").Execute();
        Do(Op.AddInventory, "key").Execute();
        Assert.Equal(new[] { "key" }, Inventory);
        Do(Op.RemoveInventory, "key").Execute();
        Assert.Empty(Inventory);
    }

    [Fact]
    public void ADialogAskedForWhileOnePlaysIsDroppedAndLateExecutorsNeverRun()
    {
        Level();
        LostAndFoundController dialogs = Scenes.dialogs;
        // The dialog has only speech 0, so the executor with speechIndex 1 is expected never to
        // run.
        dialogs.PlayDialog(Say((0, "One")), Do(Op.Set, "late", 1, 1), Do(Op.Set, "first", 1, 0));
        // This is asked for while the first dialog still plays, so it and its executor are
        // expected to be dropped, not queued.
        dialogs.PlayDialog(Say((1, "Two")), Do(Op.Set, "dropped", 1, 0));
        Frames(200);
        Assert.Equal((1, 0, 0), (GameState.GetValue("first", 0), GameState.GetValue("late", 0), GameState.GetValue("dropped", 0)));
    }

    [Fact]
    public void InteractDoesNothingWithNothingInRangeAndItsFirstPressAfterUnblockingIsSwallowed()
    {
        Level();
        LostAndFoundController dialogs = Scenes.dialogs;
        Type("interact");
        Assert.False(dialogs.IsDialogPlaying());

        Scenes.player.transform.position = new Vector3(1.5f, 0, 0);
        Frames(2);
        Scenes.player.SetInputBlocked(true);
        Type("interact");
        Assert.False(dialogs.IsDialogPlaying());
        Scenes.player.SetInputBlocked(false);
        // The first press after unblocking is expected to be swallowed; only the second opens the
        // dialog.
        Type("interact");
        Assert.False(dialogs.IsDialogPlaying());
        Type("interact");
        Assert.True(dialogs.IsDialogPlaying());
    }

    [Fact]
    public void FadingToAnEmptySceneNameEndsOnBlackAndLoadsNothing()
    {
        Level();
        FadeUI fade = Scenes.fade;
        Frames(60);
        // An empty name should leave the image fully opaque; fade still existing shows no new
        // scene replaced it.
        fade.LoadScene("");
        Frames(120);
        Assert.True(fade);
        Assert.Equal(1f, fade.GetComponent<Image>().color.a);
    }
}
