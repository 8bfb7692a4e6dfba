using UnityEngine;
using XDB;

namespace XUtility
{
    /// <summary>
    /// Loads what the game needs from Resources. Paths it builds itself:
    /// "Model/" + Model.Resource (LoadModel), "NPC" (LoadNPC: the roadside monster prefab, an AIBase
    /// whose Id is set to the monster id), "Symbol" (LoadSysbol: a rune pickup, an ItemBehaviour
    /// whose ID and Level are set to the rune id and level).
    /// </summary>
    public static class ResourceWraper
    {
        public static T Load<T>(string path) where T : Object
        {
            return Resources.Load<T>(path);
        }

        /// <summary>
        /// The text of a text asset (e.g. "Config/Skill"), null when there is none.
        /// </summary>
        public static string LoadText(string path)
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            return text == null ? null : text.text;
        }

        /// <summary>
        /// Releases a loaded asset: the engine may load it again later, or with immediate it is
        /// destroyed at once.
        /// </summary>
        public static void UnloadAsset(string path, bool immediate)
        {
            Object asset = Resources.Load(path);
            if (asset == null)
            {
                return;
            }
            if (immediate)
            {
                Object.DestroyImmediate(asset);
            }
            else
            {
                Resources.UnloadAsset(asset);
            }
        }

        /// <summary>
        /// Spawns the effect prefab at path and mounts it on the child named mountName found at
        /// any depth under parent (on parent itself when there is no such child). Without a parent
        /// it stays where the prefab puts it. Null when the prefab is missing.
        /// </summary>
        public static GameObject LoadEffect(string path, Transform parent = null, string mountName = null)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                return null;
            }
            GameObject effect = Object.Instantiate(prefab) as GameObject;
            if (parent != null)
            {
                Transform mount = string.IsNullOrEmpty(mountName) ? null : Helper.FindChild(parent, mountName, true);
                Helper.Fixto(effect.transform, mount != null ? mount : parent);
            }
            return effect;
        }

        /// <summary>
        /// The model prefab of a Model row (not spawned), null when the row or prefab is missing.
        /// </summary>
        public static GameObject LoadModel(int modelId)
        {
            XDB.Model model = DBFacade.Instance.ModelDB.Get(modelId);
            if (model == null)
            {
                return null;
            }
            return Resources.Load<GameObject>("Model/" + model.Resource);
        }

        /// <summary>
        /// Spawns a roadside monster of the Monster row id; null when the row or prefab is missing.
        /// </summary>
        public static GameObject LoadNPC(int monsterId)
        {
            if (DBFacade.Instance.MonsterDB.Get(monsterId) == null)
            {
                return null;
            }
            GameObject prefab = Resources.Load<GameObject>("NPC");
            if (prefab == null)
            {
                return null;
            }
            GameObject npc = Object.Instantiate(prefab) as GameObject;
            AIBase ai = npc.GetComponent<AIBase>();
            if (ai != null)
            {
                ai.Id = monsterId;
            }
            return npc;
        }

        /// <summary>
        /// The rune pickup prefab (not spawned), set to give the rune symbolId at level count.
        /// </summary>
        public static GameObject LoadSysbol(int symbolId, int count)
        {
            GameObject prefab = Resources.Load<GameObject>("Symbol");
            if (prefab == null)
            {
                return null;
            }
            ItemBehaviour item = prefab.GetComponent<ItemBehaviour>();
            if (item != null)
            {
                item.ID = symbolId;
                item.Level = count;
            }
            return prefab;
        }
    }
}
