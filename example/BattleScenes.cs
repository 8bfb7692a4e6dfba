using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Scenes;

/// <summary>
/// What the battle scenes and the prefabs they load hold. A story level is two scenes: the run
/// "Scene"+id (SceneManager with two screens of item lists, the player, the camera) and the boss
/// part "Fight"+id (the same camera and player, standing, and a BattleAI). The parts are public
/// so that other levels can be put together from them.
/// </summary>
public static class BattleScenes
{
    // Scene indices for the engine: the game loads these scenes by name.
    const int RunIndex = 1000;
    const int FightIndex = 2000;

    // Story levels 0-89 run in scenes 0-89; their boss parts are these fights.
    static readonly int[] storyFights = { 100, 101, 102, 110, 111, 112, 120, 121, 122 };

    public static void Register()
    {
        for (int i = 0; i < 90; i++)
        {
            Engine.RegisterScene(RunIndex + i, "Scene" + i, BuildRun);
        }
        foreach (int id in storyFights)
        {
            Engine.RegisterScene(FightIndex + id, "Fight" + id, BuildFight);
        }
        RegisterPrefabs();
    }

    // ---- scenes ----

    // A story run: six item lists per screen, one for each SceneInfos entry (0-5).
    public static void BuildRun()
    {
        PlayerMoveCtrl player = Player(false);
        Camera(player);
        Make<CustomerCoroutine>("CustomerCoroutine", null);
        SceneManager manager = Manager(player.transform, StoryLists);
        Scenes.Set(manager, "size", new Vector2(-1f, 2f));
    }

    // A boss part: the player stands and taps the giant's body spots.
    public static void BuildFight()
    {
        PlayerMoveCtrl player = Player(true);
        player.transform.position = new Vector3(-4f, -3f, 0f);
        Camera(player);
        Make<CustomerCoroutine>("CustomerCoroutine", null);
        SceneManager manager = Make<SceneManager>("SceneManager", null);
        manager.Player = player.transform;
        Scenes.Set(manager, "anchor", new Transform[0]);
        Boss(new Vector3(0f, -4.9f, 0f));
    }

    /// <summary>
    /// The battle camera: orthographic, 15 x 10 world units on the 960 x 640 screen.
    /// </summary>
    public static Camera Camera(PlayerMoveCtrl player)
    {
        GameObject go = new GameObject("BattleCamera");
        go.tag = "MainCamera";
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        go.AddComponent<AudioSource>();
        go.AddComponent<ScreenSetting>();
        go.AddComponent<CameraFollow>().Player = player;
        return camera;
    }

