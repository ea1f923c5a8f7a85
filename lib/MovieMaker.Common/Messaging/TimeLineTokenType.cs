namespace MVVMLight.Messaging
{
    /// <summary>Message tokens of the timeline and the edit panels.</summary>
    public enum TimeLineTokenType
    {
        SelectedChanged,
        SelectionChanged_Token,
        AddMuItemInCanvas_Token,
        CloseEditTextView_Token,
        SaveTextEditAfter_Token,
        RenameHtml_Token,
        PlayFramePosition_Token,
        FullScreen_Token,
        FullScreen_TokenState,
        DataContext_Step2,
        PropertyEditEnable
    }
}
