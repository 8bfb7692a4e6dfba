/*
 * Contract for objects that add, remove and handle buffs and refresh them through UpdateBuff.
 */
namespace XMVC
{
    public interface IHandleBuff
    {
        /// <summary>
        /// 加入buff
        /// </summary>
        void AddBuff(BuffBehaviour vo);

        /// <summary>
        /// 删除buff
        /// </summary>
        void RemoveBuff(BuffBehaviour vo);

        void HandleBuff(BuffBehaviourParam vo, bool add);

        void UpdateBuff();
    }
}
