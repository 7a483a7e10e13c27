// Stand-in for UnityEngine.SceneManagement: scenes come from the start's scene table; a load
// happens at the end of the frame, and an async load waits at progress 0.9 until activated.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            SceneDef def = Host.activeScene;
            return def == null ? new Scene { buildIndex = -1 } : new Scene { name = def.name, buildIndex = def.buildIndex };
        }

        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(Host.FindScene(sceneName));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Host.LoadScene(Host.FindScene(sceneBuildIndex));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.LoadSceneAsync(Host.FindScene(sceneName));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Host.LoadSceneAsync(Host.FindScene(sceneBuildIndex));
        }
    }

    internal sealed class AsyncOperationLoad : AsyncOperation
    {
        internal readonly SceneDef scene;

        internal AsyncOperationLoad(SceneDef scene)
        {
            this.scene = scene;
        }

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
