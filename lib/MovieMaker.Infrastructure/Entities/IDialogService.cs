namespace MovieMaker.Infrastructure.Entities
{
    /// <summary>
    /// The dialog service the modules are given, as registered with the app's services
    /// (WelteTra.DialogViews.DialogService implements it).
    /// </summary>
    public interface IDialogService
    {
    }
}
