/*
 * Builds a new caption document by parsing a fixed HTML skeleton. A caption layer div sized from
 * the base size and scale goes into its body, and each font item gets a textBox div from
 * TextBoxWriter, in item order. HtmlWriter then writes the tree out.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using WelteTra.Components.FontPropertyEdit;
using WelteTra.Primitives.Controls;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Writes the caption items as a new caption document: a caption layer of 800 x 450 pixels
    /// times scale holding one textBox div per item.
    /// </summary>
    public class XamlToHtmlConverter
    {
        private const double BasicsWidth = 800.0;
        private const double BasicsHeight = 450.0;

        public string ConverterTo(IEnumerable<CanvasItem> items, double scale)
        {
            XmlElement html = HtmlParser.ParseHtml("<html><head><meta charset=\"utf-8\"></head><body></body></html>", false);
            XmlDocument document = html.OwnerDocument;
            XmlElement layer = document.CreateElement("div");
            layer.SetAttribute("id", "divLayerVideoEditor");
            // {0} and {1} write the full double in invariant culture without rounding: scale 1.5
            // gives width:1200px;height:675px.
            layer.SetAttribute("style", string.Format(CultureInfo.InvariantCulture,
                "position:relative;overflow:hidden;width:{0}px;height:{1}px;", BasicsWidth * scale, BasicsHeight * scale));
            html.SelectSingleNode("body").AppendChild(layer);
            // Items that are not FontCanvasItem are skipped, and with none the layer stays empty.
            foreach (FontCanvasItem item in items.OfType<FontCanvasItem>())
            {
                layer.AppendChild(TextBoxWriter.CreateTextBox(document, item, scale));
            }
            // Write adds the doctype in front of the html element.
            return HtmlWriter.Write(html);
        }
    }
}
