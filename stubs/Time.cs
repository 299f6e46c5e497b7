// Stand-in for the Unity engine: Time (HOST: the frame loop sets these, and tests may).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }
}
