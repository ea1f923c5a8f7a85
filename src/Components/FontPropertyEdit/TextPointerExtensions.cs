/*
 * Turns a line index and character count into a TextPointer, counting each top-level Paragraph as
 * one line. FontCanvasItem uses it to place edits and selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace WelteTra.Components.FontPropertyEdit
{
    public static class TextPointerExtensions
    {
        public static TextPointer GetTextPointerAtChartOffset(this FlowDocument flowDocument, int lineIndex, int chartOffset)
        {
            if (flowDocument == null || chartOffset < 0 || lineIndex<0)
            {
                return null;
            }
            int remaining = chartOffset;
            List<Paragraph> paragraphs = flowDocument.Blocks.OfType<Paragraph>().ToList();
            if (paragraphs != null && paragraphs.Count > 0)
            {
                if (lineIndex > paragraphs.Count - 1)
                {
                    throw new ArgumentOutOfRangeException("lineIndex");
                }
                TextPointer pointer = paragraphs[lineIndex].ContentStart;
                // Every symbol is stepped over, but only text symbols use up the count, so Run
                // tags are skipped; offset 2 in "abc" stops before "c". The walk does not stop at
                // the paragraph end, and running past ContentEnd gives null.
                while (remaining > 0 && pointer != null)
                {
                    if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                    {
                        remaining--;
                    }
                    pointer = pointer.GetPositionAtOffset(1, LogicalDirection.Forward);
                }
                return pointer;
            }
            else
            {
                return flowDocument.ContentStart;
            }
        }
    }
}
