namespace MovieMaker.Models
{
    /// <summary>
    /// Names of the media categories (the tabs the media panel creates); compared with
    /// MaterialModel.Category and ICategory.CategoryName.
    /// </summary>
    public static class MediaType
    {
        public const string My_Album = "My Album";
        public const string Videos = "Videos";
        public const string Music = "Music";
        public const string Pictures = "Pictures";
    }
}
