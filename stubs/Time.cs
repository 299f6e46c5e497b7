// Stand-in for the Unity engine: Time (the host's frame loop sets these).
namespace UnityEngine {
    public static class Time {
        public static float deltaTime;
        public static float time;
        public static int frameCount;
    }
}
