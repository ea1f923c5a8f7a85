namespace MovieMaker.Infrastructure.Enums
{
    /// <summary>
    /// The names under which the shell's content regions are registered. A view's RegionName is
    /// compared with these.
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// For a view that is never placed in a region.
        /// </summary>
        public const string None = "None";

        public const string MainRegion = "MainRegion";

        public const string EditRegion = "EditRegion";

        public const string PlayerRegion = "PlayerRegion";

        public const string PreviewRegion = "PreviewRegion";

        public const string TextEditRegion = "TextEditRegion";
    }
}
