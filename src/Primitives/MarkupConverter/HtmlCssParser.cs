/*
 * Turns CSS declaration values into strings that XAML accepts, with one parser per property or
 * shorthand. The parsers share a cursor i, passed by reference, and a Hashtable that receives
 * results keyed by CSS property name. Each parser skips leading white space and reads tokens
 * through ReadToken, which keeps parenthesised groups such as rgb(...) or url(...) whole. When a
 * parser understands a value it stores it and leaves i after it; most parsers put i back when they
 * store nothing, so the caller can try another reading of the same text. The border parsers
 * collect single values in a scratch Hashtable under the key v and then copy them to the real side
 * names. Numbers are formatted in the invariant culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelteTra.Primitives.MarkupConverter
{
    /// <summary>
    /// Parsers for the values of CSS declarations. Each reads one value starting at index i (and
    /// moves i past what it read) and stores what it understood in the table under the CSS property
    /// name, as a string that XAML accepts: lengths in pixels as bare numbers (a percentage keeps
    /// its '%'), colours as #RRGGBB / #AARRGGBB or a colour name, keywords as XAML enum names.
    /// A value it does not understand stores nothing.
    /// </summary>
    public static class HtmlCssParser
    {
        /// <summary>
        /// Keyword lists are compared with the whole lower-cased token, so "bolder" never matches
        /// as "bold" and "Italic" matches "italic".
        /// </summary>
        private static readonly string[] FontStyles = { "normal", "italic", "oblique" };
        private static readonly string[] FontVariants = { "normal", "small-caps" };
        /// <summary>
        /// The numeric weights are listed as keywords so that ParseCssFontWeight can map each one
        /// to a named XAML weight. A weight such as 450 is not matched and stores nothing.
        /// </summary>
        private static readonly string[] FontWeights = { "normal", "bold", "bolder", "lighter", "100", "200", "300", "400", "500", "600", "700", "800", "900" };
        private static readonly string[] BorderStyles = { "none", "hidden", "dotted", "dashed", "solid", "double", "groove", "ridge", "inset", "outset" };
        /// <summary>
        /// Background tokens that are passed over without being tried as a colour.
        /// </summary>
        private static readonly string[] BackgroundWords = { "none", "repeat", "repeat-x", "repeat-y", "no-repeat", "scroll", "fixed", "local", "top", "bottom", "left", "right", "center" };

        /// <summary>
        /// Trims first, then strips one pair of surrounding quotes only when both ends carry the
        /// same quote character. "'Arial'" gives Arial, while a value opened with ' and closed with
        /// " is returned trimmed but still quoted.
        /// </summary>
        public static string UnQuote(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }

        /// <summary>
        /// The font shorthand: [style] [variant] [weight] size[/line-height] family[, family].
        /// </summary>
        public static void ParseCssFont(string value, Hashtable localProperties)
        {
            int i = 0;
            // Style, variant and weight may come in any order and may repeat, so each pass tries
            // all three and the loop ends on the first pass that moves nothing. For "bold italic
            // 12px/1.5 Arial", the first pass reads bold, the second reads italic and the third
            // reads nothing.
            while (true)
            {
                int before = i;
                ParseCssFontStyle(value, ref i, localProperties);
                ParseCssFontVariant(value, ref i, localProperties);
                ParseCssFontWeight(value, ref i, localProperties);
                // ReadKeyword skips white space even when it matches nothing, so a pass may move i
                // only past blanks. The next pass then reads nothing and the loop ends.
                if (i == before)
                {
                    break;
                }
            }
            // If no number is here, ParseCssSize puts i back and the rest is read as the family,
            // so "italic Arial" stores only font-style and font-family.
            ParseCssSize(value, ref i, localProperties, "font-size", true);
            SkipWhiteSpace(value, ref i);
            // A slash right after the size introduces the line height. In the example above,
            // line-height gets "1.5" because a unitless number is kept as it is.
            if (i < value.Length && value[i] == '/')
            {
                i++;
                ParseCssSize(value, ref i, localProperties, "line-height", true);
            }
            ParseCssFontFamily(value, ref i, localProperties);
        }

        /// <summary>
        /// Takes the rest of the value as a comma-separated family list, unquoted.
        /// </summary>
        public static void ParseCssFontFamily(string value, ref int i, Hashtable localProperties)
        {
            if (i >= value.Length)
            {
                return;
            }
            // Everything left is the family list: "'Times New Roman', serif" becomes "Times New
            // Roman, serif". Empty entries from doubled or trailing commas are dropped.
            var families = value.Substring(i).Split(',').Select(f => UnQuote(f)).Where(f => f.Length > 0).ToList();
            // The whole remainder counts as consumed, even when no family survives.
            i = value.Length;
            if (families.Count > 0)
            {
                localProperties["font-family"] = string.Join(", ", families);
            }
        }

        public static void ParseCssFontStyle(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, FontStyles);
            if (word != null)
            {
                // XAML FontStyle names: italic becomes Italic.
                localProperties["font-style"] = Capitalize(word);
            }
        }

        public static void ParseCssFontVariant(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, FontVariants);
            if (word != null)
            {
                localProperties["font-variant"] = word;
            }
        }

        public static void ParseCssFontWeight(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, FontWeights);
            if (word == null)
            {
                return;
            }
            // Maps CSS weights to XAML FontWeight names. normal and 400 fall to Normal, and the
            // relative bolder and lighter are stored as Bold and Light without looking at any
            // parent weight.
            switch (word)
            {
                case "bold": case "bolder": case "700": localProperties["font-weight"] = "Bold"; break;
                case "lighter": case "300": localProperties["font-weight"] = "Light"; break;
                case "100": localProperties["font-weight"] = "Thin"; break;
                case "200": localProperties["font-weight"] = "ExtraLight"; break;
                case "500": localProperties["font-weight"] = "Medium"; break;
                case "600": localProperties["font-weight"] = "SemiBold"; break;
                case "800": localProperties["font-weight"] = "ExtraBold"; break;
                case "900": localProperties["font-weight"] = "Black"; break;
                default: localProperties["font-weight"] = "Normal"; break;
            }
        }

        public static void ParseCssTextDecoration(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "none", "underline", "overline", "line-through" });
            if (word != null)
            {
                // XAML TextDecorations names, with none giving None.
                localProperties["text-decoration"] = word == "underline" ? "Underline" : word == "overline" ? "OverLine" : word == "line-through" ? "Strikethrough" : "None";
            }
        }

        public static void ParseCssTextTransform(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "none", "capitalize", "uppercase", "lowercase" });
            if (word != null)
            {
                // Stored lower-case as read; no XAML name is made here.
                localProperties["text-transform"] = word;
            }
        }

        /// <summary>
        /// Of the background shorthand only the colour is kept (as background-color).
        /// </summary>
        public static void ParseCssBackground(string value, ref int i, Hashtable localProperties)
        {
            // Walks every token of the shorthand to the end. Images, repeat and position keywords
            // and numeric lengths are passed over, and each token that reads as a colour
            // overwrites background-color, so the last one wins. Example: "url(a.png) no-repeat
            // #fff" stores background-color "#FFFFFF".
            while (true)
            {
                SkipWhiteSpace(value, ref i);
                if (i >= value.Length)
                {
                    return;
                }
                int start = i;
                string token = ReadToken(value, ref i);
                string lower = token.ToLowerInvariant();
                // An empty token means i sits on a comma or slash, which ReadToken stops at
                // without consuming. Stepping over it keeps the loop moving.
                if (token.Length == 0)
                {
                    i++;
                }
                else if (!BackgroundWords.Contains(lower) && !lower.StartsWith("url(") && !char.IsDigit(lower[0]) && lower[0] != '.' && lower[0] != '-')
                {
                    // ReadToken has already moved i past the token; going back lets ParseCssColor
                    // read the token itself.
                    i = start;
                    ParseCssColor(value, ref i, localProperties, "background-color");
                    // A word that is not a colour is skipped by its length, so every pass
                    // advances.
                    if (i == start)
                    {
                        i += token.Length;
                    }
                }
            }
        }

        public static void ParseCssTextAlign(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "left", "right", "center", "justify", "start", "end" });
            if (word != null)
            {
                // start and end are mapped as for left-to-right text; justify becomes Justify.
                localProperties["text-align"] = word == "start" ? "Left" : word == "end" ? "Right" : Capitalize(word);
            }
        }

        public static void ParseCssVerticalAlign(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "baseline", "sub", "super", "top", "text-top", "middle", "bottom", "text-bottom" });
            if (word == null)
            {
                return;
            }
            // middle becomes Center, and sub and super become the XAML Subscript and Superscript.
            // baseline, top and bottom are only capitalised.
            switch (word)
            {
                case "sub": localProperties["vertical-align"] = "Subscript"; break;
                case "super": localProperties["vertical-align"] = "Superscript"; break;
                case "text-top": localProperties["vertical-align"] = "TextTop"; break;
                case "middle": localProperties["vertical-align"] = "Center"; break;
                case "text-bottom": localProperties["vertical-align"] = "TextBottom"; break;
                default: localProperties["vertical-align"] = Capitalize(word); break;
            }
        }

        /// <summary>
        /// A length: a number with an optional unit. px and unitless are stored as the number, pt,
        /// pc, in, cm, mm, em and rem are converted to pixels (1em = 16px), % is kept. A negative
        /// length is dropped when mustBeNonNegative is set. Example: "12pt" stores "16".
        /// </summary>
        public static void ParseCssSize(string value, ref int i, Hashtable localProperties, string propertyName, bool mustBeNonNegative)
        {
            // White space is skipped before start is taken, so a failed parse leaves i after the
            // blanks, not before them.
            SkipWhiteSpace(value, ref i);
            int start = i;
            if (i < value.Length && (value[i] == '-' || value[i] == '+'))
            {
                i++;
            }
            // Only digits and dots are collected, so "1e3" reads 1 and then stops on the unknown
            // unit e.
            while (i < value.Length && (char.IsDigit(value[i]) || value[i] == '.'))
            {
                i++;
            }
            double number;
            // A lone sign, a lone dot or "1.2.3" fails here, and i goes back to start.
            if (!double.TryParse(value.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                i = start;
                return;
            }
            int unitStart = i;
            while (i < value.Length && (char.IsLetter(value[i]) || value[i] == '%'))
            {
                i++;
            }
            string unit = value.Substring(unitStart, i - unitStart).ToLowerInvariant();
            // A rejected negative length stores nothing, but i stays after it, so the value is
            // still consumed.
            if (mustBeNonNegative && number < 0)
            {
                return;
            }
            string result;
            // Conversions use 96 pixels per inch: 1pt is 96/72 px, 1pc is 12pt or 16px, and 1cm is
            // 96/2.54, about 37.8px. em and rem use a fixed 16px. Example: "1.5em" stores "24".
            switch (unit)
            {
                case "":
                case "px": result = Format(number); break;
                case "%": result = Format(number) + "%"; break;
                case "pt": result = Format(number * 96 / 72); break;
                case "pc": result = Format(number * 16); break;
                case "in": result = Format(number * 96); break;
                case "cm": result = Format(number * 96 / 2.54); break;
                case "mm": result = Format(number * 96 / 25.4); break;
                case "em":
                case "rem": result = Format(number * 16); break;
                // Any other unit stores nothing, and i is already past it.
                default: return;
            }
            localProperties[propertyName] = result;
        }

        /// <summary>
        /// #rgb, #rgba, #rrggbb, #rrggbbaa, rgb(r,g,b), rgba(r,g,b,a) or a colour name. Example:
        /// "rgba(255,0,0,0.5)" stores "#80FF0000".
        /// </summary>
        public static void ParseCssColor(string value, ref int i, Hashtable localProperties, string propertyName)
        {
            // start is taken after white space, so a failed read puts i back there;
            // ParseCssBackground detects the failure by i == start.
            SkipWhiteSpace(value, ref i);
            int start = i;
            string token = ReadToken(value, ref i);
            string lower = token.ToLowerInvariant();
            string color = null;
            if (lower.StartsWith("#"))
            {
                string hex = lower.Substring(1);
                // Short forms double each digit: "#f08" becomes "ff0088".
                if (hex.Length == 3 || hex.Length == 4)
                {
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                }
                if (hex.All(Uri.IsHexDigit) && (hex.Length == 6 || hex.Length == 8))
                {
                    // CSS puts alpha last (#RRGGBBAA) while XAML wants it first (#AARRGGBB), so an
                    // 8-digit value is rotated: "#ff000080" gives "#80FF0000".
                    color = hex.Length == 6 ? "#" + hex.ToUpperInvariant() : "#" + hex.Substring(6, 2).ToUpperInvariant() + hex.Substring(0, 6).ToUpperInvariant();
                }
            }
            else if ((lower.StartsWith("rgb(") || lower.StartsWith("rgba(")) && lower.EndsWith(")"))
            {
                // The text inside the parentheses is split on commas, spaces and slashes, so both
                // "rgb(255,0,0)" and "rgb(255 0 0 / 50%)" give three or four parts.
                string[] parts = lower.Substring(lower.IndexOf('(') + 1).TrimEnd(')').Split(new[] { ',', ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3 || parts.Length == 4)
                {
                    var channels = new int[4];
                    bool ok = true;
                    for (int c = 0; c < parts.Length && ok; c++)
                    {
                        bool percent = parts[c].EndsWith("%");
                        double number;
                        ok = double.TryParse(parts[c].TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                        // Colour channels are 0-255 numbers or percentages times 2.55. Alpha is a
                        // 0-1 fraction times 255, or a percentage. All are clamped to 0-255 and
                        // rounded; Math.Round rounds halves to even, so an alpha of 0.5 gives
                        // 127.5, then 128, which is hex 80.
                        double scale = c == 3 ? (percent ? 2.55 : 255) : (percent ? 2.55 : 1);
                        channels[c] = (int)Math.Round(Math.Max(0, Math.Min(255, number * scale)));
                    }
                    if (ok)
                    {
                        // An opaque colour is written without alpha, as #RRGGBB.
                        int alpha = parts.Length == 4 ? channels[3] : 255;
                        color = alpha == 255
                            ? string.Format("#{0:X2}{1:X2}{2:X2}", channels[0], channels[1], channels[2])
                            : string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, channels[0], channels[1], channels[2]);
                    }
                }
            }
            else if (lower.Length > 0 && lower.All(char.IsLetter))
            {
                // Any all-letter word is passed on unchanged as a colour name; only transparent is
                // capitalised.
                color = lower == "transparent" ? "Transparent" : lower;
            }
            if (color == null)
            {
                i = start;
                return;
            }
            localProperties[propertyName] = color;
        }

        /// <summary>
        /// One to four values (top, right, bottom, left as in CSS), stored as name-top,
        /// name-right, name-bottom and name-left: colours for border-color, keywords for
        /// border-style, lengths otherwise (only margin may be negative).
        /// </summary>
        public static void ParseCssRectangleProperty(string value, ref int i, Hashtable localProperties, string propertyName)
        {
            var values = new List<string>();
            // A scratch table reused for each value under the key v, so the single-value parsers
            // can be called without touching the caller's table.
            var one = new Hashtable();
            while (values.Count < 4)
            {
                SkipWhiteSpace(value, ref i);
                int start = i;
                one.Clear();
                // What counts as one value depends on the property: a colour, a border-style
                // keyword, or a width keyword or length.
                if (propertyName == "border-color")
                {
                    ParseCssColor(value, ref i, one, "v");
                }
                else if (propertyName == "border-style")
                {
                    string word = ReadKeyword(value, ref i, BorderStyles);
                    if (word != null)
                    {
                        one["v"] = Capitalize(word);
                    }
                }
                else
                {
                    ParseBorderWidthKeyword(value, ref i, one);
                    if (!one.ContainsKey("v"))
                    {
                        // Only margin may be negative. For any other property, a negative length
                        // stores nothing and ends the list.
                        ParseCssSize(value, ref i, one, "v", propertyName != "margin");
                    }
                }
                // The list stops at the first value that cannot be read, and the values read
                // before it are kept.
                if (!one.ContainsKey("v") || i == start)
                {
                    break;
                }
                values.Add((string)one["v"]);
            }
            if (values.Count == 0)
            {
                return;
            }
            // The usual CSS expansion: one value serves all sides, two give vertical then
            // horizontal, and three give top, horizontal, bottom. Example: "1px 2px 3px" stores
            // top 1, right 2, bottom 3 and left 2, copied from right.
            string top = values[0];
            string right = values.Count > 1 ? values[1] : top;
            string bottom = values.Count > 2 ? values[2] : top;
            string left = values.Count > 3 ? values[3] : right;
            localProperties[propertyName + "-top"] = top;
            localProperties[propertyName + "-right"] = right;
            localProperties[propertyName + "-bottom"] = bottom;
            localProperties[propertyName + "-left"] = left;
        }

        /// <summary>
        /// The border shorthand: width, style and colour in any order, for all four sides.
        /// </summary>
        public static void ParseCssBorder(string value, ref int i, Hashtable localProperties)
        {
            var one = new Hashtable();
            while (true)
            {
                SkipWhiteSpace(value, ref i);
                if (i >= value.Length)
                {
                    return;
                }
                int start = i;
                string key = null;
                one.Clear();
                // Each token is tried as a width first, then as a style keyword, then as a colour.
                // So "none" ends up as style None, never as a colour.
                ParseBorderWidthKeyword(value, ref i, one);
                if (!one.ContainsKey("v"))
                {
                    ParseCssSize(value, ref i, one, "v", true);
                }
                if (one.ContainsKey("v"))
                {
                    key = "border-width";
                }
                else
                {
                    string word = ReadKeyword(value, ref i, BorderStyles);
                    if (word != null)
                    {
                        one["v"] = Capitalize(word);
                        key = "border-style";
                    }
                    else
                    {
                        ParseCssColor(value, ref i, one, "v");
                        key = one.ContainsKey("v") ? "border-color" : null;
                    }
                }
                // A token that cannot be read ends the shorthand; values already found stay
                // stored.
                if (key == null || i == start)
                {
                    return;
                }
                // Every part found is written to all four sides. Example: "1px solid red" stores
                // border-width-* "1", border-style-* "Solid" and border-color-* "red".
                foreach (string side in new[] { "-top", "-right", "-bottom", "-left" })
                {
                    localProperties[key + side] = one["v"];
                }
            }
        }

        public static void ParseCssFloat(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "left", "right", "none" });
            if (word != null)
            {
                localProperties["float"] = word;
            }
        }

        public static void ParseCssClear(string value, ref int i, Hashtable localProperties)
        {
            string word = ReadKeyword(value, ref i, new[] { "none", "left", "right", "both" });
            if (word != null)
            {
                localProperties["clear"] = word;
            }
        }

        /// <summary>
        /// A transform list. rotate(a) is stored as "rotate" in degrees (deg, rad, grad or turn),
        /// scale(x[,y]), scaleX and scaleY as "scale" = "x,y". The whole value is kept under the
        /// property's own name. With fillDefaults, a list that has one of the two gets the other
        /// as well: "rotate" = "0" or "scale" = "1,1".
        /// Example: "rotate(90deg) scale(2)" stores rotate "90" and scale "2,2".
        /// </summary>
        public static void ParseWebkittransform(string value, ref int i, Hashtable localProperties, string propertyName, bool fillDefaults)
        {
            // Null means the function did not occur, so fillDefaults can tell which half to
            // supply.
            double? rotate = null;
            double? scaleX = null;
            double? scaleY = null;
            int begin = i;
            while (true)
            {
                SkipWhiteSpace(value, ref i);
                // Each pass takes the text before the next '(' as the function name and the text
                // up to the first ')' after it as arguments. The loop stops when no complete pair
                // remains, and any trailing text is not consumed.
                int open = value.IndexOf('(', i);
                int close = open < 0 ? -1 : value.IndexOf(')', open);
                if (close < 0)
                {
                    break;
                }
                string function = value.Substring(i, open - i).Trim().ToLowerInvariant();
                string[] args = value.Substring(open + 1, close - open - 1).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                i = close + 1;
                double number;
                // Names are compared lower-cased, so scaleX and rotateZ match scalex and rotatez.
                // translate, skew and any other function are consumed but ignored.
                switch (function)
                {
                    case "rotate":
                    case "rotatez":
                        if (args.Length > 0 && TryParseAngle(args[0], out number))
                        {
                            rotate = number;
                        }
                        break;
                    case "scale":
                        if (args.Length > 0 && TryParseNumber(args[0], out number))
                        {
                            scaleX = number;
                            scaleY = number;
                            if (args.Length > 1 && TryParseNumber(args[1], out number))
                            {
                                scaleY = number;
                            }
                        }
                        break;
                    case "scalex":
                        if (args.Length > 0 && TryParseNumber(args[0], out number))
                        {
                            scaleX = number;
                        }
                        break;
                    case "scaley":
                        if (args.Length > 0 && TryParseNumber(args[0], out number))
                        {
                            scaleY = number;
                        }
                        break;
                }
            }
            if (i > begin)
            {
                // The consumed span, from the first function to the last ')', is kept as written
                // under propertyName.
                localProperties[propertyName] = value.Substring(begin, i - begin).Trim();
            }
            bool any = rotate.HasValue || scaleX.HasValue || scaleY.HasValue;
            if (rotate.HasValue || (fillDefaults && any))
            {
                localProperties["rotate"] = Format(rotate ?? 0);
            }
            // A lone scaleX(2) stores scale "2,1", because the missing axis defaults to 1 even
            // without fillDefaults.
            if (scaleX.HasValue || scaleY.HasValue || (fillDefaults && any))
            {
                localProperties["scale"] = Format(scaleX ?? 1) + "," + Format(scaleY ?? 1);
            }
        }

        private static void ParseBorderWidthKeyword(string value, ref int i, Hashtable one)
        {
            string word = ReadKeyword(value, ref i, new[] { "thin", "medium", "thick" });
            if (word != null)
            {
                // thin, medium and thick become 1, 3 and 5 pixels.
                one["v"] = word == "thin" ? "1" : word == "medium" ? "3" : "5";
            }
        }

        private static bool TryParseAngle(string text, out double degrees)
        {
            text = text.ToLowerInvariant();
            double factor = 1;
            // grad is tested before rad because "10grad" also ends in rad and would leave "10g".
            // The 0.9 factor comes from 400grad being 360deg. Example: "0.5turn" is 0.5 × 360 =
            // 180 degrees, and a bare number counts as degrees.
            foreach (var unit in new[] { new KeyValuePair<string, double>("grad", 0.9), new KeyValuePair<string, double>("deg", 1),
                new KeyValuePair<string, double>("rad", 180 / Math.PI), new KeyValuePair<string, double>("turn", 360) })
            {
                if (text.EndsWith(unit.Key))
                {
                    text = text.Substring(0, text.Length - unit.Key.Length);
                    factor = unit.Value;
                    break;
                }
            }
            bool ok = TryParseNumber(text, out degrees);
            // After a failed parse degrees is 0 and stays 0; the caller checks the returned flag.
            degrees *= factor;
            return ok;
        }

        private static bool TryParseNumber(string text, out double number)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// The invariant culture keeps a dot as the decimal separator, so 1.5 is written "1.5"
        /// whatever the thread culture.
        /// </summary>
        private static string Format(double number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        private static string Capitalize(string word)
        {
            // Callers pass only matched keywords, which are never empty.
            return char.ToUpperInvariant(word[0]) + word.Substring(1);
        }

        private static void SkipWhiteSpace(string value, ref int i)
        {
            while (i < value.Length && char.IsWhiteSpace(value[i]))
            {
                i++;
            }
        }

        /// <summary>
        /// Reads up to the next white space, comma or slash outside parentheses.
        /// </summary>
        private static string ReadToken(string value, ref int i)
        {
            // depth counts open parentheses, so separators inside rgb(...) or url(...) do not end
            // the token: in "rgb(1, 2, 3) red" the first token is "rgb(1, 2, 3)". An empty string
            // comes back when i already sits on a separator, and the separator itself is not
            // consumed.
            int start = i;
            int depth = 0;
            while (i < value.Length)
            {
                char c = value[i];
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (depth <= 0 && (char.IsWhiteSpace(c) || c == ',' || c == '/'))
                {
                    break;
                }
                i++;
            }
            return value.Substring(start, i - start);
        }

        /// <summary>
        /// Reads the next token and returns it (lower case) when it is one of the keywords;
        /// otherwise i is left where it was and null is returned.
        /// </summary>
        private static string ReadKeyword(string value, ref int i, string[] keywords)
        {
            // White space is skipped before start is taken, so on a miss i stays after the blanks.
            SkipWhiteSpace(value, ref i);
            int start = i;
            string token = ReadToken(value, ref i).ToLowerInvariant();
            if (keywords.Contains(token))
            {
                return token;
            }
            i = start;
            return null;
        }
    }
}
