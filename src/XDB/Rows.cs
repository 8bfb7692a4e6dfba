/*
 * Each class is a target for DBFacade.Load, which sets its public fields by reflection from
 * columns of the same name. A field's name is therefore its column key, and its C# type must match
 * the column's declared type: int, float, string or an array of one of these. Every row also
 * inherits ID, the key its table stores it under. The fields hold plain values with no logic, and
 * a column absent from a text leaves its field at 0 or null.
 */
namespace XDB
{
    // Config rows: one class a table, holding only the columns the game reads.

    public class RoleInit : DBVOBase
    {
        public int Type;
        public string Name;
        public string Remark;
        public int CoinMoney;
        public int GemMoney;
        public int HeadId;
        public int ModelId;
        public int InitAp;
        /// <summary>
        /// InitHp, InitMp and InitSp are floats while InitAp is an int, so their columns must be
        /// declared "float" and "int" to match.
        /// </summary>
        public float InitHp;
        public float InitMp;
        public float InitSp;
        /// <summary>
        /// Code that indexes this needs a length check: an empty cell yields a zero-length array.
        /// </summary>
        public int[] InitSkillIds;
        public float MpConsume;
        public float ContinuousMpConsume;
        public float MpRecover;
        public string SoundId;
        public string AvoidSound;
        public int UnLock;
    }

    public class Skill : DBVOBase
    {
        public int SkillId;
        public string Name;
        public string Remark;
        public int Icon;
        public int Rating;
        public int AttackArea;
        public float CdTime;
        public int HurtCoe;
        public int BuffId;
        public int BuffId2;
        public int BuffId3;
        public string ActionRes;
        public int EffectId1;
        public int EffectId2;
    }

    public class PropertyUpgrade : DBVOBase
    {
        public int[] NeedSouls;
        public float[] NeedSoulMaxs;
    }

    public class Scene : DBVOBase
    {
        /// <summary>
        /// Below 0 for the endless runs that InfiniteScene spawns.
        /// </summary>
        public int PassTime;
        public int CutoverNeedCoin;
        public float CutoverNeedTime;
        public int MonsterId;
        public int[] SceneInfos;
        public int[] DynamicBlockIds;
    }

    public class Icon : DBVOBase
    {
        public string Name;
        public string IconPath;
    }

    public class Stuff : DBVOBase
    {
        public string Name;
        public string Remark;
        public int Icon;
        public int CoinMoney;
        public int GemMoney;
        public int IsAllowSell;
        public int Type;
    }

    public class BigPass : DBVOBase
    {
        public int CoinModeStar;
        public int FightNeedStar;
        public int SoulNeedStar;
        public int KillNeedStar;
        /// <summary>
        /// Each array is parsed on its own; nothing here checks that AwardIDs, AwardNums and
        /// AwardStars have equal lengths.
        /// </summary>
        public int[] AwardIDs;
        public int[] AwardNums;
        public int[] AwardStars;
    }

    public class SmallPass : DBVOBase
    {
        public string Name;
        public string Remark;
        public int Icon;
        public int BigId;
        public int SceneId;
        public int FightId;
        public int BeforePlotId;
        public int AfterPlotId;
        public int AwardId;
        public int Condition;
        public float Condition2;
        public float Condition3;
    }

    public class Plot : DBVOBase
    {
        /// <summary>
        /// Contentss is the column key as spelled, as are ResourseID, ResoureId and SceneChaces.
        /// Renaming such a field without renaming the text's column makes that column stop loading,
        /// with no error.
        /// </summary>
        public string[] Contentss;
        public string[] Names;
        public int[] HeadIds;
    }

    public class Weapon : DBVOBase
    {
        public string Name;
        public string Remark;
        public int Icon;
        public string ImgName;
        public int[] WeaponFragIds;
        public float[] Coes;
        public float[] AICoes;
    }

    public class UpgradeConsume : DBVOBase
    {
        public int[] ConsumeCoins;
        public int[] ConsumeGems;
    }

    public class Gun : DBVOBase
    {
        public string Name;
        public int[] SkillIds;
    }

    public class Mall : DBVOBase
    {
        public string Name;
        public int Money;
        public int Type;
        public int ResourseID;
        public int SellNumber;
        public int DiscountIcon;
        public int ValueIcon;
    }

    public class Effect : DBVOBase
    {
        public string Path1;
        public string Path2;
        public string Mounting1;
        public string Mounting2;
    }

    public class Monster : DBVOBase
    {
        public float Hp;
        /// <summary>
        /// An int here though RoleInit.InitSp is a float; each class's column type follows its own
        /// field.
        /// </summary>
        public int InitSp;
        public int MonsterTypeId;
        public int ResoureId;
        public int AwardId;
    }

    public class MonsterType : DBVOBase
    {
        public string Name;
        public int MonsterAi;
        public int AttackConsume;
    }

    public class MonsterAI : DBVOBase
    {
        /// <summary>
        /// The chance and action arrays are separate columns; any pairing by index is up to their
        /// readers, and unequal lengths load without error.
        /// </summary>
        public int[] AttackChances;
        public int[] CounterChances;
        public string[] AttackActions;
        public string[] CounterActions;
        public string[] BeatingActions;
        public int[] AttackEffectIds;
        public int[] CounterattackEffectIds;
    }

    public class Model : DBVOBase
    {
        public string Resource;
        public float ScaleCoe;
    }

    public class DynamicBlockRandom : DBVOBase
    {
        public string BlockType;
        public int[] SceneChaces;
    }

    public class Buff : DBVOBase
    {
        public string Remark;
        public float ContinuousTime;
        public int LevelMax;
        public int DeathIsVis;
        public int IconId;
        public int EffectId;
        public int EffectId1;
        public int EffectId2;
        public int EffectId3;
        public int EffectPar;
        /// <summary>
        /// Within each effect group the second parameter is a float and the others are ints, so the
        /// Par2 columns must be declared "float".
        /// </summary>
        public float EffectPar2;
        public int EffectPar3;
        public int EffectPar4;
        public int Effect2Par;
        public float Effect2Par2;
        public int Effect2Par3;
        public int Effect2Par4;
        public int Effect3Par;
        public float Effect3Par2;
        public int Effect3Par3;
        public int Effect3Par4;
    }

    public class Rune : DBVOBase
    {
        public string Name;
        public int Icon;
        public int ItemId;
        public int[] BuffIds;
    }

    public class Award : DBVOBase
    {
        /// <summary>
        /// Fixed and random drop arrays are separate columns, with no length check between them.
        /// </summary>
        public int[] FixedDropIds;
        public int[] DropNumbers;
        public int[] RandomDropIds;
        public int[] DropChances;
        public int[] DropMins;
        public int[] DropMaxs;
    }
}
