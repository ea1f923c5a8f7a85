namespace MovieMaker.Common
{
    /// <summary>Process-wide UI flags.</summary>
    public static class SystemState
    {
        /// <summary>True while an effect or transition edit panel is open (an unsaved change on close).</summary>
        public static bool IsEditState { get; set; }

        /// <summary>True while a template export runs; player resizes are not forwarded then.</summary>
        public static bool IsExporting { get; set; }
    }
}
