using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameRun;

// Scene items and effects. The runs of story levels 1, 2 and 5 are played from the start (their
// scenes in example/ItemScenes.cs and BattleScenes.cs; `show` lists each screen's items with
// their pieces). Components with nothing to show (timers, audio, the hurt blink), and the snapshot
// whose caller is Unity's editor tool, are tried through their public calls on objects made in
// this process.
public class SceneItemsTests
{
    // Story level n (1-based button) from the map, on a device past level 10.
    public static string[] Level(int button, params string[] more)
    {
        string name = "Level" + button + "/levelPrefab(Clone)/button";
        return new[] { "wait 5", "tap startGame", "wait 2", "tap BigMap/backGround", "wait 1", "press " + name,
            "release " + name, "wait 1", "tap startFight", "wait 1", "tap skip" }.Concat(more).ToArray();
    }

    static string[] Play(params string[] commands)
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t10\n";
        string shown = game.Play(commands);
        Assert.DoesNotContain("Exception", game.Errors);
        return Shows(shown);
    }

    static string Line(string show, string start)
    {
        return show.Split('\n').First(l => l.StartsWith(start));
    }

    [Fact]
    public void GuideBoxPausesTheRunUntilItsHintIsTapped()
    {
        // Level 1 opens with Fight's gas hint; the first box on the way asks for a jump.
        string[] shows = Play(Level(2, "tap Fight/backGround", "wait 3", "show", "wait 1", "show",
            "tap Fight/backGround", "wait 1", "show"));
        Assert.Contains("guideRemark \"[fff17e]点击屏幕任意位置[-],角色执行一段跳动作\"", shows[0]);
        Assert.Equal(X(shows[0]), X(shows[1]));
        Assert.InRange(X(shows[0]), 14f, 15f);
        Assert.DoesNotContain("guideRemark", shows[2]);
        Assert.True(X(shows[2]) > X(shows[1]) + 3, shows[2]);
    }

    [Fact]
    public void ListsSwitchInTheTurnTheSceneInfosGiveAndSpawnTheirItems()
    {
        // Level 2's lists: each screen takes SceneInfos 0, 1, ... in turn as it moves ahead; its
        // guide boxes enable Attack and show the soul hint.
        string[] shows = Play(Level(3, "wait 0.3", "show", "wait 3", "show", "tap Fight/backGround", "wait 4", "show",
            "tap Fight/backGround", "wait 5", "show", "wait 11", "show"));
        // A grid of 13 coins and 2 souls and 7 coins on a curve; the hinder of chance 0 never comes.
        Assert.Equal("[Items] Screen0: CoinGrid(Clone) 15, CoinAnchor(Clone) 7", Line(shows[0], "[Items] Screen0"));
        Assert.Equal("[Items] Screen1: CoinGrid(Clone) 15, CoinAnchor(Clone) 7", Line(shows[0], "[Items] Screen1"));
        Assert.Contains("Attack (disabled)", shows[0]);
        // The top row of the grid is out of reach, so are the coins on the curve's hump.
        Assert.Contains("Screen0: CoinGrid(Clone) 5,", shows[1]);
        Assert.Contains("Attack (enabled)", shows[1]);
        Assert.Contains("Screen0: CoinGrid(Clone) 5, CoinAnchor(Clone) 3", shows[2]);
        Assert.Contains("guideRemark \"跑酷过程中", shows[2]);
        // Screen 0 moved on to its next list: a monster and a platform that made its three coins.
        Assert.Equal("[Items] Screen0: MonsterAnchor(Clone) 1, ForegroundPlatform(Clone) 3", Line(shows[3], "[Items] Screen0"));
        Assert.Contains("[Monster]", shows[3]);
        // Screen 1 was moved ahead and took its next list too.
        Assert.Equal("[Items] Screen1: MonsterAnchor(Clone) 1, ForegroundPlatform(Clone) 3", Line(shows[4], "[Items] Screen1"));
        Assert.DoesNotContain("Hinder", string.Join("", shows));
    }

    [Fact]
    public void HiddenAreaHidesTheListsAndBringsThemBack()
    {
        string[] shows = Play(Level(5, "wait 30", "show", "wait 9", "show", "wait 13", "show"));
        Assert.DoesNotContain("(hidden)", shows[0]);
        Assert.Contains("[Items] Screen0: CoinAnchor(Clone) 20 (hidden)", shows[1]);
        Assert.Contains("[Items] Screen0: CoinAnchor(Clone)", shows[2]);
        Assert.DoesNotContain("(hidden)", shows[2]);
    }

    [Fact]
    public void CustomColliderBuildsItsMeshAndBackFaces()
    {
        GameObject go = new GameObject("TestMesh");
        CustomCollider box = go.AddComponent<CustomCollider>();
        MeshCollider collider = go.GetComponent<MeshCollider>();
        // Awake with no vertices: a unit quad.
        Assert.Equal(4, collider.sharedMesh.vertexCount);
        Vector3[] tall = { Vector3.zero, new Vector3(0f, 2f, 0f), new Vector3(3f, 2f, 0f) };
        box.BuildMesh(tall, new[] { 0, 1, 2 });
        Assert.Equal(new Vector3(3f, 2f, 0f), collider.sharedMesh.bounds.max);
        box.BothSide = true;
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 0 }, collider.sharedMesh.triangles);
        box.BothSide = false;
        Assert.Equal(new[] { 0, 1, 2 }, collider.sharedMesh.triangles);
        Object.Destroy(go);
        // Center and scale set in the scene apply from Awake: the unit quad doubled, moved 1 on x.
        GameObject moved = new GameObject("TestMovedMesh");
        moved.SetActive(false);
        CustomCollider offset = moved.AddComponent<CustomCollider>();
        BindingFlags field = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(CustomCollider).GetField("center", field).SetValue(offset, new Vector3(1f, 0f, 0f));
        typeof(CustomCollider).GetField("scale", field).SetValue(offset, new Vector3(2f, 1f, 2f));
        moved.SetActive(true);
        Assert.Equal(new Vector3(2f, 0f, 1f), moved.GetComponent<MeshCollider>().sharedMesh.bounds.max);
        Object.Destroy(moved);
    }

    [Fact]
    public void ShapeRenderMakesItsMarkersWhenTheListComesEmpty()
    {
        GameObject go = new GameObject("TestCoinPath");
        ShapeRender shape = go.AddComponent<ShapeRender>();
        // The editor's serializer gives the public list as empty, not null.
        shape.PointTransforms = new List<Transform>();
        shape.Points = new[] { Vector3.zero, new Vector3(400f, 0f, 0f) };
        go.SendMessage("OnDrawGizmos", null);
        Assert.Equal(2, shape.PointTransforms.Count);
        Assert.Equal(new Vector3(400f, 0f, 0f), shape.PointTransforms[1].localPosition);
        Object.Destroy(go);
    }

    [Fact]
    public void ShowingAListSpawnsNoLedgePastWalkNumber()
    {
        Transform parent = new GameObject("TestLedges").transform;
        SceneItemsConfig ledges = new SceneItemsConfig();
        ledges.WalkNumber = 1;
        for (int i = 0; i < 2; i++)
        {
            SceneItemsConfig.ConfigInfo ledge = ledges.Add(SceneItemType.Walk, parent);
            ledge.ResourcePath = "Items/Ledge";
            ledge.Chance = 1f;
        }
        ledges.Instantiate();
        Assert.Equal(1, parent.childCount);
        ledges.SetActive(false);
        ledges.SetActive(true);
        Assert.Equal(1, parent.childCount);
        Object.Destroy(parent.gameObject);
    }

    [Fact]
    public void SpriteSheetShowsOneCellOfANewMaterial()
    {
        GameObject go = new GameObject("TestSheet");
        go.AddComponent<MeshRenderer>();
        SpriteAnimation sheet = go.AddComponent<SpriteAnimation>();
        sheet.Row = 2;
        sheet.Col = 4;
        sheet.Speed = 0.1f;
        sheet.Loop = true;
        Engine.Step(0.05f);
        Material other = new Material();
        sheet.material = other;
        Assert.Equal(new Vector2(0.25f, 0.5f), other.GetTextureScale("_MainTex"));
        Object.Destroy(go);
    }

    [Fact]
    public void UVAnimationScrollsItsTextureAndWrapsPastOne()
    {
        GameObject go = new GameObject("TestWaterfall");
        go.AddComponent<MeshRenderer>();
        UVAnimation uv = go.AddComponent<UVAnimation>();
        ItemScenes.Scroll(uv, 0f, 0.5f);
        Engine.Step(0.5f);
        Engine.Step(0.5f);
        Material material = go.GetComponent<MeshRenderer>().material;
        Assert.Equal(0.5f, material.GetTextureOffset("_MainTex").y, 3);
        Engine.Step(0.5f);
        Engine.Step(0.5f);
        Engine.Step(0.5f);
        Assert.Equal(0f, material.GetTextureOffset("_MainTex").y, 3);
        Object.Destroy(go);
    }
    [Fact]
    public void SnapshotRoundTripsAManagersLists()
    {
        SceneItemsManager source = new GameObject("SnapshotSource").AddComponent<SceneItemsManager>();
        source.Sequence = true;
        SceneItemsConfig coins = new SceneItemsConfig();
        SceneItemsConfig.ConfigInfo row = coins.Add(SceneItemType.Coin, source.transform);
        row.Position = new Vector3(600f, -270f, 0f);
        row.Count = 5;
        row.Vector3s = new List<Vector3> { Vector3.zero, new Vector3(400f, 0f, 0f) };
        coins.WalkNumber = 2;
        source.Add(coins);
        source.Add(new SceneItemsConfig());

        SceneItemsConfigSerialize snapshot = new SceneItemsConfigSerialize();
        snapshot.Serialize(source);
        // Serializing again replaces the lists rather than adding them a second time.
        snapshot.Serialize(source);
        SceneItemsManager target = new GameObject("SnapshotTarget").AddComponent<SceneItemsManager>();
        target.Add(new SceneItemsConfig());
        snapshot.DeSerialize(target);

        Assert.True(target.Sequence);
        Assert.Equal(2, target.Length);
        SceneItemsConfig.ConfigInfo copy = target[0][0];
        Assert.Equal(2, target[0].WalkNumber);
        Assert.Equal(SceneItemType.Coin, copy.ItemType);
        Assert.Equal(new Vector3(600f, -270f, 0f), copy.Position);
        Assert.Equal(5, copy.Count);
        Assert.Equal(new Vector3(400f, 0f, 0f), copy.Vector3s[1]);
        Assert.Equal(source.transform, copy.FixedTo);
        Assert.Equal(0, target[1].Length);
        // A copy of the snapshot keeps its Sequence flag.
        target.Sequence = false;
        snapshot.GetCopy().DeSerialize(target);
        Assert.True(target.Sequence);
    }

    [Fact]
    public void TimerThatEndsItselfCanScheduleTheNextOne()
    {
        GameObject go = new GameObject("TestTimers");
        go.AddComponent<CustomerCoroutine>();
        int fired = 0;
        System.Action<object> next = param => fired++;
        System.Action<object> first = null;
        first = param =>
        {
            CustomerCoroutine.RemoveCoroutine(first);
            CustomerCoroutine.AddCoroutine(next, 0.1f);
        };
        CustomerCoroutine.AddCoroutine(first, 0.1f);
        Engine.Step(0.2f);
        Engine.Step(0.2f);
        Assert.Equal(1, fired);
        Object.Destroy(go);
    }

    [Fact]
    public void AudioPoolHandsEachUserItsOwnObject()
    {
        GameObject a = AudioGameObjecBuff.Instance.Get();
        GameObject b = AudioGameObjecBuff.Instance.Get();
        GameObject c = AudioGameObjecBuff.Instance.Get();
        Assert.Equal(3, new HashSet<GameObject> { a, b, c }.Count);
        AudioGameObjecBuff.Instance.AddAudioBuff(a);
        Assert.Same(a, AudioGameObjecBuff.Instance.Get());
    }

    [Fact]
    public void AudioPlayStopsItsLoopingClipAfterDuration()
    {
        GameObject go = new GameObject("TestAudioPlay");
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip();
        go.AddComponent<AudioPlay>().Duration = 3f;
        Engine.Step(0.1f);
        Assert.True(source.isPlaying);
        for (int i = 0; i < 40; i++)
        {
            Engine.Step(0.1f);
        }
        Assert.False(source.isPlaying);
        Object.Destroy(go);
    }

    [Fact]
    public void AudioManagerPlaysANewClipAfterStop()
    {
        GameObject go = new GameObject("TestAudioManager");
        AudioSource source = go.AddComponent<AudioSource>();
        AudioManager manager = go.AddComponent<AudioManager>();
        Engine.Step(0.1f);
        manager.AddAudio("Jet");
        manager.AddAudio("Step");
        manager.Play("Jet", 0.9f, true);
        manager.Stop();
        manager.Play("Step");
        Assert.Equal("Step", source.clip.name);
        Assert.True(source.isPlaying);
        Object.Destroy(go);
    }

    [Fact]
    public void HurtBlinkPlayedRightAfterItIsAddedRuns()
    {
        GameObject model = new GameObject("TestTwinkle");
        GameObject body = new GameObject("Body");
        body.transform.parent = model.transform;
        SkinnedMeshRenderer skin = body.AddComponent<SkinnedMeshRenderer>();
        TwinkleAnimation twinkle = model.AddComponent<TwinkleAnimation>();
        twinkle.Play();
        bool hidden = false;
        for (int i = 0; i < 10; i++)
        {
            Engine.Step(0.03f);
            hidden |= !skin.enabled;
        }
        Assert.True(hidden);
        // After its second the blink ends with the model shown.
        for (int i = 0; i < 40; i++)
        {
            Engine.Step(0.03f);
        }
        Assert.False(twinkle.enabled);
        Assert.True(skin.enabled);
        Object.Destroy(model);
    }
}
