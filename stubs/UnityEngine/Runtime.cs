// Stands in for Unity's engine: written from this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// No time scale exists here, so the scaled and unscaled deltas are always the same value.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static float unscaledDeltaTime => Engine.FrameTime;
    }

    /// <summary>Holds what the player set; button edges are computed at the start of each frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], before = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Touch[] touches => Array.Empty<Touch>();
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static void SetMouseButton(int button, bool isHeld) => held[button] = isHeld;

        internal static void NextFrame()
        {
            for (int i = 0; i < held.Length; i++)
            {
                down[i] = held[i] && !before[i];
                up[i] = !held[i] && before[i];
                before[i] = held[i];
            }
        }

        internal static void Reset()
        {
            Array.Clear(held);
            Array.Clear(before);
            Array.Clear(down);
            Array.Clear(up);
            mousePosition = default;
            mouseScrollDelta = default;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Ended }

    public static class Application
    {
        public static void Quit() => Engine.Quit();

        // Making the assets is the editor's part: edit mode.
        public static bool isPlaying => !Engine.makingPrefabs;

        // The engine makes the folder before the game reads its path.
        public static string persistentDataPath =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is { Length: > 0 } path ? path : Path.Combine(Directory.GetCurrentDirectory(), "persistent")).FullName;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, whereas Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Resources
    {
        /// <summary>
        /// The operation is finished at once and frees nothing, whereas in Unity it runs over later
        /// frames and unloads unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1f, isDone = true };
    }

    public class AsyncOperation
    {
        internal int frames;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.LoadScene(Engine.SceneIndex(sceneName));
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(Engine.SceneIndex(sceneName));
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName(Engine.activeScene) };
    }
}
