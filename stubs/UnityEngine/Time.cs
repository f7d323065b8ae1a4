// Stand-in for UnityEngine.Time: advanced by the host's frames; timeScale scales the game's clocks.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            // Unity caps deltaTime at Time.maximumDeltaTime; this stub does not.
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void OnLevelLoaded() { timeSinceLevelLoad = 0f; }
    }
}
