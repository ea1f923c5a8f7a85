namespace MovieMaker.Models
{
    /// <summary>
    /// Kind of a material. The name is also the folder of its kind under Templates (ModulesBase
    /// copies Film clips to Templates\Film\Resource).
    /// </summary>
    public enum MaterialType
    {
        Video,
        Image,
        Text,
        AnimatedText,
        Filters,
        FilterEffectShape,
        Shape_ShapetreeElement,
        TimelineEffect,
        PanAndZoom,
        Transition,
        ThreeDTemplate,
        Film
    }
}
