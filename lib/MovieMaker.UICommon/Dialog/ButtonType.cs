namespace MovieMaker.UICommon.Dialog
{
    public enum ButtonType
    {
        /// <summary>One OK button: OK gives true, closing gives null.</summary>
        Ok,
        /// <summary>Yes gives true, No false, closing null.</summary>
        YesNo
    }
}
