using System.Windows;
using MovieMaker.Infrastructure.Enums;

namespace MovieMaker.Infrastructure.Entities
{
    /// <summary>
    /// What a dialog shows: title, message, buttons and size.
    /// </summary>
    public class DialogOptions
    {
        public string DialogTitle { get; set; }

        /// <summary>
        /// May be null when the dialog shows a view instead of a message.
        /// </summary>
        public string DialogMessage { get; set; }

        public ButtonType Buttons { get; set; }

        public bool AllowResize { get; set; }

        /// <summary>
        /// 0 x 0 means the dialog keeps its own size.
        /// </summary>
        public Size DialogSize { get; set; }
    }
}
