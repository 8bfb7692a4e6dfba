/*
 * Parses config texts into typed tables held by one shared DBFacade. Each public LoadXxx passes
 * its text and its own table to the generic Load. Load reads the text into a DataCollection and
 * empties the table. It then builds one row object for each parsed row, fills its public fields by
 * reflection from the column names, converts each cell by its declared type, and stores the row
 * under its ID. The tables are readonly fields created with the facade, so a reload refills the
 * same objects that callers already hold.
 */
using System;
using System.Globalization;
using System.Reflection;
using XDataParser;

namespace XDB
{
    /// <summary>
    /// Holds every config table. Each LoadXxx parses one text in the XDataParser format and
    /// fills its table by column name; array cells separate their items with ';'.
    /// </summary>
    public class DBFacade
    {
        private static DBFacade instance;

        /// <summary>
        /// Created on first read and kept for the life of the program; nothing here clears it, so
        /// loaded tables stay until they are loaded again.
        /// </summary>
        public static DBFacade Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DBFacade();
                }
                return instance;
            }
        }

        public readonly DBTable<RoleInit> RoleInitDB = new DBTable<RoleInit>();
        public readonly DBTable<Skill> SkillDB = new DBTable<Skill>();
        public readonly DBTable<PropertyUpgrade> PropertyUpgradeDB = new DBTable<PropertyUpgrade>();
        public readonly DBTable<Scene> SceneDB = new DBTable<Scene>();
        public readonly DBTable<Icon> IconDB = new DBTable<Icon>();
        public readonly DBTable<Stuff> StuffDB = new DBTable<Stuff>();
        public readonly DBTable<BigPass> BigPassDB = new DBTable<BigPass>();
        public readonly DBTable<SmallPass> SmallPassDB = new DBTable<SmallPass>();
        public readonly DBTable<Plot> PlotDB = new DBTable<Plot>();
        public readonly DBTable<Weapon> WeaponDB = new DBTable<Weapon>();
        public readonly DBTable<UpgradeConsume> UpgradeConsumeDB = new DBTable<UpgradeConsume>();
        public readonly DBTable<Gun> GunDB = new DBTable<Gun>();
        public readonly DBTable<Mall> MallDB = new DBTable<Mall>();
        public readonly DBTable<Effect> EffectDB = new DBTable<Effect>();
        public readonly DBTable<Monster> MonsterDB = new DBTable<Monster>();
        public readonly DBTable<MonsterAI> MonsterAIDB = new DBTable<MonsterAI>();
        public readonly DBTable<MonsterType> MonsterTypeDB = new DBTable<MonsterType>();
        public readonly DBTable<DynamicBlockRandom> DynamicBlockRandomDB = new DBTable<DynamicBlockRandom>();
        public readonly DBTable<Buff> BuffDB = new DBTable<Buff>();
        public readonly DBTable<Model> ModelDB = new DBTable<Model>();
        public readonly DBTable<Rune> RuneDB = new DBTable<Rune>();
        public readonly DBTable<Award> AwardDB = new DBTable<Award>();

        /// <summary>
        /// LoadPlayerInit fills RoleInitDB; it is the only loader whose name differs from its
        /// table's.
        /// </summary>
        public bool LoadPlayerInit(string content) { return Load(content, RoleInitDB); }
        public bool LoadSkill(string content) { return Load(content, SkillDB); }
        public bool LoadPropertyUpgrade(string content) { return Load(content, PropertyUpgradeDB); }
        public bool LoadScene(string content) { return Load(content, SceneDB); }
        public bool LoadIcon(string content) { return Load(content, IconDB); }
        public bool LoadStuff(string content) { return Load(content, StuffDB); }
        public bool LoadBigPass(string content) { return Load(content, BigPassDB); }
        public bool LoadSmallPass(string content) { return Load(content, SmallPassDB); }
        public bool LoadPlot(string content) { return Load(content, PlotDB); }
        public bool LoadWeapon(string content) { return Load(content, WeaponDB); }
        public bool LoadUpgradeConsume(string content) { return Load(content, UpgradeConsumeDB); }
        public bool LoadGun(string content) { return Load(content, GunDB); }
        public bool LoadMall(string content) { return Load(content, MallDB); }
        public bool LoadEffect(string content) { return Load(content, EffectDB); }
        public bool LoadMonster(string content) { return Load(content, MonsterDB); }
        public bool LoadMonsterAI(string content) { return Load(content, MonsterAIDB); }
        public bool LoadMonsterType(string content) { return Load(content, MonsterTypeDB); }
        public bool LoadDynamicBlockRandom(string content) { return Load(content, DynamicBlockRandomDB); }
        public bool LoadBuff(string content) { return Load(content, BuffDB); }
        public bool LoadModel(string content) { return Load(content, ModelDB); }
        public bool LoadRune(string content) { return Load(content, RuneDB); }
        public bool LoadAward(string content) { return Load(content, AwardDB); }

        /// <summary>
        /// Replaces the table's rows with those of the text; false when the text holds no row.
        /// Columns the row class has no field for are skipped.
        /// </summary>
        private static bool Load<T>(string content, DBTable<T> table) where T : DBVOBase, new()
        {
            DataCollection datas = new DataCollection();
            DataReader.Read(content, datas);
            // Emptied before any row is built. A cell that fails below throws out of Load, leaving
            // only the rows added before it, and the earlier load's rows are gone either way.
            table.Clear();
            for (int i = 0; i < datas.RowCount; i++)
            {
                T row = new T();
                foreach (DataWraper data in datas.GetRow(i).Values)
                {
                    // Matches a public field by the column name exactly, case included. A column
                    // with no such field is dropped, and a field with no column keeps its default,
                    // 0 or null (not an empty array).
                    FieldInfo field = typeof(T).GetField(data.DataName);
                    if (field != null)
                    {
                        // The declared column type must fit the field's type: a "float" column
                        // feeding an int field makes SetValue throw ArgumentException.
                        field.SetValue(row, Convert(data.DataType, (string)data.DataValue));
                    }
                }
                // Keyed by ID, so a repeated ID replaces the earlier row. A text with no ID column
                // puts every row at 0 and keeps only the last, so the true returned below then
                // goes with a Count of 1.
                table.Add(row);
            }
            return table.Count > 0;
        }

        private static object Convert(string type, string value)
        {
            switch (type)
            {
                case "int":
                    // Invariant culture parses the same on every device locale: "1.5" reads as 1.5
                    // even where the comma is the decimal mark. An empty scalar cell throws
                    // FormatException.
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case "float":
                    return float.Parse(value, CultureInfo.InvariantCulture);
                case "string":
                    return value;
                case "int[]":
                    // For example, "3;5;8" gives {3, 5, 8} and "" gives an empty array, but "3;5;"
                    // ends with an empty item that int.Parse rejects.
                    return Array.ConvertAll(Split(value), item => int.Parse(item, CultureInfo.InvariantCulture));
                case "float[]":
                    return Array.ConvertAll(Split(value), item => float.Parse(item, CultureInfo.InvariantCulture));
                case "string[]":
                    // Empty items stay: "a;;b" gives three strings, the middle one empty.
                    return Split(value);
                default:
                    // Thrown after the table was cleared, so one unknown type leaves that table
                    // without the rows that were not yet added.
                    throw new FormatException("Unknown column type " + type);
            }
        }

        private static string[] Split(string value)
        {
            // Without the length test, "" would split into one empty item, which the numeric
            // parses above would reject.
            return value.Length == 0 ? new string[0] : value.Split(';');
        }
    }
}
