/*
 * Holds font and brush settings for text, each as an explicitly set value plus an ambient fallback
 * supplied by OnAmbientPropertyChanged. Getters return the explicit value when one is set and the
 * ambient value otherwise. Unset is marked by null for bools, families and brushes, and by NaN for
 * FontSize. The IsXxxSet properties expose this state so SetPropertiesHelper copies only explicit
 * values, which is how CloneFrom and MergeAppearance layer one appearance over another.
 * Measurement goes through a MeasureHelper chosen from the resolved font settings and shared
 * through a per-thread cache that is weakly held. Setters affecting measurement drop this
 * instance's helper so it is looked up again on next use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Contains font style and color related information for a document segment.
    /// </summary>
	/// <suggestedreading />
    public class TextDocumentAppearance
    {
        #region Private Members

        /// <summary>
        /// Null means not set, so FontBold falls back to _fontBoldAmbient, which defaults to false.
        /// </summary>
        Nullable<bool> _fontBold;
        bool _fontBoldAmbient;
        Nullable<bool> _fontItalic;
        bool _fontItalicAmbient;
        
        /// <summary>
        /// NaN marks FontSize as unset; assigning NaN through the setter returns to the ambient
        /// size.
        /// </summary>
        double _fontSize = double.NaN;
        double _fontSizeAmbient;

        FontFamily _fontFamily;
        FontFamily _fontFamilyAmbient;

        Brush _foreground;
        Brush _foregroundAmbient;

        Brush _background;
        Brush _backgroundAmbient;

        /// <summary>
        /// Has no ambient counterpart. It is set to Display in the constructor and overwritten by
        /// every OnAmbientPropertyChanged call.
        /// </summary>
        TextFormattingMode _textFormattingMode;

        /// <summary>
        /// Link to a helper that may be shared with other instances; null forces a fresh cache
        /// lookup.
        /// </summary>
        MeasureHelper _measureHelper;

        /// <summary>
        /// Each thread gets its own cache. The WeakReference lets the garbage collector reclaim the
        /// dictionary, while helpers already referenced by instances stay alive through
        /// _measureHelper.
        /// </summary>
        [ThreadStatic]
        private static WeakReference s_measureHelpersCache;

        #endregion //Private Members	
        
        #region Constructor

        /// <summary>
        /// Initializes a new TextDocumentAppearance instance.
        /// </summary>
        public TextDocumentAppearance()
        {
            // These defaults apply until ambient values are pushed in: transparent brushes,
            // Consolas at 12, and not bold or italic.
            _foregroundAmbient = Brushes.Transparent;
            _backgroundAmbient = Brushes.Transparent;
            _fontFamilyAmbient = new FontFamily("Consolas");
            _fontSizeAmbient = 12d;
            // Assigned through the property, so the measure helper reference is reset as well.
            TextFormattingMode = System.Windows.Media.TextFormattingMode.Display;
        }

        #endregion //Constructor	

        #region Properties

        #region Public

				#region Background

		/// <summary>
		/// Returns/sets the background brush that will be applied to the characters in the document.
		/// </summary>
		public Brush Background
		{
			get 
			{ 
				// Assigning null restores the ambient brush. Brush setters do not reset the
				// measure helper because brushes do not affect measurement.
				return _background == null ? _backgroundAmbient : _background; 
			}
			set 
			{ 
				_background = value; 
			}
		}
        #endregion //Background

        #region FontBold
        
        /// <summary>
        /// Returns/sets whether the text of a document should be drawn in bold font.
        /// </summary>
        public bool FontBold
        {
            get 
            {
                // For example, a new instance returns false, and after FontBold = true it returns
                // true whatever the ambient value. Because the setter takes a bool, the property
                // cannot be returned to unset through it.
                return _fontBold ?? _fontBoldAmbient;
            }
            set 
            { 
				_fontBold = value;
				_measureHelper = null;
            }
        }

        #endregion //FontBold
        
        #region FontItalic

        /// <summary>
        /// Returns/sets whether the text of a document should be drawn in italic font.
        /// </summary>
        public bool FontItalic
        {
            get 
            {
                return _fontItalic ?? _fontItalicAmbient;
            }
            set 
            { 
				_fontItalic = value;
				_measureHelper = null;
            }
        }

        #endregion //FontItalic

        #region FontFamily
        
        /// <summary>
        /// Returns/sets the font family to use when drawing the text of a document.
        /// </summary>
        public FontFamily FontFamily
        {
            get 
            {
				return _fontFamily ?? _fontFamilyAmbient;
            }
            set 
            { 
				_fontFamily = value;
				_measureHelper = null;
			}
        }

        #endregion //FontFamily
        
        #region FontSize
        
        /// <summary>
        /// Returns/sets the font size to use when drawing the text of a document.
        /// </summary>
        public double FontSize
		{
			get
			{
				// An explicit size always beats the ambient one. For example, with no size set and
				// an ambient size of 12, this returns 12; after FontSize = 14, it returns 14.
				return double.IsNaN(_fontSize) ? _fontSizeAmbient : _fontSize;
			}
			set
			{
				_fontSize = value;
				_measureHelper = null;
			}
        }

        #endregion //FontSize
        
		#region FontStyle

		/// <summary>
		/// Returns the style to use when drawing the text of a document.
		/// </summary>
		public FontStyle FontStyle
		{
			get 
			{
				return FontStyleFromIsItalic(this.FontItalic);
			}
		}

		#endregion //FontStyle

		#region FontWeight

		/// <summary>
		/// Returns the weight to use when drawing the text of a document.
		/// </summary>
		public FontWeight FontWeight
		{
			get 
			{
				return FontWeightFromIsBold(this.FontBold);
			}
		}

		#endregion //FontWeight

		#region Foreground

		/// <summary>
		/// Returns/sets the brush to apply to the characters when drawing the text of a document.
		/// </summary>
		public Brush Foreground
		{
			get 
			{ 
				return _foreground == null ? _foregroundAmbient : _foreground; 
			}
			set 
			{ 
				_foreground = value; 
			}
		}
		#endregion //Foreground

		#region TextFormattingMode

		/// <summary>
		/// Returns/sets the text formatting mode used when measuring and drawing the text of a document.
		/// </summary>
		public TextFormattingMode TextFormattingMode
		{
			get { return _textFormattingMode; }
			set
			{
				_textFormattingMode = value;
				// Formatting mode is part of the cache key, so the helper must be looked up again.
				_measureHelper = null;
			}
		}
		#endregion //TextFormattingMode

        #region Typeface

        /// <summary>
        /// Returns the typeface used when drawing the text of a document.
        /// </summary>
        public Typeface Typeface
        {
            get
            {
                {
                    // Reading the typeface may create and cache a MeasureHelper for the current
                    // settings.
                    return this.MeasureHelper.Typeface;
                }
            }
        }
        #endregion //Typeface
		
        #endregion //Public	
    
        #region Internal
		
		#region FixedCharacterSize

		internal Size FixedCharacterSize
        {
            get 
            {
                // Like the other measurement members, this resolves through the cached helper for
                // the current font settings.
                return this.MeasureHelper.FixedCharacterSize;
            }
        }
        #endregion //FixedCharacterSize

        #region IsBackgroundSet

        internal bool IsBackgroundSet
        {
            get
            {
                return this._background != null;
            }
        }
        #endregion //IsBackgroundSet

        #region IsFontBoldSet

        internal bool IsFontBoldSet
        {
            get
            {
                return this._fontBold != null;
            }
        }

        #endregion //IsFontBoldSet
        
        #region IsFontFontFamilySet

        internal bool IsFontFontFamilySet
        {
            get
            {
                return this._fontFamily != null;
            }
        }

        #endregion //IsFontFontFamilySet
        
        #region IsFontFixedSize

        /// <summary>
        /// Answered by the helper built from the current family, size, bold, italic and formatting
        /// mode.
        /// </summary>
        internal bool IsFontFixedSize
        {
            get 
            {
                return this.MeasureHelper.IsFontFixedSize;
            }
        }
        #endregion //IsFontFixedSize
        
        #region IsFontItalicSet

        internal bool IsFontItalicSet
        {
            get
            {
                return this._fontItalic != null;
            }
        }

        #endregion //IsFontItalicSet
        
        #region IsFontSizeSet

        internal bool IsFontSizeSet
        {
            get
            {
				// Any non-NaN value, including zero, counts as explicitly set.
				return !(double.IsNaN(_fontSize));
			}
        }

        #endregion //IsFontSizeSet

        #region IsForegroundSet

        internal bool IsForegroundSet
        {
            get
            {
                return this._foreground != null;
            }
        }
        #endregion //IsForegroundSet
        
        #region MeasureHelpersCache
        
        internal static Dictionary<string, MeasureHelper> MeasureHelpersCache
        {
            get
            {
                // When the weak target has been collected, a new empty dictionary replaces it and
                // earlier entries are no longer shared.
                Dictionary<string, MeasureHelper> measureHelpersCache = Infragistics.CoreUtilities.GetWeakReferenceTargetSafe(s_measureHelpersCache) as Dictionary<string, MeasureHelper>;
                if (measureHelpersCache == null)
                {
                    measureHelpersCache = new Dictionary<string, MeasureHelper>(5);
                    s_measureHelpersCache = new WeakReference(measureHelpersCache);
                }

                return measureHelpersCache;

            }
        }
        #endregion //MeasureHelpersCache
        
        #endregion //Internal	
    
        #region Private
		#region MeasureHelper

		private MeasureHelper MeasureHelper
		{
			get
			{
				if (_measureHelper == null)
				{
					StringBuilder sb = new StringBuilder(20);
					// The key concatenates the resolved family text, size, a bold flag, an italic
					// flag and the formatting mode. For example, size 12, bold, not italic and
					// Display give family text followed by "1210Display". Instances with equal
					// resolved settings therefore share one helper.
					sb.Append( this.FontFamily);
					sb.Append( this.FontSize.ToString());
					sb.Append( (this.FontBold == true) ? "1" : "0");
					sb.Append( (this.FontItalic == true) ? "1" : "0");
					sb.Append( this.TextFormattingMode);

					string key = sb.ToString();
					Dictionary<string, MeasureHelper> measureHelpersCache = TextDocumentAppearance.MeasureHelpersCache;

					// A cache hit reuses the shared helper; a miss creates one from the resolved
					// values and stores it for later instances on this thread.
					if ( measureHelpersCache.ContainsKey( key ))
					{
						this._measureHelper = measureHelpersCache[key];
					}
					else
					{
						MeasureHelper measureHelper = new MeasureHelper( FontBold, FontItalic, FontFamily, FontSize, TextFormattingMode );
						measureHelpersCache.Add( key, measureHelper );
						this._measureHelper = measureHelper;
					}
				}

				return this._measureHelper;
			}
		}
		#endregion //MeasureHelper
		#endregion //Private		

		#endregion //Properties	
    
		#region Methods

		#region Public

		#region None

		#endregion //None

		#endregion //Public

		#region Protected


		#endregion //Protected

		#region Internal

		#region CloneFrom

		/// <summary>
		/// Explicit values are copied only where set through SetPropertiesHelper, while ambient
		/// fields are copied directly. The clone resolves every property exactly like the source
		/// and gets its own helper lookup on first use.
		/// </summary>
		internal static TextDocumentAppearance CloneFrom(TextDocumentAppearance fromAppearance)
		{
			TextDocumentAppearance appearance = new TextDocumentAppearance();
			TextDocumentAppearance.SetPropertiesHelper(appearance, fromAppearance);
			appearance._fontBoldAmbient = fromAppearance._fontBoldAmbient;
			appearance._fontItalicAmbient = fromAppearance._fontItalicAmbient;
			appearance._fontSizeAmbient = fromAppearance._fontSizeAmbient;
			appearance._fontFamilyAmbient = fromAppearance._fontFamilyAmbient;
			appearance._foregroundAmbient = fromAppearance._foregroundAmbient;
			appearance._backgroundAmbient = fromAppearance._backgroundAmbient;
			appearance.TextFormattingMode = fromAppearance.TextFormattingMode;
			return appearance;
		}

		#endregion //CloneFrom

		#region GetStringSize
		internal Size GetStringSize(string text)
		{
			return this.GetStringSize( text, true );
		}

		internal Size GetStringSize(string text, bool useCachedFixedCharacterSizeIfFontIsFixed)
		{
			// Passes the flag through to the helper unchanged; the single-argument overload passes
			// true.
			return MeasureHelper.GetStringSize( text, useCachedFixedCharacterSizeIfFontIsFixed );
		}
		#endregion //GetStringSize
		
        #region GetCharacterPairKerningAdjustment

        /// <summary>
        /// Returns a signed number representing the kerning offset between the specified characters
        /// </summary>
        /// <param name="char1">the first character</param>
        /// <param name="char2">the second character</param>
        /// <returns>the kerning adjustment (can be negative)</returns>
        internal double GetCharacterPairKerningAdjustment(char char1, char char2)
        {
            return this.MeasureHelper.GetCharacterPairKerningAdjustment(char1, char2);
        }
        #endregion // GetCharacterPairKerningAdjustment

        #region IsBoldFromFontWeight
        internal static bool IsBoldFromFontWeight(FontWeight fontWeight)
        {
            // Only the exact Bold weight counts; weights such as SemiBold or ExtraBold map to
            // false.
            return fontWeight == FontWeights.Bold;
        }
        #endregion //IsBoldFromFontWeight

        #region IsItalicFromFontStyle
        internal static bool IsItalicFromFontStyle(FontStyle fontStyle)
        {
            // Only Italic counts; Oblique maps to false.
            return fontStyle == FontStyles.Italic;
        }
        #endregion //IsItalicFromFontStyle

        #region IsSameAs

        internal bool IsSameAs(TextDocumentAppearance appearance)
        {
            // Compares resolved values, so an explicit value and an equal ambient one match.
            // TextFormattingMode is not part of the comparison.
            return this.Background == appearance.Background &&
                    this.FontBold == appearance.FontBold &&
                    this.FontItalic == appearance.FontItalic &&
                    this.FontFamily == appearance.FontFamily &&
                    this.FontSize == appearance.FontSize &&
                    this.FontStyle == appearance.FontStyle &&
                    this.FontWeight == appearance.FontWeight &&
                    this.Foreground == appearance.Foreground;
        }
        #endregion //IsSameAs

        #region FontWeightFromIsBold
        internal static FontWeight FontWeightFromIsBold(bool isBold)
        {
            return (isBold == true) ? FontWeights.Bold : FontWeights.Normal;
        }
        #endregion //FontWeightFromIsBold

        #region FontStyleFromIsItalic
        internal static FontStyle FontStyleFromIsItalic(bool isItalic)
        {
            return (isItalic == true) ? FontStyles.Italic : FontStyles.Normal;
        }
        #endregion //FontStyleFromIsItalic
        
        #region MergeAppearance

        internal TextDocumentAppearance MergeAppearance(TextDocumentAppearance appearanceToMerge)
        {
            // A null argument returns this instance itself rather than a copy.
            if (appearanceToMerge == null)
                return this;

            // The clone keeps this appearance's explicit and ambient values, then the merged
            // appearance's explicit values are overlaid. For example, if this has bold set and the
            // argument sets italic and size 14, the result is bold, italic and size 14.
            TextDocumentAppearance newAppearance = CloneFrom(this);

            TextDocumentAppearance.SetPropertiesHelper(newAppearance, appearanceToMerge);

            return newAppearance;
        }
        #endregion //MergeAppearance

        #region OnAmbientPropertyChanged

        internal void OnAmbientPropertyChanged(AmbientPropertyManager ambientPropertyManager)
        {
            // Only ambient fields change, so explicitly set values keep precedence.
            this._fontFamilyAmbient = ambientPropertyManager.FontFamily;
            this._fontSizeAmbient = ambientPropertyManager.FontSize;
            this._fontItalicAmbient = IsItalicFromFontStyle(ambientPropertyManager.FontStyle);
            this._fontBoldAmbient = IsBoldFromFontWeight(ambientPropertyManager.FontWeight);
            this._foregroundAmbient = ambientPropertyManager.Foreground;
            this._backgroundAmbient = ambientPropertyManager.Background;
            // Because the mode has no explicit/ambient split, an ambient change overwrites any
            // value set directly on this property.
            TextFormattingMode = ambientPropertyManager.TextFormattingMode;
            // Ambient family, size or style changes alter the resolved key, so the helper must be
            // looked up again.
            this._measureHelper = null;

        }
        #endregion //OnAmbientPropertyChanged
		
		#endregion //Internal		

		#region Private
		#region SetPropertiesHelper

		/// <summary>
		/// Copies through the public setters, which also reset the target's measure helper; values
		/// not set on the source leave the target unchanged.
		/// </summary>
		private static void SetPropertiesHelper(TextDocumentAppearance targetAppearance, TextDocumentAppearance sourceAppearance)
		{
			if (sourceAppearance.IsFontBoldSet)
				targetAppearance.FontBold = sourceAppearance.FontBold;

			if (sourceAppearance.IsFontItalicSet)
				targetAppearance.FontItalic = sourceAppearance.FontItalic;

			if (sourceAppearance.IsFontFontFamilySet)
				targetAppearance.FontFamily = sourceAppearance.FontFamily;

			if (sourceAppearance.IsFontSizeSet)
				targetAppearance.FontSize = sourceAppearance.FontSize;

			if (sourceAppearance.IsForegroundSet)
				targetAppearance.Foreground = sourceAppearance.Foreground;

			if (sourceAppearance.IsBackgroundSet)
				targetAppearance.Background = sourceAppearance.Background;
		}

		#endregion //SetPropertiesHelper
		
		#endregion //Private	
    
		#endregion //Methods	
    }


    
}
