namespace MovieMaker.Models.Model.RatioModel
{
    /// <summary>
    /// An aspect ratio a project can have ("16:9"), with its frame size.
    /// </summary>
    public class AspectRatioModel
    {
        public string Name { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// The ratio a project gets when the engine names none: 16:9 at 1920x1080. A new object
        /// on every call.
        /// </summary>
        public static AspectRatioModel DefaultAspectRationModel
        {
            get { return new AspectRatioModel { Name = "16:9", Width = 1920, Height = 1080 }; }
        }
    }
}