    /// <summary>
    /// The player: 128 pixels (2 units) tall, standing on the floor; it runs in a run and stands
    /// in a boss part.
    /// </summary>
    public static PlayerMoveCtrl Player(bool battle)
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        go.transform.position = new Vector3(0f, -3f, 0f);
        Node("modelParent", go.transform);
        go.AddComponent<CharacterController>();
        go.AddComponent<AnimationController>();
        go.AddComponent<AudioManager>();
        PlayerMoveCtrl move = go.AddComponent<PlayerMoveCtrl>();
        move.Height = 128f;
        move.JumpSpeed = 400f;
        move.AutoRun = !battle;
        move.IsBattle = battle;
        if (battle)
        {
            // A boss part does not run: its jets take their speed (pixels a second) from here.
            move.RunSpeed = 320f;
        }
        Scenes.Set(move, "pivot", Pivot.Bottom);
        Scenes.Set(go.AddComponent<PlayerBehaviour>(), "modelParent", go.transform.Find("modelParent").gameObject);
        return move;
    }

    /// <summary>
    /// SceneManager with two screens under a parent scaled to world units; lists(i) fills the
    /// item lists of screen i's SceneItemsManager.
    /// </summary>
    public static SceneManager Manager(Transform player, Action<SceneItemsManager, Transform> lists)
    {
        SceneManager manager = Make<SceneManager>("SceneManager", null);
        manager.Player = player;
        GameObject screens = Node("Screens", manager.transform);
        // Screens move by pixels: the parent turns them into world units (1/64).
        screens.transform.localScale = Vector3.one * (10f / 640f);
        Transform[] screen = new Transform[2];
        Transform[] anchors = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            screen[i] = Node("Screen" + i, screens.transform).transform;
            // A screen is a texture wide (960 * 3.75 pixels) and a screen high, its origin at its
            // bottom left corner: screen 0 starts at the view's left edge and both sit on its
            // bottom edge, where the road is (the floor is that edge plus VerticalPadding 0.1);
            // SceneManager lays the hidden area's coin rows at the origin, 0.2 and 0.5 above it.
            screen[i].localPosition = new Vector3(3600f * i - 480f, -320f, 0f);
            anchors[i] = screen[i];
            lists(screen[i].gameObject.AddComponent<SceneItemsManager>(), screen[i]);
        }
        manager.Screens = screen;
        Scenes.Set(manager, "anchor", anchors);
        return manager;
    }

    // The lists of a story run, in pixels from the screen's bottom left corner (the floor is at y 6).
    // Both screens step through SceneInfos 0, 1, 2, ... on their own, so the run shows screen 0's
    // list 0, screen 1's list 0, screen 0's list 1 and so on; lists 3-5 are the same coin rows.
    static void StoryLists(SceneItemsManager items, Transform screen)
    {
        string root = XUtility.Helper.GetFullName(screen);
        List<SceneItemsConfig> configs = new List<SceneItemsConfig>();
        if (screen.name == "Screen0")
        {
            // 0: coins, a red and a blue soul, then a roadside monster (Monster row 1); high above
            // the coins a jet point with a speed symbol (rune 6) that only a jet reaches.
            SceneItemsConfig.ConfigInfo monster = Item(root, "Items/Anchor", SceneItemType.Monster, 3000f, 6f);
            SetInfo(monster, "id", 1);
            SceneItemsConfig.ConfigInfo speed = Item(root, "Items/Anchor", SceneItemType.Symbol, 1200f, 640f);
            SetInfo(speed, "id", 6);
            SetInfo(speed, "count", 1);
            configs.Add(List(Coins(root, 600f, 50f, 10), Item(root, "HongHun", SceneItemType.Coin, 1700f, 50f),
                Item(root, "LanHun", SceneItemType.Coin, 2000f, 50f), monster,
                Item(root, "Effects/Effect_Scene_ChuFaDian", SceneItemType.Foreground, 1200f, 576f), speed));
            // 1: a long row of coins, 2: coins.
            configs.Add(List(Coins(root, 200f, 50f, 30)));
            configs.Add(List(Coins(root, 600f, 50f, 20)));
        }
        else
        {
            // 0: a symbol (rune 5, level 1: coins count double) with coins after it, a hinder, and
            // a ledge with coins above it, out of reach from the floor.
            SceneItemsConfig.ConfigInfo symbol = Item(root, "Items/Anchor", SceneItemType.Symbol, 400f, 50f);
            SetInfo(symbol, "id", 5);
            SetInfo(symbol, "count", 1);
            SceneItemsConfig walk = List(symbol, Coins(root, 600f, 50f, 5), Item(root, "Items/Hinder", SceneItemType.Foreground, 1600f, 30f),
                Item(root, "Items/Ledge", SceneItemType.Walk, 2600f, 70f), Coins(root, 2500f, 170f, 5), Coins(root, 3000f, 50f, 5));
            walk.WalkNumber = 1;
            configs.Add(walk);
            // 1, 2: long rows of coins.
            configs.Add(List(Coins(root, 200f, 50f, 30)));
            configs.Add(List(Coins(root, 600f, 50f, 20)));
        }
        for (int i = configs.Count; i < 6; i++)
        {
            configs.Add(List(Coins(root, 900f, 50f, 10)));
        }
        Scenes.Set(items, "configs", configs);
    }

    /// <summary>
    /// The boss: a BattleAI whose model and body spots come from its Monster row.
    /// </summary>
    public static BattleAI Boss(Vector3 position)
    {
        GameObject go = new GameObject("BattleAI");
        go.transform.position = position;
        go.AddComponent<CharacterController>();
        go.AddComponent<AnimationController>();
        BasicMove move = go.AddComponent<BasicMove>();
        move.Height = 256f;
        move.FreezeRotation = false;
        Scenes.Set(move, "pivot", Pivot.Bottom);
        BattleAI ai = go.AddComponent<BattleAI>();
        Scenes.Set(ai, "modelFixedPoint", Node("model", go.transform).transform);
        Scenes.Set(ai, "attackDis", 2f);
        AttackedRegion spot = Resources.Load<GameObject>("AttackedRegion").GetComponent<AttackedRegion>();
        ai.Ankle = new BattleAI.AttackedRegionInfo { Region = spot, FixedPoint = "Ankle" };
        ai.Neck = new BattleAI.AttackedRegionInfo { Region = spot, FixedPoint = "Neck" };
        ai.Waist = new BattleAI.AttackedRegionInfo { Region = spot, FixedPoint = "Waist" };
        ai.Chest = new BattleAI.AttackedRegionInfo { Region = spot, FixedPoint = "Chest" };
        return ai;
    }

    // ---- prefabs ----

    // Bones by name, with their heights above the model's feet.
    static readonly string[] bones = { "Bip001", "xiongbu", "zuoshou", "touding", "youwuqi", "Ankle", "Waist", "Chest", "Neck" };
    static readonly float[] boneHeights = { 1f, 1.3f, 1f, 2f, 1f, 0.2f, 0.8f, 1.2f, 1.5f };

    static void RegisterPrefabs()
    {
        Engine.RegisterPrefab("coin", () => Pickup("coin", ItemBehaviour.ItemType.Coin, 1f));
        Engine.RegisterPrefab("HongHun", () => Pickup("HongHun", ItemBehaviour.ItemType.RedSoul, 1f));
        Engine.RegisterPrefab("LanHun", () => Pickup("LanHun", ItemBehaviour.ItemType.BlueSoul, 1f));
        Engine.RegisterPrefab("Symbol", () => Pickup("Symbol", ItemBehaviour.ItemType.Symbol, 0f));
        Engine.RegisterPrefab("Items/Hinder", () => Pickup("Hinder", ItemBehaviour.ItemType.Hinder, 1f));
        Engine.RegisterPrefab("Items/Anchor", () => new GameObject("Anchor"));
        Engine.RegisterPrefab("Items/Ledge", () =>
        {
            GameObject go = new GameObject("Ledge");
            WalkCollider ledge = go.AddComponent<WalkCollider>();
            ledge.TriggerSize = 2f;
            return go;
        });
        Engine.RegisterPrefab("DynamicBlock/RollingStone", () => Block("RollingStone", DynamicItem.MoveDirection.Horizontal));
        Engine.RegisterPrefab("DynamicBlock/FallingIcicle", () => Block("FallingIcicle", DynamicItem.MoveDirection.Vertical));
        Engine.RegisterPrefab("NPC", RoadsideMonster);
        Engine.RegisterPrefab("Effects/Effect_Scene_ChuFaDian", JetPoint);
        Engine.RegisterPrefab("AttackedRegion", () =>
        {
            GameObject go = new GameObject("AttackedRegion");
            go.AddComponent<BoxCollider>();
            go.AddComponent<AttackedRegion>();
            return go;
        });
        foreach (string effect in effects)
        {
            string name = effect;
            Engine.RegisterPrefab("Effects/" + name, () => Effect(name));
        }
        string[] models = { "Hero_Blade", "Hero_Ranger", "Hero_Monk", "Hero_Ninja", "Hero_Valkyrie", "Pet_Fox", "Pet_Owl", "Pet_Panda", "Pet_Tiger", "Pet_Dragon", "Pet_Phoenix", "Giant_Stone", "Giant_Sand", "Giant_Ice" };
        foreach (string model in models)
        {
            string name = model;
            Engine.RegisterPrefab("Model/" + name, () => Model(name));
        }
    }

    // Effects named in the code and in the Effect table.
    static readonly string[] effects =
    {
        "Effect_Body_BeiJi", "Effect_Buff_XiJinXing", "Effect_JR_BeiJi", "Effect_JR_SiWang", "Effect_JiYun", "Effect_PenQi",
        "Scene/Effect_Scene_ZhuanChang", "Effect_MaxJR_GongJi", "Effect_LianJi_JiaoHuai_02_TuoWei",
        "Buff/Effect_Burn", "Buff/Effect_Fury", "Buff/Effect_Heal", "Buff/Effect_Magnet", "Buff/Effect_Shield", "Buff/Effect_Slow",
        "Buff/Effect_Speed", "Buff/Effect_SpeedTrail", "Monster/Effect_Counter", "Monster/Effect_Dust", "Monster/Effect_Roar",
        "Monster/Effect_Smash", "Skill/Effect_RunKick", "Skill/Effect_RunKick_Valkyrie", "Skill/Effect_RunSlash",
        "Skill/Effect_RunSlash_Valkyrie", "Skill/Effect_Skill_Ankle", "Skill/Effect_Skill_Ankle_Valkyrie", "Skill/Effect_Skill_Chest",
        "Skill/Effect_Skill_Chest_Valkyrie", "Skill/Effect_Skill_Neck", "Skill/Effect_Skill_Neck_Valkyrie", "Skill/Effect_Skill_Waist",
        "Skill/Effect_Skill_Waist_Valkyrie",
    };

    // An effect: a particle player over its sprite sheet, 4 x 2 frames of 0.1 s on a looping
    // grid (the sheet's material is the scene's blank placeholder).
    static GameObject Effect(string path)
    {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        go.AddComponent<ParticlePlay>();
        SpriteAnimation sheet = go.AddComponent<SpriteAnimation>();
        sheet.Row = 2;
        sheet.Col = 4;
        sheet.Speed = 0.1f;
        sheet.Loop = true;
        return go;
    }

    // The flashing point a tap jets the player to (DistanceScene lays these too): its box is
    // 64 pixels, a world unit in a screen's pixel space.
    static GameObject JetPoint()
    {
        GameObject go = Effect("Effect_Scene_ChuFaDian");
        go.AddComponent<JetPoint>();
        go.GetComponent<BoxCollider2D>().size = new Vector2(64f, 64f);
        return go;
    }

    // A model with the bones the code mounts effects and body spots on.
    static GameObject Model(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Animation>();
        for (int i = 0; i < bones.Length; i++)
        {
            Node(bones[i], go.transform).transform.localPosition = new Vector3(0f, boneHeights[i], 0f);
        }
        return go;
    }

    // A pickup whose box is half a unit around it.
    static GameObject Pickup(string name, ItemBehaviour.ItemType type, float value)
    {
        GameObject go = new GameObject(name);
        ItemBehaviour item = go.AddComponent<ItemBehaviour>();
        item.TriggerSize = new Vector2(0.5f, 0.5f);
        Scenes.Set(item, "itemType", type);
        Scenes.Set(item, "changeValue", value);
        return go;
    }

    static GameObject Block(string name, DynamicItem.MoveDirection direction)
    {
        GameObject go = new GameObject(name);
        DynamicItem item = go.AddComponent<DynamicItem>();
        item.TriggerSize = new Vector2(0.5f, 0.5f);
        Scenes.Set(item, "direction", direction);
        Scenes.Set(item, "speed", 2f);
        Scenes.Set(item, "changeValue", 1f);
        return go;
    }

    // A roadside monster: one tap of the Attack button kills it.
    static GameObject RoadsideMonster()
    {
        GameObject go = new GameObject("NPC");
        go.AddComponent<CharacterController>();
        go.AddComponent<AnimationController>();
        BasicMove move = go.AddComponent<BasicMove>();
        move.Height = 128f;
        Scenes.Set(move, "pivot", Pivot.Bottom);
        IdleAI ai = go.AddComponent<IdleAI>();
        Scenes.Set(ai, "modelFixedPoint", Node("model", go.transform).transform);
        return go;
    }

    // ---- item lists ----

    public static SceneItemsConfig List(params SceneItemsConfig.ConfigInfo[] infos)
    {
        SceneItemsConfig config = new SceneItemsConfig();
        foreach (SceneItemsConfig.ConfigInfo info in infos)
        {
            config.Add(info);
        }
        return config;
    }

    // An item under the screen's child for its type, at (x, y) pixels.
    public static SceneItemsConfig.ConfigInfo Item(string screen, string path, SceneItemType type, float x, float y)
    {
        SceneItemsConfig.ConfigInfo info = new SceneItemsConfig.ConfigInfo();
        info.ItemType = type;
        info.Position = new Vector3(x, y, 0f);
        info.Chance = 1f;
        SetInfo(info, "resourcePath", path);
        SetInfo(info, "fiexdToName", screen + "/" + type);
        return info;
    }

    // count coins on a straight line 100 pixels apart.
    public static SceneItemsConfig.ConfigInfo Coins(string screen, float x, float y, int count)
    {
        SceneItemsConfig.ConfigInfo info = Item(screen, "Items/Anchor", SceneItemType.Coin, x, y);
        info.Count = count;
        info.Vector3s = new List<Vector3> { Vector3.zero, new Vector3(100f * (count - 1), 0f, 0f) };
        return info;
    }

    static void SetInfo(SceneItemsConfig.ConfigInfo info, string field, object value)
    {
        typeof(SceneItemsConfig.ConfigInfo).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, value);
    }
}
