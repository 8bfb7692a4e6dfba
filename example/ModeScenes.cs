using UnityEngine;

/// <summary>
/// What the scenes of BigMap's four bonus modes hold (Scene rows 200-203, by their PassTime):
/// 200 coin mode, an endless timed run (InfiniteScene); 201 escape, a chase (PursueScene and a
/// PursueAI giant); 202 rune mode, a distance run (DistanceScene); 203 kill mode, a timed boss
/// fight (MassacreScene). Endless and distance runs have no floor: the road is their blocks, and
/// the coin mode's stretches end in a pit to jump.
/// </summary>
public static class ModeScenes
{
    // Scene indices for the engine: the game loads these scenes by name.
    const int ModeIndex = 3000;

    // The road's top, a little above the floor line (y -4.9) that an endless run falls through.
    const float RoadY = -4.6f;

    // A texture (one stretch of a run) in world units: 3600 pixels.
    const float TextureWidth = 56.25f;

    // The gap at the end of a coin-mode stretch, in world units (a jump clears about 6).
    const float Pit = 3f;

    public static void Register()
    {
        Engine.RegisterScene(ModeIndex + 200, "Scene200", BuildCoin);
        Engine.RegisterScene(ModeIndex + 201, "Scene201", BuildEscape);
        Engine.RegisterScene(ModeIndex + 202, "Scene202", BuildRune);
        Engine.RegisterScene(ModeIndex + 203, "Scene203", BuildKill);
        Engine.RegisterPrefab("Modes/Road", Road);
        Engine.RegisterPrefab("Modes/PitRoad", PitRoad);
        Engine.RegisterPrefab("Modes/Hurdles", Hurdles);
        Engine.RegisterPrefab("Modes/SoulRoad", SoulRoad);
    }

    // Coin mode: 30 s of road, coin rows on every stretch; a fall into a pit ends it.
    static void BuildCoin()
    {
        Run<InfiniteScene>("Modes/PitRoad", out _).RunTime = 30;
    }

    // Escape mode: hurdles on the floor; the giant close behind catches the player after two hits.
    static void BuildEscape()
    {
        Run<InfiniteScene>("Modes/Hurdles", out PlayerMoveCtrl player);
        player.gameObject.AddComponent<PursueScene>();
        GameObject giant = new GameObject("PursueAI");
        giant.transform.position = player.transform.position + new Vector3(-1f, 0f, 0f);
        giant.AddComponent<AnimationController>();
        Scenes.Set(giant.AddComponent<PursueAI>(), "Target", player.transform);
    }

    // Rune mode: two textures of road (RunDis 2 = 7.5 screens) to cover within 60 s.
    static void BuildRune()
    {
        DistanceScene distance = Run<DistanceScene>("Modes/SoulRoad", out _);
        distance.RunDis = 2;
        distance.RunTime = 60;
    }

    // Kill mode: the boss part with a 60 s massacre timer.
    static void BuildKill()
    {
        BattleScenes.BuildFight();
        new GameObject("MassacreScene").AddComponent<MassacreScene>();
    }

    // A run whose stretches are filled by spawner T with blocks; the road lies on both screens.
    static T Run<T>(string block, out PlayerMoveCtrl player) where T : InfiniteScene
    {
        T spawner = new GameObject(typeof(T).Name).AddComponent<T>();
        spawner.Blocks = new GameObject[] { Resources.Load<GameObject>(block) };
        player = BattleScenes.Player(false);
        player.transform.position = new Vector3(0f, RoadY, 0f);
        BattleScenes.Camera(player);
        new GameObject("CustomerCoroutine").AddComponent<CustomerCoroutine>();
        SceneManager manager = BattleScenes.Manager(player.transform, (items, screen) => { });
        // The spawners fill each screen from its anchor, a child on the road line.
        Transform[] anchors = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            anchors[i] = new GameObject("Anchor").transform;
            anchors[i].parent = manager.Screens[i];
            anchors[i].position = new Vector3(manager.Screens[i].position.x, RoadY, 0f);
            GameObject road = Object.Instantiate(Resources.Load<GameObject>("Modes/Road"));
            road.transform.position = anchors[i].position + new Vector3(TextureWidth / 2f, 0f, 0f);
            road.transform.parent = anchors[i];
        }
        Scenes.Set(manager, "anchor", anchors);
        return spawner;
    }

    // A stretch of road: a ledge a texture wide around its centre.
    static GameObject Road()
    {
        GameObject go = new GameObject("Road");
        WalkCollider ledge = go.AddComponent<WalkCollider>();
                ledge.TriggerSize = TextureWidth / 2f + 0.5f;
        return go;
    }

    // A stretch of road that stops a pit short of the stretch's end.
    static GameObject PitRoad()
    {
        GameObject go = new GameObject("PitRoad");
        WalkCollider ledge = go.AddComponent<WalkCollider>();
        ledge.TriggerCenter = new Vector2(-Pit / 2f, 0f);
        ledge.TriggerSize = (TextureWidth - Pit) / 2f;
        return go;
    }

    // Two hinders 3 units apart on the road.
    static GameObject Hurdles()
    {
        return Row(new GameObject("Hurdles"), "Items/Hinder", 2, 3f);
    }

    // A stretch of road with five blue souls in a row.
    static GameObject SoulRoad()
    {
        return Row(Road(), "LanHun", 5, 2f);
    }

    // count copies of a prefab on the road, apart units apart from the block's centre.
    static GameObject Row(GameObject block, string path, int count, float apart)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject item = Object.Instantiate(Resources.Load<GameObject>(path));
            item.transform.parent = block.transform;
            item.transform.localPosition = new Vector3(apart * i, 0.3f, 0f);
        }
        return block;
    }
}
