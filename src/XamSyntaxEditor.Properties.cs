using System;
using System.Windows;
using System.Windows.Media;
using Infragistics.Documents;

namespace Infragistics.Controls.Editors
{
	public partial class XamSyntaxEditor
	{
		#region Constants

		private const double MinZoomLevel = .2;
		private const double MaxZoomLevel = 4;
		private const double ZoomStep = .1;

		#endregion //Constants

		#region Behavior

		#region AcceptsTab

		/// <summary>
		/// Identifies the <see cref="AcceptsTab"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AcceptsTabProperty = Register("AcceptsTab", typeof(bool), true, null);

		/// <summary>
		/// Returns or sets whether the Tab key enters a tab into the document.
		/// </summary>
		public bool AcceptsTab
		{
			get { return (bool)this.GetValue(AcceptsTabProperty); }
			set { this.SetValue(AcceptsTabProperty, value); }
		}

		#endregion //AcceptsTab

		#region AllowDrag

		/// <summary>
		/// Identifies the <see cref="AllowDrag"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AllowDragProperty = Register("AllowDrag", typeof(bool), true, null);

		/// <summary>
		/// Returns or sets whether the selected text can be dragged with the mouse.
		/// </summary>
		public bool AllowDrag
		{
			get { return (bool)this.GetValue(AllowDragProperty); }
			set { this.SetValue(AllowDragProperty, value); }
		}

		#endregion //AllowDrag

		#region SyntaxErrorDisplayMode

		/// <summary>
		/// Identifies the <see cref="SyntaxErrorDisplayMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SyntaxErrorDisplayModeProperty = Register("SyntaxErrorDisplayMode", typeof(SyntaxErrorDisplayMode),
			SyntaxErrorDisplayMode.EditableDocumentsOnly, OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets when the syntax errors of the document are displayed.
		/// </summary>
		public SyntaxErrorDisplayMode SyntaxErrorDisplayMode
		{
			get { return (SyntaxErrorDisplayMode)this.GetValue(SyntaxErrorDisplayModeProperty); }
			set { this.SetValue(SyntaxErrorDisplayModeProperty, value); }
		}

		internal bool ShouldDisplaySyntaxErrors
		{
			get
			{
				switch (this.SyntaxErrorDisplayMode)
				{
					case SyntaxErrorDisplayMode.Always:
						return true;
					case SyntaxErrorDisplayMode.Never:
						return false;
					default:
						return !this.Document.IsReadOnly;
				}
			}
		}

		#endregion //SyntaxErrorDisplayMode

		#region TextUpdateMode

		/// <summary>
		/// Identifies the <see cref="TextUpdateMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextUpdateModeProperty = Register("TextUpdateMode", typeof(EditorDocumentViewTextUpdateMode),
			EditorDocumentViewTextUpdateMode.Insert, null);

		/// <summary>
		/// Returns or sets whether typed characters are inserted or replace (overtype) the following ones.
		/// </summary>
		public EditorDocumentViewTextUpdateMode TextUpdateMode
		{
			get { return (EditorDocumentViewTextUpdateMode)this.GetValue(TextUpdateModeProperty); }
			set { this.SetValue(TextUpdateModeProperty, value); }
		}

		#endregion //TextUpdateMode

		#region ZoomLevel

		/// <summary>
		/// Identifies the <see cref="ZoomLevel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomLevelProperty = Register("ZoomLevel", typeof(double), 1d, null);

		/// <summary>
		/// Returns or sets the scale of the text areas (1 is 100%); Ctrl+mouse wheel changes it.
		/// </summary>
		public double ZoomLevel
		{
			get { return (double)this.GetValue(ZoomLevelProperty); }
			set { this.SetValue(ZoomLevelProperty, value); }
		}

		internal double ZoomLevelResolved
		{
			get { return CoerceZoomLevel(this.ZoomLevel); }
		}

