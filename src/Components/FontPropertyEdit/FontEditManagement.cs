/*
 * Keeps track of one selected FontCanvasItem and exposes its font settings, text and text edits as
 * members that forward to it, returning fixed defaults while nothing is selected. SetSelectionItem
 * swaps that item, moves the SelectionTextChanged subscription to it and raises
 * SelectionItemChanged, and the item's own selection changes are re-raised as
 * TextSelectionChanged. LoadHtmlDocument turns an HTML file into canvas items through
 * HtmlToXamlConverter, remembers its fileID and switches the edit flag on. SaveHtmlDocument writes
 * items back as two HTML files named after that fileID in the temp cache folder, but only while
 * the edit flag is on. StringExtension converts between character offsets and line indices.
 */
namespace WelteTra.Components.FontPropertyEdit
{
    using WelteTra.Primitives.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Ink;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows;
    using System.IO;
    using System.Windows.Markup;
    using System.Collections;
    using System.Collections.ObjectModel;
    using WelteTra.Primitives.MarkupConverter;
    using MovieMaker.Common.Base;
    using MovieMaker.Common.Log4Net;
    using MovieMaker.Common.Utls;
    class FontEditManagement
    {
        /// <summary>
        /// Edit flag read through GetEditing: false until the first LoadHtmlDocument or
        /// SetEditing(true). While false, both SaveHtmlDocument overloads return false without
        /// writing, and LoadHtmlDocument skips saving the previous document.
        /// </summary>
        private bool editFlage = false;
        /// <summary>
        /// Target of every property and edit call; null means nothing is selected, and the members
        /// then fall back to null, NaN, false, Left or a transparent brush.
        /// </summary>
        private FontCanvasItem selectionItem;
        /// <summary>
        /// current selected canvasItem 
        /// </summary>
        public FontCanvasItem SelectItem => this.selectionItem;
        /// <summary>
        /// selected items fontfamily
        /// </summary>
        public string FontFamily
        {
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.FontFamily, value);

            }
            get
            {
                // Returns null when nothing is selected, otherwise the ToString form of the stored
                // value.
                return SelectItem?.GetPropertyValue(FontProperty.FontFamily).ToString();
            }
        }
        /// <summary>
        /// selection items fontSize
        /// </summary>
        public string FontSize
        {
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.FontSize, value);
            }
            get
            {
                return SelectItem?.GetPropertyValue(FontProperty.FontSize).ToString();
            }
        }
        /// <summary>
        /// selection items fontproperty lineSpacing
        /// </summary>
        public double FontLineSpacing
        {
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.FontLineSpacing, value);
            }
            get
            {
                if (SelectItem != null)
                {
                    var fontProperty = SelectItem.GetPropertyValue(FontProperty.FontLineSpacing);
                    // Unboxing cast: the item must hold a boxed double for this property,
                    // otherwise InvalidCastException is thrown.
                    return (double)fontProperty;
                }
                return Double.NaN;
            }
        }
        /// <summary>
        /// selection items fontproperty fontIsBold
        /// </summary>
        public bool FontIsBold
        {
            set
            {
                // The bool is translated to a FontWeight before it is stored: true becomes
                // FontWeights.Bold and false becomes FontWeights.Normal.
                SelectItem?.SetPropertyValue(FontProperty.FontIsBold, value ? FontWeights.Bold : FontWeights.Normal);

            }
            get
            {
                // The short-circuit keeps the cast from running when nothing is selected, which
                // gives false.
                return SelectItem != null && (bool)SelectItem.GetPropertyValue(FontProperty.FontIsBold);
            }
        }
        /// <summary>
        ///  selection items fontproperty fontIsItalic
        /// </summary>
        public bool FontIsItalic
        {
            set
            {
                // Likewise, true becomes FontStyles.Italic and false becomes FontStyles.Normal.
                SelectItem?.SetPropertyValue(FontProperty.FontIsItalic, value ? FontStyles.Italic : FontStyles.Normal);

            }
            get
            {
                return SelectItem != null && (bool)SelectItem.GetPropertyValue(FontProperty.FontIsItalic);
            }
        }
        public TextAlignment FontAlignment
        {
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.FontAlignment, value);

            }
            get
            {
                if (this.SelectItem != null)
                {
                    return (TextAlignment)SelectItem.GetPropertyValue(FontProperty.FontAlignment);
                }
                // Left is the fallback alignment when no item is selected.
                return TextAlignment.Left;
            }
        }
        public System.Windows.Media.Brush Foreground
        {
            get
            {
                if (this.SelectItem != null)
                {
                    // 'as' yields null instead of throwing when the stored value is not a Brush.
                    return SelectItem.GetPropertyValue(FontProperty.Foreground) as Brush;

                }
                // A new transparent brush is created on each call without a selection, so callers
                // get a non-null brush in that case.
                return new SolidColorBrush(Colors.Transparent); ;
            }
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.Foreground, value);
            }
        }
        public System.Windows.Media.Brush Background
        {
            get
            {
                if (this.SelectItem != null)
                {
                    return SelectItem.GetPropertyValue(FontProperty.Background) as Brush;

                }
                return new SolidColorBrush(Colors.Transparent); ;
            }
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.Background, value);
            }
        }

        public string FontContent => SelectItem?.TextContent;
        /// <summary>
        /// Base name of the temp files written by both SaveHtmlDocument overloads: fileID.HTML and
        /// fileID_fullscreen.HTML under PathUtils.TempFilesCachPath. Each LoadHtmlDocument call
        /// replaces it.
        /// </summary>
        private string fileID = String.Empty;

        public FontEditManagement()
        {
        }

        /// <summary>
        /// Raised with this manager as sender every time SetSelectionItem runs, even when the same
        /// item is passed again.
        /// </summary>
        public event EventHandler SelectionItemChanged;
        /// <summary>
        /// Raised with the selected item as sender, relayed from that item's SelectionTextChanged.
        /// </summary>
        public event EventHandler TextSelectionChanged;

        /// <summary>
        /// set Selection Item
        /// </summary>
        /// <param name="fontCanvasItem"></param>
        internal void SetSelectionItem(FontCanvasItem fontCanvasItem)
        {
            // Detaches the handler from the outgoing item only when a different item replaces it,
            // so a deselected item no longer drives TextSelectionChanged.
            if (selectionItem != fontCanvasItem && selectionItem != null)
            {
                selectionItem.SelectionTextChanged -= SelectionItem_SelectionTextChanged;
            }
            this.selectionItem = fontCanvasItem;
            if (selectionItem != null)
            {
                selectionItem.SelectionTextChanged += SelectionItem_SelectionTextChanged;
            }
            // Focus is called on the argument without a null check, so passing null clears
            // selectionItem and then throws NullReferenceException before SelectionItemChanged is
            // raised.
            fontCanvasItem.Focus();
            // Raised last, so handlers reading SelectItem or the font properties already see the
            // new item.
            this.SelectionItemChanged?.Invoke(this, new EventArgs());
        }

        private void SelectionItem_SelectionTextChanged(object sender, EventArgs e)
        {
            // The original sender, which is the item, and its args are passed on unchanged.
            this.TextSelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// load HtmlDocument and parse it to FontCanvasitem
        /// </summary>
        /// <param name="htmlDocumentPath"></param>
        /// <param name="fileID"></param>
        /// <param name="currentItems"></param>
        /// <param name="isReset"></param>
        public IEnumerable<CanvasItem> LoadHtmlDocument(string htmlDocumentPath, String fileID, IEnumerable<FontCanvasItem> currentItems,
            bool isReset = false)
        {
            // Checked before any state changes, so a missing file leaves fileID and the edit flag
            // as they were.
            if (!File.Exists(htmlDocumentPath))
            {
                throw new InvalidOperationException("File is not Exists");
            }
            IEnumerable<CanvasItem> canvasItems = null;
            // Must run before fileID is overwritten below, because the save names its output after
            // the current fileID. Example: while editing "a", loading "b" writes a.HTML and
            // a_fullscreen.HTML from currentItems and then switches to "b". isReset skips this
            // save.
            if (editFlage && !isReset)
            {
                this.SaveHtmlDocument(currentItems, Path.Combine(PathUtils.TempFilesCachPath, this.fileID + ".HTML"));
            }
            this.fileID = fileID;
            // Set before the file is read, so if reading or conversion throws, the new fileID and
            // the edit flag are already in place.
            editFlage = true;
            using (StreamReader streamreader = new StreamReader(htmlDocumentPath))
            {
                var htmlContent = streamreader.ReadToEnd();
                // Whitespace-only content counts as empty and throws.
                if (string.IsNullOrWhiteSpace(htmlContent))
                {
                    throw new ArgumentNullException("htmlContent is not null or Empty");
                }
                canvasItems = new HtmlToXamlConverter().ConverterTo(htmlContent);
            }
            return canvasItems;
        }
        /// <summary>
        ///  earch edit lock
        /// </summary>
        /// <returns></returns>
        public bool GetEditing()
        {
            return this.editFlage;
        }

        /// <summary>
        /// set  edit lock
        /// </summary>
        /// <param name="editing"></param>
        public void SetEditing(bool editing)
        {
            this.editFlage = editing;
        }

        /// <summary>
        /// save HtmlDocument to tempfile
        /// </summary>
        /// <param name="items"></param>
        /// <param name="htmlDocumentPath"></param>
        public bool SaveHtmlDocument(IEnumerable<FontCanvasItem> items, string htmlDocumentPath)
        {
            // Null or empty items throw even when editing is off, because this check comes before
            // the flag test. Count() enumerates the sequence once.
            if (items == null || items.Count() == 0)
            {
                throw new ArgumentNullException("CanvasItem Collection is not null or Empty");
            }
            if (!this.GetEditing())
            {
                return false;
            }
            // htmlDocumentPath only goes to the converter; the files written below are always
            // named after fileID, not after this path.
            XamlToHtmlByDocument converter = new XamlToHtmlByDocument(htmlDocumentPath, items);
            // The conversion with argument 1 goes to fileID.HTML, and the conversion with 2.4
            // below goes to fileID_fullscreen.HTML.
            var htmlContent = converter.ConverterTo(1);
            if (string.IsNullOrEmpty(htmlContent))
            {
                throw new InvalidOperationException("Converter To smallhtml");
            }
            // FileMode.Create overwrites an existing file. If the second conversion fails, the
            // first file has already been replaced.
            using (FileStream stream = new FileStream(Path.Combine(PathUtils.TempFilesCachPath, fileID + ".HTML"), FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(htmlContent);
                }
            }
            htmlContent = converter.ConverterTo(2.4);
            if (string.IsNullOrEmpty(htmlContent))
            {
                throw new InvalidOperationException("Converter To fullhtml");
            }
            using (FileStream stream = new FileStream(Path.Combine(PathUtils.TempFilesCachPath, fileID + "_fullscreen.HTML"), FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(htmlContent);
                }
            }
            return true;
        }
        /// <summary>
        /// Same two-file flow, but using XamlToHtmlConverter on the items directly. Every
        /// exception, including the argument check, is logged and turned into a false result.
        /// </summary>
        [Obsolete]
        public bool SaveHtmlDocument(IEnumerable<CanvasItem> items)
        {
            try
            {
                if (items == null || items.Count() == 0)
                {
                    throw new ArgumentNullException("CanvasItem Collection is not null or Empty");
                }
                if (!this.GetEditing())
                {
                    return false;
                }
                XamlToHtmlConverter converter = new XamlToHtmlConverter();
                var htmlContent = converter.ConverterTo(items, 1);
                if (string.IsNullOrEmpty(htmlContent))
                {
                    throw new InvalidOperationException("Converter To smallhtml");
                }
                using (FileStream stream = new FileStream(Path.Combine(PathUtils.TempFilesCachPath, fileID + ".HTML"), FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {

                        writer.Write(htmlContent);

                    }
                }
                htmlContent = converter.ConverterTo(items, 2.4);
                if (string.IsNullOrEmpty(htmlContent))
                {
                    throw new InvalidOperationException("Converter To fullhtml");
                }
                using (FileStream stream = new FileStream(Path.Combine(PathUtils.TempFilesCachPath, fileID + "_fullscreen.HTML"), FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.Write(htmlContent);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                SingletonBase<SolreVioLoger>.Instance.Log(LogType.Error, e.Message, e);
                return false;
            }
        }


        public void SetSelectionText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            // These edit forwards do nothing while no item is selected.
            SelectItem?.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            SelectItem?.AddText(startLineIndex, caretPointAtLine, value);
        }

        /// <summary>
        ///  remove the a part content of seleciton item
        /// </summary>
        /// <param name="startLineIndex">begin edit  position line index</param>
        /// <param name="charAtStartLine">warite:real line char index read:caretPoint line char index</param>
        /// <param name="endLineIndex">end edit position line  index</param>
        /// <param name="charAtEndLine">warite:real line char index read:caretPoint line char index</param>
        public void RemoveText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            this.selectionItem?.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }
    }
    /// <summary>
    /// Both methods split on Environment.NewLine, so offsets count each line break as
    /// Environment.NewLine.Length characters.
    /// </summary>
    static class StringExtension
    {

        /// <summary>
        /// string Content with \r\n  get charcontent index return charcontext line char index
        /// </summary>
        /// <param name="contextStr"> main string context</param>
        /// <param name="charIndex"></param>
        /// <returns></returns>
        public static int GetLineIndexFromCharacterIndex(this string contextStr,int charIndex)
        {
            // Split always returns at least one element, so the loop always runs and -1 is never
            // returned.
            int lineIndex= -1;
            // A charIndex equal to the length is accepted, meaning a caret after the last
            // character.
            if (charIndex < 0 || contextStr.Length < charIndex)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }
            string[] texts = contextStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int posIndex = 0;
            for(int i = 0;i< texts.Length;i++)
            {
                lineIndex = i;
                posIndex += texts[i].Length;
                if (posIndex >= charIndex)
                {
                    break;
                }
                posIndex += Environment.NewLine.Length;
            }
            return lineIndex;
        }


        /// <summary>
        /// Returns the character index of the first character on a given line.
        /// </summary>
        /// <param name="lineIndex"> lineIndex starts at 0. </param>
        /// <returns> Returns the character index of the first character on a given line. </returns>
        public static int GetCharacterIndexFromLineIndex(this string contextStr,int lineIndex)
        {
            int charIndex = 0;
            if (lineIndex < 0)
            {
                throw new ArgumentOutOfRangeException("lineIndex");
            }
            string[] texts = contextStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            // Line indices past the last line throw, so any result lies within the text.
            if (lineIndex > texts.Length - 1)
            {
                throw new ArgumentOutOfRangeException("lineIndex");
            }
            lineIndex -= 1;
            for (; lineIndex >= 0; lineIndex--)
            {
                charIndex += texts[lineIndex].Length + Environment.NewLine.Length;
            }

            return charIndex;
        }
    }
}
