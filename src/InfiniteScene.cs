using UnityEngine;
using XUtility;

/// <summary>
/// Spawner of the endless runs (Scene.PassTime below 0): fills each stretch of road with blocks,
/// more of them the longer the run lasts, and lays coin rows.
/// </summary>
[AddComponentMenu("X/Scene/InfiniteScene")]
public class InfiniteScene : MonoBehaviour
{
    public static InfiniteScene Instance { get; set; }

    /// <summary>
    /// Time limit of the run in seconds; 0 or less for none.
    /// </summary>
    public int RunTime;

    /// <summary>
    /// Prefabs of the blocks (items, hinders) a stretch is filled with.
    /// </summary>
    public GameObject[] Blocks;

    /// <summary>
    /// Seconds of running that add one block per stretch.
    /// </summary>
    private const float secondsPerLevel = 60f;

    private static readonly string[] coinPaths = new string[] { "coin", "LanHun", "HongHun" };

    /// <summary>
    /// Difficulty grows with the time run: offset 1 at the start, one more per secondsPerLevel.
    /// </summary>
    public void SpawnByTime(Transform fixedTo, ref Vector3 startPos, float length, float runTime)
    {
        Spawn(fixedTo, ref startPos, length, 1f + runTime / secondsPerLevel);
    }

    /// <summary>
    /// Replaces what fixedTo holds by (int)offset blocks spread over the stretch from startPos,
    /// then moves startPos to the stretch's end.
    /// </summary>
    public virtual void Spawn(Transform fixedTo, ref Vector3 startPos, float length, float offset)
    {
        for (int i = fixedTo.childCount - 1; i >= 0; i--)
        {
            Destroy(fixedTo.GetChild(i).gameObject);
        }

        int count = (int)offset;
        if (Blocks != null && Blocks.Length > 0)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(Blocks[Random.Range(0, Blocks.Length)]) as GameObject;
                go.transform.position = startPos + new Vector3(length * (i + 1) / (count + 1), 0, 0);
                go.transform.parent = fixedTo;
            }
        }
        startPos.x += length;
    }

    /// <summary>
    /// Lays count rows of 15 coins, 0.2 apart, across one texture width from pos; each row takes
    /// a kind from kinds (0 coin, 1 blue soul, 2 red soul).
    /// </summary>
    public void SpawnCoin(Transform fixedTo, Vector3 pos, int count, int[] kinds)
    {
        int coinsPerRow = 15;
        float deltaX = ScreenSetting.Instance.TextureSize.x / coinsPerRow;
        for (int row = 0; row < count; row++)
        {
            GameObject prefab = ResourceWraper.Load<GameObject>(coinPaths[kinds[Random.Range(0, kinds.Length)]]);
            if (prefab == null)
            {
                continue;
            }
            for (int i = 0; i < coinsPerRow; i++)
            {
                GameObject go = Instantiate(prefab, pos + new Vector3(deltaX * i, 0.2f * row, 0), Quaternion.identity) as GameObject;
                go.transform.parent = fixedTo;
            }
        }
    }

    protected virtual void Init()
    {
        Instance = this;
    }

    void Awake()
    {
        Init();
    }
}