		private static double CoerceZoomLevel(double zoomLevel)
		{
			return double.IsNaN(zoomLevel) ? 1 : Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, zoomLevel));
		}

		#endregion //ZoomLevel

		#endregion //Behavior

		#region Visibility

		/// <summary>
		/// Identifies the <see cref="CurrentLineHighlightVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CurrentLineHighlightVisibilityProperty = Register("CurrentLineHighlightVisibility", typeof(Visibility),
			Visibility.Collapsed, OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets whether the line of the caret is highlighted.
		/// </summary>
		public Visibility CurrentLineHighlightVisibility
		{
			get { return (Visibility)this.GetValue(CurrentLineHighlightVisibilityProperty); }
			set { this.SetValue(CurrentLineHighlightVisibilityProperty, value); }
		}

		private static readonly DependencyPropertyKey HorizontalMiniSplitterVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("HorizontalMiniSplitterVisibility",
			typeof(Visibility), typeof(XamSyntaxEditor), new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the read-only HorizontalMiniSplitterVisibility dependency property: whether the mini splitter that splits the edit area
		/// horizontally is shown (not split, and allowed by <see cref="SplitOptions"/>).
		/// </summary>
		public static readonly DependencyProperty HorizontalMiniSplitterVisibilityProperty = HorizontalMiniSplitterVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="HorizontalSplitterVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalSplitterVisibilityProperty = Register("HorizontalSplitterVisibility", typeof(Visibility),
			Visibility.Collapsed, null);

		/// <summary>
		/// Returns or sets whether the splitter between views one above the other is shown.
		/// </summary>
		public Visibility HorizontalSplitterVisibility
		{
			get { return (Visibility)this.GetValue(HorizontalSplitterVisibilityProperty); }
			set { this.SetValue(HorizontalSplitterVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginVisibilityProperty = Register("LineNumberMarginVisibility", typeof(Visibility),
			Visibility.Visible, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets whether the line number margin is shown.
		/// </summary>
		public Visibility LineNumberMarginVisibility
		{
			get { return (Visibility)this.GetValue(LineNumberMarginVisibilityProperty); }
			set { this.SetValue(LineNumberMarginVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerMarginVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginVisibilityProperty = Register("RulerMarginVisibility", typeof(Visibility),
			Visibility.Collapsed, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets whether the ruler margin is shown.
		/// </summary>
		public Visibility RulerMarginVisibility
		{
			get { return (Visibility)this.GetValue(RulerMarginVisibilityProperty); }
			set { this.SetValue(RulerMarginVisibilityProperty, value); }
		}

		private static readonly DependencyPropertyKey VerticalMiniSplitterVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("VerticalMiniSplitterVisibility",
			typeof(Visibility), typeof(XamSyntaxEditor), new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the read-only VerticalMiniSplitterVisibility dependency property: whether the mini splitter that splits the edit area
		/// vertically is shown (not split, and allowed by <see cref="SplitOptions"/>).
		/// </summary>
		public static readonly DependencyProperty VerticalMiniSplitterVisibilityProperty = VerticalMiniSplitterVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="VerticalSplitterVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalSplitterVisibilityProperty = Register("VerticalSplitterVisibility", typeof(Visibility),
			Visibility.Collapsed, null);

		/// <summary>
		/// Returns or sets whether the splitter between side by side views is shown.
		/// </summary>
		public Visibility VerticalSplitterVisibility
		{
			get { return (Visibility)this.GetValue(VerticalSplitterVisibilityProperty); }
			set { this.SetValue(VerticalSplitterVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="WhitespaceIndicatorVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WhitespaceIndicatorVisibilityProperty = Register("WhitespaceIndicatorVisibility", typeof(Visibility),
			Visibility.Collapsed, OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets whether spaces and tabs are marked.
		/// </summary>
		public Visibility WhitespaceIndicatorVisibility
		{
			get { return (Visibility)this.GetValue(WhitespaceIndicatorVisibilityProperty); }
			set { this.SetValue(WhitespaceIndicatorVisibilityProperty, value); }
		}

		#endregion //Visibility

		#region Brushes

		/// <summary>
		/// Identifies the <see cref="CaretBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CaretBrushProperty = Register("CaretBrush", typeof(Brush), Brushes.Black, null);

		/// <summary>
		/// Returns or sets the brush of the caret.
		/// </summary>
		public Brush CaretBrush
		{
			get { return (Brush)this.GetValue(CaretBrushProperty); }
			set { this.SetValue(CaretBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="SelectionHighlightActiveBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionHighlightActiveBrushProperty = Register("SelectionHighlightActiveBrush", typeof(Brush),
			CreateFrozenBrush(0x66, 0x33, 0x99, 0xFF), OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the selection in the active, focused view.
		/// </summary>
		public Brush SelectionHighlightActiveBrush
		{
			get { return (Brush)this.GetValue(SelectionHighlightActiveBrushProperty); }
			set { this.SetValue(SelectionHighlightActiveBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="SelectionHighlightInactiveBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionHighlightInactiveBrushProperty = Register("SelectionHighlightInactiveBrush", typeof(Brush),
			CreateFrozenBrush(0x44, 0x80, 0x80, 0x80), OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the selection in a view that is not active or not focused.
		/// </summary>
		public Brush SelectionHighlightInactiveBrush
		{
			get { return (Brush)this.GetValue(SelectionHighlightInactiveBrushProperty); }
			set { this.SetValue(SelectionHighlightInactiveBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="WhitespaceIndicatorBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WhitespaceIndicatorBrushProperty = Register("WhitespaceIndicatorBrush", typeof(Brush), null, OnAdornmentPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the whitespace marks (gray if null).
		/// </summary>
		public Brush WhitespaceIndicatorBrush
		{
			get { return (Brush)this.GetValue(WhitespaceIndicatorBrushProperty); }
			set { this.SetValue(WhitespaceIndicatorBrushProperty, value); }
		}

		internal Brush WhitespaceIndicatorBrushResolved
		{
			get { return this.WhitespaceIndicatorBrush ?? Brushes.Gray; }
		}

		#endregion //Brushes

		#region Line Number Margin

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginBackgroundProperty = Register("LineNumberMarginBackground", typeof(Brush),
			Brushes.Transparent, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the background of the line number margin.
		/// </summary>
		public Brush LineNumberMarginBackground
		{
			get { return (Brush)this.GetValue(LineNumberMarginBackgroundProperty); }
			set { this.SetValue(LineNumberMarginBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginFontFamily"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginFontFamilyProperty = Register("LineNumberMarginFontFamily", typeof(FontFamily),
			null, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the font of the line numbers (the control's FontFamily if null).
		/// </summary>
		public FontFamily LineNumberMarginFontFamily
		{
			get { return (FontFamily)this.GetValue(LineNumberMarginFontFamilyProperty); }
			set { this.SetValue(LineNumberMarginFontFamilyProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginFontStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginFontStyleProperty = Register("LineNumberMarginFontStyle", typeof(FontStyle),
			FontStyles.Normal, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the font style of the line numbers.
		/// </summary>
		public FontStyle LineNumberMarginFontStyle
		{
			get { return (FontStyle)this.GetValue(LineNumberMarginFontStyleProperty); }
			set { this.SetValue(LineNumberMarginFontStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginFontWeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginFontWeightProperty = Register("LineNumberMarginFontWeight", typeof(FontWeight),
			FontWeights.Normal, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the font weight of the line numbers.
		/// </summary>
		public FontWeight LineNumberMarginFontWeight
		{
			get { return (FontWeight)this.GetValue(LineNumberMarginFontWeightProperty); }
			set { this.SetValue(LineNumberMarginFontWeightProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="LineNumberMarginForeground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineNumberMarginForegroundProperty = Register("LineNumberMarginForeground", typeof(Brush),
			Brushes.Teal, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the line numbers.
		/// </summary>
		public Brush LineNumberMarginForeground
		{
			get { return (Brush)this.GetValue(LineNumberMarginForegroundProperty); }
			set { this.SetValue(LineNumberMarginForegroundProperty, value); }
		}

		internal TextDocumentAppearance LineNumberMarginAppearance
		{
			get
			{
				if (_lineNumberMarginAppearance == null)
				{
					TextDocumentAppearance appearance = new TextDocumentAppearance();
					appearance.OnAmbientPropertyChanged(_ambientPropertyManager);

					if (this.LineNumberMarginFontFamily != null)
						appearance.FontFamily = this.LineNumberMarginFontFamily;

					appearance.FontBold = TextDocumentAppearance.IsBoldFromFontWeight(this.LineNumberMarginFontWeight);
					appearance.FontItalic = TextDocumentAppearance.IsItalicFromFontStyle(this.LineNumberMarginFontStyle);
					appearance.Foreground = this.LineNumberMarginForeground;
					_lineNumberMarginAppearance = appearance;
				}

				return _lineNumberMarginAppearance;
			}
		}

		#endregion //Line Number Margin

		#region Ruler Margin

		/// <summary>
		/// Identifies the <see cref="RulerMarginBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginBackgroundProperty = Register("RulerMarginBackground", typeof(Brush),
			Brushes.Transparent, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the background of the ruler margin.
		/// </summary>
		public Brush RulerMarginBackground
		{
			get { return (Brush)this.GetValue(RulerMarginBackgroundProperty); }
			set { this.SetValue(RulerMarginBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerMarginBorderBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginBorderBrushProperty = Register("RulerMarginBorderBrush", typeof(Brush),
			Brushes.Gray, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the border brush of the ruler margin.
		/// </summary>
		public Brush RulerMarginBorderBrush
		{
			get { return (Brush)this.GetValue(RulerMarginBorderBrushProperty); }
			set { this.SetValue(RulerMarginBorderBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerMarginCaretPositionHighlightBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginCaretPositionHighlightBrushProperty = Register("RulerMarginCaretPositionHighlightBrush", typeof(Brush),
			Brushes.LightSkyBlue, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the brush that marks the caret's column on the ruler.
		/// </summary>
		public Brush RulerMarginCaretPositionHighlightBrush
		{
			get { return (Brush)this.GetValue(RulerMarginCaretPositionHighlightBrushProperty); }
			set { this.SetValue(RulerMarginCaretPositionHighlightBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerMarginTextBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginTextBrushProperty = Register("RulerMarginTextBrush", typeof(Brush),
			Brushes.DimGray, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the ruler's column numbers.
		/// </summary>
		public Brush RulerMarginTextBrush
		{
			get { return (Brush)this.GetValue(RulerMarginTextBrushProperty); }
			set { this.SetValue(RulerMarginTextBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RulerMarginTickMarkBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RulerMarginTickMarkBrushProperty = Register("RulerMarginTickMarkBrush", typeof(Brush),
			Brushes.Gray, OnLinesPropertyChanged);

		/// <summary>
		/// Returns or sets the brush of the ruler's tick marks.
		/// </summary>
		public Brush RulerMarginTickMarkBrush
		{
			get { return (Brush)this.GetValue(RulerMarginTickMarkBrushProperty); }
			set { this.SetValue(RulerMarginTickMarkBrushProperty, value); }
		}

		#endregion //Ruler Margin

		#region Appearance Maps

		/// <summary>
		/// Identifies the <see cref="ClassificationAppearanceMap"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ClassificationAppearanceMapProperty = Register("ClassificationAppearanceMap", typeof(ClassificationAppearanceMap),
			null, OnClassificationAppearanceMapChanged);

		private static void OnClassificationAppearanceMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamSyntaxEditor editor = (XamSyntaxEditor)d;
			ClassificationAppearanceMap oldMap = (ClassificationAppearanceMap)e.OldValue;
			ClassificationAppearanceMap newMap = (ClassificationAppearanceMap)e.NewValue;

			if (oldMap != null)
			{
				oldMap.MappingsChanged -= editor.OnClassificationAppearanceMappingsChanged;
				oldMap.DefaultMap = null;
			}

			if (newMap != null)
			{
				newMap.DefaultMap = editor._defaultClassificationAppearanceMap;
				newMap.MappingsChanged += editor.OnClassificationAppearanceMappingsChanged;
			}

			editor.OnClassificationAppearanceMappingsChanged(newMap, EventArgs.Empty);
		}

		/// <summary>
		/// Returns or sets the appearances of classified text; classifications it leaves out use the default appearances.
		/// </summary>
		public ClassificationAppearanceMap ClassificationAppearanceMap
		{
			get { return (ClassificationAppearanceMap)this.GetValue(ClassificationAppearanceMapProperty); }
			set { this.SetValue(ClassificationAppearanceMapProperty, value); }
		}

		internal ClassificationAppearanceMap ClassificationAppearanceMapResolved
		{
			get { return this.ClassificationAppearanceMap ?? _defaultClassificationAppearanceMap; }
		}

		internal TextDocumentAppearance ControlAppearance
		{
			get
			{
				if (_controlAppearance == null)
				{
					_controlAppearance = new TextDocumentAppearance();
					_controlAppearance.OnAmbientPropertyChanged(_ambientPropertyManager);
				}

				return _controlAppearance;
			}
		}

		private void ApplyAmbientProperties()
		{
			_defaultClassificationAppearanceMap.OnAmbientPropertyChanged(_ambientPropertyManager);

			if (this.ClassificationAppearanceMap != null)
				this.ClassificationAppearanceMap.OnAmbientPropertyChanged(_ambientPropertyManager);

			_controlAppearance = null;
			_lineNumberMarginAppearance = null;
		}

		private static ClassificationAppearanceMap CreateDefaultClassificationAppearanceMap()
		{
			ClassificationAppearanceMap map = new ClassificationAppearanceMap();

			foreach (Classification classification in Enum.GetValues(typeof(Classification)))
			{
				TextDocumentAppearance appearance = new TextDocumentAppearance();

				switch (classification)
				{
					case Classification.Keyword:
					case Classification.DiagnosticInformation:
						appearance.Foreground = Brushes.Blue;
						break;
					case Classification.DiagnosticError:
						appearance.Foreground = Brushes.Red;
						break;
					case Classification.DiagnosticWarning:
						appearance.Foreground = Brushes.Green;
						break;
				}

				map.AddMapEntry(ClassificationType.FromClassification(classification), appearance);
			}

			return map;
		}

		internal static Brush CreateFrozenBrush(byte a, byte r, byte g, byte b)
		{
			SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(a, r, g, b));
			brush.Freeze();
			return brush;
		}

		private void OnAmbientPropertyChanged(object sender, EventArgs e)
		{
			this.ApplyAmbientProperties();
			this.InvalidateViewLines();
		}

		private void OnClassificationAppearanceMappingsChanged(object sender, EventArgs e)
		{
			// new entries take the control's font and foreground
			if (sender != null)
				((ClassificationAppearanceMap)sender).OnAmbientPropertyChanged(_ambientPropertyManager);

			this.InvalidateViewLines();
		}

		#endregion //Appearance Maps

		#region Helpers

		private static void OnAdornmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamSyntaxEditor)d).RefreshViewAdornments();
		}

		private static void OnLinesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((XamSyntaxEditor)d).InvalidateViewLines();
		}

		private static DependencyProperty Register(string name, Type type, object defaultValue, PropertyChangedCallback callback)
		{
			return DependencyProperty.Register(name, type, typeof(XamSyntaxEditor), new PropertyMetadata(defaultValue, callback));
		}

		#endregion //Helpers
	}
}
