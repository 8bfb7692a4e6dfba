using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using XUtility;

/// <summary>
/// Story levels 1 and 2, the levels of the run's newbie guide: trigger boxes on the way pause the
/// run and Fight shows its hint. Level 1 has the story lists of every level; level 2 has four lists
/// of its own, which its Scene row's SceneInfos (0-3) take in turn on each screen: a coin grid
/// (CustomerShape), coins on a quadratic curve, a platform that re-instances its parts
/// (CustomerPrefab) on a mesh collider (CustomCollider), ledges capped by WalkNumber, a roadside
/// monster, a symbol and an item that never comes (chance 0). Both have scenery that scrolls its
/// texture (UVAnimation) and an editor-only marker that removes itself (DontSave).
/// </summary>
public static class ItemScenes
{
    // BattleScenes' index of the run scenes.
    const int RunIndex = 1000;

    public static void Register()
    {
        Engine.RegisterScene(RunIndex + 1, "Scene1", BuildLevel1);
        Engine.RegisterScene(RunIndex + 2, "Scene2", BuildLevel2);
        Engine.RegisterPrefab("Items/Grid", Grid);
        Engine.RegisterPrefab("Items/Platform", Platform);
    }

    // Level 1 (the boost comes in): jump, double jump, then jump and boost.
    static void BuildLevel1()
    {
        BattleScenes.BuildRun();
        Guide(NewbieGuide.GuideType.DoubleClick, 15f);
        Guide(NewbieGuide.GuideType.TripleClick, 25f);
        Guide(NewbieGuide.GuideType.Speed_up, 35f);
        Guide(NewbieGuide.GuideType.Speed_up, 40f);
        Scenery();
    }

    // Level 2 (the Attack button comes in): lists of its own, the Attack hint, the soul hint.
    static void BuildLevel2()
    {
        PlayerMoveCtrl player = BattleScenes.Player(false);
        BattleScenes.Camera(player);
        new GameObject("CustomerCoroutine").AddComponent<CustomerCoroutine>();
        BattleScenes.Manager(player.transform, Lists);
        Guide(NewbieGuide.GuideType.BattleSkillOk, 20f);
        Guide(NewbieGuide.GuideType.Speed_up, 40f);
        Scenery();
    }

    // A trigger box across the run's height at world x.
    static void Guide(NewbieGuide.GuideType type, float x)
    {
        GameObject go = new GameObject("NewbieGuide" + type);
        go.transform.position = new Vector3(x, 0f, 0f);
        NewbieGuide guide = go.AddComponent<NewbieGuide>();
        guide.guideType = type;
        Scenes.Set(guide, "mSize", new Vector2(0.5f, 5f));
    }

    // A scrolling waterfall behind the run, and the level designer's gizmo marker.
    static void Scenery()
    {
        GameObject fall = new GameObject("Waterfall");
        fall.AddComponent<MeshRenderer>();
        UVAnimation uv = fall.AddComponent<UVAnimation>();
        Scroll(uv, 0f, 0.5f);
        GameObject marker = new GameObject("EditorMarker");
        marker.AddComponent<GizmosHelper>().iconName = "guide.png";
        marker.AddComponent<DontSave>();
    }

    /// <summary>
    /// Gives uv one entry (its entry type is private) scrolling _MainTex at this speed.
    /// </summary>
    public static void Scroll(UVAnimation uv, float speedX, float speedY)
    {
        Type type = uv.GetType().GetNestedType("param", BindingFlags.NonPublic);
        object param = Activator.CreateInstance(type);
        type.GetField("speedX").SetValue(param, speedX);
        type.GetField("speedY").SetValue(param, speedY);
        Array list = Array.CreateInstance(type, 1);
        list.SetValue(param, 0);
        Scenes.Set(uv, "mParam", list);
    }

