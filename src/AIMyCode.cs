/*
 * Defines the clickable body regions, two AIBase subclasses and the attack state. AttackedRegion
 * objects follow their parent transform and forward clicks both to the game core and to their
 * owner's ClickRegion. BattleAI creates its four regions from inspector prefabs before running
 * AIBase.Init and keeps the NPC at its starting height. IdleAI has no state machine: it only
 * announces when the player comes near, and on death plays a sound and reports an award.
 * AIAttackFsm plays the chosen region's attack animation and effects, slows time, shows a dodge
 * prompt and later applies damage if the player did not dodge, using CustomerCoroutine for the
 * timing.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;
using XDB;

/// <summary>
/// 点击角色上的部位
/// </summary>
[AddComponentMenu("X/AI/AttackedRegion")]
public class AttackedRegion : MonoBehaviour
{
    /// <summary>
    /// Set by AIBase.Init; may stay null, which OnMouseDown checks.
    /// </summary>
    public AIBase Owner;
    public NPCAttckedRegion Region;

    CustomCollider mCollider;

    /// <summary>
    /// 是否显示
    /// </summary>
    public bool Showing
    {
        get { return showing; }
        set
        {
            // Ignored until tick passes, so for delay seconds after a click Drive cannot show the
            // region again. SetActive is only called on a real change.
            if (Time.time >= tick && showing != value)
            {
                showing = value;
                gameObject.SetActive(showing);
            }
        }
    }

    /// <summary>
    /// 父节点的位置
    /// </summary>
    public Vector3 GetPosition()
    {
        // Returns the parent's position, not the region's own, which Update offsets along -z.
        return transform.parent.position;
    }

    bool showing;
    /// <summary>
    /// Time.time before which Showing cannot change; 0 until the first click.
    /// </summary>
    float tick;
    float delay = 2;

	// Use this for initialization
	void Start ()
    {
        // General regions start visible; the others stay hidden until Drive shows them.
        if (Region == NPCAttckedRegion.General)
        {
            showing = true;
        }
        else
        {
            showing = false;
            gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (transform.parent != null)
        {
            // Copies the parent position every frame, shifted by Vector3.back, which is (0, 0,
            // -1).
            transform.position = transform.parent.position + Vector3.back;
        }
	}

    void OnMouseDown()
    {
        // A General region is single-use. It triggers a skill at its position shifted one unit
        // left, with an ID of 96 or 97 because the integer Random.Range excludes its maximum. It
        // then makes the owner the core's current NPC, reports a Waist click and destroys itself.
        if (Region == NPCAttckedRegion.General)
        {
            GameCoreFacade.Instance.UseSkillAt(transform.position + Vector3.left, Random.Range(96, 98));
            GameCoreFacade.Instance.CurrentNPC = Owner;
            if (Owner != null)
            {
                Owner.ClickRegion(NPCAttckedRegion.Waist);
            }
            Destroy(gameObject);
        }
        else
        {
            // Other regions ignore the click while XInput.OnGUI is set.
            if (XInput.OnGUI)
            {
                return;
            }
            GameCoreFacade.Instance.MoveToNpc((int)Region);
            if (Owner != null)
            {
                Owner.ClickRegion(Region);
            }
            // Hiding comes before setting tick; in the reverse order, the new lock would already
            // block this Showing change.
            Showing = false;
            tick = Time.time + delay;
        }
    }
}

/// <summary>
/// 战斗NPC
/// </summary>
[AddComponentMenu("X/AI/BattleAI")]
public class BattleAI : AIBase
{
    /// <summary>
    /// Inspector pair of a region prefab and the name of the child it attaches to.
    /// </summary>
    [System.Serializable]
    public class AttackedRegionInfo
    {
        public AttackedRegion Region;
        public string FixedPoint;

        public AttackedRegion Create(Transform parent)
        {
            // Returns null without a prefab, a parent or a child name. A clone whose child is not
            // found is destroyed again.
            if (Region == null||parent==null||string.IsNullOrEmpty(FixedPoint))
            {
                return null;
            }
            GameObject clone = Instantiate(Region.gameObject) as GameObject;
            if (clone != null)
            {
                Transform fixedPoint = Helper.FindChild(parent, FixedPoint, true);
                if (fixedPoint != null)
                {
                    Helper.Fixto(clone.transform, fixedPoint, true);
                    return clone.GetComponent<AttackedRegion>();
                }
                Destroy(clone);
            }
            return null;
        }
    }

    public AttackedRegionInfo Ankle;
    public AttackedRegionInfo Neck;
    public AttackedRegionInfo Waist;
    public AttackedRegionInfo Chest;
    Vector3 startPosition, currentPosition;

    protected override void Init()
    {
        // The start height is kept for Drive, which pins y to it.
        startPosition = transform.position;
        // Setting Id loads the monster tables and model for the scene's monster ID.
        Id = SceneManager.Instance.MonsterId;
        // The battle monster is the core's current NPC; AddNPC_G fills NPCProxy with its data.
        GameCoreFacade.Instance.CurrentNPC = this;
        GlobalMessageRouter.Instance.Notify("AddNPC_G", Id);
        // Slot order 0 Ankle, 1 Neck, 2 Waist, 3 Chest is fixed. base.Drive casts a slot index to
        // NPCAttckedRegion, reads AttackChances by the same index, and under npcLowHP shows slot 1
        // only.
        attackedRegion = new AttackedRegion[4];
        if (Ankle != null)
        {
            attackedRegion[0] = Ankle.Create(transform);
            if (attackedRegion[0] != null)
            {
                // The enum value is set on the clone, overriding whatever the prefab holds.
                attackedRegion[0].Region = NPCAttckedRegion.Ankle;
            }
        }
        if (Neck != null)
        {
            attackedRegion[1] = Neck.Create(transform);
            if (attackedRegion[1] != null)
            {
                attackedRegion[1].Region = NPCAttckedRegion.Neck;
            }
        }
        if (Waist != null)
        {
            attackedRegion[2] = Waist.Create(transform);
            if (attackedRegion[2] != null)
            {
                attackedRegion[2].Region = NPCAttckedRegion.Waist;
            }
        }
        if (Chest != null)
        {
            attackedRegion[3] = Chest.Create(transform);
            if (attackedRegion[3] != null)
            {
                attackedRegion[3].Region = NPCAttckedRegion.Chest;
            }
        }
        // base.Init runs last because it sets Owner on each slot and sizes the attack timers from
        // this array.
        base.Init();
    }

    protected override void Drive()
    {
        base.Drive();
        // After all base logic, y is reset to the start height while x and z keep their moved
        // values.
        currentPosition = transform.position;
        currentPosition.y = startPosition.y;
        transform.position = currentPosition;
    }

    public override void Die()
    {
        // The flag is set before the Die event, so Drive stops showing regions and rolling
        // attacks; the region objects are then destroyed.
        base.Die();
        fsm.Transmit((int)AIStateEvnet.Die);
        if (attackedRegion != null)
        {
            for (int i = 0; i < attackedRegion.Length; i++)
            {
                // A slot stays empty when its info or fixed point is missing.
                if (attackedRegion[i] != null)
                {
                    Destroy(attackedRegion[i].gameObject);
                }
            }
        }
    }
}

[AddComponentMenu("X/AI/IdleAI")]
public class IdleAI : AIBase
{
    /// <summary>
    /// Handle returned by AIMgr.Add and passed back to AIMgr.Remove on destroy.
    /// </summary>
    uint guid;
    AudioSource audio;
    /// <summary>
    /// Distance for the one-time approach message.
    /// </summary>
    float dis = 3f;
    bool notified = false;
    string audioRes = "NPCDie";

    public override void Die()
    {
        base.Die();
        // The clip plays on an AudioSource fetched from AudioGameObjecBuff, and only when sound is
        // enabled.
        if (GameSettings.SoundOpen)
        {
            AudioClip clip = ResourceWraper.Load<AudioClip>("Audio/" + audioRes);
            if (clip != null)
            {
                AudioSource sound = Helper.GetComponent<AudioSource>(AudioGameObjecBuff.Instance.Get(), true);
                sound.clip = clip;
                sound.Play();
            }
        }
        // AwardId -1 means none; the award message is only sent when the award row exists.
        if (monster != null && monster.AwardId != -1)
        {
            Award award = XDB.DBFacade.Instance.AwardDB.Get(monster.AwardId);
            if (award != null)
            {
                GlobalMessageRouter.Instance.Notify("KillNPCAward_G", monster.AwardId);
            }
        }
    }

    /// <summary>
    /// Left empty, so this NPC has no state machine; Drive is overridden and never updates one.
    /// </summary>
    protected override void InitFsm()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        // base.Init still sets up the target, motion and animation components, which the CrossFade
        // below relies on.
        base.Init();
        guid = AIMgr.Add(this);
        AnimationCtrl.CrossFade("shaxiao");
    }

    /// <summary>
    /// 主动判断
    /// </summary>
    protected override void Drive()
    {
        // Fires once, when the NPC's x minus the player's x is at most 3. For example, an NPC at
        // 10 and a player at 8 gives 2 and sends AddRunNPC_G, while a player at 6 gives 4 and
        // keeps waiting. A player to the right of the NPC also passes.
        if (!notified)
        {
            if (AttackTarget != null)
            {
                if (transform.position.x - AttackTarget.position.x <= dis)
                {
                    notified = true;
                    GlobalMessageRouter.Instance.Notify("AddRunNPC_G", true);
                }
            }
        }
    }

    void OnDestroy()
    {
        AIMgr.Remove(guid);
    }
}
/// <summary>
/// AI攻击状态
/// </summary>
public class AIAttackFsm : FSMState
{
    AIBase ai;
    float animationLength;
    float animationLengthHalf;
    /// <summary>
    /// Effect players per region, 4 slots, loaded on first use and then reused.
    /// </summary>
    ParticlePlay[][] effects;
    float timer;
    bool hit;
    NPCAttckedRegion region;
    /// <summary>
    /// Game time until the dodge check; Start recomputes it only when MonsterAIDB exists.
    /// </summary>
    float delay = 2f;

    public AIAttackFsm(int id, AIBase aibase)
        : base(id)
    {
        ai = aibase;
        effects = new ParticlePlay[4][];
    }

    public override void Start(object param)
    {
        base.Start(param);
        // Turns to the player and blocks clicks on it until Quit.
        ai.LookTarget();
        ai.AttackTarget.IgnoreClick = true;
        timer = 0;
        ////change动作播放时间
        animationLength = 0;
        // The attack clip is picked by AttackRegionIndex, and the timings scale with its length:
        // for 2 seconds, half is 1, delay is 0.8 and StartAttack fires after 0.2. Without
        // MonsterAIDB, animationLength stays 0 and region keeps its last value.
        if (ai.MonsterAIDB != null)
        {
            ai.AnimationCtrl.Stop();
            ai.AnimationCtrl.ResetPosition();
            region = ai.AttackRegionIndex;
            ai.AnimationCtrl.CrossFade(ai.MonsterAIDB.AttackActions[(int)ai.AttackRegionIndex], 10);
            animationLength = ai.AnimationCtrl.AnimationTime(ai.MonsterAIDB.AttackActions[(int)ai.AttackRegionIndex]);
            animationLengthHalf = animationLength * 0.5f;
            delay = animationLengthHalf * 0.8f;
        }
        hit = false;
        // Effects load once per region; a failed load leaves the slot null, and it is tried again
        // on the next attack.
        if (effects[(int)region] == null)
        {
            LoadEffect((int)region);
        }
        if (effects[(int)region] != null)
        {
            for (int i = 0; i < effects[(int)region].Length; i++)
            {
                effects[(int)region][i].Play();
            }
        }
        // CustomerCoroutine counts with Time.deltaTime, so this delay and those in StartAttack are
        // in scaled game time. A delay of 0 runs StartAttack at once.
        CustomerCoroutine.AddCoroutine(StartAttack, animationLengthHalf * 0.2f);
    }

    public override void Quit()
    {
        // Lets the player be clicked again and stops the effects of the region this attack used.
        ai.AttackTarget.IgnoreClick = false;
        if (effects[(int)region] != null)
        {
            for (int i = 0; i < effects[(int)region].Length; i++)
            {
                effects[(int)region][i].Stop();
            }
        }
    }

    public override void Run()
    {
        // The timer uses scaled delta time, so slow motion stretches the attack in real time. At
        // the end, the state goes straight to Idle rather than through an event.
        timer += Time.deltaTime;
        if (timer >= animationLength)
        {
            Machine.SetState((int)AIBase.AIStateKey.Idle);
        }
    }

    void CheckAvoid(object param)
    {
        ai.LookTarget();
        // A failed dodge cancels the pending restore, returns time to normal at once, lowers
        // player HP by AttackConsume and reports the failure. A successful dodge keeps slow motion
        // until RestoreTimeScale fires. Both cases hide the prompt.
        if (!ai.AttackTarget.IsAvoid)
        {
            CustomerCoroutine.RemoveCoroutine(RestoreTimeScale);
            Time.timeScale = 1.0f;
            GlobalMessageRouter.Instance.Notify("Player_Hp_Change_G", -ai.MonsterTypeDB.AttackConsume);
            GlobalMessageRouter.Instance.Notify("AvoidFail_G", animationLengthHalf);
        }
        else
        {
            GlobalMessageRouter.Instance.Notify("AvoidOk_G", animationLengthHalf);
        }
        GlobalMessageRouter.Instance.Notify("ShowAvoidView_G", DirectionEnum.None);
    }

    void RestoreTimeScale(object param)
    {
        Time.timeScale = 1.0f;
    }

    void StartAttack(object param)
    {
        // Slows time to 0.3 and clears the player's dodge flag, so only a dodge made after the
        // prompt counts.
        Time.timeScale = 0.3f;
        ai.AttackTarget.IsAvoid = false;
        if (region == NPCAttckedRegion.Ankle)
        {
            GlobalMessageRouter.Instance.Notify("ShowAvoidView_G", DirectionEnum.Down);//闪避下
        }
        else if (region == NPCAttckedRegion.Neck)
        {
            GlobalMessageRouter.Instance.Notify("ShowAvoidView_G", DirectionEnum.Up); //闪避上
        }
        else
        {
            // Other regions get Left or Right with equal odds; the integer Random.Range returns 0
            // or 1.
            GlobalMessageRouter.Instance.Notify("ShowAvoidView_G", Random.Range(0, 2) == 1 ? DirectionEnum.Left : DirectionEnum.Right);
        }
        // Time.timeScale is 0.3 here, so 1.5 times it is 0.45. With delay 0.8, the check runs at
        // 0.45 and the restore at 0.8; with delay 0.3, they run at 0.3 and 0.45.
        CustomerCoroutine.AddCoroutine(CheckAvoid, Mathf.Min(Time.timeScale * 1.5f, delay));
        CustomerCoroutine.AddCoroutine(RestoreTimeScale, Mathf.Max(Time.timeScale * 1.5f, delay));
    }

    /// <summary>
    /// 加载特效
    /// </summary>
    /// <param name="index"></param>
    void LoadEffect(int index)
    {
        if (ai.MonsterAIDB != null)
        {
            // An effect ID of -1 means the region has no effect.
            if (ai.MonsterAIDB.AttackEffectIds[index] != -1)
            {
                XDB.Effect effDB = XDB.DBFacade.Instance.EffectDB.Get(ai.MonsterAIDB.AttackEffectIds[index]);
                GameObject effObj = ResourceWraper.LoadEffect("Effects/" + effDB.Path1, ai.transform, effDB.Mounting1);
                if (effObj == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(effDB.Mounting2))
                {
                    // Each loaded effect gets a ParticlePlay with PlayOnStart off, so only Start
                    // and Quit play and stop it.
                    ParticlePlay part = effObj.GetComponent<ParticlePlay>();
                    if (part == null)
                    {
                        part = effObj.AddComponent<ParticlePlay>();
                    }
                    part.PlayOnStart = false;
                    effects[index] = new ParticlePlay[1] { part };
                }
                else
                {
                    ParticlePlay part = effObj.GetComponent<ParticlePlay>();
                    if (part == null)
                    {
                        part = effObj.AddComponent<ParticlePlay>();
                    }
                    part.PlayOnStart = false;
                    effects[index] = new ParticlePlay[2] { part, null };
                    // The second effect uses Path2, or Path1 when Path2 is empty; if it fails to
                    // load, only the first effect is kept.
                    effObj = ResourceWraper.LoadEffect("Effects/" + (string.IsNullOrEmpty(effDB.Path2) ? effDB.Path1 : effDB.Path2), ai.transform, effDB.Mounting2);
                    if (effObj == null)
                    {
                        effects[index] = new ParticlePlay[1] { part };
                        return;
                    }
                    part = effObj.GetComponent<ParticlePlay>();
                    if (part == null)
                    {
                        part = effObj.AddComponent<ParticlePlay>();
                    }
                    part.PlayOnStart = false;
                    effects[index][1] = part;
                }
            }
        }
    }
}
