// Stand-in for the engine's graphics check: the native engine needs a recent OpenGL to render.
namespace MovieMaker.Communication.ITF
{
    public static class SystemService
    {
        /// <summary>
        /// True when the engine can render on this machine. The stand-in engine draws nothing,
        /// so it needs no OpenGL version and always can.
        /// </summary>
        public static bool CheckOpenGlVersion()
        {
            return true;
        }
    }
}
