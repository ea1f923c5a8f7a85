/*
 * Edits one text block on a DiagramCanvas through a CaretRichTextBox and keeps its html-side
 * geometry in step. Typing while focused, line-and-column edits and size-changing format changes
 * end in AutoSize. AutoSize resizes the box to its widest line and its last bottom edge, then
 * copies the item size into the html width and height. Position is kept as a percentage of the
 * canvas: OnMoveCompleted derives it, and UpdateLayoutLocation turns it back into canvas
 * coordinates, scaling against an 800 by 450 base. GetXaml and LoadXaml move the content in and
 * out as XAML text.
 */
using MovieMaker.Common.Log4Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Text;
using MovieMaker.Common.Base;
using WelteTra.Primitives.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace WelteTra.Components.FontPropertyEdit
{
    public class FontCanvasItem : CanvasItem
    {
        /// <summary>
        /// Raised when the selection moves while the box has focus, and also by ClearText.
        /// </summary>
        public event EventHandler SelectionTextChanged;
        private CaretRichTextBox richTextBox;
        /// <summary>
        /// Size in pixels and position as a percentage of the canvas, as exchanged with the html
        /// side. Setlocation sets them, and OnMoveCompleted and OnSizeCompleted refresh them.
        /// </summary>
        private double htmlWidht;
        private double htmlHeight;
        private double htmlTopPercent;
        private double htmlLeftPercent;
        private string htmlID;
        private string initialStyle;
        private string retainScript;

        public string InitialStyle { get { return initialStyle; } }
        public double HtmlWidht { get { return htmlWidht; } }
        public double HtmlHeight { get { return htmlHeight; } }
        public double HtmlTopPercent { get { return htmlTopPercent; } }
        public double HtmlLeftPercent { get { return htmlLeftPercent; } }
        public string HtmlID { get { return htmlID; } }
        public string RetainScript { get { return retainScript; } }
        public TextSelection TextSelection { get { return richTextBox.Selection; } }
        /// <summary>
        /// Whole-document plain text minus one trailing NewLine, which the document text ends with
        /// after its last paragraph. Example: "ab\r\n" gives "ab"; only one NewLine is removed.
        /// </summary>
        public string TextContent
        {
            get
            {
                string s = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text;
                if (s.EndsWith(Environment.NewLine))
                    s = s.Remove(s.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                return s;
            }
        }
        public double FontLineSpacing { get { return fontLineSpacing; } set { fontLineSpacing = value; } }

        private double basicsWidth = 800.0;//div_divLayerVideoEditor宽度
        private double basicsHeight = 450.0;//div_divLayerVideoEditor高度
        /// <summary>
        /// Line-spacing multiple applied by SetLineHeight; a value of 1.0 adds no paragraph
        /// padding.
        /// </summary>
        private double fontLineSpacing = 1.0;
        /// <summary>
        /// Canvas height over the 450 base, set in UpdateLayoutLocation and used to scale the
        /// line-spacing padding.
        /// </summary>
        private double heightScale = 1.0;
        /// <summary>
        /// Paste on the box goes through OnPaste instead of the default handling; the constructor
        /// adds this binding to the box.
        /// </summary>
        private static ExecutedRoutedEventHandler PasteHandler = new ExecutedRoutedEventHandler(OnPaste);
        private CommandBinding PasteBinding = new CommandBinding(ApplicationCommands.Paste, PasteHandler);

        public FontCanvasItem()
        {
            Editable = true;
            richTextBox = new CaretRichTextBox()
            {
                AcceptsTab = true,
                BorderThickness = new Thickness(0),
                Background = new SolidColorBrush(Colors.Transparent),
                Foreground = new SolidColorBrush(Colors.White),
                RenderTransformOrigin = new Point(0, 0),
            };

            richTextBox.Document.LineStackingStrategy = LineStackingStrategy.MaxHeight;
            richTextBox.Document.PagePadding = new Thickness(0);

            // The selection and text-change handlers are attached only while the box has focus.
            // Programmatic edits made without focus therefore do not reach AutoSize through
            // TextChanged, so AddText, RemovedText and ClearText call it themselves.
            richTextBox.GotFocus += richTextBox_GotFocus;
            richTextBox.LostFocus += richTextBox_LostFocus;
            this.Content = richTextBox;

            richTextBox.CommandBindings.Add(PasteBinding);
        }
        
        /// <summary>
        /// Pastes only when the clipboard holds data obtainable as a string. Anything else, or a
        /// clipboard that cannot be opened, leaves the box unchanged.
        /// </summary>
        private static void OnPaste(object target, ExecutedRoutedEventArgs args)
        {
            RichTextBox rtb = target as RichTextBox;
            if (rtb != null)
            {
                IDataObject dataObject = null;
                try
                {
                    dataObject = Clipboard.GetDataObject();
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                    // The dataObject value will be null in this case and so the code below will disable pasting.
                }

                if (dataObject != null && dataObject.GetData(typeof(string)) != null)
                    rtb.Paste();
            }
        }

        private void richTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.richTextBox.SelectionChanged -= new RoutedEventHandler(this.richTextBox_SelectionChanged);
            richTextBox.TextChanged -= new TextChangedEventHandler(this.richTextBox_TextChanged);
        }

        private void richTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.richTextBox.SelectionChanged += new RoutedEventHandler(this.richTextBox_SelectionChanged);
            richTextBox.TextChanged += new TextChangedEventHandler(this.richTextBox_TextChanged);
        }

        private void richTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            AutoSize();
        }

        private void richTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectionTextChanged?.Invoke(this, new EventArgs());
        }
        
        /// <summary>
        /// Grows or shrinks the item by the change in text width rather than setting the width
        /// outright, scaled by how large ContentBox is drawn against the text box. Example:
        /// ContentBox 400 wide over a previous text box width of 200 gives scale 2; a new text
        /// width of 250 is a change of 50, so SetWidthWithRotate receives 100.
        /// </summary>
        private void AutoAdjustWidth()
        {
            try
            {
                // Width, not ActualWidth, is read before it is reset below, so this is the previous
                // measurement. It is NaN until first assigned, and the branch below treats that as
                // a new block.
                double lastRichBoxWidth = richTextBox.Width;
                double scale = ContentBox.ActualWidth / lastRichBoxWidth;
                double richtextBoxWith = GetRichtextBoxRenderWidth();

                richTextBox.Width = richtextBoxWith;
                richTextBox.Document.PagePadding = new Thickness(0);
                double width = richtextBoxWith - lastRichBoxWidth;

                //修正：当lastRichBoxWidth为非数字时，说明是新创建的字体块，应赋予宽度为richtextBoxWith，
                //否则循环调用本函数中的SetWidthWithRotate函数赋予this.Width合计richtextBoxWith的增加值，
                //导致新创建的字体块突然增长到宽度为此值。
                //2019.2.26，解决了新建字体块刚开始创建就突然增长这一现象。
                if (Double.IsNaN(lastRichBoxWidth)) this.Width = richtextBoxWith;
                else SetWidthWithRotate(width * scale);
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        /// <summary>
        /// Uses the same delta scheme as AutoAdjustWidth, measured on the bottom edge of the text
        /// instead of its widest line.
        /// </summary>
        private void AutoAdjustHeight()
        {
            try
            {
                double lastRichBoxHeight = richTextBox.Height;
                double scale = ContentBox.ActualHeight / lastRichBoxHeight;     //父级(ContentBox)的实际缩放值【绝大多数情况scale为1】
                //获取子级(FrameworkElement)自身文本高度
                double richtextBoxHeight = GetRichTextBoxRenderHeight();
                richTextBox.Height = richtextBoxHeight;
                double height = richtextBoxHeight - lastRichBoxHeight;

                //修正：当lastRichBoxHeight为非数字时，说明是新创建的字体块，应赋予高度为richtextBoxHeight，
                //否则循环调用本函数中的SetHeightWithRotate函数赋予this.Height合计richtextBoxHeight的增加值，
                //导致新创建的字体块突然增长到高度为此值。
                //2019.2.26，解决了新建字体块刚开始创建就突然增长这一现象。
                if (Double.IsNaN(lastRichBoxHeight)) this.Height = richtextBoxHeight;
                else  SetHeightWithRotate(height * scale);
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }
    
        /// <summary>
        /// 获取文字块自身的文本宽度
        /// </summary>
        /// <returns></returns>
        private double GetRichtextBoxRenderWidth()
        {
            // Widest line from GetFormattedTextWidth plus a fixed 25 margin. Lines that wrap
            // inside the box are not split here, since only paragraph and line-break ends close a
            // line.
            double marginLeft = 25;
            return richTextBox.Document.GetFormattedTextWidth() + marginLeft;
        }

        /// <summary>
        /// ContentEnd.GetCharacterRect.Bottom 是不包括自动换行的，会自动换行
        /// </summary>
        /// <returns></returns>
        private double GetRichTextBoxRenderHeight()
        {
            //bottom = 偏移量+高度
            var bottom = richTextBox.Document.ContentEnd.GetCharacterRect(LogicalDirection.Forward).Bottom + (double.IsNaN(richTextBox.Document.Blocks.LastBlock.Padding.Bottom) ? 0 : richTextBox.Document.Blocks.LastBlock.Padding.Bottom);

            // Takes the bottom of the end position, which covers wrapped lines, adds the last
            // block's bottom padding from SetLineHeight, and clamps the sum to this item's
            // MinHeight and MaxHeight. Example: bottom 60 with padding 5 gives 65, unless
            // MaxHeight is lower.
            return Math.Min(MaxHeight, Math.Max(MinHeight, bottom));
        }
        
        /// <summary>
        /// Spreads the extra line height evenly above and below every block as padding, sized from
        /// the rect at the document start and from heightScale. Example: rect top 0 and height 20,
        /// with multiple 1.5 and heightScale 1, give (20 + 0) x 0.5 / 2 = 5 on each side.
        /// </summary>
        private void SetLineHeight(double mulLineHeight)
        {
            try
            {
                //先计算正常高度（没有mulLineHeight值时的段落内距离文字顶端的距离，称为偏移距）
                var rect = richTextBox.Document.ContentStart.GetCharacterRect(LogicalDirection.Forward);
                double offset = (rect.Height + rect.Top) * (mulLineHeight - 1) / 2 * heightScale;

                foreach (var b in richTextBox.Document.Blocks)
                {
                    b.Padding = new Thickness(0, offset, 0, offset);
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }
        
        /// <summary>
        /// Width is adjusted before height. OnSizeCompleted then copies the resulting item size
        /// into the html width and height when the item sits on a DiagramCanvas.
        /// </summary>
        public void AutoSize()
        {
            AutoAdjustWidth();
            AutoAdjustHeight();
            this.OnSizeCompleted();
        }

        /// <summary>
        /// Replaces the whole document with the given XAML. Blank input leaves the content as it
        /// is, and load errors are logged and swallowed.
        /// </summary>
        internal void LoadXaml(string sectionXaml)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(sectionXaml))
                {
                    using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(sectionXaml)))
                    {
                        TextRange r = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                        r.Load(ms, DataFormats.Xaml);
                    }
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        internal string GetXaml()
        {
            string str = string.Empty;
            XmlDocument doc = new XmlDocument();
            try
            {
                TextRange r = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                using (var ms = new MemoryStream())
                {
                    r.Save(ms, DataFormats.Xaml);
                    ms.Flush();
                    ms.Position = 0;
                    str = new StreamReader(ms).ReadToEnd();
                }
                // Dropping the default namespace lets the unqualified XPath for Paragraph elements
                // match.
                str = str.Replace("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "");
                doc.LoadXml(str);
                //解决空行桥段粘贴，Paragraph为空,导致崩溃问题
                foreach (XmlElement element in doc.SelectNodes("//Paragraph"))
                {
                    if (element.ChildNodes.Count == 0)
                    {
                        element.AppendChild(doc.CreateElement("Run"));
                    }
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
            // If saving or parsing fails, nothing was loaded into doc, so the returned OuterXml
            // carries no content.
            return doc.OuterXml;
        }

        /// <summary>
        /// Stores the html geometry and applies its size and rotation right away; the position
        /// percentages take effect only in UpdateLayoutLocation.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            htmlWidht = originalWidth;
            htmlHeight = originalHeight;
            htmlTopPercent = topPercent;
            htmlLeftPercent = leftPercent;
            Rotate = rotate;
            Width = htmlWidht;
            Height = HtmlHeight;
        }

        internal void SetHtmlID(string value)
        {
            htmlID = value;
        }

        /// <summary>
        /// Parses "x,y" in the invariant culture and sizes the text box as the item size divided by
        /// each factor, skipping any zero factor. Example: "2,0.5" with an item 400 by 100 gives a
        /// text box 200 by 200. Both parts are parsed before anything is set, so malformed input
        /// changes nothing.
        /// </summary>
        internal void SetTextScale(string scaleStr)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(scaleStr))
                {
                    double scaleX = double.Parse(scaleStr.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
                    double scaleY = double.Parse(scaleStr.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
                    if (scaleX != 0)
                    {
                        richTextBox.Width = Width / scaleX;
                    }
                    if (scaleY != 0)
                    {
                        richTextBox.Height = Height / scaleY;
                    }
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        internal void SetRetainScript(string value)
        {
            retainScript = value;
        }

        /// <summary>
        /// Inverse of SetTextScale. Double division does not throw, so a text box without a set
        /// size gives NaN components rather than the (0, 0) fallback.
        /// </summary>
        internal Point GetTextScale()
        {
            Point point = new Point(0, 0);
            try
            {
                point.X = Width / richTextBox.Width;
                point.Y = Height / richTextBox.Height;
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
            return point;
        }

        /// <summary>
        /// The given value is appended after fixed absolute-position and pre-whitespace CSS
        /// declarations.
        /// </summary>
        internal void SetInitialStyle(string value)
        {
            initialStyle = "position: absolute;resize: none;white-space: pre;" + value;
        }

        /// <summary>
        /// Sets box-level defaults; runs that carry their own size or family keep it.
        /// </summary>
        internal void SetRichtextBoxFontSize(double fontsize)
        {
            richTextBox.FontSize = fontsize;
        }

        internal void SetRichtextBoxfontFamily(string fontFamily)
        {
            richTextBox.FontFamily = new FontFamily(fontFamily);
        }

        /// <summary>
        /// Lines and columns resolve through GetTextPointerAtChartOffset. An out-of-range line
        /// throws and a column past the document end gives null; either failure is logged and the
        /// selection is left unchanged.
        /// </summary>
        public void SetSelection(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                TextPointer startPoint = richTextBox.Document.GetTextPointerAtChartOffset(startLineIndex, charAtStartLine);
                TextPointer endPoint = richTextBox.Document.GetTextPointerAtChartOffset(endLineIndex, charAtEndLine);
                richTextBox.Selection.Select(startPoint, endPoint);
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            try
            {
                TextPointer insertPoint = richTextBox.Document.GetTextPointerAtChartOffset(startLineIndex, caretPointAtLine);
                if (insertPoint != null)
                {
                    if (value == Environment.NewLine)
                    {
                        insertPoint.InsertParagraphBreak();
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        string[] txts = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                        if (txts.Length == 1)
                        {
                            insertPoint.InsertTextInRun(value);
                        }
                        else
                        {
                            for (int i = 0; i < txts.Length; i++)
                            {
                                AddText(startLineIndex + i, caretPointAtLine, txts[i]);
                                if (i < txts.Length - 1)
                                {
                                    caretPointAtLine += txts[i].Length;
                                    AddText(startLineIndex + i, caretPointAtLine, Environment.NewLine);
                                    caretPointAtLine = 0;
                                }
                            }
                        }
                    }
                    // Runs after every insert, so nested calls resize once per piece; a null
                    // insert point skips it.
                    AutoSize();
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        /// <summary>
        /// Deletes the range by selecting it and running Backspace against the box. With equal
        /// start and end the selection is empty, and Backspace removes the character before that
        /// point instead.
        /// </summary>
        public void RemovedText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
                EditingCommands.Backspace.Execute(null, richTextBox);
                AutoSize();
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        /// <summary>
        /// Empties only the first block, and only when it is a Paragraph; later blocks stay.
        /// SelectionTextChanged is raised directly because the box's own selection handler is
        /// attached only while the box has focus.
        /// </summary>
        public void ClearText()
        {
            var firstParagraph = richTextBox.Document.Blocks.FirstBlock as Paragraph;
            if (firstParagraph != null)
            {
                var startPoint = firstParagraph.ContentStart;
                var endPoint = firstParagraph.ContentEnd;
                richTextBox.Selection.Select(startPoint, endPoint);
                EditingCommands.Backspace.Execute(null, richTextBox);
                AutoSize();
                SelectionTextChanged?.Invoke(this, new EventArgs());
            }
        }

        public void SetPropertyValue(FontProperty fontProperty, object value)
        {
            try
            {
                // Formatting goes to the selection. When nothing is selected it goes to the whole
                // document, so a bare caret restyles all text.
                var selection = richTextBox.Selection;
                var allRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                bool autoSize = true;

                switch (fontProperty)
                {
                    case FontProperty.FontFamily:
                        selection.ApplyPropertyValue(FlowDocument.FontFamilyProperty, value);
                        if (selection.IsEmpty) allRange.ApplyPropertyValue(FlowDocument.FontFamilyProperty, value);
                        break;
                    case FontProperty.FontSize:
                        selection.ApplyPropertyValue(FlowDocument.FontSizeProperty, value);
                        if (selection.IsEmpty)
                        {
                            allRange.ApplyPropertyValue(FlowDocument.FontSizeProperty, value);
                            // With no selection, a value whose string form is a whole number is
                            // also set on each Paragraph; for example, 24.0 prints as "24". A
                            // value of 24.5 fails the parse and is applied only through the range.
                            int fontsize;
                            if (int.TryParse(value.ToString(), out fontsize))
                            {
                                foreach (Block b in richTextBox.Document.Blocks)
                                {
                                    if (b is Paragraph)
                                        TextElement.SetFontSize(b, fontsize);
                                }
                            }

                        }

                        break;
                    case FontProperty.FontLineSpacing:
                        // The value must be a boxed double; anything else fails the cast and is
                        // logged.
                        FontLineSpacing = (double)value;
                        SetLineHeight(FontLineSpacing);
                        break;
                    case FontProperty.FontIsBold:
                        selection.ApplyPropertyValue(FlowDocument.FontWeightProperty, value);
                        if (selection.IsEmpty) allRange.ApplyPropertyValue(FlowDocument.FontWeightProperty, value);
                        break;
                    case FontProperty.FontIsItalic:
                        selection.ApplyPropertyValue(FlowDocument.FontStyleProperty, value);
                        if (selection.IsEmpty) allRange.ApplyPropertyValue(FlowDocument.FontStyleProperty, value);
                        break;
                    case FontProperty.FontAlignment:
                        // Alignment always covers the whole document, whatever is selected.
                        allRange.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, value);
                        autoSize = false;
                        break;
                    case FontProperty.Foreground:
                        selection.ApplyPropertyValue(FlowDocument.ForegroundProperty, value);
                        if (selection.IsEmpty) allRange.ApplyPropertyValue(FlowDocument.ForegroundProperty, value);
                        autoSize = false;
                        break;
                    case FontProperty.Background:
                        selection.ApplyPropertyValue(FlowDocument.BackgroundProperty, value);
                        if (selection.IsEmpty) allRange.ApplyPropertyValue(FlowDocument.BackgroundProperty, value);
                        autoSize = false;
                        break;
                    default:
                        break;
                }
                // Alignment, foreground and background leave autoSize false. Every other handled
                // case, line spacing included, resizes the box.
                if (autoSize)
                    AutoSize();
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        public object GetPropertyValue(FontProperty fontProperty)
        {
            // Returns null for an unhandled property or after a logged error.
            object result = null;
            try
            {
                var selection = richTextBox.Selection;
                switch (fontProperty)
                {
                    case FontProperty.FontFamily:
                        result = selection.GetPropertyValue(FlowDocument.FontFamilyProperty);
                        break;
                    case FontProperty.FontSize:
                        result = selection.GetPropertyValue(FlowDocument.FontSizeProperty);
                        break;
                    case FontProperty.FontLineSpacing:
                        result = FontLineSpacing;
                        break;
                    case FontProperty.FontIsBold:
                        // Bold and italic compare the value's string form, so only a weight of
                        // exactly Bold counts. A selection that mixes styles gives
                        // DependencyProperty.UnsetValue and reads as false.
                        result = selection.GetPropertyValue(FlowDocument.FontWeightProperty).ToString() == "Bold" ? true : false;
                        break;
                    case FontProperty.FontIsItalic:
                        result = selection.GetPropertyValue(FlowDocument.FontStyleProperty).ToString() == "Italic" ? true : false;
                        break;
                    case FontProperty.FontAlignment:
                        result = selection.GetPropertyValue(FlowDocument.TextAlignmentProperty);
                        break;
                    case FontProperty.Foreground:
                        result = selection.GetPropertyValue(FlowDocument.ForegroundProperty);
                        break;
                    case FontProperty.Background:
                        result = selection.GetPropertyValue(FlowDocument.BackgroundProperty);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
            return result;
        }

        protected internal override void OnMoveCompleted()
        {
            try
            {
                if (System.Windows.Media.VisualTreeHelper.GetParent(this) is DiagramCanvas diagram)
                {
                    // Left and top become percentages of the parent canvas after removing fixed
                    // offsets of 3 and 1. Example: top 46 on a canvas 450 high gives (46 - 1) /
                    // 450 x 100 = 10.
                    htmlTopPercent = ((Canvas.GetTop(this) - 1) / diagram.Height)*100;
                    htmlLeftPercent = ((Canvas.GetLeft(this) - 3) / diagram.Width) * 100;
                }
                base.OnMoveCompleted();
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        protected internal override void OnSizeCompleted()
        {
            try
            {
                // Copies the item size into the html width and height only while the visual parent
                // is a DiagramCanvas; otherwise they keep their last values.
                if (System.Windows.Media.VisualTreeHelper.GetParent(this) is DiagramCanvas)
                {
                    //要求htmlWidht的单位为像素，this.Width获取的也为像素
                    htmlWidht = this.Width;
                    htmlHeight = this.Height;
                }
                base.OnSizeCompleted();
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

        protected internal override void UpdateLayoutLocation()
        {
            try
            {
                // Uses the logical Parent here, while OnMoveCompleted and OnSizeCompleted use the
                // visual parent.
                if (this.Parent is DiagramCanvas diagram)
                {
                    //准确的宽高度应该是this.width/scale.x
                    this.Width = htmlWidht;
                    this.Height = HtmlHeight;
                    //根据DiagramCanvas actual width及height计算缩放值
                    heightScale = diagram.Height / basicsHeight;
                    // Scale follows the canvas against the 800 by 450 base, so a 1600 by 900
                    // canvas gives 2 and 2. heightScale must be set before SetLineHeight below,
                    // which reads it.
                    SetScale(diagram.Width / basicsWidth, heightScale);

                    // The inverse of OnMoveCompleted. Example: 1600 wide with left 25 gives
                    // 1600 * 25 / 100 + 3 = 403.
                    Canvas.SetLeft(this, diagram.Width * htmlLeftPercent / 100 + 3);
                    Canvas.SetTop(this, diagram.Height * htmlTopPercent / 100 + 1);
                }
                SetRotate(Rotate);
                SetLineHeight(FontLineSpacing);
            }
            catch (Exception exc)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, exc.Message, exc);
            }
        }

    }
}
