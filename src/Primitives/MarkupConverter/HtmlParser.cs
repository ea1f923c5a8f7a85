/*
 * Builds an XmlDocument from an HTML string in one left-to-right scan. At each '<', ParseHtml
 * decides whether it starts a comment, a doctype or processing instruction, an end tag or a start
 * tag, and treats anything else as text. A stack of open elements, with the html root at the
 * bottom, holds the insertion point: ReadStartTag pushes elements that can have content,
 * CloseElement pops up to the matching element, and text goes to the element on top. Names are
 * lower-cased and made XML-safe by EncodeName, and text and attribute values pass through
 * DecodeEntities, except script and style bodies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Reads HTML, which need not be well-formed XML, into an XML tree: element and attribute names
    /// in lower case, entities decoded, void elements (br, img, ...) without children, script and
    /// style bodies kept as raw text, unclosed elements closed at the end of their parent. Names
    /// that are not valid XML names (with a colon, for example) are stored encoded with
    /// XmlConvert.EncodeLocalName. HtmlWriter writes such a tree back as HTML.
    /// </summary>
    public static class HtmlParser
    {
        /// <summary>
        /// Elements that never get children and so are never pushed on the open stack.
        /// </summary>
        internal static readonly HashSet<string> VoidElements = new HashSet<string>
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        /// <summary>
        /// Elements whose body is copied up to the matching end tag without tag or entity parsing.
        /// </summary>
        internal static readonly HashSet<string> RawTextElements = new HashSet<string> { "script", "style" };

        /// <summary>
        /// Elements that an opening tag of the same name closes (a new p ends the open p).
        /// </summary>
        private static readonly HashSet<string> SelfClosingSiblings = new HashSet<string> { "p", "li", "option", "tr", "td", "th" };

        /// <summary>
        /// Returns the html element. Content outside an html element is put inside one. With
        /// keepComments false, comments and the doctype are dropped.
        /// </summary>
        public static XmlElement ParseHtml(string htmlString, bool keepComments)
        {
            // PreserveWhitespace keeps text nodes made only of blanks, such as the space between
            // two inline elements.
            var document = new XmlDocument { PreserveWhitespace = true };
            XmlElement root = document.CreateElement("html");
            document.AppendChild(root);
            // The root is pushed first and CloseElement never pops the last element, so Peek
            // always has an element to append to.
            var open = new Stack<XmlElement>();
            open.Push(root);
            int i = 0;
            int length = htmlString.Length;

            while (i < length)
            {
                if (htmlString[i] != '<')
                {
                    int next = htmlString.IndexOf('<', i);
                    if (next < 0)
                    {
                        next = length;
                    }
                    // Text runs to the next '<' or to the end, and its entities are decoded before
                    // it is appended.
                    AppendText(open.Peek(), DecodeEntities(htmlString.Substring(i, next - i)));
                    i = next;
                }
                else if (string.CompareOrdinal(htmlString, i, "<!--", 0, 4) == 0)
                {
                    // An unterminated comment swallows the rest of the input.
                    int end = htmlString.IndexOf("-->", i + 4, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        end = length;
                    }
                    if (keepComments)
                    {
                        // XML forbids "--" inside a comment, so each one is split with a space.
                        open.Peek().AppendChild(document.CreateComment(htmlString.Substring(i + 4, end - i - 4).Replace("--", "- -")));
                    }
                    i = Math.Min(length, end + 3);
                }
                else if (i + 1 < length && (htmlString[i + 1] == '!' || htmlString[i + 1] == '?'))
                {
                    // Doctype or processing instruction.
                    int end = htmlString.IndexOf('>', i);
                    // Skipped up to the next '>' whatever keepComments says.
                    i = end < 0 ? length : end + 1;
                }
                else if (i + 1 < length && htmlString[i + 1] == '/')
                {
                    int end = htmlString.IndexOf('>', i);
                    if (end < 0)
                    {
                        end = length;
                    }
                    // Everything between "</" and ">" is trimmed and lower-cased, so "</P >"
                    // closes p.
                    string name = htmlString.Substring(i + 2, end - i - 2).Trim().ToLowerInvariant();
                    CloseElement(open, EncodeName(name));
                    i = Math.Min(length, end + 1);
                }
                else if (i + 1 < length && char.IsLetter(htmlString[i + 1]))
                {
                    // Only a '<' followed by a letter opens a tag; a bare '<', as in "a < b",
                    // falls to the next branch and stays text.
                    i = ReadStartTag(htmlString, i, open);
                }
                else
                {
                    // AppendText merges this '<' with the text around it into one node.
                    AppendText(open.Peek(), "<");
                    i++;
                }
            }
            return root;
        }

        private static int ReadStartTag(string html, int i, Stack<XmlElement> open)
        {
            XmlDocument document = open.Peek().OwnerDocument;
            int length = html.Length;
            // i moves past '<', and the tag name ends at white space, '>' or '/'.
            int start = ++i;
            while (i < length && !char.IsWhiteSpace(html[i]) && html[i] != '>' && html[i] != '/')
            {
                i++;
            }
            string name = html.Substring(start, i - start).ToLowerInvariant();
            var attributes = new List<KeyValuePair<string, string>>();
            bool selfClosed = false;

            while (i < length)
            {
                while (i < length && char.IsWhiteSpace(html[i]))
                {
                    i++;
                }
                if (i >= length)
                {
                    break;
                }
                if (html[i] == '>')
                {
                    i++;
                    break;
                }
                if (html[i] == '/')
                {
                    // A slash anywhere among the attributes marks the tag self-closed, as in <br/>
                    // or <div />.
                    selfClosed = true;
                    i++;
                    continue;
                }
                int nameStart = i;
                // Every pass consumes at least one character. White space, '>' and '/' are handled
                // above, and if the name stops at once on '=', that '=' is consumed below.
                while (i < length && !char.IsWhiteSpace(html[i]) && html[i] != '=' && html[i] != '>' && html[i] != '/')
                {
                    i++;
                }
                string attributeName = html.Substring(nameStart, i - nameStart).ToLowerInvariant();
                string value = string.Empty;
                while (i < length && char.IsWhiteSpace(html[i]))
                {
                    i++;
                }
                // Without '=' the attribute gets an empty value, as for checked.
                if (i < length && html[i] == '=')
                {
                    i++;
                    while (i < length && char.IsWhiteSpace(html[i]))
                    {
                        i++;
                    }
                    // A quoted value runs to the same quote character, or to the end when it is
                    // unclosed, and may contain '>' and spaces.
                    if (i < length && (html[i] == '"' || html[i] == '\''))
                    {
                        char quote = html[i];
                        int end = html.IndexOf(quote, i + 1);
                        if (end < 0)
                        {
                            end = length;
                        }
                        value = html.Substring(i + 1, end - i - 1);
                        i = Math.Min(length, end + 1);
                    }
                    else
                    {
                        // An unquoted value ends at white space or '>'. A slash stays in it, so in
                        // href=a/ the slash belongs to the value.
                        int valueStart = i;
                        while (i < length && !char.IsWhiteSpace(html[i]) && html[i] != '>')
                        {
                            i++;
                        }
                        value = html.Substring(valueStart, i - valueStart);
                    }
                }
                // A name is empty only when '=' comes first, as in "<a =x>", and such an attribute
                // is dropped.
                if (attributeName.Length > 0)
                {
                    attributes.Add(new KeyValuePair<string, string>(attributeName, DecodeEntities(value)));
                }
            }

            string xmlName = EncodeName(name);
            // Only the innermost open element is checked: "<li>a<li>b" gives two sibling li
            // elements, but in "<p><b>x<p>" the second p nests inside b.
            if (SelfClosingSiblings.Contains(name) && open.Peek().Name == xmlName)
            {
                open.Pop();
            }

            XmlElement element;
            if (name == "html")
            {
                // The root already exists; its attributes are taken over.
                element = (XmlElement)document.DocumentElement;
            }
            else
            {
                element = document.CreateElement(xmlName);
                open.Peek().AppendChild(element);
            }
            // When a name repeats, the first value wins, also across several html tags merged into
            // the root.
            foreach (var attribute in attributes)
            {
                string attributeName = EncodeName(attribute.Key);
                if (!element.HasAttribute(attributeName))
                {
                    element.SetAttribute(attributeName, attribute.Value);
                }
            }

            if (name == "html" || selfClosed || VoidElements.Contains(name))
            {
                // These elements are not pushed, so the content that follows goes to the current
                // parent.
                return i;
            }
            if (RawTextElements.Contains(name))
            {
                // The body ends at "</" plus the name in any case. It is stored as one text node
                // without entity decoding, and i then moves past the '>' of that end tag.
                int end = html.IndexOf("</" + name, i, StringComparison.OrdinalIgnoreCase);
                if (end < 0)
                {
                    end = length;
                }
                if (end > i)
                {
                    element.AppendChild(document.CreateTextNode(html.Substring(i, end - i)));
                }
                int close = end < length ? html.IndexOf('>', end) : -1;
                return close < 0 ? length : close + 1;
            }
            // This element becomes the insertion point until its own end tag, or that of an
            // enclosing element, closes it.
            open.Push(element);
            return i;
        }

        private static void CloseElement(Stack<XmlElement> open, string name)
        {
            // An end tag with no open element of its name is ignored.
            foreach (XmlElement element in open)
            {
                // Stack enumeration runs from top to bottom, so the innermost element of that name
                // is found.
                if (element.Name == name)
                {
                    // Elements above the match are closed implicitly: with html > div > b open,
                    // "</div>" pops b and div. The Count check keeps the root, so "</html>" closes
                    // everything except html.
                    while (open.Count > 1 && open.Peek() != element)
                    {
                        open.Pop();
                    }
                    if (open.Count > 1)
                    {
                        open.Pop();
                    }
                    return;
                }
            }
        }

        private static void AppendText(XmlElement parent, string text)
        {
            if (text.Length == 0)
            {
                return;
            }
            // Extending a trailing text node keeps adjacent pieces, such as text on both sides of
            // a stray '<' or a dropped comment, in a single node.
            if (parent.LastChild is XmlText last)
            {
                last.AppendData(text);
            }
            else
            {
                parent.AppendChild(parent.OwnerDocument.CreateTextNode(text));
            }
        }

        private static string EncodeName(string name)
        {
            // Only an end tag such as "</>" yields an empty name, because start tags need a letter
            // and empty attribute names are dropped earlier.
            if (name.Length == 0)
            {
                return name;
            }
            try
            {
                // VerifyNCName returns a valid colon-free XML name and throws otherwise.
                // EncodeLocalName then escapes the bad characters as _xHHHH_, so "o:p" becomes
                // "o_x003A_p".
                return XmlConvert.VerifyNCName(name);
            }
            catch (XmlException)
            {
                return XmlConvert.EncodeLocalName(name);
            }
        }

        /// <summary>
        /// Keys are lower case, and DecodeEntities lower-cases the name before lookup, so &amp;AMP;
        /// decodes too.
        /// </summary>
        private static readonly Dictionary<string, string> NamedEntities = new Dictionary<string, string>
        {
            { "amp", "&" }, { "lt", "<" }, { "gt", ">" }, { "quot", "\"" }, { "apos", "'" }, { "nbsp", "\xA0" },
            { "copy", "\xA9" }, { "reg", "\xAE" }, { "hellip", "\x2026" }, { "mdash", "\x2014" }, { "ndash", "\x2013" }
        };

        /// <summary>
        /// Decodes named entities of the table above and numeric ones (&amp;#65; &amp;#x41;).
        /// Anything else is kept as written.
        /// </summary>
        internal static string DecodeEntities(string text)
        {
            // Text without '&' is returned as the same string.
            if (text.IndexOf('&') < 0)
            {
                return text;
            }
            var result = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                int end = text[i] == '&' ? text.IndexOf(';', i) : -1;
                // An entity needs at least one character and a ';' at most 10 characters after the
                // '&'. A stray '&', as in "a & b", is copied as it is.
                if (end > i + 1 && end - i <= 10)
                {
                    string entity = text.Substring(i + 1, end - i - 1);
                    string decoded = null;
                    int code;
                    if (entity[0] == '#' && entity.Length > 1)
                    {
                        // Numeric forms: "&#65;" and "&#x41;" both give A.
                        bool hex = entity[1] == 'x' || entity[1] == 'X';
                        // Values outside 1 to 0x10FFFF and surrogate code points are kept as
                        // written, since char.ConvertFromUtf32 throws on surrogates and on values
                        // above that range.
                        if (int.TryParse(hex ? entity.Substring(2) : entity.Substring(1),
                            hex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out code)
                            && code > 0 && code <= 0x10FFFF && (code < 0xD800 || code > 0xDFFF))
                        {
                            decoded = char.ConvertFromUtf32(code);
                        }
                    }
                    else
                    {
                        NamedEntities.TryGetValue(entity.ToLowerInvariant(), out decoded);
                    }
                    if (decoded != null)
                    {
                        result.Append(decoded);
                        i = end + 1;
                        continue;
                    }
                }
                // When nothing decodes, only the '&' is copied and scanning resumes at the next
                // character, so a later real entity inside the failed span is still found.
                result.Append(text[i]);
                i++;
            }
            return result.ToString();
        }
    }
}
