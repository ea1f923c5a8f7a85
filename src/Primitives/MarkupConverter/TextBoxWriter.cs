/*
 * Builds or refreshes one caption's textBox div from a FontCanvasItem. FillTextBox merges
 * position, size and rotation into the box's style, rebuilds the inner text div from the item's
 * XAML section, and appends a script when the item keeps one. CssOf maps XAML formatting
 * attributes to CSS, and WriteInlines flattens inline elements into spans. Declarations stay
 * ordered name/value pairs, combined by MergeStyle and Merge, until ToStyle joins them. Numbers
 * are written through Number, in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using WelteTra.Components.FontPropertyEdit;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Writes one caption item as the HTML that HtmlToXamlConverter reads back:
    /// an outer div class="textBox" (id, pixel size, position in percent of the canvas, rotation)
    /// holding a div class="text" (the item's initial style, section font, line spacing and text
    /// scale) with a div per paragraph and a span per run. Pixel sizes are multiplied by scale.
    /// </summary>
    internal static class TextBoxWriter
    {
        /// <summary>
        /// Only the class is set here; FillTextBox adds the id, style, text div and script, and
        /// creates the text div because a new box has none.
        /// </summary>
        public static XmlElement CreateTextBox(XmlDocument document, FontCanvasItem item, double scale)
        {
            XmlElement textBox = document.CreateElement("div");
            textBox.SetAttribute("class", "textBox");
            FillTextBox(textBox, item, scale);
            return textBox;
        }

        /// <summary>
        /// Rewrites an existing textBox div from the item. Declarations of its style that the item
        /// does not set are kept, and so are the text div's other attributes.
        /// </summary>
        public static void FillTextBox(XmlElement textBox, FontCanvasItem item, double scale)
        {
            XmlDocument document = textBox.OwnerDocument;
            // A null HtmlID writes an empty id.
            textBox.SetAttribute("id", item.HtmlID ?? string.Empty);
            // Only width and height are scaled; top and left stay percentages. For example, an
            // existing "z-index:2;width:10px" with HtmlWidht 200 at scale 1.5 becomes
            // "z-index:2;position:absolute;width:300px;...".
            textBox.SetAttribute("style", MergeStyle(textBox.GetAttribute("style"), new List<KeyValuePair<string, string>>
            {
                Pair("position", "absolute"),
                Pair("width", Px(item.HtmlWidht * scale)),
                Pair("height", Px(item.HtmlHeight * scale)),
                Pair("top", Number(item.HtmlTopPercent) + "%"),
                Pair("left", Number(item.HtmlLeftPercent) + "%"),
                Pair("-webkit-transform", "rotate(" + Number(item.Rotate) + "deg)"),
                Pair("transform", "rotate(" + Number(item.Rotate) + "deg)")
            }));

            // The XPath is relative to the box: the first direct child div whose class attribute
            // contains "text".
            XmlElement text = (XmlElement)textBox.SelectSingleNode("div[contains(@class,'text')]");
            if (text == null)
            {
                text = document.CreateElement("div");
                text.SetAttribute("class", "text");
                textBox.AppendChild(text);
            }
            // RemoveAll clears the children and every attribute, so the class is set again and the
            // style is rebuilt below.
            text.RemoveAll();
            text.SetAttribute("class", "text");

            var section = new XmlDocument();
            // The section root's own formatting attributes become the text div's CSS, and its
            // Paragraph children become the paragraph divs.
            section.LoadXml(item.GetXaml());
            var textStyle = new List<KeyValuePair<string, string>>();
            textStyle.AddRange(CssOf(section.DocumentElement, scale));
            // The value has no unit, which CSS reads as a multiple of the font size.
            textStyle.Add(Pair("line-height", Number(item.FontLineSpacing)));
            System.Windows.Point textScale = item.GetTextScale();
            // Skipped when either factor is NaN, infinite or zero. A text scale of (1.2, 0.8)
            // gives "scale(1.2,0.8)", applied from the top-left corner.
            if (IsFinite(textScale.X) && IsFinite(textScale.Y) && textScale.X != 0 && textScale.Y != 0)
            {
                string scaleValue = "scale(" + Number(textScale.X) + "," + Number(textScale.Y) + ")";
                textStyle.Add(Pair("-webkit-transform", scaleValue));
                textStyle.Add(Pair("transform", scaleValue));
                textStyle.Add(Pair("transform-origin", "0 0"));
            }
            // Pixels in InitialStyle are scaled first, then the computed declarations replace
            // same-named ones. For example, "font-size:10px;color:red" at scale 2 with a computed
            // font-size of 24px gives "color:red;font-size:24px;...".
            text.SetAttribute("style", MergeStyle(ScalePixels(item.InitialStyle ?? string.Empty, scale), textStyle));

            foreach (XmlNode block in section.DocumentElement.ChildNodes)
            {
                // Only Paragraph elements become divs, matched by LocalName so any prefix is
                // ignored; other blocks are skipped.
                if (block is XmlElement paragraph && paragraph.LocalName == "Paragraph")
                {
                    XmlElement div = document.CreateElement("div");
                    string style = ToStyle(CssOf(paragraph, scale));
                    if (style.Length > 0)
                    {
                        div.SetAttribute("style", style);
                    }
                    // Inheritance starts empty, so paragraph formatting sits on the div and the
                    // spans carry only inline formatting.
                    WriteInlines(div, paragraph, new List<KeyValuePair<string, string>>(), scale);
                    text.AppendChild(div);
                }
            }

            // The script goes after the text div, and HtmlWriter writes its text unescaped.
            if (!string.IsNullOrEmpty(item.RetainScript))
            {
                XmlElement script = document.CreateElement("script");
                script.AppendChild(document.CreateTextNode(item.RetainScript));
                textBox.AppendChild(script);
            }
        }

        /// <summary>
        /// Inlines become flat spans (nested spans would not read back): a Run's span carries its
        /// own formatting over that of the inlines around it; LineBreak becomes br.
        /// </summary>
        private static void WriteInlines(XmlElement div, XmlElement parent, List<KeyValuePair<string, string>> inherited, double scale)
        {
            XmlDocument document = div.OwnerDocument;
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Loose text gets only the formatting of the enclosing elements, such as a Bold
                // around it, and never that of a sibling Run.
                if (node is XmlText || node is XmlWhitespace || node is XmlSignificantWhitespace)
                {
                    XmlElement span = document.CreateElement("span");
                    SetStyle(span, inherited);
                    span.AppendChild(document.CreateTextNode(node.Value));
                    div.AppendChild(span);
                    continue;
                }
                // Comments, CDATA sections and processing instructions produce nothing.
                if (!(node is XmlElement element))
                {
                    continue;
                }
                // The element's own declarations replace inherited ones of the same name.
                var style = Merge(inherited, CssOf(element, scale));
                switch (element.LocalName)
                {
                    case "Run":
                        XmlElement span = document.CreateElement("span");
                        SetStyle(span, style);
                        // InnerText flattens any markup nested in the Run. An empty Run still
                        // gives an empty span that keeps its style.
                        if (element.InnerText.Length > 0)
                        {
                            span.AppendChild(document.CreateTextNode(element.InnerText));
                        }
                        div.AppendChild(span);
                        break;
                    case "LineBreak":
                        div.AppendChild(document.CreateElement("br"));
                        break;
                    case "Bold":
                        // font-weight:bold is merged last, so it wins over a FontWeight on the
                        // Bold element itself: Bold with FontWeight="Light" still gives bold.
                        WriteInlines(div, element, Merge(style, new[] { Pair("font-weight", "bold") }), scale);
                        break;
                    case "Italic":
                        WriteInlines(div, element, Merge(style, new[] { Pair("font-style", "italic") }), scale);
                        break;
                    case "Underline":
                        WriteInlines(div, element, Merge(style, new[] { Pair("text-decoration", "underline") }), scale);
                        break;
                    // Any other element gets no span of its own; its merged formatting passes to
                    // its children.
                    default:
                        WriteInlines(div, element, style, scale);
                        break;
                }
            }
        }

        /// <summary>
        /// The CSS declarations for the XAML formatting attributes of one element.
        /// </summary>
        private static List<KeyValuePair<string, string>> CssOf(XmlElement element, double scale)
        {
            var css = new List<KeyValuePair<string, string>>();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                string value = attribute.Value;
                double number;
                // Names are matched case-sensitively, prefix included, and unknown attributes are
                // ignored. Declarations follow the attribute order.
                switch (attribute.Name)
                {
                    case "FontFamily":
                        // "Segoe UI, Arial" gives "'Segoe UI', Arial"; empty names between commas
                        // are dropped.
                        css.Add(Pair("font-family", string.Join(", ", value.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0)
                            .Select(f => f.Contains(" ") ? "'" + f + "'" : f))));
                        break;
                    case "FontSize":
                        // A size that does not parse is skipped; 12 at scale 1.5 gives "18px".
                        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        {
                            css.Add(Pair("font-size", Px(number * scale)));
                        }
                        break;
                    case "FontWeight":
                        css.Add(Pair("font-weight", CssWeight(value)));
                        break;
                    case "FontStyle":
                        // "Italic" gives "italic".
                        css.Add(Pair("font-style", value.ToLowerInvariant()));
                        break;
                    case "Foreground":
                        AddColor(css, "color", value);
                        break;
                    case "Background":
                        AddColor(css, "background-color", value);
                        break;
                    case "TextAlignment":
                        // "Center" gives "center".
                        css.Add(Pair("text-align", value.ToLowerInvariant()));
                        break;
                    case "TextDecorations":
                        // The first match wins and Contains is case-sensitive, so "Underline,
                        // Strikethrough" gives only underline.
                        string decoration = value.Contains("Underline") ? "underline" : value.Contains("Strikethrough") ? "line-through"
                            : value.Contains("OverLine") ? "overline" : null;
                        if (decoration != null)
                        {
                            css.Add(Pair("text-decoration", decoration));
                        }
                        break;
                }
            }
            return css;
        }

        /// <summary>
        /// The match is case-sensitive; "Normal", "Regular", numeric strings and unknown names all
        /// give normal.
        /// </summary>
        private static string CssWeight(string weight)
        {
            switch (weight)
            {
                case "Thin": return "100";
                case "ExtraLight": case "UltraLight": return "200";
                case "Light": return "300";
                case "Medium": return "500";
                case "SemiBold": case "DemiBold": return "600";
                case "Bold": return "bold";
                case "ExtraBold": case "UltraBold": return "800";
                case "Black": case "Heavy": case "ExtraBlack": case "UltraBlack": return "900";
                default: return "normal";
            }
        }

        /// <summary>
        /// #AARRGGBB becomes #RRGGBB when opaque, rgba(...) otherwise; a colour name is written as
        /// it is. Anything else (brush markup) is left out.
        /// </summary>
        private static void AddColor(List<KeyValuePair<string, string>> css, string name, string value)
        {
            // "#80FF0000" gives a=128 and "rgba(255,0,0,0.502)", while "#FFFF0000" gives
            // "#FF0000". Convert with base 16 throws FormatException on a non-hex pair.
            if (value.StartsWith("#") && value.Length == 9)
            {
                int a = Convert.ToInt32(value.Substring(1, 2), 16);
                int r = Convert.ToInt32(value.Substring(3, 2), 16);
                int g = Convert.ToInt32(value.Substring(5, 2), 16);
                int b = Convert.ToInt32(value.Substring(7, 2), 16);
                css.Add(Pair(name, a == 255 ? "#" + value.Substring(3) : string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", r, g, b, Math.Round(a / 255.0, 3))));
            }
            else if (value.StartsWith("#") && value.Length == 7)
            {
                css.Add(Pair(name, value));
            }
            else if (value.Length > 0 && value.All(char.IsLetter))
            {
                css.Add(Pair(name, value.ToLowerInvariant()));
            }
        }

        /// <summary>
        /// Declarations of the existing style whose names are not in updates keep their place; the
        /// updates follow in their order.
        /// </summary>
        private static string MergeStyle(string existing, IEnumerable<KeyValuePair<string, string>> updates)
        {
            var declarations = new List<KeyValuePair<string, string>>();
            foreach (string declaration in existing.Split(';'))
            {
                // A declaration splits at its first colon, so "background:url(a:b)" keeps
                // "url(a:b)". Parts with no colon, or with nothing before it, are dropped.
                int colon = declaration.IndexOf(':');
                if (colon > 0)
                {
                    declarations.Add(Pair(declaration.Substring(0, colon).Trim(), declaration.Substring(colon + 1).Trim()));
                }
            }
            // Names are compared case-insensitively, so "WIDTH:5px" is replaced by the width
            // update.
            return ToStyle(Merge(declarations, updates));
        }

        private static List<KeyValuePair<string, string>> Merge(IEnumerable<KeyValuePair<string, string>> first, IEnumerable<KeyValuePair<string, string>> second)
        {
            // Every entry of second is kept, duplicates included; entries of first are dropped
            // when any entry of second has their name.
            var names = new HashSet<string>(second.Select(p => p.Key.ToLowerInvariant()));
            var result = first.Where(p => !names.Contains(p.Key.ToLowerInvariant())).ToList();
            result.AddRange(second);
            return result;
        }

        private static void SetStyle(XmlElement element, List<KeyValuePair<string, string>> style)
        {
            if (style.Count > 0)
            {
                element.SetAttribute("style", ToStyle(style));
            }
        }

        private static string ToStyle(IEnumerable<KeyValuePair<string, string>> declarations)
        {
            // Each declaration ends in ';' with no spaces, and an empty list gives "", which
            // callers test for.
            return string.Concat(declarations.Select(p => p.Key + ":" + p.Value + ";"));
        }

        /// <summary>
        /// Multiplies every pixel length in a style, for example "left:3px" at 2 gives "left:6px".
        /// The left and top read back from a caption come without their unit ("left:3; "); they
        /// are pixels and get it back.
        /// </summary>
        private static string ScalePixels(string style, double scale)
        {
            // Unitless left and top values get "px": "left:3; top:-2.5" gives "left:3px;
            // top:-2.5px". The lookahead leaves "left:3%" and "left:3px" alone. \b also matches
            // after a hyphen, so "margin-left:3" gets px as well.
            style = Regex.Replace(style, @"\b(left|top)(\s*:\s*-?\d+(?:\.\d+)?)(?![\d.%a-zA-Z])", "$1$2px");
            // At scale 1, only the units are added.
            if (scale == 1)
            {
                return style;
            }
            // Every number directly before "px" is multiplied, with its sign kept: "width:10.5px"
            // at 2 gives "width:21px".
            return Regex.Replace(style, @"(-?\d+(?:\.\d+)?)px", m => Px(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * scale));
        }

        private static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private static string Px(double value)
        {
            return Number(value) + "px";
        }

        private static string Number(double value)
        {
            // Rounded to four decimals in invariant culture: 1/3 gives "0.3333", and 2.0 gives
            // "2".
            return Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);
        }

        private static bool IsFinite(double value)
        {
            // Lets FillTextBox skip a text scale that CSS could not express.
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
