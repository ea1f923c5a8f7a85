namespace MovieMaker.Infrastructure.Enums
{
    /// <summary>
    /// The button layout of a dialog.
    /// </summary>
    public enum ButtonType
    {
        OK,
        OK_CANCEL,
        Close,
        YesNo,
        YesNoCancel,
        ContinueExit,
    }
}
