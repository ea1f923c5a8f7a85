/*
 * Passes loose caption HTML to HtmlParser and checks the XML it builds with XPath, then checks
 * what HtmlWriter writes back. Passes CSS values to HtmlCssParser and checks the strings it stores
 * in a Hashtable keyed by property name. Each CSS parse takes its start index by ref and moves it,
 * so the tests reset it to 0 before each new value.
 */
using System.Collections;
using System.Xml;
using WelteTra.Primitives.MarkupConverter;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// The caption HTML reader and CSS value parsers that the caption editor's load and save rely on.
    /// </summary>
    public class PrimitivesMarkupTests
    {
        [Fact]
        public void ParseHtml_ReadsLooseHtmlAndWritesItBack()
        {
            // The input mixes upper-case tags, unquoted and single-quoted attributes, a comment,
            // entities, a br with no end tag, script text containing < and a tag, and p elements
            // that are never closed.
            string html = "<!DOCTYPE html><HTML><body><!-- note --><div class=textBox id='t1' style=\"width:400px\">"
                + "<div class=\"text\"><div><span>a &amp; b&nbsp;c</span><br></div></div></div>"
                + "<script>if (1 < 2) { x = '<div>'; }</script><p>one<p>two</body>";

            // The flag controls comments. With false, none appear in the tree. The parse with
            // true, written back below, keeps them.
            XmlElement root = HtmlParser.ParseHtml(html, false);

            XmlNodeList boxes = root.SelectNodes("//div[@class='textBox']");
            Assert.Equal(1, boxes.Count);
            XmlElement box = (XmlElement)boxes[0];
            Assert.Equal("t1", box.GetAttribute("id"));
            // &amp; becomes & and &nbsp; becomes U+00A0 in the text.
            Assert.Equal("a & b\u00A0c", box.SelectSingleNode("div[contains(@class,'text')]/div/span").InnerText);
            Assert.Equal(0, root.SelectNodes("//comment()").Count);
            // Script content stays literal text, so the < and the <div> inside it do not start
            // elements.
            Assert.Equal("if (1 < 2) { x = '<div>'; }", root.SelectSingleNode("//script").InnerText);
            // Each unclosed p ends where the next one starts, giving two sibling paragraphs under
            // body.
            Assert.Equal(2, root.SelectNodes("//body/p").Count);

            string written = HtmlWriter.Write(HtmlParser.ParseHtml(html, true));
            Assert.Contains("<!-- note -->", written);
            // The writer restores the entities and writes br without a closing tag.
            Assert.Contains("<span>a &amp; b&nbsp;c</span><br></div>", written);
            Assert.Contains("<script>if (1 < 2) { x = '<div>'; }</script>", written);
        }

        [Fact]
        public void CssSizesAndColours_AreStoredAsXamlValues()
        {
            var props = new Hashtable();
            int i = 0;
            HtmlCssParser.ParseCssSize("400px", ref i, props, "width", true);
            i = 0;
            HtmlCssParser.ParseCssSize("20.5%", ref i, props, "top", true);
            i = 0;
            HtmlCssParser.ParseCssSize("12pt", ref i, props, "text-indent", false);
            i = 0;
            HtmlCssParser.ParseCssSize("-3px", ref i, props, "height", true);
            i = 0;
            HtmlCssParser.ParseCssColor("rgba(255, 0, 0, 0.5)", ref i, props, "color");
            i = 0;
            HtmlCssParser.ParseCssColor("#abc", ref i, props, "background-color");
            // The font shorthand fills style, weight, size, line height and family, and the quotes
            // around family names are removed.
            HtmlCssParser.ParseCssFont("italic bold 24px/1.5 'Comic Sans MS', Arial", props);

            // px values lose their unit, while a percentage keeps its sign.
            Assert.Equal("400", props["width"]);
            Assert.Equal("20.5%", props["top"]);
            // 12pt becomes 16, the pixel size at 96 per inch: 12 × 96 / 72.
            Assert.Equal("16", props["text-indent"]);
            Assert.Equal("24", props["font-size"]);
            // The negative height is rejected and nothing is stored for it.
            Assert.False(props.ContainsKey("height"));
            // Alpha 0.5 becomes 80 in hex, written first in ARGB order. #abc has each digit
            // doubled.
            Assert.Equal("#80FF0000", props["color"]);
            Assert.Equal("#AABBCC", props["background-color"]);
            Assert.Equal("Italic", props["font-style"]);
            Assert.Equal("Bold", props["font-weight"]);
            Assert.Equal("1.5", props["line-height"]);
            Assert.Equal("Comic Sans MS, Arial", props["font-family"]);
        }

        [Fact]
        public void Transform_GivesRotateInDegreesAndScaleAsXY()
        {
            var props = new Hashtable();
            int i = 0;
            // The translate is ignored, 0.25turn becomes 90 degrees, and a single scale(2) applies
            // to both axes as "2,2".
            HtmlCssParser.ParseWebkittransform("translate(3px,4px) rotate(0.25turn) scale(2)", ref i, props, "transform", true);
            Assert.Equal("90", props["rotate"]);
            Assert.Equal("2,2", props["scale"]);

            props.Clear();
            i = 0;
            HtmlCssParser.ParseWebkittransform("scaleY(1.5)", ref i, props, "-webkit-transform", true);
            // scaleY alone leaves x at 1, and a rotate of 0 is still stored.
            Assert.Equal("0", props["rotate"]);
            Assert.Equal("1,1.5", props["scale"]);

            props.Clear();
            i = 0;
            HtmlCssParser.ParseWebkittransform("none", ref i, props, "transform", true);
            // none stores no rotate at all.
            Assert.False(props.ContainsKey("rotate"));
        }
    }
}
