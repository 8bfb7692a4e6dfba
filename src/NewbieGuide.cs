/*
 * Marks regions in a level, drawn as rectangles, and lets movement code find the one a moving
 * object has entered. Each NewbieGuide registers with the static NewbieGuideMgr in Awake and
 * unregisters in OnDestroy, so the manager's dictionary holds every live guide by id. Start turns
 * the local center offset into a world center. NewbieGuideMgr.Enter then tests a movement step
 * against each guide's center and half-size through Helper.EnterRegion. A matching guide is
 * removed from the dictionary before it is returned, so Enter can return it at most once.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;

[AddComponentMenu("X/NewbieGuide")]
/// <summary>
/// 新手引导场景探测测试
/// </summary>
public class NewbieGuide : MonoBehaviour
{

    public GuideType guideType;
    [SerializeField]
    private Vector2 mSize;
    [SerializeField]
    private Vector2 mCenter;
    /// <summary>
    /// Offset from the object's position, in units that GuidePos multiplies by ToWorldSize on each
    /// axis.
    /// </summary>
    [SerializeField]
    private Vector2 guidePos;


    private Vector2 worldCenter;
    private Vector2 worldPos;
    /// <summary>
    /// World center set in Start; before Start runs it is the zero vector.
    /// </summary>
    public Vector2 center
    {
        get
        {
            return worldCenter;
        }
    }
    /// <summary>
    /// Half the width and height of the region, as the gizmo shows: corners lie at center plus or
    /// minus size on each axis.
    /// </summary>
    public Vector2 size
    {
        get { return mSize; }
    }
    /// <summary>
    /// Computed on first read and then cached, so ToWorldSize and the transform position must be
    /// final before then. Example: guidePos (2,1), ToWorldSize (0.5,3) and position (10,0) give
    /// (11,3).
    /// </summary>
    public Vector2 GuidePos
    {
        get
        {
            if (!isCalcWorldPos)
            {
                isCalcWorldPos = true;
                worldPos = guidePos;
                worldPos.x *= ToWorldSize.x;
                worldPos.y *= ToWorldSize.y;
                worldPos.x += transform.position.x;
                worldPos.y += transform.position.y;
            }
            return worldPos;
        }
    }
    public Vector2 ToWorldSize
    {
        get;
        set;
    }
    public enum GuideType
    {
        Jump, //跳过此段
        JumpAgain, //变向多少跳过此区域(暂时定2次跳跃，双跳)
        SpeedUP, //使用加速道具或者被迫加速
        Jet, //使用喷气器
        KillMonster,//击杀前方怪
        SpeedUpChangeDir,//吃加速翻地板掉头
        // The names Fight uses, matched by their hint text.
        SingleClick = Jet,
        DoubleClick = Jump,
        TripleClick = JumpAgain,
        BattleSkillOk = KillMonster,
        Speed_up = SpeedUP,
        RunDistance = SpeedUpChangeDir,
    }
    private uint id;

    /// <summary>
    /// 获取id
    /// </summary>
    public uint Id { get { return id; } }
    void Awake()
    {
        // Registering in Awake makes the guide visible to NewbieGuideMgr.Enter even before Start
        // has set its world center.
        id = NewbieGuideMgr.Add(this);
    }
    void OnDestroy()
    {
        // Remove ignores unknown ids, so this is harmless when Enter has already removed the
        // guide.
        NewbieGuideMgr.Remove(id);
    }
    void Start()
    {
        worldCenter = mCenter;
        worldCenter.x += transform.position.x;
        worldCenter.y += transform.position.y;
    }
    private Vector3 pos;
    private Vector3 pos2;
    private Vector3 pos3;
    private Vector3 pos4;
    /// <summary>
    /// Outlines the region in the editor from the local offset. Example: position (0,0), mCenter
    /// (0,0), size (1,2) give a bottom edge from (-1,-2) to (1,-2), a top edge from (-1,2) to
    /// (1,2), then the two sides.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        pos = transform.position;
        // The local offset, as center already includes transform.position.
        pos.x += mCenter.x;
        pos.y += mCenter.y;
        pos2 = pos;

        pos.x -= size.x;
        pos.y -= size.y;
        pos2.x += size.x;
        pos2.y -= size.y;
        Gizmos.DrawLine(pos, pos2);
        pos3 = pos;
        pos4 = pos2;
        pos.y += size.y * 2;
        pos2.y += size.y * 2;
        Gizmos.DrawLine(pos, pos2);
        Gizmos.DrawLine(pos3, pos);
        Gizmos.DrawLine(pos4, pos2);
    }
    private bool isCalcWorldPos = false;
}
public class NewbieGuideMgr
{
    static uint lastId = 0;
    private static Dictionary<uint, NewbieGuide> guides = new Dictionary<uint, NewbieGuide>();
    /// <summary>
    /// 检测是否进入探测区域
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="nextPos"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static NewbieGuide Enter(Vector3 pos, Vector3 nextPos,float height)
    {
        if (guides.Count == 0)
        {
            return null;
        }
        // Returns the first match in the dictionary's enumeration order; returning right after
        // Remove means the changed dictionary is never enumerated further.
        foreach (var v in guides.Values)
        {
            if (Helper.EnterRegion(pos, nextPos, height,v.center,v.size))
            {
                guides.Remove(v.Id);
                return v;
            }
        }
        return null;
    }
    /// <summary>
    /// 加入 返回id
    /// </summary>
    /// <param name="guide"></param>
    /// <returns></returns>
    public static uint Add(NewbieGuide guide)
    {
        if (guide == null)
        {
            return 0;
        }
        // Ids come from one counter shared by all guides; when it reaches uint.MaxValue it
        // restarts at 0.
        lastId++;
        if (lastId == uint.MaxValue)
        {
            lastId = 0;
        }
        guides.Add(lastId, guide);
        return lastId;
    }
    public static void Remove(uint id)
    {
        if (guides.ContainsKey(id))
        {
            guides.Remove(id);
        }
    }
}
