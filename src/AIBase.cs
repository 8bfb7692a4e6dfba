/*
 * Drives an enemy NPC that faces the player along x. Setting Id loads the monster, monster type
 * and AI rows and attaches the model. Init wires the player target, the move and animation
 * components and the clickable hit regions, then InitFsm builds the state machine. Each frame
 * Update calls Drive, which shows or hides each region by its distance to the player and rolls
 * attack chances that set AttackRegionIndex for the attack state to read. Attacked, ClickRegion
 * and Dizzy push events or states into the machine from outside. Subclasses fill attackedRegion
 * before calling base.Init, because Init sizes the per-region attack timers from it.
 */
using UnityEngine;
using XUtility;
using XDB;

[RequireComponent(typeof(BasicMove), typeof(AnimationController))]
[AddComponentMenu("X/AI/Base")]
public class AIBase : MonoBehaviour
{
    /// <summary>
    /// Values double as state IDs in the FSM; Die, Idle and Dizziness take the implicit values 4, 5
    /// and 6.
    /// </summary>
    public enum AIStateKey
    {
        /// <summary>
        /// 移动
        /// </summary>
        Move = 0,
        /// <summary>
        /// 受击
        /// </summary>
        Attacked = 1,
        /// <summary>
        /// 攻击
        /// </summary>
        Attack = 2,
        /// <summary>
        /// 反击
        /// </summary>
        Counter = 3,
        /// <summary>
        /// 死亡
        /// </summary>
        Die,
        /// <summary>
        /// 闲置
        /// </summary>
        Idle,
        /// <summary>
        /// 眩晕
        /// </summary>
        Dizziness,
        /// <summary>
        /// 最大值
        /// </summary>
        Max,
    }

    /// <summary>
    /// Event IDs passed to Transmit. Move through Counter share their numbers with AIStateKey,
    /// which lets Drive compare the current state ID against Attack, Attacked and Counter from
    /// either enum.
    /// </summary>
    public enum AIStateEvnet
    {
        /// <summary>
        /// 移动
        /// </summary>
        Move = 0,
        /// <summary>
        /// 受击
        /// </summary>
        Attacked = 1,
        /// <summary>
        /// 攻击
        /// </summary>
        Attack = 2,
        /// <summary>
        /// 反击
        /// </summary>
        Counter = 3,
        /// <summary>
        /// 闲置
        /// </summary>
        Idle = 4,
        /// <summary>
        /// 死亡
        /// </summary>
        Die = 5,
        /// <summary>
        /// 最大值
        /// </summary>
        Max = 6,
    }

    /// <summary>
    /// Per-region attack chance in units of 1/10000, indexed like attackedRegion; setting Id copies
    /// it from the MonsterAI row.
    /// </summary>
    public int[] AttackChances;//攻击几率
    public int[] CounterChances;//反击几率
    public BuffManager Buffs;
    /// <summary>
    /// Found by the Player tag in Init; stays null when no such object exists.
    /// </summary>
    PlayerBehaviour attackTarget;//攻击目标
    [SerializeField]
    float attackDis = 1;//攻击距离;
    [SerializeField]
    float trackDistance;//跟踪距离
    BasicMove motion;
    AnimationController animationController;
    /// <summary>
    /// Awake sets an empty array and subclasses replace it before base.Init. The slot index is also
    /// the NPCAttckedRegion value that Drive assigns.
    /// </summary>
    protected AttackedRegion[] attackedRegion;
    bool isDie = false;
    NPCAttckedRegion attackedRegionIndex;
    protected FSMMachine fsm;
    protected Monster monster;
    protected MonsterType monsterType;
    protected MonsterAI monsterAI;
    /// <summary>
    /// Set by the NPCLowHP message and never cleared in this class; once set, Drive only shows
    /// region 1.
    /// </summary>
    bool npcLowHP = false;

    public PlayerBehaviour AttackTarget
    {
        get { return attackTarget; }
    }