    // Level 2's lists, in pixels from the screen's bottom left corner (the floor is at y 6).
    static void Lists(SceneItemsManager items, Transform screen)
    {
        string root = Helper.GetFullName(screen);
        SceneItemsConfig.ConfigInfo arc = BattleScenes.Item(root, "Items/Anchor", SceneItemType.Coin, 2000f, 50f);
        // Seven coins over a hump: a quadratic Bezier through a raised middle point.
        arc.ID = (int)ShapeType.SecondBezierCurve;
        arc.Count = 7;
        arc.Vector3s = new List<Vector3> { Vector3.zero, new Vector3(300f, 300f, 0f), new Vector3(600f, 0f, 0f) };
        SceneItemsConfig.ConfigInfo never = BattleScenes.Item(root, "Items/Hinder", SceneItemType.Foreground, 2500f, 30f);
        never.Chance = 0f;
        SceneItemsConfig.ConfigInfo monster = BattleScenes.Item(root, "Items/Anchor", SceneItemType.Monster, 3000f, 6f);
        monster.ID = 1;
        SceneItemsConfig.ConfigInfo symbol = BattleScenes.Item(root, "Items/Anchor", SceneItemType.Symbol, 2400f, 50f);
        symbol.ID = -1;
        symbol.Count = 1;
        // Two ledges, of which one is placed.
        SceneItemsConfig ledges = BattleScenes.List(BattleScenes.Item(root, "Items/Ledge", SceneItemType.Walk, 1000f, 70f),
            BattleScenes.Item(root, "Items/Ledge", SceneItemType.Walk, 2000f, 70f), BattleScenes.Coins(root, 900f, 170f, 5));
        ledges.WalkNumber = 1;
        List<SceneItemsConfig> configs = new List<SceneItemsConfig>
        {
            BattleScenes.List(BattleScenes.Item(root, "Items/Grid", SceneItemType.Coin, 1300f, 170f), arc, never),
            BattleScenes.List(BattleScenes.Item(root, "Items/Platform", SceneItemType.Foreground, 1000f, 6f), monster),
            ledges,
            BattleScenes.List(BattleScenes.Coins(root, 600f, 50f, 20), symbol),
        };
        Scenes.Set(items, "configs", configs);
    }

    // A grid of coins with a red and a blue soul in its middle row, a coin apart.
    static GameObject Grid()
    {
        GameObject go = new GameObject("Grid");
        CustomerShape shape = go.AddComponent<CustomerShape>();
        shape.Data = new CustomerShape.Datas(3, 5);
        for (int row = 0; row < 3; row++)
        {
            for (int col = 0; col < 5; col++)
            {
                shape.Data[row, col] = 1;
            }
        }
        shape.Data[1, 1] = 2;
        shape.Data[1, 3] = 3;
        Scenes.Set(shape, "coinWidth", 0.6f);
        Scenes.Set(shape, "coinHight", 0.6f);
        return go;
    }

    // A low platform: a box mesh collider and, saved as references, three coins on top of it.
    static GameObject Platform()
    {
        GameObject go = new GameObject("Platform");
        MeshCollider mesh = go.AddComponent<MeshCollider>();
        CustomCollider box = go.AddComponent<CustomCollider>();
        Scenes.Set(box, "mVeritices", new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 40f, 0f), new Vector3(300f, 40f, 0f), new Vector3(300f, 0f, 0f) });
        Scenes.Set(box, "mTriangles", new int[] { 0, 1, 2, 0, 2, 3 });
        Scenes.Set(box, "meshCollide", mesh);
        // The mesh is made at run time (DontSave): the scene holds a missing reference.
        Mesh missing = new Mesh();
        UnityEngine.Object.DestroyImmediate(missing);
        Scenes.Set(box, "colliderMesh", missing);
        CustomerPrefab parts = go.AddComponent<CustomerPrefab>();
        GameObject coin = Resources.Load<GameObject>("coin");
        for (int i = 0; i < 3; i++)
        {
            parts.Add(coin, new Vector3(50f + 100f * i, 80f, 0f), Vector3.one, Vector3.zero);
        }
        return go;
    }
}
