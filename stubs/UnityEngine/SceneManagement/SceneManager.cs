// Stand-in for Unity's UnityEngine.SceneManagement (see README): a build list of scene names; loading clears the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }

        public bool Equals(Scene other) => name == other.name && buildIndex == other.buildIndex;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(name, buildIndex);
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        static readonly List<string> buildList = new List<string>();
        static Scene? active;
        static Scene? pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: the scenes of the build, index to name.</summary>
        public static void SetBuildList(params string[] names)
        {
            buildList.Clear();
            buildList.AddRange(names);
        }

        public static Scene GetActiveScene() => active ?? ByIndex(0);

        static Scene ByIndex(int index) => new Scene(index >= 0 && index < buildList.Count ? buildList[index] : "Scene" + index, index);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        /// <summary>
        /// The mode is ignored here: this stub always unloads the current scene and reports
        /// LoadSceneMode.Single, while Unity keeps the open scenes when given Additive.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || (buildList.Count > 0 && sceneBuildIndex >= buildList.Count))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build list");
                return;
            }
            Load(ByIndex(sceneBuildIndex));
        }

        static void Load(Scene scene)
        {
            pending = scene;
            // Outside a frame the load finishes at once; Unity loads the scene only at the next
            // frame.
            if (!Host.isInFrame)
            {
                FinishLoad();
            }
        }

        internal static void CancelLoad() => pending = null;

        internal static void FinishLoad()
        {
            if (pending == null)
            {
                return;
            }
            Scene scene = pending.Value;
            pending = null;
            Host.UnloadScene();
            active = scene;
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