    public int Id
    {
        get
        {
            if (monster == null)
            {
                return 0;
            }
            return monster.ID;
        }
        set
        {
            // Reloads only when the ID changes, so assigning the same ID again does not build a
            // second model. A missing monster row leaves the type and AI rows null.
            if (monster == null || monster.ID != value)
            {
                monster = DBFacade.Instance.MonsterDB.Get(value);
                monsterType = null;
                monsterAI = null;
                if (monster != null)
                {
                    monsterType = DBFacade.Instance.MonsterTypeDB.Get(monster.MonsterTypeId);
                    if (monsterType != null)
                    {
                        monsterAI = DBFacade.Instance.MonsterAIDB.Get(monsterType.MonsterAi);
                    }
                    if (monsterAI != null)
                    {
                        // Without an AI row, AttackChances keep their inspector values.
                        AttackChances = monsterAI.AttackChances;
                        CounterChances = monsterAI.CounterChances;
                    }
                    // The model is only built when a fixed point is assigned in the inspector.
                    if (modelFixedPoint != null)
                    {
                        Model model = DBFacade.Instance.ModelDB.Get(monster.ResoureId);
                        if (model != null)
                        {
                            GameObject prefab = ResourceWraper.Load<GameObject>("Model/" + model.Resource);
                            if (prefab != null)
                            {
                                prefab = Instantiate(prefab) as GameObject;
                                Helper.Fixto(prefab.transform, modelFixedPoint, true);
                            }
                            // Scale is multiplied onto the current one: ScaleCoe 2 gives 2 * 0.5 =
                            // 1 and leaves it unchanged, while -1 falls back to halving.
                            if (model.ScaleCoe != -1)
                            {
                                transform.localScale = transform.localScale * (model.ScaleCoe * 0.5f);
                            }
                            else
                            {
                                transform.localScale = transform.localScale * 0.5f;
                            }
                        }
                    }
                }
            }
        }
    }

    public Monster MonsterDB
    {
        get { return monster; }
    }

    public MonsterType MonsterTypeDB
    {
        get { return monsterType; }
    }

    public MonsterAI MonsterAIDB
    {
        get { return monsterAI; }
    }

    public BasicMove Motion
    {
        get { return motion; }
    }

    public bool isFrozen { get; set; }

    public AnimationController AnimationCtrl
    {
        get { return animationController; }
    }

    public float TrackDistance
    {
        get { return trackDistance; }
    }

    public float AttackDis
    {
        get { return attackDis; }
    }

    public bool IsDie
    {
        get { return isDie; }
    }

    [SerializeField]
    Transform modelFixedPoint;

    /// <summary>
    /// 受击位置
    /// </summary>
    public NPCAttckedRegion AttackedRegionIndex
    {
        get { return attackedRegionIndex; }
    }

    public NPCAttckedRegion AttackRegionIndex { get; private set; }

    public virtual void Die()
    {
        isDie = true;
    }

    public AttackedRegion getRegion(NPCAttckedRegion region)
    {
        if (attackedRegion == null)
        {
            return null;
        }
        // Indexes the array directly, so a region value past its length throws
        // IndexOutOfRangeException, and a slot may hold null.
        return attackedRegion[(int)region];
    }

    public AttackedRegion getRegion(int region)
    {
        if (attackedRegion == null)
        {
            return null;
        }
        return attackedRegion[region];
    }

    /// <summary>
    /// 受击
    /// </summary>
    public void Attacked(float[] times)
    {
        // A times array forwards the hit to the FSM as the Attacked event, with the array as the
        // state parameter. Null means a fatal hit: a death effect is placed at the NPC and removed
        // after 3 seconds, and the NPC object after 0.5 seconds.
        if (times != null)
        {
            fsm.Transmit((int)AIStateEvnet.Attacked, times);
        }
        else
        {
            GameObject dead = ResourceWraper.LoadEffect("Effects/Effect_JR_SiWang", null, "xiongbu");
            Die();
            if (dead != null)
            {
                dead.transform.position = transform.position;
                Destroy(dead, 3);
            }
            Destroy(gameObject, 0.5f);
        }
    }

    public void ClickRegion(NPCAttckedRegion index)
    {
        attackedRegionIndex = index;
        // Any state except Dizziness is reset to Idle, so a click cancels a running move or
        // attack, but a stun keeps going.
        if (fsm != null && fsm.currentState.ID != (int)AIStateKey.Dizziness)
        {
            fsm.SetState((int)AIStateKey.Idle);
        }
    }

    public bool CanHitTarget(NPCAttckedRegion region)
    {
        // Only the target's IsAvoid flag decides; the region argument is not read.
        if (attackTarget.IsAvoid)
        {
            return false;
        }
        return true;
    }

    public bool IsLookTarget()
    {
        // Facing comes from yaw: 0 means facing +x, and any other value means facing -x. An equal
        // x counts as looking at the target either way.
        Vector3 euler = transform.eulerAngles;
        if (euler.y == 0)
        {
            return attackTarget.position.x >= transform.position.x;
        }
        else
        {
            return attackTarget.position.x <= transform.position.x;
        }
    }

    public void LookTarget()
    {
        // Rotation and move direction only change when facing flips. A player at the same x makes
        // the NPC face left.
        if (attackTarget.position.x > transform.position.x)
        {
            if (transform.eulerAngles.y != 0)
            {
                transform.eulerAngles = Vector3.zero;
                motion.SetDir(Vector3.right);
            }
        }
        else
        {
            if (transform.eulerAngles.y != 180)
            {
                transform.eulerAngles = new Vector3(0, 180, 0);
                motion.SetDir(Vector3.left);
            }
        }
    }

