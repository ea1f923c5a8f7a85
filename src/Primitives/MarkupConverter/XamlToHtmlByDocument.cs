using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using WelteTra.Components.FontPropertyEdit;
using WelteTra.Primitives.Controls;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Writes the caption items back into the caption document they were loaded from, keeping
    /// everything else in it (head, scripts, background). Each textBox div is rewritten from the
    /// item with the same id; textBox divs without an item (deleted captions) are removed, items
    /// without a div (new captions) are added to the caption layer.
    /// </summary>
    public class XamlToHtmlByDocument
    {
        private const double BasicsWidth = 800.0;
        private const double BasicsHeight = 450.0;
        private const string LayerId = "divLayerVideoEditor";

        private readonly string htmlDocumentPath;
        private readonly IEnumerable<CanvasItem> items;
        private string htmlContent;

        public XamlToHtmlByDocument(string htmlDocumentPath, IEnumerable<CanvasItem> items)
        {
            this.htmlDocumentPath = htmlDocumentPath;
            this.items = items;
        }

        /// <summary>
        /// The document is read once, on the first call, so a copy written between two calls
        /// (the normal one before the fullscreen one) does not change the source. Pixel sizes of
        /// the captions and of the caption layer are multiplied by scale.
        /// </summary>
        public string ConverterTo(double scale)
        {
            if (htmlContent == null)
            {
                htmlContent = File.ReadAllText(htmlDocumentPath);
            }
            XmlElement html = HtmlParser.ParseHtml(htmlContent, true);
            XmlDocument document = html.OwnerDocument;
            var fontItems = items.OfType<FontCanvasItem>().ToList();

            XmlElement layer = (XmlElement)html.SelectSingleNode("//div[@id='" + LayerId + "']");
            if (layer != null)
            {
                layer.SetAttribute("style", SetDeclaration(SetDeclaration(layer.GetAttribute("style"),
                    "width", (BasicsWidth * scale).ToString(CultureInfo.InvariantCulture) + "px"),
                    "height", (BasicsHeight * scale).ToString(CultureInfo.InvariantCulture) + "px"));
            }

            var written = new HashSet<FontCanvasItem>();
            foreach (XmlElement textBox in html.SelectNodes("//div[@class='textBox']").Cast<XmlElement>().ToList())
            {
                FontCanvasItem item = fontItems.FirstOrDefault(x => !written.Contains(x) && x.HtmlID == textBox.GetAttribute("id"));
                if (item == null)
                {
                    textBox.ParentNode.RemoveChild(textBox);
                    continue;
                }
                TextBoxWriter.FillTextBox(textBox, item, scale);
                written.Add(item);
            }

            XmlElement parent = layer ?? (XmlElement)html.SelectSingleNode("body") ?? html;
            foreach (FontCanvasItem item in fontItems.Where(x => !written.Contains(x)))
            {
                parent.AppendChild(TextBoxWriter.CreateTextBox(document, item, scale));
            }
            return HtmlWriter.Write(html);
        }

        private static string SetDeclaration(string style, string name, string value)
        {
            var kept = style.Split(';').Where(d => d.Trim().Length > 0 && d.Split(':')[0].Trim().ToLowerInvariant() != name);
            return string.Concat(kept.Select(d => d.Trim() + ";")) + name + ":" + value + ";";
        }
    }
}
