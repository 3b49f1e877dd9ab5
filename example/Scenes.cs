using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Op = Interactable.Executor.Operation;
using Is = Interactable.Condition.Operator;

/// <summary>
/// Builds the game's scenes from its own classes, as a designer sets them up in the editor, with
/// blank placeholder art. The fields hold what the loaded scene holds, for the host's output and tests.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are the names the builders are registered under. "S1" is also what the sage reloads
    /// through fade.LoadScene.
    /// </summary>
    public const string Menu = "Menu", Level = "S1";
    /// <summary>
    /// The gate slab sits on this layer, and each totem casts against 1 &lt;&lt; 8 = 256, so the
    /// slab is the collider a beam can hit.
    /// </summary>
    public const int BlockerLayer = 8;

    public static GameObject floorPrefab, wallPrefab;
    public static PlayerController player;
    public static CameraController cameraController;
    public static LostAndFoundController dialogs;
    public static InventoryManager inventory;
    public static FadeUI fade;
    public static ProgressBar progress;
    public static Interactable sage, note;
    public static LockedDoor door;
    public static MovingInteractable gate;
    public static AnimalBehaviour animal;
    public static EnergyTotem sourceTotem, relayTotem;
    public static SizeableWall gatedWall;

    public static void Register()
    {
        Host.Register(Menu, BuildMenu);
        Host.Register(Level, BuildLevel);
    }

    static void BuildMenu()
    {
        // BuildMenu and BuildLevel each make their own fade and reassign this field, so it names
        // the one in the scene built last.
        fade = Fade();
        Make("Main Menu", null, Vector3.zero, typeof(MainMenu)).GetComponent<MainMenu>().fadeUI = fade;
    }

    static void BuildLevel()
    {
        floorPrefab = Make("Floor", null, Vector3.zero, typeof(SpriteRenderer), typeof(BoxCollider), typeof(SizeableFloor));
        // Turned 90° about x so the sprite lies flat. The collider is 0.1 deep with its centre at
        // 0.05, so it spans local z 0 to 0.1.
        floorPrefab.transform.rotation = Quaternion.Euler(90, 0, 0);
        floorPrefab.GetComponent<SpriteRenderer>().sprite = Art("floor");
        BoxCollider floorCollider = floorPrefab.GetComponent<BoxCollider>();
        floorCollider.size = new Vector3(1, 1, 0.1f);
        floorCollider.center = new Vector3(0, 0, 0.05f);
        Host.Prefab(floorPrefab);
        wallPrefab = Wall("Wall").gameObject;
        Host.Prefab(wallPrefab);
        GameObject beam = Make("Beam", null, Vector3.zero, typeof(LineRenderer));
        Host.Prefab(beam);
        GameObject blood = Make("Blood", null, Vector3.zero, typeof(ParticleSystem));
        Host.Prefab(blood);

        RoomGenerator rooms = Make("Rooms", null, Vector3.zero, typeof(RoomGenerator)).GetComponent<RoomGenerator>();
        rooms.floorPrefab = floorPrefab;
        rooms.wallPrefab = wallPrefab;
        fade = Fade();
        Make("Sound", null, Vector3.zero, typeof(AudioSource), typeof(SoundManager));
        progress = Make("Progress", null, new Vector3(0, 2.5f, 2.5f), typeof(ProgressBar)).GetComponent<ProgressBar>();
        progress.fillBar = Make("Fill", progress.transform, Vector3.zero, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // The bar starts at 1 of a maximum of 4.
        progress.value = 1;
        progress.maxValue = 4;

        dialogs = Make("Dialogs", null, Vector3.zero, typeof(LostAndFoundController)).GetComponent<LostAndFoundController>();
        // Lost is character 0 and Found is character 1 in every Say.
        dialogs.lost = Speaker("Lost", new Vector2(-300, -200));
        dialogs.found = Speaker("Found", new Vector2(300, -200));
        // The order matters. dialogs must exist before these builders wire it in, and inventory
        // must exist before BuildPlayer hands it to the player.
        BuildInventory();
        BuildPlayer();

        // The lambdas below read the static fields when they run, not when they are built, so they
        // reach the gate, player and fade of the scene loaded at that time.
        sage = Thing<Interactable>("Sage", new Vector3(2, 0, 0), 1f, Say((1, "Try the key on the old door.")));
        // Each default talk adds 1 to "talks" at the first speech.
        sage.defaultExecutors = new[] { Do(Op.Add, "talks", 1, 0) };
        // The first conversation needs "talks" at 0. At speech 0 it blocks input, lowers the sound
        // and gives the key and the knife. At speech 1 it sets "gate" to 1, unlocks the gate and
        // undoes the blocking and lowering. The reload comes only once "talks" exceeds 2.
        sage.conditionalDialogs = new[]
        {
            When(new[] { Check("talks", Is.Equals, 0) }, Say((0, "Hello? Where am I?"), (1, "Lost, like the rest. Take these.")),
                Call(0, () => player.SetInputBlocked(true)), Call(0, () => SoundManager.Instance.SetLower(true)),
                Do(Op.AddInventory, "key", 0, 1), Do(Op.AddInventory, "knife", 0, 1), Do(Op.Set, "gate", 1, 1),
                Call(1, () => gate.Unlock()), Call(1, () => SoundManager.Instance.SetLower(false)),
                Call(1, () => player.SetInputBlocked(false))),
            When(new[] { Check("talks", Is.GreaterThan, 2) }, Say((1, "You again? Then start over.")),
                Call(0, () => fade.LoadScene(Level))),
        };
        door = Thing<LockedDoor>("Door", new Vector3(-2, 0, -0.8f), 0.8f, Say((0, "Locked tight. A key might help.")));
        door.doorObject = Make("Door Leaf", door.transform, new Vector3(0, 0.5f, 0));
        gate = Thing<MovingInteractable>("Gate", new Vector3(0.6f, 0, 1.2f), 0.8f, Say((0, "It won't budge.")));
        // The "gate" value of 1 set by the sage is what selects this sliding dialog.
        gate.conditionalDialogs = new[] { When(new[] { Check("gate", Is.Equals, 1) }, Say((0, "It slides up."))) };
        gate.locked = true;
        // The slab's world position is (0.6, 0.5, 2): the gate at (0.6, 0, 1.2) plus local (0,
        // 0.5, 0.8). It therefore stands between the totems at x 1.6 and -0.2 on z = 2, at the
        // height of their link points.
        gate.toBeMoved = Make("Gate Slab", gate.transform, new Vector3(0, 0.5f, 0.8f), typeof(BoxCollider));
        gate.toBeMoved.layer = BlockerLayer;
        gate.toBeMoved.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1, 0.2f);
        // closed is the slab's starting local position, and opened is 2 units above it.
        gate.closed = gate.toBeMoved.transform.localPosition;
        gate.opened = gate.closed + new Vector3(0, 2, 0);
        note = Thing<Interactable>("Note", new Vector3(-1.8f, 0, 1.8f), 0.5f, Say((0, "A note: the gate hides the light.")));
        // The note destroys itself at its only speech, so it can be read once.
        note.defaultExecutors = new[] { Call(0, () => note.DestroyMe()) };

        BuildAnimal(blood);
        sourceTotem = Totem("Source Totem", new Vector3(1.6f, 0, 2), true, beam);
        relayTotem = Totem("Relay Totem", new Vector3(-0.2f, 0, 2), false, beam);
        gatedWall = Wall("Gated Wall");
        gatedWall.transform.position = new Vector3(-1, 0, 1.5f);
        // Turned 90° about y. Its door depends on both totems being on.
        gatedWall.transform.rotation = Quaternion.Euler(0, 90, 0);
        gatedWall.floorSize = new Vector2(2, 2);
        gatedWall.requiredTotems = new[]
        {
            new SizeableWall.TotemRequirement { totem = sourceTotem, on = true },
            new SizeableWall.TotemRequirement { totem = relayTotem, on = true },
        };

        GameObject eye = Make("Main Camera", null, new Vector3(0, 6, -4), typeof(Camera), typeof(CameraController));
        // Camera.main finds the camera by this tag.
        eye.tag = "MainCamera";
        cameraController = eye.GetComponent<CameraController>();
        cameraController.follow = player.gameObject;
        // The offset matches the camera's starting position, (0, 6, -4).
        cameraController.offset = new Vector3(0, 6, -4);
        cameraController.rotationSpeed = 2;
        cameraController.postProcessShader = new Material { name = "post process" };
        RenderSettings.skybox = new Material { name = "skybox" };
    }

    static void BuildInventory()
    {
        inventory = Make("Inventory", null, Vector3.zero, typeof(InventoryManager)).GetComponent<InventoryManager>();
        inventory.lafController = dialogs;
        inventory.blank = Art("blank");
        // Five slots at x -120, -60, 0, 60 and 120, 60 apart, all at y -250.
        inventory.slots = Enumerable.Range(0, 5).Select(i => Picture($"Slot {i}", new Vector3(-120 + 60 * i, -250, 0))).ToArray();
        inventory.slotSelectionCursor = Picture("Slot Cursor", Vector3.zero);
        inventory.inventoryBackground = Picture("Inventory Background", Vector3.zero);
        inventory.detailItem = Picture("Detail", new Vector3(0, -150, 0));
        inventory.interactImage = Picture("Interact Prompt", new Vector3(200, -250, 0));
        inventory.inventoryImage = Picture("Inventory Prompt", new Vector3(260, -250, 0));
        inventory.navigateLeftImage = Picture("Left Prompt", new Vector3(-180, -250, 0));
        inventory.navigateRightImage = Picture("Right Prompt", new Vector3(180, -250, 0));
        (inventory.ccInteract, inventory.kbInteract) = (Art("pad south"), Art("key e"));
        (inventory.ccInventory, inventory.kbInventory) = (Art("pad north"), Art("key tab"));
        (inventory.ccNavLeft, inventory.kbNavLeft) = (Art("pad left"), Art("key a"));
        (inventory.ccNavRight, inventory.kbNavRight) = (Art("pad right"), Art("key d"));
        inventory.itemPool = ScriptableObject.CreateInstance<ItemPool>();
        inventory.itemPool.items = new[]
        {
            Item("key", "Rusty key", Say((0, "A rusty key. It fits the old door.")),
                Call(0, () => door.Open()), Do(Op.RemoveInventory, "key", 0, 0)),
            Item("knife", "Knife", Say((0, "A small knife. Sharp.")), Do(Op.Set, "armed", 1, 0)),
        };
    }

    static void BuildPlayer()
    {
        // The non-trigger sphere doubles as the melee reach: radius 0.3, centred at height 0.5.
        GameObject body = Make("Player", null, Vector3.zero, typeof(Rigidbody), typeof(SphereCollider), typeof(Animator), typeof(PlayerController));
        SphereCollider reach = body.GetComponent<SphereCollider>();
        reach.center = new Vector3(0, 0.5f, 0);
        reach.radius = 0.3f;
        player = body.GetComponent<PlayerController>();
        player.movementSpeed = 2;
        player.animator = body.GetComponent<Animator>();
        player.meleeCollider = reach;
        player.inventoryManager = inventory;
        player.lafController = dialogs;
        player.sr = Make("Player Sprite", body.transform, new Vector3(0, 0.5f, 0), typeof(SpriteRenderer), typeof(BillboardFacer)).GetComponent<SpriteRenderer>();
        player.sr.sprite = Art("player");
        // Unparented, so the cursor is placed in the world rather than following the player.
        // Program compares its position with the interactables' positions.
        player.interactCursor = Make("Interact Cursor", null, Vector3.zero, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        player.interactIcon = Make("Interact Icon", body.transform, new Vector3(0, 0.25f, 0), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        (player.ccInteract, player.kbInteract) = (Art("pad south"), Art("key e"));
    }

    static void BuildAnimal(GameObject blood)
    {
        // Thing returns the Interactable, but the AnimalBehaviour on the same object is what is
        // kept.
        animal = Thing<Interactable>("Sheep", new Vector3(-1.5f, 0, -1.2f), 0.6f, Say((0, "Baa.")),
            typeof(Rigidbody), typeof(Animator), typeof(SpriteRenderer), typeof(AnimalBehaviour)).GetComponent<AnimalBehaviour>();
        animal.idleSpeed = 0.5f;
        animal.ia = animal.GetComponent<Animator>();
        // This sets the starting state that the Animator reports back by name.
        animal.ia.Play("Idle");
        animal.bloodParticles = blood.GetComponent<ParticleSystem>();
        animal.GetComponent<SpriteRenderer>().sprite = Art("sheep");
        animal.GetComponent<Interactable>().conditionalDialogs = new[]
        {
            When(new[] { Check("armed", Is.Equals, 1) }, Say((0, "Sorry, little one.")),
                Call(0, () => animal.Kill()), Do(Op.Subtract, "armed", 1, 0)),
        };
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent)
            go.transform.SetParent(parent);
        // Set after parenting, so the position is relative to the parent when there is one.
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Placeholder sprites differ only by name, which is what Program prints.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Pictures are parented under inventory, so inventory must be assigned first.
    /// </summary>
    static Image Picture(string name, Vector3 at) => Make(name, inventory.transform, at, typeof(Image)).GetComponent<Image>();

    static FadeUI Fade()
    {
        GameObject go = Make("Fade", null, Vector3.zero, typeof(Image), typeof(FadeUI));
        go.GetComponent<Image>().color = Color.black;
        return go.GetComponent<FadeUI>();
    }

    static UICharacter Speaker(string name, Vector2 at)
    {
        GameObject go = Make(name, dialogs.transform, Vector3.zero, typeof(RectTransform), typeof(Animator), typeof(AudioSource), typeof(UICharacter));
        ((RectTransform)go.transform).anchoredPosition = at;
        UICharacter speaker = go.GetComponent<UICharacter>();
        speaker.speechAnimator = go.GetComponent<Animator>();
        speaker.textMesh = Make(name + " Text", go.transform, Vector3.zero, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        speaker.mouthImage = Make(name + " Mouth", go.transform, Vector3.zero, typeof(Image)).GetComponent<Image>();
        speaker.mouthSprites = new[] { Art(name + " mouth open"), Art(name + " mouth wide") };
        speaker.mouthlessSprite = Art(name + " mouth shut");
        speaker.speechAudio = new AudioClip { name = name + " voice" };
        return speaker;
    }

    /// <summary>An interactable with a trigger of the given range and only a default dialog.</summary>
    static T Thing<T>(string name, Vector3 at, float range, Dialog dialog, params Type[] more) where T : Interactable
    {
        // The trigger and T come first, then the extra components in the order given.
        GameObject go = Make(name, null, at, new[] { typeof(SphereCollider), typeof(T) }.Concat(more).ToArray());
        SphereCollider trigger = go.GetComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = range;
        trigger.center = new Vector3(0, 0.5f, 0);
        T thing = go.GetComponent<T>();
        thing.lafController = dialogs;
        // The default dialog is a conditional one with no conditions.
        thing.defaultDialog = When(new Interactable.Condition[0], dialog);
        // Empty arrays rather than null, so a thing with nothing more to do still has its lists.
        thing.defaultExecutors = new Interactable.Executor[0];
        thing.conditionalDialogs = new Interactable.ConditionalDialog[0];
        return thing;
    }

    static EnergyTotem Totem(string name, Vector3 at, bool source, GameObject beam)
    {
        GameObject go = Make(name, null, at, typeof(Animator), typeof(EnergyTotem));
        EnergyTotem totem = go.GetComponent<EnergyTotem>();
        totem.animator = go.GetComponent<Animator>();
        totem.source = source;
        totem.linePoint = Make(name + " Link", go.transform, new Vector3(0, 0.5f, 0));
        totem.linePrefab = beam;
        // 1 << 8 = 256 selects only colliders on BlockerLayer.
        totem.raycastLayerMask = 1 << BlockerLayer;
        return totem;
    }

    static SizeableWall Wall(string name)
    {
        SizeableWall wall = Make(name, null, Vector3.zero, typeof(SizeableWall)).GetComponent<SizeableWall>();
        wall.doorHole = Make("Door Hole", wall.transform, Vector3.zero);
        wall.leftWall = Make("Left", wall.transform, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>();
        wall.rightWall = Make("Right", wall.transform, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>();
        wall.topWall = Make("Top", wall.transform, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>();
        foreach (BoxCollider part in new[] { wall.leftWall, wall.rightWall, wall.topWall })
            part.size = new Vector3(1, 1, 0.1f);
        wall.meshRenderer = Make("Mesh", wall.transform, Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        wall.meshRenderer.sharedMaterials = new[] { new Material { name = "wall" } };
        wall.requiredTotems = new SizeableWall.TotemRequirement[0];
        // This is the default size; the gated wall gets 2 by 2.
        wall.floorSize = new Vector2(1, 2);
        return wall;
    }

    static ItemPool.InventoryItem Item(string key, string displayName, Dialog description, params Interactable.Executor[] executors) =>
        new ItemPool.InventoryItem
        {
            key = key, displayName = displayName, descriptionDialog = description, executors = executors,
            iconSprite = Art(key + " icon"), detailedSprite = Art(key + " detail"),
        };

    /// <summary>Speeches: 0 is the "lost" speaker, 1 "found".</summary>
    static Dialog Say(params (int character, string text)[] speeches) =>
        new Dialog(speeches.Select(s => new Dialog.Speech { speech = s.text, character = s.character, delay = 0.2f, lettersPerSecond = 20 }).ToList());

    static Interactable.ConditionalDialog When(Interactable.Condition[] conditions, Dialog dialog, params Interactable.Executor[] executors) =>
        new Interactable.ConditionalDialog { conditions = conditions, dialog = dialog, executors = executors };

    static Interactable.Condition Check(string key, Is operation, int value) =>
        new Interactable.Condition { key = key, operation = operation, value = value };

    static Interactable.Executor Do(Op operation, string key, int value, int speechIndex) =>
        new Interactable.Executor { operation = operation, key = key, value = value, speechIndex = speechIndex };

    /// <summary>An executor whose UnityEvent makes a call, as a designer wires one in the editor.</summary>
    static Interactable.Executor Call(int speechIndex, UnityAction call)
    {
        // UnityEvent executors carry no key or value, only the speech they fire at.
        Interactable.Executor executor = Do(Op.UnityEvent, null, 0, speechIndex);
        executor.uEvent = new UnityEvent();
        executor.uEvent.AddListener(call);
        return executor;
    }
}
