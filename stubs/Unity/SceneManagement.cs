// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by code registered under a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes exist only as build code registered by name and index; LoadScene and UnloadSceneAsync
    /// queue work that RunPending runs later, taking only what was queued when it started. A
    /// single-mode load destroys the roots of every loaded scene. It then runs the build code with
    /// activation suspended while new objects join the new scene through SceneForNewObject,
    /// refreshes the new roots' active state and sends OnLevelWasLoaded to live behaviours.
    /// Unloading destroys the scene's roots, makes the first remaining scene active if needed, and
    /// raises sceneUnloaded.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool loaded;
    }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        /// <summary>
        /// Unity throws for a scene that is invalid or not loaded; this gives an empty array or the
        /// scene's current roots.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Engine.gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneRef.data == d && d != null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<(string name, int index, Action build)> registered = new List<(string, int, Action)>();
        static readonly List<SceneData> loadedScenes = new List<SceneData>();
        static readonly Queue<Action> pending = new Queue<Action>();
        static SceneData active, building;
        static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };

        public static event Action<Scene> sceneUnloaded;

        // Registers the code that builds a scene; buildIndex -1 takes the next free index.
        public static void RegisterScene(string name, Action build, int buildIndex = -1)
        {
            registered.RemoveAll(r => r.name == name);
            if (buildIndex < 0) buildIndex = registered.Count == 0 ? 0 : registered.Max(r => r.index) + 1;
            registered.Add((name, buildIndex, build));
        }

        public static Scene GetActiveScene() => new Scene(Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded || scene.data == dontDestroy) return false;
            active = scene.data;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(loadedScenes.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)));

        static SceneData Active
        {
            get
            {
                if (active == null) { active = new SceneData { name = "", buildIndex = -1, loaded = true }; loadedScenes.Add(active); }
                return active;
            }
        }

        #region Loading (done at the start of the next frame, as Unity)
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(registered.FirstOrDefault(r => r.index == sceneBuildIndex).name ?? "#" + sceneBuildIndex, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var entry = registered.FirstOrDefault(r => string.Equals(r.name, sceneName, StringComparison.OrdinalIgnoreCase));
            if (entry.build == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending.Enqueue(() => Load(entry.name, entry.index, entry.build, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded || loadedScenes.Count < 2) { Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported."); return null; }
            var op = new AsyncOperation();
            pending.Enqueue(() => { Unload(scene.data); op.Complete(); });
            return op;
        }

        internal static void RunPending()
        {
            int n = pending.Count;
            for (int i = 0; i < n && pending.Count > 0; i++) pending.Dequeue()();
        }

        static void Load(string name, int index, Action build, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loadedScenes.ToArray()) DestroyRoots(s);
                loadedScenes.Clear();
                active = null;
            }
            var data = new SceneData { name = name, buildIndex = index };
            loadedScenes.Add(data);
            if (mode == LoadSceneMode.Single) active = data;
            building = data;
            Engine.activationSuspended++;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Engine.activationSuspended--; building = null; }
            data.loaded = true;
            foreach (var root in new Scene(data).GetRootGameObjects()) root.RefreshActive();
            foreach (var c in Engine.components.ToArray())
                if (c is MonoBehaviour mb && mb.live && !mb.destroyed) Messages.Send(mb, "OnLevelWasLoaded", new object[] { index });
        }

        static void Unload(SceneData data)
        {
            if (!data.loaded) return;
            DestroyRoots(data);
            data.loaded = false;
            loadedScenes.Remove(data);
            if (active == data) active = loadedScenes.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        static void DestroyRoots(SceneData data)
        {
            foreach (var root in new Scene(data).GetRootGameObjects()) root.DestroyNow();
        }
        #endregion

        internal static Scene SceneForNewObject() => new Scene(building ?? Active);
        internal static void MoveToDontDestroy(GameObject root) { root.sceneRef = new Scene(dontDestroy); }

        internal static void ResetAll()
        {
            loadedScenes.Clear(); pending.Clear();
            active = building = null;
            sceneUnloaded = null;
        }
    }
}
