// Stand-in for Unity's engine (UnityEngine.SceneManagement): scene loads performed at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => a.sceneName != b.sceneName;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name.GetHashCode();
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene("");
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// sceneUnloaded and activeSceneChanged are never raised here, because only this class can
        /// invoke them and it raises only sceneLoaded; Unity raises both on scene changes.
        /// </summary>
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.SceneLoad(sceneName, mode);
        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> d in h.GetInvocationList())
                try { d(scene, mode); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void ResetState() { active = new Scene(""); sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}
