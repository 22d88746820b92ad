// Part of the Unity engine stand-in: UnityEngine.Assertions and UnityEngine.Animations, which the game imports but does not call.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Animations
{
    public enum Axis
    {
        None = 0
    }
}
