using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Scene items and effects through their public calls, on objects made in this process (the
// snapshot's own caller is Unity's editor tool, not part of the game).
public class SceneItemsTests
{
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
    }

    [Fact]
    public void EffectPlaysItsAnimationsOnStartAndStopsThem()
    {
        GameObject effect = new GameObject("TestEffect");
        ParticlePlay play = effect.AddComponent<ParticlePlay>();
        GameObject sheet = new GameObject("Sheet");
        sheet.transform.parent = effect.transform;
        sheet.AddComponent<MeshRenderer>();
        SpriteAnimation sprite = sheet.AddComponent<SpriteAnimation>();
        sprite.Row = 2;
        sprite.Col = 2;
        sprite.Speed = 0.1f;
        sprite.Loop = true;
        Animation animation = sheet.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "fx" };

        Engine.Step(0.05f);
        Material material = sheet.GetComponent<MeshRenderer>().material;
        Vector2 first = material.GetTextureOffset("_MainTex");
        for (int i = 0; i < 3; i++)
        {
            Engine.Step(0.05f);
        }
        // The sheet stepped to its next cell and the effect's animation plays from the start.
        Assert.NotEqual(first, material.GetTextureOffset("_MainTex"));
        Assert.True(animation.isPlaying);

        play.Stop();
        Assert.False(sprite.enabled);
        Assert.False(animation.isPlaying);
        Object.Destroy(effect);
    }
}
