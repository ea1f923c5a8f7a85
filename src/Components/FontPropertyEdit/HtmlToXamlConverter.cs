/*
 * Turns an HTML string into one FontCanvasItem per div whose class is exactly 'textBox', each
 * loaded with a generated XAML Section. For each box, GeneratXaml reads the outer div's inline
 * style for size, position and rotation. It then reads the first child div whose class contains
 * 'text' for scale, line height, font size, font family and the initial left/top style. AddBlock
 * walks that child's content recursively, turning div into Paragraph, span into Run and text into
 * cleaned text nodes. GetElementProperties parses inline styles into a Hashtable through
 * HtmlCssParser, and ApplyLocalProperties copies part of that table onto XAML attributes.
 */
using WelteTra.Primitives.Controls;
using WelteTra.Primitives.MarkupConverter;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System;

namespace WelteTra.Components.FontPropertyEdit
{
    /// <summary>
    /// html文件转成xml
    /// </summary>
    public class HtmlToXamlConverter : IHtmlToXamlConverter
    {
        /// <summary>
        /// Every generated element is created in the WPF presentation namespace, so Section,
        /// Paragraph and Run resolve as flow-document elements when the string is parsed as XAML.
        /// </summary>
        private readonly string _xamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public IEnumerable<CanvasItem> ConverterTo(string htmlStr)
        {
            List<FontCanvasItem> canvasItems = new List<FontCanvasItem>();
            // The XPath compares the whole class attribute, so a div with class "textBox active"
            // is not picked up.
            var divNodes = HtmlParser.ParseHtml(htmlStr, false).SelectNodes("//div[@class='textBox']");
            foreach (XmlElement item in divNodes)
            {
                FontCanvasItem fontCanvasItem = new FontCanvasItem();
                canvasItems.Add(fontCanvasItem);
                string xamlStr = this.GeneratXaml(item, fontCanvasItem);
                // GeneratXaml also sets location, fonts, scale and initial style on the item
                // directly, so it has to run before LoadXaml receives the string.
                fontCanvasItem.LoadXaml(xamlStr);
            }
            return canvasItems;
        }
        /// <summary>
        ///  GeneratXaml 
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="fontCanvasItem"></param>
        /// <returns></returns>
        private string GeneratXaml(XmlElement xmlElement, FontCanvasItem fontCanvasItem)
        {
            var xamlDoccument = new XmlDocument();
            XmlElement xamlSection = xamlDoccument.CreateElement(null, "Section", _xamlNamespace);
            // xml:space="preserve" keeps the spaces in the generated text nodes when the XAML is
            // parsed.
            xamlSection.SetAttribute("xml:space", "preserve");
            xamlSection.SetAttribute("Typography.Kerning", "False");
            xamlSection.SetAttribute("Typography.NumeralAlignment", "Tabular");
            Hashtable localProperties;
            // The first pass reads the outer textBox div's style.
            this.GetElementProperties(xmlElement, out localProperties);
            fontCanvasItem.SetHtmlID(xmlElement.GetAttribute("id"));

            // All five keys must be present: a missing one makes the Hashtable lookup return null,
            // and ToString then throws. top and left may carry a trailing '%', which is trimmed,
            // so "12.5%" becomes 12.5. Invariant culture makes '.' the decimal separator on every
            // system locale.
            fontCanvasItem.Setlocation(
                double.Parse(localProperties["width"].ToString(), System.Globalization.CultureInfo.InvariantCulture),
                double.Parse(localProperties["height"].ToString(), System.Globalization.CultureInfo.InvariantCulture),
                double.Parse(localProperties["top"].ToString().TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture),
                double.Parse(localProperties["left"].ToString().TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture),
                double.Parse(localProperties["rotate"].ToString(), System.Globalization.CultureInfo.InvariantCulture));
            // Only child elements are searched, so the outer box itself is not matched. This text
            // div must exist, because the next call reads its attributes.
            XmlElement textRangeElement = (XmlElement)xmlElement.SelectSingleNode("div[contains(@class,'text')]");
            // The table is replaced with the text div's own style, and the outer box's values are
            // not used after this point.
            this.GetElementProperties(textRangeElement, out localProperties);


            // Without a scale key, the item still gets SetTextScale with an empty string.
            string scale = string.Empty;
            if (localProperties.ContainsKey("scale"))
            {
                scale = localProperties["scale"].ToString();
            }
            if (localProperties.ContainsKey("line-height"))
            {
                fontCanvasItem.FontLineSpacing = double.Parse(localProperties["line-height"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }
            if (localProperties.ContainsKey("font-size"))
            {
                // "px" is removed before parsing, so "24px" becomes 24.
                fontCanvasItem.SetRichtextBoxFontSize(double.Parse(localProperties["font-size"].ToString().Replace("px", ""), System.Globalization.CultureInfo.InvariantCulture));
            }
            if (localProperties.ContainsKey("font-family"))
            {
                fontCanvasItem.SetRichtextBoxfontFamily(localProperties["font-family"].ToString());
            }
            fontCanvasItem.SetTextScale(scale);
            // isInitialStyle collects left and top into the returned style string, while font and
            // colour attributes are set on the Section itself.
            var style = this.ApplyLocalProperties(xamlSection, localProperties, true);
            fontCanvasItem.SetInitialStyle(style);
            this.AddBlock(xamlSection, textRangeElement);

            // The Section is attached as the document root only after its children are built, and
            // OuterXml serializes the whole tree.
            xamlDoccument.AppendChild(xamlSection);
            return xamlDoccument.OuterXml;
        }

        private void AddBlock(XmlElement parentxmlElement, XmlNode xmlElement)
        {
            // Scratch table; it is replaced by the out parameter for each converted child.
            Hashtable localProperties = new Hashtable();
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                // Process textual content
                if (childNode is XmlText)
                {
                    // Text nodes become text content of the current parent once AddTextRun has
                    // cleaned them.
                    this.AddTextRun(parentxmlElement, childNode.Value);
                }
                else if (childNode is XmlElement)
                {
                    XmlElement xamlChildNode = null;
                    // Only div and span are converted. Any other element, with everything inside
                    // it, is dropped because xamlChildNode stays null.
                    switch (childNode.Name)
                    {
                        case "div":
                            xamlChildNode = parentxmlElement.OwnerDocument.CreateElement(null, "Paragraph", _xamlNamespace);
                            break;
                        case "span":
                            xamlChildNode = parentxmlElement.OwnerDocument.CreateElement(null, "Run", _xamlNamespace);
                            break;
                    }

                    if (xamlChildNode != null)
                    {

                        if (xamlChildNode.LocalName == "Paragraph")
                        {
                            // Every Paragraph made from a div gets KeepWithNext="True".
                            xamlChildNode.SetAttribute("KeepWithNext", "True");
                        }
                        this.GetElementProperties((XmlElement)childNode, out localProperties);
                        this.ApplyLocalProperties(xamlChildNode, localProperties);
                        if (childNode.Name == "span")
                        {
                            // A span that is empty or whitespace-only becomes a Run holding
                            // exactly one space instead of its own content.
                            if (!childNode.HasChildNodes || string.IsNullOrWhiteSpace(childNode.InnerText))
                            {
                                AddTextRun(xamlChildNode, " ");
                            }
                            else
                            {
                                this.AddBlock(xamlChildNode, childNode);
                            }
                        }
                        else
                        {
                            // Nested content is converted into the new element before that element
                            // is attached.
                            this.AddBlock(xamlChildNode, childNode);
                        }
                        // Appended after its subtree is filled, so document order follows the HTML
                        // child order.
                        parentxmlElement.AppendChild(xamlChildNode);

                    }

                }


            }
        }

        private void AddTextRun(XmlElement xamlElement, string textData)
        {

            // Remove unpardonable symbols from textData - code>
            for (int i = 0; i < textData.Length; i++)
            {
                // Removes every control character, including line breaks and tabs. The i--
                // re-examines the same index after the shift, so "a\r\nb" becomes "ab".
                if (Char.IsControl(textData[i]))
                {
                    textData = textData.Remove(i--, 1);
                }
            }

            // Non-breaking spaces become ordinary spaces.
            textData = textData.Replace('\xA0', ' ');
            // Add content that has non-zero length
            if (textData.Length > 0)
            {
                // Text that the cleanup has emptied adds no node.
                xamlElement.AppendChild(xamlElement.OwnerDocument.CreateTextNode(textData));
            }
        }
        /// <summary>
        /// get htmlElement css properties 
        /// </summary>
        /// <param name="htmlElement"></param>
        /// <param name="localProperties"></param>
        /// <returns></returns>
        private Hashtable GetElementProperties(XmlElement htmlElement, out Hashtable localProperties)
        {
            // Start with copying context property values for output here
            localProperties = new Hashtable();
            // Separate style attribute on inline, 
            string styleAttr = GetAttribute(htmlElement, "style");
            // Without a style attribute, the table stays empty.
            if (styleAttr != null)
            {
                foreach (string styleValue in styleAttr.Split(';'))
                {
                    // Declarations whose value contains another ':' split into more than two parts
                    // and are skipped, as are empty or malformed pieces.
                    string[] styleValueParts = styleValue.Split(':');
                    if (styleValueParts.Length == 2)
                    {
                        // Names are trimmed and lower-cased, and values are trimmed and unquoted.
                        // Names not listed below are ignored.
                        string stlyleName = styleValueParts[0].Trim().ToLower();
                        string stlyleValue = HtmlCssParser.UnQuote(styleValueParts[1].Trim());
                        // Reset for each declaration, so every parser starts at the beginning of
                        // its own value.
                        int atIndex = 0;
                        switch (stlyleName)
                        {
                            case "font":
                                HtmlCssParser.ParseCssFont(stlyleValue, localProperties);
                                // 'continue' moves on to the next declaration of the foreach.
                                continue;
                            case "font-family":
                                HtmlCssParser.ParseCssFontFamily(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "font-size":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, "font-size", true);
                                continue;
                            case "font-style":
                                HtmlCssParser.ParseCssFontStyle(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "font-weight":
                                HtmlCssParser.ParseCssFontWeight(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "font-variant":
                                HtmlCssParser.ParseCssFontVariant(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "line-height":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, "line-height", true);
                                continue;
                            case "color":
                                HtmlCssParser.ParseCssColor(stlyleValue, ref atIndex, localProperties, "color");
                                continue;
                            case "text-decoration":
                                HtmlCssParser.ParseCssTextDecoration(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "text-transform":
                                HtmlCssParser.ParseCssTextTransform(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "background-color":
                                HtmlCssParser.ParseCssColor(stlyleValue, ref atIndex, localProperties, "background-color");
                                continue;
                            case "background":
                                HtmlCssParser.ParseCssBackground(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "text-align":
                                HtmlCssParser.ParseCssTextAlign(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "vertical-align":
                                HtmlCssParser.ParseCssVerticalAlign(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "text-indent":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, "text-indent", false);
                                continue;
                            case "width":
                            case "height":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                            case "margin":
                                HtmlCssParser.ParseCssRectangleProperty(stlyleValue, ref atIndex, localProperties, stlyleName);
                                continue;
                            case "margin-top":
                            case "margin-right":
                            case "margin-bottom":
                            case "margin-left":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                            case "padding":
                                HtmlCssParser.ParseCssRectangleProperty(stlyleValue, ref atIndex, localProperties, stlyleName);
                                continue;
                            case "padding-top":
                            case "padding-right":
                            case "padding-bottom":
                            case "padding-left":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                            case "border":
                                HtmlCssParser.ParseCssBorder(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "border-style":
                            case "border-width":
                            case "border-color":
                                HtmlCssParser.ParseCssRectangleProperty(stlyleValue, ref atIndex, localProperties, stlyleName);
                                continue;
                            case "float":
                                HtmlCssParser.ParseCssFloat(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "clear":
                                HtmlCssParser.ParseCssClear(stlyleValue, ref atIndex, localProperties);
                                continue;
                            case "-webkit-transform":
                            case "transform":
                                // Both the prefixed and the plain transform go to the same parser,
                                // with the declaration name passed as key.
                                HtmlCssParser.ParseWebkittransform(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                            case "top":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                            case "left":
                                HtmlCssParser.ParseCssSize(stlyleValue, ref atIndex, localProperties, stlyleName, true);
                                continue;
                        }
                    }
                }
            }

            // The returned table is the same instance that was assigned to the out parameter.
            return localProperties;
        }

        private string ApplyLocalProperties(XmlElement xamlElement, Hashtable localProperties, bool isInitialStyle = false)
        {
            // Hashtable order is unspecified, so the order of left and top in the returned string
            // may vary.
            IDictionaryEnumerator propertyEnumerator = localProperties.GetEnumerator();
            string style = string.Empty;
            while (propertyEnumerator.MoveNext())
            {
                // Keys not listed, such as width, height or line-height, set nothing.
                switch ((string)propertyEnumerator.Key)
                {
                    case "font-family":
                        xamlElement.SetAttribute("FontFamily", (string)propertyEnumerator.Value);
                        break;
                    case "font-style":
                        xamlElement.SetAttribute("FontStyle", (string)propertyEnumerator.Value);
                        break;
                    case "font-weight":
                        xamlElement.SetAttribute("FontWeight", (string)propertyEnumerator.Value);
                        break;
                    case "font-size":
                        xamlElement.SetAttribute("FontSize", (string)propertyEnumerator.Value);
                        break;
                    case "color":
                        // Colours go through SetPropertyValue, so only values that the Brush
                        // converter accepts become attributes.
                        this.SetPropertyValue(xamlElement, TextElement.ForegroundProperty, (string)propertyEnumerator.Value);
                        break;
                    case "background-color":
                        this.SetPropertyValue(xamlElement, TextElement.BackgroundProperty, (string)propertyEnumerator.Value);
                        break;
                    case "text-align":
                        xamlElement.SetAttribute("TextAlignment", (string)propertyEnumerator.Value);
                        break;
                    case "left":
                        // left and top are only gathered for the initial style and are dropped for
                        // Paragraph and Run. Example: left "10%" and top "5%" give "left:10%;
                        // top:5%; ", or the reverse order.
                        if (!isInitialStyle)
                        {
                            break;
                        }
                        style += string.Format("left:{0}; ", propertyEnumerator.Value);
                        break;
                    case "top":
                        if (isInitialStyle)
                        {
                            style += string.Format("top:{0}; ", propertyEnumerator.Value);
                        }
                        break;
                    // Margin keys are ignored, the same as unlisted keys.
                    case "margin-top":
                        break;
                    case "margin-right":
                        break;
                    case "margin-bottom":
                        break;
                    case "margin-left":
                        break;
                }
            }
            return style;
        }

        /// <summary>
        /// Case-insensitive lookup that returns the first matching attribute's value, or null if
        /// there is none.
        /// </summary>
        public static string GetAttribute(XmlElement element, string attributeName)
        {
            // Assume that attribute names are always lower case
            attributeName = attributeName.ToLower();

            // This is a bit dirty, but allows for attribute names in mixed case
            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name.ToLower() == attributeName)
                {
                    return element.Attributes[i].Value;
                }
            }

            return null;
        }

        private void SetPropertyValue(XmlElement xamlElement, DependencyProperty property, string stringValue)
        {
            // Need to check that the string value is convertible to the property type
            var typeConverter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
            try
            {
                // ConvertFromInvariantString throws for text the property type's converter cannot
                // parse. That exception is swallowed and no attribute is written.
                var convertedValue = typeConverter.ConvertFromInvariantString(stringValue);
                if (convertedValue != null)
                {
                    // The original string, not the converted value, is written under the
                    // property's name, such as Foreground or Background.
                    xamlElement.SetAttribute(property.Name, stringValue);
                }
            }
            catch (Exception)
            {

            }

        }
    }
}
