using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// What the MVC layer drives in the running game scene (implemented by the global GameCoreFacade).
    /// </summary>
    public interface IGameCoreFacade
    {
        /// <summary>
        /// Distance run so far, in world units.
        /// </summary>
        float RunDis { get; }

        /// <summary>
        /// Distance left to the end of a finite run; 0 when the run has no end.
        /// </summary>
        float RemainDis { get; }

        Transform Player { get; }

        Transform NPC { get; }

        Vector3 WorldToScreenPoint(Vector3 position);

        void useSkill(int skillId);

        void Avoid(DirectionEnum direction);

        /// <summary>
        /// 0 = the player, 1 = the current NPC.
        /// </summary>
        void Die(int who);

        void SubHp();

        void Relive();

        void Pause(bool pause);

        void OpenMusic(bool open);

        void OpenSound(bool open);

        void SetVolume(float volume);

        /// <summary>
        /// Target 0 = the player, 1 = the current NPC.
        /// </summary>
        void AddBuff(int buffId, int target);

        void RemoveBuff(int buffId, int target);

        void ChangeSpeed(int target, int speed);

        /// <summary>
        /// Kind 0 = attack chances, 1 = counter chances.
        /// </summary>
        void SetNPCChance(int kind, int[] chances);

        void NPCDizzy(bool dizzy);

        void EnterHiddenScene(bool enter);

        void SetTriggerCoinSize(int size);

        void SetGetCoinSize(int size);
    }
}
