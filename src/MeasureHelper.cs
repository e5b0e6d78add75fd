/*
 * Measures text for one fixed font setup (family, size, bold, italic and formatting mode) using
 * WPF FormattedText. The constructor compares the widths of "W" and "." to decide whether the font
 * is fixed-width. If it is, GetStringSize multiplies the string length by one stored character
 * size, as long as no character above 255 remains after trimming. Otherwise, single characters
 * from 32 to 127 come from a lazily built width table, and all other strings are measured
 * directly. GetCharacterPairKerningAdjustment works out pair kerning from these sizes and
 * remembers every answer in one of two collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    internal class MeasureHelper
    {
        /// <summary>
        /// The range LOWCHAR..HIGHCHAR runs from 32 to 127 inclusive, which is 96 characters and
        /// matches CACHE_SIZE; changing either bound means changing the cache size too.
        /// </summary>
        readonly private char LOWCHAR = ' ';   // 32 dec = 0x20
        readonly private char HIGHCHAR = (char)127;
        readonly private int CACHE_SIZE = 96;

        bool _fontBold;
        bool _fontItalic;
        FontFamily _fontFamily;
        double _fontSize;
        bool _isFontFixedSize;
        Size _fixedCharacterSize;
        TextBlock _measuringTextBlock;
        /// <summary>
        /// Per-character widths indexed by CacheIndexFromChar; stays null until CachedWidths is
        /// first read.
        /// </summary>
        double[] _cachedWidths = null;
        /// <summary>
        /// Filled in as a side effect of building CachedWidths and returned as the height of every
        /// cached single-character size.
        /// </summary>
        double _cachedHeight = 0.0d;
        /// <summary>
        /// Pairs whose measured kerning is positive, mapped to that adjustment.
        /// </summary>
        Dictionary<Tuple<char, char>, float> _characterPairKerningAdjustments = null;
        /// <summary>
        /// Pairs already measured as having no positive adjustment, so they are not measured again.
        /// </summary>
        HashSet<Tuple<char, char>> _characterPairsWithNoKerningAdjustments = null;
        Typeface _typeface;

        /// <summary>
        /// ThreadStatic, so each thread lazily fills its own copy on first use.
        /// </summary>
        [ThreadStatic]
        static SolidColorBrush s_dummyBrush;

        TextFormattingMode _textFormattingMode;

        #region Internal Methods

        internal MeasureHelper(bool fontBold, bool fontItalic, FontFamily fontFamily, double fontSize, TextFormattingMode textFormattingMode)
        {
            _fontBold = fontBold;
            _fontItalic = fontItalic;
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            _textFormattingMode = textFormattingMode;

            // Must run before any measuring, because every GetStringSize call reads
            // IsFontFixedSize and FixedCharacterSize.
            UpdateFixedWidthInfo();
        }

        #region FixedCharacterSize

        internal Size FixedCharacterSize
        {
            get { return _fixedCharacterSize; }
        }

        #endregion //FixedCharacterSize

        #region IsFontFixedSize

        internal bool IsFontFixedSize
        {
            get { return _isFontFixedSize; }
        }

        #endregion //IsFontFixedSize


        /// <summary>
        /// Built once on first use from the stored family, italic and bold flags, and then reused
        /// by every FormattedText that GetFormattedTextHelper creates.
        /// </summary>
        internal Typeface Typeface
        {
            get 
            {
                if (_typeface == null)
                    _typeface = new Typeface(_fontFamily, 
                        TextDocumentAppearance.FontStyleFromIsItalic(_fontItalic), 
                        TextDocumentAppearance.FontWeightFromIsBold(_fontBold),
                        FontStretches.Normal);

                return _typeface; 
            }
        }
        #endregion Internal Methods

        #region Private Members

        #region CachedWidths

        /// <summary>
        /// Each width is the width of 30 copies of the character divided by 30; for example, a
        /// 30-character run measuring 210 gives 7.
        /// </summary>
        private double[] CachedWidths
        {
            get
            {
                if (_cachedWidths == null)
                {
                    // Only cache width from LOWCHAR up to HIGHCHAR.
                    _cachedWidths = new double[this.CACHE_SIZE];

                    Size measure = Size.Empty;
                    int j = 0;  // keep track of cache position in position independant way
                    
                    string chars = null;
                    for (int i = LOWCHAR; i <= HIGHCHAR; i++)
                    {
                        chars = string.Empty;
                        // Padding the empty string to 30 with character i builds the run of 30
                        // identical characters.
                        chars = chars.PadRight(30, (char)i);
                        measure = this.MeasureText(chars);
                        _cachedWidths[j] = measure.Width / 30.0d;
                        // This is overwritten on every pass, so the height that is kept is the one
                        // measured for HIGHCHAR.
                        _cachedHeight = measure.Height;
                        j++;
                    }
                }

                return _cachedWidths;
            }
        }

        #endregion //CachedWidths

        #region CharacterPairKerningAdjustments

        private Dictionary<Tuple<char, char>, float> CharacterPairKerningAdjustments
        {
            get
            {
                if (_characterPairKerningAdjustments == null)
                {
                    _characterPairKerningAdjustments = new Dictionary<Tuple<char, char>, float>(100);
                }
                return _characterPairKerningAdjustments;
            }
        }

        #endregion //CharacterPairKerningAdjustments

        #region CharacterPairsWithNoKerningAdjustments

        private HashSet<Tuple<char, char>> CharacterPairsWithNoKerningAdjustments
        {
            get
            {
                if (_characterPairsWithNoKerningAdjustments == null)
                {
                    _characterPairsWithNoKerningAdjustments = new HashSet<Tuple<char, char>>();
                }
                return _characterPairsWithNoKerningAdjustments;
            }
        }

        #endregion //CharacterPairsWithNoKerningAdjustments

        #region DummyBrush
        /// <summary>
        /// Only needed to satisfy the FormattedText constructor; the brush color has no effect on
        /// the measured size.
        /// </summary>
        private static SolidColorBrush DummyBrush
        {
            get { return s_dummyBrush ?? (s_dummyBrush = Brushes.Black); }
        }
        #endregion //DummyBrush

        #region MeasuringTextBlock

        private TextBlock MeasuringTextBlock
        {
            get
            {
                if (_measuringTextBlock == null)
                {
                    _measuringTextBlock = new TextBlock();
                    _measuringTextBlock.FontFamily = _fontFamily;
                    _measuringTextBlock.FontSize = _fontSize;
                    _measuringTextBlock.FontWeight = TextDocumentAppearance.FontWeightFromIsBold(_fontBold);
                    _measuringTextBlock.FontStyle = TextDocumentAppearance.FontStyleFromIsItalic(_fontItalic);
                }

                return _measuringTextBlock;
            }
        }

        #endregion //MeasuringTextBlock-Property

        /// <summary>
        /// Returns 0 for fixed-width fonts. Otherwise the collection with more entries is searched
        /// first, and a hit returns at once. On a miss, the adjustment is width(char1) +
        /// width(char2) - width(pair). For example, widths of 7 and 6 with a pair width of 12 give
        /// 1, which is stored and returned.
        /// </summary>
        internal double GetCharacterPairKerningAdjustment(char char1, char char2)
        {
            if (this.IsFontFixedSize)
            {
                return 0.0d;
            }

            Tuple<char, char> characterPair = new Tuple<char, char>(char1, char2);
            if (this.CharacterPairsWithNoKerningAdjustments.Count > this.CharacterPairKerningAdjustments.Count)
            {
                if (this.CharacterPairsWithNoKerningAdjustments.Contains(characterPair))
                {
                    return 0.0;
                }
                else if (this.CharacterPairKerningAdjustments.Keys.Contains(characterPair))
                {
                    return Convert.ToDouble(this.CharacterPairKerningAdjustments[characterPair]);
                }
            }
            else
            {
                if (this.CharacterPairKerningAdjustments.Keys.Contains(characterPair))
                {
                    return Convert.ToDouble(this.CharacterPairKerningAdjustments[characterPair]);
                }
                else if (this.CharacterPairsWithNoKerningAdjustments.Contains(characterPair))
                {
                    return 0.0;
                }
            }

            // The single-character widths usually come from the cached table, while the
            // two-character pair is always measured in full.
            double measure = this.GetStringSize(new string(new char[] { char1, char2 })).Width;
            double measure1 = this.GetStringSize(new string(char1, 1)).Width;
            double measure2 = this.GetStringSize(new string(char2, 1)).Width;

            double charPairAdjustmentCalculation = (measure1 + measure2 - measure);
            if (charPairAdjustmentCalculation > 0.0)
            {
                // Add cannot collide here, because both lookups above missed this pair.
                this.CharacterPairKerningAdjustments.Add(characterPair, (float)charPairAdjustmentCalculation);
                return charPairAdjustmentCalculation;
            }

            // Zero or negative differences are both recorded as no adjustment and reported as 0.
            this.CharacterPairsWithNoKerningAdjustments.Add(characterPair);
            return 0.0;
        }

        internal Size GetStringSize(string text)
        {
            return this.GetStringSize(text, true);
        }

        internal Size GetStringSize(string text, bool useCachedFixedCharacterSizeIfFontIsFixed)
        {
            // A null or empty string measures as zero by zero.
            if (string.IsNullOrEmpty(text))
            {
                return new Size(0.0d, 0.0d);
            }

            // non-fixed size font or Unicode string so use full measuring approach
            bool canUseFixedCharacterSize = this.IsFontFixedSize;
            // The fixed-width shortcut is used only when no character above 255 remains after
            // trimming.
            if (canUseFixedCharacterSize)
                canUseFixedCharacterSize = !ContainsUnicodeCharacters(text);

            // For example, 4 characters with a fixed size of 8x16 give 32x16.
            if (canUseFixedCharacterSize && useCachedFixedCharacterSizeIfFontIsFixed)
            {
                // Cache the fixed size calculation since this is such a common operation
                return new Size(text.Length * this.FixedCharacterSize.Width, this.FixedCharacterSize.Height);
            }

            // This is reached for proportional fonts, for Unicode text, or when the caller
            // declined the fixed shortcut. Only in the first two cases can a single printable
            // ASCII character use the table.
            if ((!canUseFixedCharacterSize) && text.Length == 1)
            {
                char c = text[0];
                if (c >= LOWCHAR
                    && c <= HIGHCHAR)
                {
                    return new Size(this.CachedWidths[this.CacheIndexFromChar(c)], _cachedHeight);
                }
            }

            // Multi-character strings, characters outside 32..127, and fixed-font strings whose
            // caller declined the shortcut all fall through to a full measurement.
            return this.MeasureText(text);
        }


        #region CacheIndexFromChar
        /// <summary>
        /// Returns the dimension (Height or Width) cache index based on the specified char
        /// </summary>
        /// <param name="c">The char</param>
        /// <returns>The cache index</returns>
        private int CacheIndexFromChar(char c)
        {
            // For example, 'A' (65) minus LOWCHAR (32) gives index 33; callers must pass only
            // characters from 32 to 127.
            return c - this.LOWCHAR;
		} 
		#endregion //CacheIndexFromChar

        #region ContainsUnicodeCharacters

        /// <summary>
        /// Leading and trailing whitespace is ignored, and any remaining character above 255 makes
        /// the result true.
        /// </summary>
        private static bool ContainsUnicodeCharacters(string text)
        {
            string trimmedText = text.Trim();
            
            for (int i = 0; i < trimmedText.Length; i++)
            {
                if (trimmedText[i] > 255)
                    return true;
            }

            return false;
        }

        #endregion //ContainsUnicodeCharacters

        #region GetFormattedTextHelper

        /// <summary>
        /// Returns a FormattedText instance based on the specified text string
        /// </summary>
        /// <param name="text">The text</param>
        /// <returns></returns>
        private FormattedText GetFormattedTextHelper(string text)
        {
            // Formatted with the current UI culture, left to right, using the lazily built
            // Typeface.
            FormattedText info = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentUICulture,
                System.Windows.FlowDirection.LeftToRight,
                this.Typeface,
                _fontSize,
                DummyBrush,
                null,
                _textFormattingMode);

            // Italic and bold are also applied to the whole text here, on top of what the typeface
            // already sets.
            if (_fontItalic)
                info.SetFontStyle(FontStyles.Italic);
            if (_fontBold)
                info.SetFontWeight(FontWeights.Bold);

            return info;
        }

        #endregion //GetFormattedTextHelper

        #region MeasureText

        private Size MeasureText(string text)
        {
            FormattedText freeFormFormattedText = this.GetFormattedTextHelper(text);

            // The width includes trailing whitespace, so runs of spaces measure as non-zero, and
            // the height is the larger of Extent and Height.
            return new Size(freeFormFormattedText.WidthIncludingTrailingWhitespace, Math.Max(freeFormFormattedText.Extent, freeFormFormattedText.Height));
        }

        #endregion //MeasureText

        #region UpdateFixedWidthInfo

        private void UpdateFixedWidthInfo()
        {
            Size test1 = this.MeasureText("W");
            Size test2 = this.MeasureText(".");

            // The font counts as fixed-width only when "W" and "." measure exactly equal; in that
            // case the size of "W" becomes the per-character size, and otherwise the size is zero.
            _isFontFixedSize = (test1.Width == test2.Width);

            _fixedCharacterSize = _isFontFixedSize ? test1 : new Size(0.0d, 0.0d);
        } 
        #endregion //UpdateFixedWidthInfo

        #endregion //Private Members
    }
}
