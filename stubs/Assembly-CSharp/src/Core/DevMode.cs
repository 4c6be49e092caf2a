// Stand-in for the host game (Verse), not the real thing: the developer switches a test may turn on.
namespace Verse
{
    public static class DebugSettings
    {
        public static bool ShowDevGizmos;
    }
}
