/*
 * Measures and formats FlowDocument content for sizing text. A private iterator walks the document
 * and reports each Run, Paragraph and LineBreak at its closing tag, so a paragraph always comes
 * after its own runs. GetFormattedTextWidth relies on that order to find the widest line.
 * GetFormattedText relies on it to map each run onto a character range of the document's plain
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;

namespace WelteTra.Components.FontPropertyEdit
{
    public static class FlowDocumentExtensions
    {

        /// <summary>
        /// Steps from symbol to symbol and yields an element only where the next symbol is its end
        /// tag, because at that point the pointer's Parent is that element. Spans, Sections and
        /// other elements are passed over, but Runs inside them are still yielded.
        /// </summary>
        private static IEnumerable<TextElement> GetRunsAndParagraphs(this FlowDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            TextPointer position = doc.ContentStart;
            // GetNextContextPosition returns null once past ContentEnd, which ends the walk
            // together with the comparison.
            while (position != null && position.CompareTo(doc.ContentEnd) <= 0)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    var run = position.Parent as Run;
                    if (run != null)
                    {
                        yield return run;
                    }
                    else
                    {
                        var paragraph = position.Parent as Paragraph;
                        if (paragraph != null)
                        {
                            yield return paragraph;
                        }
                        else
                        {
                            var lineBreak = position.Parent as LineBreak;
                            if (lineBreak != null)
                            {
                                yield return lineBreak;
                            }
                        }
                    }
                }

                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }
        /// <summary>
        /// Sums each run's characters measured one at a time; every Paragraph or LineBreak end
        /// closes a line. Example: runs "a" (7) and "b" (8) then a paragraph end, then "c" (6) and
        /// its end, gives 15. A document with no paragraph or line break gives 0.
        /// </summary>
        public static double GetFormattedTextWidth(this FlowDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            // widths holds one entry per closed line, and width is the running total for the line
            // still open.
            var widths = new List<double>();
            double width = 0;

            foreach (var element in doc.GetRunsAndParagraphs())
            {
                var run = element as Run;

                if (run != null)
                {
                    var typeface = new Typeface(run.FontFamily, run.FontStyle, run.FontWeight, run.FontStretch);
                    // Each character is measured as its own FormattedText and the widths are
                    // summed. Trailing whitespace is included, so spaces at the end of a line
                    // still widen it.
                    for(int i=0;i<run.Text.Length;i++)
                    {
                        var formattedText = new FormattedText(
                            run.Text[i].ToString(),
                            System.Globalization.CultureInfo.InvariantCulture,
                            run.FlowDirection,
                            typeface,
                            run.FontSize,
                            run.Foreground);

                        width += formattedText.WidthIncludingTrailingWhitespace;
                    }
                }
                else
                {
                    // A Paragraph or LineBreak end closes the current line, keeping its width and
                    // restarting the count, so a run after the last such end is not counted.
                    widths.Add(width);
                    width = 0;
                }
            }
            // DefaultIfEmpty supplies 0 when no line was closed, so Max does not throw on an empty
            // list.
            return widths.DefaultIfEmpty().Max();
        }
        /// <summary>
        /// Returns one FormattedText for the whole document, with each run's font, size, brush and
        /// decorations set on its own character range; text outside runs keeps the document-level
        /// font.
        /// </summary>
        public static FormattedText GetFormattedText(this FlowDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            string text = new TextRange(doc.ContentStart, doc.ContentEnd).Text;

            var typeface = new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch);
            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.InvariantCulture,
                doc.FlowDirection,
                typeface,
                doc.FontSize,
                doc.Foreground);

            // pos is the next run's start index in text, and each Paragraph or LineBreak end adds
            // Environment.NewLine.Length. The ranges line up only while each such end stands for
            // one NewLine in TextRange.Text. Example: runs "ab" and "c" in two paragraphs give
            // "ab\r\nc\r\n", so "ab" takes indices 0 and 1, the paragraph end moves pos to 4, and
            // "c" takes index 4.
            int pos = 0;
            foreach (var element in doc.GetRunsAndParagraphs())
            {
                var run = element as Run;

                if (run != null)
                {
                    int runLength = run.Text.Length;

                    formattedText.SetFontFamily(run.FontFamily, pos, runLength);
                    formattedText.SetFontSize(run.FontSize, pos, runLength);
                    formattedText.SetFontStretch(run.FontStretch, pos, runLength);
                    formattedText.SetFontStyle(run.FontStyle, pos, runLength);
                    formattedText.SetFontWeight(run.FontWeight, pos, runLength);
                    formattedText.SetForegroundBrush(run.Foreground, pos, runLength);
                    formattedText.SetTextDecorations(run.TextDecorations, pos, runLength);

                    pos += runLength;
                }
                else
                {
                    pos += Environment.NewLine.Length;
                }
            }
            return formattedText;
        }
    }
}
