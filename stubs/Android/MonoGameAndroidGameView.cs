// Stand-in for MonoGame's Android game view (not rebuilt here): the desktop has no system Back key to hold back, so the flag is only kept.
namespace Microsoft.Xna.Framework
{
    public static class MonoGameAndroidGameView
    {
        public static bool PreventDefaultBack;
    }
}
