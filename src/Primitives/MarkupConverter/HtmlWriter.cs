/*
 * Turns an XmlElement tree into an HTML string by walking it recursively. Write adds a doctype,
 * and WriteNode handles elements, comments and character data. WriteNode passes down a flag that
 * turns off escaping for the direct text children of raw-text elements. Other node kinds produce
 * no output.
 */
using System.Text;
using System.Xml;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Writes a tree read by HtmlParser (or built the same way) back as HTML: void elements
    /// without an end tag, script and style bodies unescaped, names decoded, no added whitespace.
    /// </summary>
    internal static class HtmlWriter
    {
        public static string Write(XmlElement root)
        {
            // The root element follows the doctype directly, with no line break.
            var html = new StringBuilder("<!DOCTYPE html>");
            WriteNode(html, root, false);
            return html.ToString();
        }

        private static void WriteNode(StringBuilder html, XmlNode node, bool raw)
        {
            switch (node)
            {
                case XmlElement element:
                    string name = XmlConvert.DecodeName(element.Name);
                    html.Append('<').Append(name);
                    foreach (XmlAttribute attribute in element.Attributes)
                    {
                        // Values go through Escape and then get their quotes encoded, so a"b&c
                        // becomes a&quot;b&amp;c.
                        html.Append(' ').Append(XmlConvert.DecodeName(attribute.Name)).Append("=\"")
                            .Append(Escape(attribute.Value).Replace("\"", "&quot;")).Append('"');
                    }
                    html.Append('>');
                    // Returning after '>' leaves a void element without an end tag, and any
                    // children it holds are not written.
                    if (HtmlParser.VoidElements.Contains(name))
                    {
                        return;
                    }
                    // Only the direct children are raw; each nested element works out its own flag
                    // again.
                    bool rawChildren = HtmlParser.RawTextElements.Contains(name);
                    foreach (XmlNode child in element.ChildNodes)
                    {
                        WriteNode(html, child, rawChildren);
                    }
                    html.Append("</").Append(name).Append('>');
                    break;
                // XmlComment derives from XmlCharacterData, so this case has to come before the
                // text case, or comments would be written as escaped text.
                case XmlComment comment:
                    html.Append("<!--").Append(comment.Value).Append("-->");
                    break;
                case XmlCharacterData text:
                    // Text, CDATA and whitespace nodes all end up here.
                    html.Append(raw ? text.Value : Escape(text.Value));
                    break;
            }
        }

        private static string Escape(string text)
        {
            // The ampersand is replaced first so the entities added after it are not escaped
            // twice: "a<b" gives "a&lt;b", and "&lt;" gives "&amp;lt;". Quotes are left to the
            // caller.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\xA0", "&nbsp;");
        }
    }
}
