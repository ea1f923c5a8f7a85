using System.Collections.Generic;
using WelteTra.Primitives.Controls;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Turns caption HTML into the canvas items that edit it.
    /// </summary>
    public interface IHtmlToXamlConverter
    {
        IEnumerable<CanvasItem> ConverterTo(string htmlStr);
    }
}
