using MovieMaker.LogFactory.ITF;

namespace WelteTra.SkinManger
{
    /// <summary>
    /// The skin service registered at start-up. Nothing asks it for anything yet: the command that
    /// would change the skin (AppCommands.ChangeSkinCommand) is never assigned, so the service only
    /// keeps the logger it was given.
    /// </summary>
    public interface ISkinManger
    {
    }

    public class SkinManger : ISkinManger
    {
        private readonly ILog _Logger;

        public SkinManger(ILog logger)
        {
            _Logger = logger;
        }
    }
}
