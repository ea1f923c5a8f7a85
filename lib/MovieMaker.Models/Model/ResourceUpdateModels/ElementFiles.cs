namespace MovieMaker.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// A downloadable element of the online element configuration: an archive at DownloadUrl,
    /// stored at ElemStorePath and unpacked into ElementsDirectory\RelativePath.
    /// </summary>
    public class ClientElementFile
    {
        public string Id { get; set; }

        /// <summary>Id of the category (ClientCategoryFile) the element belongs to.</summary>
        public string ParentId { get; set; }

        public string Title { get; set; }

        public string DownloadUrl { get; set; }

        public string ElemStorePath { get; set; }

        public string RelativePath { get; set; }

        public bool IsDownloaded { get; set; }
    }

    /// <summary>
    /// An element of the configuration; IsOldResource marks one that also ships with the
    /// application's own resources.
    /// </summary>
    public class ElementFile : ClientElementFile
    {
        public bool IsOldResource { get; set; }
    }

    /// <summary>
    /// A category of the online element configuration.
    /// </summary>
    public class ClientCategoryFile
    {
        public string Id { get; set; }

        public string Title { get; set; }
    }
}