    public bool IsDizziness
    {
        get;
        private set;
    }

    public void Dizzy(bool value)
    {
        IsDizziness = value;
        // Entering the stun only sets the flag. Leaving it sends the Idle event, which InitFsm
        // maps only from Move and Dizziness.
        if (value)
        {

        }
        else
        {
            fsm.Transmit((int)AIStateEvnet.Idle);
        }
    }

    /// <summary>
    /// 初始状态机
    /// </summary>
    protected virtual void InitFsm()
    {
        // Each AddTransmission reads event, source state, target state; for example, the Attack
        // event takes Idle or Move into Attack. Attack itself has no event out except Die, because
        // AIAttackFsm.Run returns to Idle through SetState. The machine starts in Idle.
        fsm = new FSMMachine();
        fsm.AddState(new AIIdleFsm((int)AIStateKey.Idle, this));
        fsm.AddState(new AIMoveFsm((int)AIStateKey.Move, this));
        fsm.AddState(new AIAttackedFsm((int)AIStateKey.Attacked, this));
        fsm.AddState(new AICounterFsm((int)AIStateKey.Counter, this));
        fsm.AddState(new AIAttackFsm((int)AIStateKey.Attack, this));
        fsm.AddState(new AIDieFsm((int)AIStateKey.Die, this));
        fsm.AddState(new AIDizzinessFsm((int)AIStateKey.Dizziness, this));

        fsm.AddTransmission((int)AIStateEvnet.Attacked, (int)AIStateKey.Move, (int)AIStateKey.Attacked);
        fsm.AddTransmission((int)AIStateEvnet.Counter, (int)AIStateKey.Attacked, (int)AIStateKey.Counter);
        fsm.AddTransmission((int)AIStateEvnet.Attack, (int)AIStateKey.Move, (int)AIStateKey.Attack);
        fsm.AddTransmission((int)AIStateEvnet.Attacked, (int)AIStateKey.Idle, (int)AIStateKey.Attacked);
        fsm.AddTransmission((int)AIStateEvnet.Attack, (int)AIStateKey.Idle, (int)AIStateKey.Attack);
        fsm.AddTransmission((int)AIStateEvnet.Idle, (int)AIStateKey.Move, (int)AIStateKey.Idle);
        fsm.AddTransmission((int)AIStateEvnet.Move, (int)AIStateKey.Idle, (int)AIStateKey.Move);
        fsm.AddTransmission((int)AIStateEvnet.Die, (int)AIStateKey.Counter, (int)AIStateKey.Die);
        fsm.AddTransmission((int)AIStateEvnet.Die, (int)AIStateKey.Move, (int)AIStateKey.Die);
        fsm.AddTransmission((int)AIStateEvnet.Die, (int)AIStateKey.Idle, (int)AIStateKey.Die);
        fsm.AddTransmission((int)AIStateEvnet.Die, (int)AIStateKey.Attack, (int)AIStateKey.Die);
        fsm.AddTransmission((int)AIStateEvnet.Die, (int)AIStateKey.Dizziness, (int)AIStateKey.Die);
        fsm.AddTransmission((int)AIStateEvnet.Attacked, (int)AIStateKey.Dizziness, (int)AIStateKey.Attacked);
        fsm.AddTransmission((int)AIStateEvnet.Idle, (int)AIStateKey.Dizziness, (int)AIStateKey.Idle);
        fsm.SetState((int)AIStateKey.Idle);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected virtual void Init()
    {
        // Drive and LookTarget read the target every frame, so a Player-tagged object with
        // PlayerBehaviour has to exist by Start.
        GameObject targetObject = GameObject.FindGameObjectWithTag("Player");
        if (targetObject != null)
        {
            attackTarget = targetObject.transform.GetComponent<PlayerBehaviour>();
        }
        motion = transform.GetComponent<BasicMove>();
        motion.IgnoreWalkLayer = true;
        animationController = transform.GetComponent<AnimationController>();
        // Every slot gets this NPC as Owner, so clicks on a region reach ClickRegion.
        for (int i = 0; i < attackedRegion.Length; i++)
        {
            attackedRegion[i].Owner = this;
        }
        // Per-region timer pair: [0] is the wait before the next roll and [1] the time gathered so
        // far. A wait of 0.001 lets the first roll happen on the first frame in range.
        attackTimeSpan = new float[attackedRegion.Length][];
        for (int i = 0; i < attackTimeSpan.Length; i++)
        {
            attackTimeSpan[i] = new float[] { 0.001f, 0.0f };
        }
        InitFsm();
    }

    float[][] attackTimeSpan;

    /// <summary>
    /// Loop counters and distance are kept as fields and reused every frame.
    /// </summary>
    int indexFor = 0, maxFor = 0;
    Vector3 distanceTemp;

    /// <summary>
    /// 主动判断
    /// </summary>
    protected virtual void Drive()
    {
        // A dead NPC still ticks the FSM so the death state can run, but it shows no regions and
        // rolls nothing.
        if (isDie)
        {
            fsm.Update();
            return;
        }
        // Max means no attack chosen this frame. A successful roll overwrites it, and with several
        // successes in one frame the highest index wins.
        AttackRegionIndex = NPCAttckedRegion.Max;
        for (indexFor = 0, maxFor = attackedRegion.Length; indexFor < maxFor; indexFor++)
        {
            // All regions are hidden while the NPC attacks, is hit or counters.
            if (fsm.currentState.ID == (int)AIStateEvnet.Attack || fsm.currentState.ID == (int)AIStateEvnet.Attacked || fsm.currentState.ID == (int)AIStateEvnet.Counter)
            {
                attackedRegion[indexFor].Showing = false;
            }
            else
            {
                // Only the absolute x and y gaps to the player are used; z is ignored.
                distanceTemp = attackTarget.position - attackedRegion[indexFor].transform.position;
                if (distanceTemp.x < 0)
                {
                    distanceTemp.x = -distanceTemp.x;
                }
                if (distanceTemp.y < 0)
                {
                    distanceTemp.y = -distanceTemp.y;
                }
                if (npcLowHP)
                {
                    if (indexFor == 1)
                    {
                        // A region shows when the player is between 0.5 and 2.5 units away in x
                        // and within 1.5 units in y. For example, a gap of (1.8, 0.4) shows it and
                        // (0.3, 0.4) does not. After NPCLowHP only region 1 can show.
                        attackedRegion[indexFor].Showing = (distanceTemp.x < 2.5f && distanceTemp.x > 0.5f) && distanceTemp.y <= 1.5f;
                    }
                    else
                    {
                        attackedRegion[indexFor].Showing = false;
                    }
                }
                else
                {
                    attackedRegion[indexFor].Showing = (distanceTemp.x < 2.5f && distanceTemp.x > 0.5f) && distanceTemp.y <= 1.5f;
                }
               
                // A roll needs a positive chance, a standing motion, the Move or Idle state, an AI
                // row, an x gap below attackDis, a y gap of at most 0.5, and a player who is not
                // attacking. AttackChances needs at least as many entries as attackedRegion.
                if (AttackChances[indexFor] <= 0)
                {
                    continue;
                }
                if (!motion.Idle)
                {
                    continue;
                }
                if (fsm.currentState.ID != (int)AIStateKey.Move && fsm.currentState.ID != (int)AIStateKey.Idle)
                {
                    continue;
                }
                if (monsterAI != null && distanceTemp.x < attackDis && distanceTemp.y <= 0.5f && !attackTarget.Motion.IsAttacking)
                {
                    // Time only gathers while all of those conditions hold. Once it reaches the
                    // wait, it resets and the chance is rolled: 2500 gives 2500 / 10000 = 25%. A
                    // success waits 1 second before this region rolls again, and a miss waits 0.1
                    // seconds.
                    attackTimeSpan[indexFor][1] += Time.deltaTime;
                    if (attackTimeSpan[indexFor][1] >= attackTimeSpan[indexFor][0])
                    {
                        attackTimeSpan[indexFor][1] = 0;
                        if (Random.Range(0, 1.0f) < AttackChances[indexFor] / 10000f)
                        {
                            AttackRegionIndex = (NPCAttckedRegion)indexFor;
                            attackTimeSpan[indexFor][0] = 1f;
                        }
                        else
                        {
                            attackTimeSpan[indexFor][0] = 0.1f;
                        }
                    }
                }
            }
        }

        fsm.Update();
    }

    void Awake()
    {
        // An empty array keeps Init and Drive working for NPCs that create no regions.
        attackedRegion = new AttackedRegion[0];
        Buffs = new BuffManager(transform);
        // Pairs with the Unsubscribe in OnDestroy.
        GlobalMessageRouter.Instance.Subscribe("NPCLowHP", NPCLowHP);
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // Init runs in Start, after Awake, so a subclass that sets Id inside Init has the monster
        // row loaded before the speed is read.
        Init();
        if (motion != null && monster != null)
        {
            motion.SetSpeed(monster.InitSp);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Drive();
    }

    void OnDestroy()
    {
        GlobalMessageRouter.Instance.Unsubscribe("NPCLowHP", NPCLowHP);
    }

    private void NPCLowHP(string key, object param)
    {
        npcLowHP = true;
    }
}
