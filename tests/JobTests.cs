/*
 * Plays the game's scenes and checks one feature per fact: each test builds a scene with Menu or
 * Level, advances time with Host.Step or Frames, feeds input through Type, and asserts on
 * component fields that only hold their values after those frames. Object.Instantiate in these
 * tests runs the clone's Awake at once and returns the clone's matching component, so a cloned
 * totem, sage or wall joins the running scene straight away. Positions and rotations are compared
 * with Near or within 0.01, and ramps such as alpha or volume to two or three decimals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;
using Op = Interactable.Executor.Operation;

/// <summary>One test a job, played through the scenes that the example builds.</summary>
public class JobTests
{
    [Fact]
    public void MenuLoadsTheLevelAndTheFadeRunsInThenOutBeforeTheNextScene()
    {
        Menu();
        // One step after Menu is enough for the level to be the loaded scene.
        Host.Step();
        Assert.Equal(Scenes.Level, Host.SceneName);
        Image image = Scenes.fade.GetComponent<Image>();
        // The expected alphas, 0.5 after 30 frames and 0 after 31 more, fit a fade-in that lowers
        // alpha by about 1/60 each frame from 1.
        Frames(30);
        Assert.Equal(0.5f, image.color.a, 2);
        Frames(31);
        Assert.Equal(0f, image.color.a);

        FadeUI fade = Scenes.fade;
        fade.LoadScene(Scenes.Level);
        var alphas = new List<float>();
        // fade converts to false once its object is destroyed, which ends the loop; the 200-frame
        // cap turns a fade that never finishes into a failed count instead of a hang.
        for (int frame = 0; frame < 200 && fade; frame++)
        {
            Host.Step();
            alphas.Add(image.color.a);
        }
        // The alpha is read after each step, so the count includes the step on which the fade
        // finished; 61 readings that never dip and end at exactly 1 mean the fade-out ends fully
        // opaque.
        Assert.Equal(61, alphas.Count);
        Assert.Equal(alphas.OrderBy(a => a), alphas);
        Assert.Equal(1f, alphas.Last());
    }

    [Fact]
    public async Task RoomsNeverOverlapAndEachBridgeJoinsTwoDoorWallsAndOtherSidesAreSolid()
    {
        foreach (int seed in Enumerable.Range(0, 10).Append(20497))
        {
            // Seed 20497 leaves a queued room with every side doored or blocked; generation must still end.
            await Task.Run(() => Level(seed)).WaitAsync(System.TimeSpan.FromSeconds(10));
            // Walls are filtered out because SizeableWall is a kind of SizeableFloor; rooms and
            // bridges are then told apart only by the name Bridge.
            SizeableFloor[] floors = Object.FindObjectsOfType<SizeableFloor>().Where(f => !(f is SizeableWall)).ToArray();
            Rect[] rooms = floors.Where(f => f.name != "Bridge").Select(f => f.GetRect()).ToArray();
            Rect[] bridges = floors.Where(f => f.name == "Bridge").Select(f => f.GetRect()).ToArray();
            // The gated wall is left out so that every remaining wall belongs to a room side,
            // which the count of four per room below relies on.
            SizeableWall[] walls = Object.FindObjectsOfType<SizeableWall>().Where(w => w != Scenes.gatedWall).ToArray();

            Assert.InRange(rooms.Length, RoomGenerator.MIN_ROOMS, RoomGenerator.MAX_ROOMS);
            // One bridge fewer than rooms is the count of a tree over the rooms; whether every
            // room is reached is not asserted.
            Assert.Equal(rooms.Length - 1, bridges.Length);
            // Overlaps is strict, so rooms that only share an edge pass.
            for (int i = 0; i < rooms.Length; i++)
                for (int j = i + 1; j < rooms.Length; j++)
                    Assert.False(rooms[i].Overlaps(rooms[j]));

            // For each side, the midpoint in Flat's 2D form must have exactly one wall within
            // 0.01, and that wall's floorSize.x must equal the side's length; for Rect(0, 0, 4, 2)
            // the top side is at (2, 2) with length 4 and the left side at (0, 1) with length 2.
            foreach (Rect room in rooms)
                foreach ((Vector2 side, float length) in new[]
                {
                    (new Vector2(room.center.x, room.yMax), room.width), (new Vector2(room.center.x, room.yMin), room.width),
                    (new Vector2(room.xMin, room.center.y), room.height), (new Vector2(room.xMax, room.center.y), room.height),
                })
                    Assert.Equal(length, Assert.Single(walls, w => (Flat(w.transform.position) - side).magnitude < 0.01f).floorSize.x);
            // Exactly four per room, so no room side has a second wall.
            Assert.Equal(4 * rooms.Length, walls.Length);

            foreach (Rect bridge in bridges)
            {
                // A door counts for this bridge when its hole lies 0.5 from the bridge centre,
                // give or take 0.01.
                Vector2[] doors = walls.Where(w => w.hasDoor).Select(w => Flat(w.doorHole.transform.position))
                    .Where(d => System.MathF.Abs((d - bridge.center).magnitude - 0.5f) < 0.01f).ToArray();
                Assert.Equal(2, doors.Length);
                // Two doors at opposite ends are mirror images through the centre, so their sum is
                // twice the centre: with centre (3, 1) and doors (3, 1.5) and (3, 0.5) the sum is
                // (6, 2).
                Assert.True((doors[0] + doors[1] - bridge.center * 2).magnitude < 0.01f, "doors on opposite ends");
            }
            // Two doors per bridge and no others, so no other wall carries a door.
            Assert.Equal(2 * bridges.Length, walls.Count(w => w.hasDoor));
        }
    }

    [Fact]
    public void WallsSplitAroundTheirDoorAndFloorsSizeTheirSpriteAndCollider()
    {
        Level();
        SizeableWall wall = Object.Instantiate(Scenes.wallPrefab).GetComponent<SizeableWall>();
        wall.transform.position = new Vector3(20, 0, 20);
        // Turned 90 degrees about y and sized 5 by 2, so the door split is checked on a rotated
        // wall.
        wall.transform.rotation = Quaternion.Euler(0, 90, 0);
        wall.floorSize = new Vector2(5, 2);
        wall.SetDoorLocation(wall.transform.position);
        Host.Step();
        // Left and right pieces of 2 and a top piece of 1 fit a centred door 1 wide and 1 high: 2
        // + 1 + 2 = 5 across and 1 + 1 = 2 up.
        Assert.Equal(2f, wall.leftWall.size.x, 3);
        Assert.Equal(2f, wall.rightWall.size.x, 3);
        Assert.Equal(1f, wall.topWall.size.y, 3);
        var materials = new List<Material>();
        wall.meshRenderer.GetMaterials(materials);
        // The material's main texture scale follows floorSize, here (5, 2).
        Assert.Equal(new Vector2(5, 2), materials[0].GetTextureScale("_MainTex"));

        // Without a door the left piece alone spans the full 5 and sits at the wall's middle, and
        // the right piece and the door hole are switched off.
        wall.hasDoor = false;
        Host.Step();
        Assert.Equal(5f, wall.leftWall.size.x);
        Assert.Equal(0f, wall.leftWall.center.x);
        Assert.Equal(0f, wall.leftWall.transform.localPosition.x);
        Assert.False(wall.rightWall.gameObject.activeSelf);
        Assert.False(wall.doorHole.activeSelf);

        SizeableFloor floor = Object.Instantiate(Scenes.floorPrefab).GetComponent<SizeableFloor>();
        // The rect's x and y become world x and z: Rect(20, 30, 4, 3) has its centre at (22,
        // 31.5), so the floor is expected at (22, 0, 31.5), with sprite and collider both 4 by 3.
        floor.SetFromRect(new Rect(20, 30, 4, 3));
        Host.Step();
        Assert.Equal(new Vector2(4, 3), floor.GetComponent<SpriteRenderer>().size);
        BoxCollider collider = floor.GetComponent<BoxCollider>();
        Assert.Equal((4f, 3f), (collider.size.x, collider.size.y));
        Near(new Vector3(22, 0, 31.5f), floor.transform.position);
    }

    [Fact]
    public void TotemsLightThroughAnUnblockedChainAndOpenTheGatedWall()
    {
        Level();
        EnergyTotem source = Scenes.sourceTotem, relay = Scenes.relayTotem;
        // With the gated wall still closed, the source lights but the relay does not, and the one
        // beam runs from the source's line point to (0.9, 0.5, 2).
        Frames(3);
        Assert.True(source.animator.GetBool("On"));
        Assert.False(relay.animator.GetBool("On"));
        Assert.False(Scenes.gatedWall.hasDoor);
        LineRenderer beam = Assert.Single(Object.FindObjectsOfType<LineRenderer>());
        Near(source.linePoint.transform.position, beam.GetPosition(0));
        Near(new Vector3(0.9f, 0.5f, 2), beam.GetPosition(1));

        // A third totem 1.5 to the left of the relay; cloned with a position and rotation, it is
        // placed before its Awake runs.
        EnergyTotem end = Object.Instantiate(relay.gameObject, relay.transform.position + new Vector3(-1.5f, 0, 0), Quaternion.identity)
            .GetComponent<EnergyTotem>();
        // Opening the gate is expected, within 60 frames, to light the relay and the new totem,
        // give the gated wall its door and leave four beams.
        Scenes.gate.Unlock();
        Scenes.gate.Interact();
        Frames(60);
        Assert.True(relay.animator.GetBool("On"));
        Assert.True(end.animator.GetBool("On"));
        Assert.True(Scenes.gatedWall.hasDoor);
        Assert.Equal(4, Object.FindObjectsOfType<LineRenderer>().Length);
    }

    [Fact]
    public void MovingEasesTowardTheInputFacesTheWayAndStopsWhileTheInventoryIsOpen()
    {
        Level();
        Rigidbody body = Scenes.player.GetComponent<Rigidbody>();
        // A single input already gives 0.4, a fifth of the 2 reached after 60 frames, so speed
        // eases toward the target rather than jumping.
        Type("move 1 0");
        Assert.Equal(0.4f, body.velocity.x, 3);
        Frames(60);
        Assert.Equal(2f, body.velocity.x, 2);
        // The sprite is unflipped while moving right and flipped after 30 frames of moving left.
        Assert.False(Scenes.player.sr.flipX);
        Type("move -1 0");
        Frames(30);
        Assert.True(Scenes.player.sr.flipX);

        // With the inventory open, upward input for 60 frames leaves the body at rest.
        Type("inventory");
        Type("move 0 1");
        Frames(60);
        Assert.True(body.velocity.magnitude < 0.01f);
        Type("move 0 0");
    }

    [Fact]
    public void InteractingCyclesThroughWhatIsInRangeAndPlaysTheFirstPassingDialog()
    {
        Level();
        Type("move 1 0");
        Frames(40);
        Type("move 0 0");
        Interactable sage = Scenes.sage;
        // A second sage half a unit away along z, so two targets are in range while the cursor
        // starts on the first one.
        Interactable twin = Object.Instantiate(sage, sage.transform.position + new Vector3(0, 0, 0.5f), Quaternion.identity);
        Frames(30);
        Transform cursor = Scenes.player.interactCursor.transform;
        Assert.Equal(sage.transform.position, cursor.position);
        // With two targets each press moves the cursor to the other one in either direction, so
        // right and left both wrap.
        foreach ((string press, Interactable on) in new[] { ("right", twin), ("right", sage), ("left", twin), ("left", sage) })
        {
            Type("cursor " + press);
            Assert.Equal(on.transform.position, cursor.position);
        }
        // The copy is removed so the sage is the only target for the interaction below.
        twin.DestroyMe();

        Type("interact");
        Frames(110);
        // The sage's first line shows within 110 frames, but its items arrive only after 260 more,
        // and the talks value in GameState is then 1.
        Assert.Equal("Hello? Where am I?", Lost);
        Assert.Empty(Inventory);
        Frames(260);
        Assert.Equal(new[] { "key", "knife" }, Inventory);
        Assert.Equal(1, GameState.GetValue("talks", 0));

        // With talks at 1, a new conversation is expected to show another line, this time in the
        // Found text.
        Type("interact");
        Type("interact");
        Frames(150);
        Assert.Equal("Try the key on the old door.", Found);
    }

    [Fact]
    public void DialogsTypeLetterByLetterOnTheirSpeakerAndSkipFinishesThemOnce()
    {
        Level();
        LostAndFoundController dialogs = Scenes.dialogs;
        // Speaker 0 writes into Lost and speaker 1 into Found, as the expected sequence below
        // shows.
        Dialog dialog = Say((0, "Hi there"), (1, "Hello"));
        dialogs.PlayDialog(dialog);
        var shown = new List<string>();
        // Only changes are recorded, so frames on which no letter appears add nothing; 400 frames
        // cap a dialog that never ends.
        for (int frame = 0; frame < 400 && dialogs.IsDialogPlaying(); frame++)
        {
            Host.Step();
            if (shown.LastOrDefault() != Lost + "|" + Found)
                shown.Add(Lost + "|" + Found);
        }
        // Sixteen states: both empty, Hi there one letter at a time, empty again, Hello one letter
        // at a time, and empty at the end.
        var expected = new List<string> { "|" };
        expected.AddRange(Enumerable.Range(1, 8).Select(n => "Hi there"[..n] + "|"));
        expected.Add("|");
        expected.AddRange(Enumerable.Range(1, 5).Select(n => "|" + "Hello"[..n]));
        expected.Add("|");
        Assert.Equal(expected, shown);

        // Skipped 45 frames in, the dialog ends within 25 frames; played again it is still typing
        // after 45 frames, with 1 to 7 of its 8 letters shown, so the skip doesn't carry over to
        // the next play.
        dialogs.PlayDialog(dialog);
        Frames(45);
        Type("skip");
        Frames(25);
        Assert.False(dialogs.IsDialogPlaying());
        dialogs.PlayDialog(dialog);
        Frames(45);
        Assert.True(dialogs.IsDialogPlaying());
        Assert.InRange(Lost.Length, 1, 7);
    }

    [Fact]
    public void InventoryShowsGivenItemsWrapsAndPlaysTheSelectedItem()
    {
        Level();
        InventoryManager inventory = Scenes.inventory;
        ItemPool pool = inventory.itemPool;
        // Items are given straight through an executor operation, knife first.
        Do(Op.AddInventory, "knife").Execute();
        Do(Op.AddInventory, "key").Execute();
        // Interacting while the inventory is closed starts no dialog.
        inventory.OnInteract(new InputAction.CallbackContext(InputActionPhase.Started, new Vector2()));
        Assert.False(Scenes.dialogs.IsDialogPlaying());
        Type("inventory");
        // Slots fill in the order given, and the next slot shows the blank sprite.
        Assert.Equal(new[] { pool.FindItem("knife").iconSprite, pool.FindItem("key").iconSprite, inventory.blank },
            inventory.slots.Take(3).Select(s => s.sprite));
        Assert.Equal(pool.FindItem("knife").detailedSprite, inventory.detailItem.sprite);
        // From the first slot, left gives a blank detail and two presses right then reach the key,
        // one past the knife; this fits left wrapping to the last slot and right wrapping back to
        // the first.
        Type("nav left");
        Assert.Equal(inventory.blank, inventory.detailItem.sprite);
        Type("nav right");
        Type("nav right");
        Assert.Equal(pool.FindItem("key").detailedSprite, inventory.detailItem.sprite);

        // Using the selected key opens the door past 45 degrees within 200 frames and removes the
        // key, leaving the knife.
        Type("interact");
        Frames(200);
        Assert.True(Scenes.door.rotZ > 45);
        Assert.Equal(new[] { "knife" }, Inventory);

        // Plugging a gamepad in swaps the keyboard prompts for controller ones on the inventory
        // and the player; the test unplugs it again at the end.
        Assert.Equal(inventory.kbInteract, inventory.interactImage.sprite);
        Type("gamepad on");
        Assert.Equal(inventory.ccInteract, inventory.interactImage.sprite);
        Assert.Equal(inventory.ccNavLeft, inventory.navigateLeftImage.sprite);
        Assert.Equal(Scenes.player.ccInteract, Scenes.player.interactIcon.sprite);
        Type("gamepad off");
    }

    [Fact]
    public void DoorsOpenOnlyWhenAllowedAndTheSlidingOneClosesWhenLeft()
    {
        Level();
        LockedDoor door = Scenes.door;
        // Open turns the door to 90 degrees within 120 frames, and its local rotation is about z
        // only.
        door.Open();
        Frames(120);
        Assert.Equal(90f, door.rotZ, 1);
        Assert.Equal(Quaternion.Euler(0, 0, door.rotZ), door.doorObject.transform.localRotation);

        MovingInteractable gate = Scenes.gate;
        Transform slab = gate.toBeMoved.transform;
        // The player is placed next to the gate; while it is locked, interacting leaves the slab
        // at its closed position.
        Scenes.player.transform.position = new Vector3(0.6f, 0, 0.6f);
        Frames(2);
        Type("interact");
        Frames(200);
        Near(gate.closed, slab.localPosition);
        // Once unlocked, the same interaction opens it within 60 frames.
        gate.Unlock();
        Type("interact");
        Frames(60);
        Near(gate.opened, slab.localPosition);
        // Moving the player away closes the gate again on its own.
        Scenes.player.transform.position = new Vector3(0, 0, -1);
        Frames(60);
        Near(gate.closed, slab.localPosition);
    }

    [Fact]
    public void TheAnimalWandersOnlyWhileIdleAndBleedsOnce()
    {
        Level();
        AnimalBehaviour animal = Scenes.animal;
        Rigidbody body = animal.GetComponent<Rigidbody>();
        float fastest = 0;
        // Over 600 frames the speed must exceed 0.1 at least once, which shows the animal moved.
        for (int i = 0; i < 600; i++)
        {
            Host.Step();
            fastest = System.MathF.Max(fastest, body.velocity.magnitude);
        }
        Assert.True(fastest > 0.1f);

        // The physics here has no drag or gravity, so the hand-set velocity stays only if the
        // animal's script leaves it alone while Dead is playing.
        animal.ia.Play("Dead");
        body.velocity = new Vector3(0.3f, 0, 0);
        Frames(10);
        Assert.Equal(new Vector3(0.3f, 0, 0), body.velocity);

        // A second Kill adds no second particle system.
        animal.Kill();
        animal.Kill();
        Host.Step();
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
    }

    [Fact]
    public void TheCameraFollowsTurnsTheSkyAndHidesTheWallInFrontOfThePlayer()
    {
        Level();
        CameraController eye = Scenes.cameraController;
        // Two frames later the camera sits exactly at the player plus offset, with no lag.
        Scenes.player.transform.position = new Vector3(0.5f, 0, -1.5f);
        Frames(2);
        Assert.Equal(Scenes.player.transform.position + eye.offset, eye.transform.position);
        // The skybox material's _Rotation is expected to equal elapsed time times rotationSpeed.
        Assert.Equal(Time.time * eye.rotationSpeed, RenderSettings.skybox.GetFloat("_Rotation"), 3);
        Near((Scenes.player.transform.position - eye.transform.position).normalized, eye.transform.rotation * Vector3.forward);

        SizeableWall[] walls = Object.FindObjectsOfType<SizeableWall>();
        // The wall at (0, 0, -2.5) is hidden while the player stands at z -1.5 and every other
        // wall stays visible; with the player moved to z 0.5 it shows again.
        SizeableWall south = Assert.Single(walls, w => (w.transform.position - new Vector3(0, 0, -2.5f)).magnitude < 0.01f);
        Assert.False(south.meshRenderer.enabled);
        Assert.All(walls.Where(w => w != south), w => Assert.True(w.meshRenderer.enabled));
        Scenes.player.transform.position = new Vector3(0.5f, 0, 0.5f);
        Frames(2);
        Assert.True(south.meshRenderer.enabled);
    }

    [Fact]
    public void BillboardsFaceTheCameraSoundPersistsAndEasesAndTheBarFills()
    {
        Level();
        Frames(2);
        Transform sprite = Scenes.player.sr.transform;
        // The player's sprite faces the main camera, and the fill bar's x scale is expected at
        // 0.25.
        Near((Camera.main.transform.position - sprite.position).normalized, sprite.rotation * Vector3.forward);
        Assert.Equal(0.25f, Scenes.progress.fillBar.transform.localScale.x);

        SoundManager sound = SoundManager.Instance;
        // Loading the level again keeps the same SoundManager and doesn't add a second one.
        Level();
        Assert.Same(sound, SoundManager.Instance);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        AudioSource audio = sound.GetComponent<AudioSource>();
        // Volume reaches 0.5 within 120 frames; SetLower(true) brings it to 0.4 after one step and
        // to 0 within 120 more, and the test sets it back at the end.
        Frames(120);
        Assert.Equal(0.5f, audio.volume, 2);
        sound.SetLower(true);
        Host.Step();
        Assert.Equal(0.4f, audio.volume, 2);
        Frames(120);
        Assert.Equal(0f, audio.volume, 2);
        sound.SetLower(false);
    }
}
