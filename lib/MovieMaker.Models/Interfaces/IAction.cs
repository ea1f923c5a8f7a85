namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// One action of a batch command (CommandBuilder.BuildMultActionCommand).
    /// </summary>
    public interface IAction
    {
    }
}
