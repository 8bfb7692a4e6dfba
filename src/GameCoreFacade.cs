using UnityEngine;
using XDB;
using XUtility;

/// <summary>
/// The game core: the one place where the MVC layer and the screens reach the running scene
/// (player, current NPC, camera, audio). Created on first use; the scene objects are looked up
/// when a call needs them, so it outlives scene loads.
/// </summary>
public class GameCoreFacade : IGameCoreFacade
{
    private static GameCoreFacade instance;

    public static GameCoreFacade Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameCoreFacade();
            }
            return instance;
        }
    }

    /// <summary>
    /// 0 plays the "Jet" animation during a jet, anything else "huaxing".
    /// </summary>
    public static int UseAnimation;

    public IPlayerInfo PlayerInfo { get; set; }

    /// <summary>
    /// The battle monster, or the NPC last aimed at in a run.
    /// </summary>
    public AIBase CurrentNPC { get; set; }

    private PlayerBehaviour playerBeh;
    private int triggerCoinSize;
    private int getCoinSize;

    /// <summary>
    /// The player of the loaded scene (tagged "Player"), or null outside a run.
    /// </summary>
    public PlayerBehaviour PlayerBeh
    {
        get
        {
            if (playerBeh == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("Player");
                playerBeh = go != null ? go.GetComponent<PlayerBehaviour>() : null;
                // Buffs applied before the scene loaded (passive skills) reach the new player here.
                if (playerBeh != null && getCoinSize > 0)
                {
                    playerBeh.TakeInCoin(getCoinSize);
                }
            }
            return playerBeh;
        }
    }

    /// <summary>
    /// Half-size in world units of the pickup box of coins, souls and symbols; zero keeps each
    /// item's own size.
    /// </summary>
    public Vector2 CoinSize
    {
        get
        {
            if (triggerCoinSize <= 0 || ScreenSetting.Instance == null)
            {
                return Vector2.zero;
            }
            return ScreenSetting.Instance.PixelToWorld * triggerCoinSize;
        }
    }

    public float RunDis
    {
        get
        {
            PlayerBehaviour player = PlayerBeh;
            return player != null ? player.RunDis : 0;
        }
    }

    public float RemainDis
    {
        get
        {
            PlayerBehaviour player = PlayerBeh;
            BasicMove.MoveBounds bounds = player != null && player.Motion != null ? player.Motion.Bound : null;
            if (bounds == null || bounds.RightPositionX == float.MaxValue)
            {
                return 0;
            }
            return bounds.RightPositionX - player.position.x;
        }
    }

    public Transform Player
    {
        get
        {
            PlayerBehaviour player = PlayerBeh;
            return player != null ? player.transform : null;
        }
    }

    public Transform NPC
    {
        get { return CurrentNPC != null ? CurrentNPC.transform : null; }
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        return CameraFollow.WorldToScreenPoint(position);
    }

    /// <summary>
    /// The skills offered for the region of the current NPC that the player clicked.
    /// </summary>
    public int[] GetSkill()
    {
        return (PlayerInfo as XMVC.PlayerInfoProxy).GetSkill((int)CurrentNPC.AttackedRegionIndex);
    }

    public void Jet(Vector3 point)
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.Jet(point, false);
        }
    }

    /// <summary>
    /// Jets the player at a region of the current NPC to attack it.
    /// </summary>
    public void MoveToNpc(int region)
    {
        PlayerBehaviour player = PlayerBeh;
        AttackedRegion spot = CurrentNPC != null ? CurrentNPC.getRegion(region) : null;
        if (player != null && spot != null)
        {
            player.Jet(spot.GetPosition(), true);
        }
    }

    public void UseSkillAt(Vector3 point, int skillId)
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.UseSkill(point, skillId);
        }
    }

    public void TriggerCoin()
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.GetCoin();
        }
    }

    public void useSkill(int skillId)
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.UseSkill(skillId);
        }
    }

    public void Avoid(DirectionEnum direction)
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.Avoid(direction);
        }
    }

    public void Die(int who)
    {
        if (who == 0)
        {
            PlayerBehaviour player = PlayerBeh;
            if (player != null)
            {
                player.Die();
            }
        }
        else if (CurrentNPC != null)
        {
            CurrentNPC.Die();
        }
    }

    public void SubHp()
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.SubHp();
        }
    }

    public void Relive()
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.Relive();
        }
    }

    public void Pause(bool pause)
    {
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.Pause(pause);
        }
        else
        {
            Time.timeScale = pause ? 0 : 1;
        }
    }

    public void OpenMusic(bool open)
    {
        GameSettings.MusicOpen = open;
        if (open)
        {
            BackgroundMusic.Play();
        }
        else
        {
            BackgroundMusic.Stop();
        }
        CameraFollow.OpenMusic(open);
    }

    public void OpenSound(bool open)
    {
        GameSettings.SoundOpen = open;
    }

    public void SetVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    public void AddBuff(int buffId, int target)
    {
        BuffManager buffs = GetBuffs(target);
        if (buffs != null)
        {
            buffs.AddBuff(buffId);
        }
    }

    public void RemoveBuff(int buffId, int target)
    {
        BuffManager buffs = GetBuffs(target);
        if (buffs != null)
        {
            buffs.RemoveBuff(buffId);
        }
    }

    public void ChangeSpeed(int target, int speed)
    {
        BasicMove motion = null;
        if (target == 0)
        {
            PlayerBehaviour player = PlayerBeh;
            motion = player != null ? player.Motion : null;
        }
        else if (CurrentNPC != null)
        {
            motion = CurrentNPC.Motion;
        }
        if (motion != null)
        {
            motion.SetSpeed(speed);
        }
    }

    public void SetNPCChance(int kind, int[] chances)
    {
        if (CurrentNPC == null)
        {
            return;
        }
        if (kind == 0)
        {
            CurrentNPC.AttackChances = chances;
        }
        else
        {
            CurrentNPC.CounterChances = chances;
        }
    }

    public void NPCDizzy(bool dizzy)
    {
        if (CurrentNPC != null)
        {
            CurrentNPC.Dizzy(dizzy);
        }
    }

    public void EnterHiddenScene(bool enter)
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.EnterHiddenScene(enter);
        }
    }

    public void SetTriggerCoinSize(int size)
    {
        triggerCoinSize = size;
    }

    public void SetGetCoinSize(int size)
    {
        getCoinSize = size;
        PlayerBehaviour player = PlayerBeh;
        if (player != null)
        {
            player.TakeInCoin(size);
        }
    }

    /// <summary>
    /// Buff visuals of the player (0) or the current NPC (1); null when that one is not in play.
    /// </summary>
    private BuffManager GetBuffs(int target)
    {
        if (target == 0)
        {
            PlayerBehaviour player = PlayerBeh;
            return player != null ? player.Buffs : null;
        }
        return CurrentNPC != null ? CurrentNPC.Buffs : null;
    }
}
