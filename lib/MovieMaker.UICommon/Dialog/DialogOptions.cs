namespace MovieMaker.UICommon.Dialog
{
    public class DialogOptions
    {
        /// <summary>Null shows an empty title.</summary>
        public string DialogTitle { get; set; }

        public ButtonType Buttons { get; set; }

        /// <summary>The text ShowMessageDialog shows; ShowView shows its view instead.</summary>
        public string DialogMessage { get; set; }
    }
}
