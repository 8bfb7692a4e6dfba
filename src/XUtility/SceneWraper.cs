using System.Collections.Generic;
using UnityEngine;
using XDB;

namespace XUtility
{
    /// <summary>
    /// Loads and leaves the levels. A level is loaded additively (the screens of scene 1 stay) as
    /// the scene named "Scene" + sceneId (the run, or the whole level for a boss-only level);
    /// LoadBattle then replaces it by the scene named "Fight" + fightId (the boss part). The start
    /// registers builders under these names. Loading raises "Load_Scene_Start_G"; Progress rises
    /// over the next frames and reaches 1 when the engine has built the scene (the boss part is
    /// built at once). Leaving destroys, at the end of the frame, every root object made since the
    /// level began loading.
    /// </summary>
    public static class SceneWraper
    {
        private static SceneMode mode;
        private static int fightIndex;
        private static AsyncOperation loading;
        private static HashSet<Object> before;

        /// <summary>
        /// Row of the Scene table of the level being played (-1 before any).
        /// </summary>
        public static int CurrentIndex { get; private set; } = -1;

        /// <summary>
        /// Mode of the level, from its Scene.PassTime: -1 Infinite (Turning once the level turns
        /// out to hold a DistanceScene), -2 Chase, -3 Massacre, other ScrollForward.
        /// </summary>
        public static SceneMode Mode
        {
            get
            {
                if (mode == SceneMode.Infinite && InfiniteScene.Instance != null && InfiniteScene.Instance is DistanceScene)
                {
                    mode = SceneMode.Turning;
                }
                return mode;
            }
        }

        public static float Progress
        {
            get { return loading == null ? 1 : loading.progress; }
        }

        /// <summary>
        /// Loads a level; a level still loaded (a retry) is left first, without "Quit_Scene_G".
        /// </summary>
        public static void Load(int sceneId, int fightId)
        {
            if (before == null)
            {
                before = new HashSet<Object>(Object.FindObjectsOfType(typeof(GameObject)));
            }
            else
            {
                DestroyLevel();
            }
            CurrentIndex = sceneId;
            fightIndex = fightId;
            XDB.Scene scene = DBFacade.Instance.SceneDB.Get(sceneId);
            int passTime = scene == null ? 0 : scene.PassTime;
            mode = passTime == -1 ? SceneMode.Infinite
                : passTime == -2 ? SceneMode.Chase
                : passTime == -3 ? SceneMode.Massacre
                : SceneMode.ScrollForward;
            StartLoading("Scene" + sceneId);
        }

        /// <summary>
        /// Goes from the run to the boss part of the current level. The boss part is built at the
        /// start of the next frame, so no frame runs without a player.
        /// </summary>
        public static void LoadBattle()
        {
            DestroyLevel();
            loading = null;
            Application.LoadLevelAdditive("Fight" + fightIndex);
            GlobalMessageRouter.Instance.Notify("Load_Scene_Start_G", null);
        }

        /// <summary>
        /// Leaves the level: raises "Quit_Scene_G" while it still stands, then destroys it.
        /// </summary>
        public static void Quit()
        {
            if (before == null)
            {
                return;
            }
            GlobalMessageRouter.Instance.Notify(EventDefine.Quit_Scene_G, null);
            DestroyLevel();
            before = null;
        }

        private static void StartLoading(string sceneName)
        {
            loading = Application.LoadLevelAdditiveAsync(sceneName);
            GlobalMessageRouter.Instance.Notify("Load_Scene_Start_G", null);
        }

        private static void DestroyLevel()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
            {
                if (go.transform.parent == null && !before.Contains(go) && go != CustomerUpdate.DriverObject)
                {
                    roots.Add(go);
                }
            }
            for (int i = 0; i < roots.Count; i++)
            {
                Object.Destroy(roots[i]);
            }
        }
    }
}
