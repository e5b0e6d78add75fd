/*
 * Draws line numbers in a margin beside the document view. The constructor subscribes to the
 * view's LayoutChanged event. Each time it fires, the handler fills a template Grid with one
 * right-aligned TextBlock per visible line, each moved down to its line's top by a translate
 * transform. TextBlocks from the previous pass are kept in a list, reused in order, and any left
 * over are removed. The list is then refilled from the grid's children. Left clicks are forwarded
 * to the editor view's mouse handler. OnUnloaded detaches the layout handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Editors.Primitives
{
	[TemplatePart(Name = LineNumberGridName, Type = typeof(Grid))]
	public class LineNumberMarginPresenter : MarginPresenterBase
	{
		#region Constants

		/// <summary>
		/// Part name the template must supply; OnApplyTemplate throws if it is missing or is not a
		/// Grid.
		/// </summary>
		private const string LineNumberGridName = "LineNumberGrid";

		#endregion //Constants

		#region Members

		private Grid _lineNumberGrid;
		/// <summary>
		/// Holds the grid's children from the last refresh; the next refresh takes them from the
		/// front in order.
		/// </summary>
		private List<UIElement> _elementCache;

		#endregion //Members	
        
		#region Constructor
		/// <summary>
		/// Static constructor
		/// </summary>
		static LineNumberMarginPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LineNumberMarginPresenter), new FrameworkPropertyMetadata(typeof(LineNumberMarginPresenter)));
        }

		internal LineNumberMarginPresenter(DocumentViewBase documentView, MarginBase margin)
			: base(documentView, margin)
		{
			// Paired with the removal in OnUnloaded; until then, every layout change of the view
			// re-renders the numbers.
			this.DocumentView.LayoutChanged += new EventHandler<DocumentViewLayoutChangedEventArgs>(DocumentView_LayoutChanged); 
		} 
		#endregion //Constructor 
        
		#region Base Class Overrides

		#region OnApplyTemplate
		/// <summary>
		/// Invoked when the template is applied to the element.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The layout handler returns early while this is null, so numbers appear only after
			// the template has been applied.
			this._lineNumberGrid = this.GetTemplateChild(LineNumberGridName) as Grid;

			if (this._lineNumberGrid == null)
			{
				throw new InvalidOperationException(SyntaxEditorUtilities.GetString("LE_MissingTemplatePart", LineNumberGridName, typeof(Grid).Name, typeof(LineNumberMarginPresenter).Name));
			}
		} 
		#endregion //OnApplyTemplate

		#region OnMouseLeftButtonDown
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			EditorDocumentView editorDocumentView = this.DocumentView as EditorDocumentView;

			if (editorDocumentView != null)
			{
				// A double click goes straight to the mouse handler and is not marked handled. A
				// single click first activates the view and gives the presenter logical and
				// keyboard focus. The forwarded press is flagged as starting in this margin, and
				// Handled stops it from bubbling further.
				if (e.ClickCount == 2)
				{
					editorDocumentView.MouseHandler.OnMouseDoubleClick(e);
				}
				else
				{
					editorDocumentView.Activate();
					editorDocumentView.Presenter.Focus();
					Keyboard.Focus(editorDocumentView.Presenter);

					editorDocumentView.MouseHandler.OnMouseLeftButtonDown(e, mouseDownOriginatedInLineNumberMargin: true);
					e.Handled = true;
				}
			}
		}
		#endregion //OnMouseLeftButtonDown
	 
		#endregion //Base Class Overrides

		#region Properties

			#region Private

            #region ElementCache

			/// <summary>
			/// Created lazily with room for 30 elements. The same list instance serves as both the
			/// reuse pool and the leftover list in the layout handler.
			/// </summary>
			private List<UIElement> ElementCache
			{
				get
				{
					if (this._elementCache == null)
						this._elementCache = new List<UIElement>(30);

					return this._elementCache;
				}
			} 
			#endregion //ElementCache

			#endregion //Private

		#endregion //Properties

		#region Methods

			#region Private

            #region DocumentView_LayoutChanged

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cohesive")]
			private void DocumentView_LayoutChanged(object sender, DocumentViewLayoutChangedEventArgs e)
			{
				// A hidden margin or one without its template skips the refresh and leaves the
				// cache untouched.
				if (this.Visibility != Visibility.Visible || this._lineNumberGrid == null)
					return;

				DocumentViewBase documentView = this.DocumentView;
				DocumentViewLineCollection lines = documentView.VisibleLines;
				// This is the same list as the cache. Each reuse removes its head, so after the
				// loop it holds only elements not needed this pass. Example: with 40 cached blocks
				// and 25 visible lines, the first 25 are reused and the other 15 are removed
				// below.
				var itemsToRemove = this.ElementCache;
				UIElementCollection atc = this._lineNumberGrid.Children;
				XamSyntaxEditor editor = this.DocumentView.SyntaxEditor;

				// Minwidth cannot change when refreshing, but when the document is swapped, MinWidth must be reset.
				this._lineNumberGrid.MinWidth = editor.LineNumberMarginAppearance.GetStringSize("9999999").Width;

				this._lineNumberGrid.Background = editor.LineNumberMarginBackground;

				foreach (DocumentViewLine line in lines)
				{
					TextBlock textBlock;

					if (itemsToRemove.Count > 0)
					{
						textBlock = itemsToRemove[0] as TextBlock;
						itemsToRemove.RemoveAt(0);
					}
					else
					{
						// A new block gets its TranslateTransform once; later passes only set its
						// Y, which the cast below depends on.
						textBlock = new TextBlock();
						textBlock.RenderTransform = new TranslateTransform();
						textBlock.VerticalAlignment = VerticalAlignment.Top;
						textBlock.Margin = new Thickness(0, 1, 3, 2);
					}

					textBlock.TextAlignment = TextAlignment.Right;
					// The margin font family falls back to the editor's when unset. All styling is
					// reassigned on every pass, so changes to the editor's margin properties show
					// up at the next layout change.
					textBlock.FontFamily = editor.LineNumberMarginFontFamily ?? editor.FontFamily;
					textBlock.FontSize = editor.FontSize;
					textBlock.FontStyle = editor.LineNumberMarginFontStyle;
					textBlock.FontWeight = editor.LineNumberMarginFontWeight;
					textBlock.Foreground = editor.LineNumberMarginForeground;
					// The blocks are top-aligned in the grid, so this transform alone places each
					// number level with its rendered line.
					textBlock.Text = line.SnapshotLineInfo.LineNumber.ToString();
					((TranslateTransform)textBlock.RenderTransform).Y = line.Bounds.Top;

					// Reused blocks are already children, so the check keeps them from being added
					// twice.
					if (!atc.Contains(textBlock))
						atc.Add(textBlock);
				}

				// remove the extra text blocks
				foreach (TextBlock tb in itemsToRemove)
				{
					if (atc.Contains(tb))
						atc.Remove(tb);
				}

				// If we're removing at like 350 line numbers, then this can take a second. To avoid that
				// we originally cleared the cache but then that is not as efficient as updating the cache
				// with the kids that are in the atc so it will be sure to include any still in the atc from
				// the last unloaded run.
				var cache = this.ElementCache;
				// Rebuilding from every grid child means the next pass reuses exactly what is on
				// screen, in child order.
				cache.Clear();

				foreach (UIElement ele in atc)
				{
					cache.Add(ele);
				}
			} 
			#endregion //DocumentView_LayoutChanged
        
			#endregion //Private

            #region Public

                #region OnUnloaded

				protected internal override void OnUnloaded()
				{
					// After this, layout changes no longer refresh the margin; the elements
					// already in the grid stay as they were.
					this.DocumentView.LayoutChanged -= new EventHandler<DocumentViewLayoutChangedEventArgs>(DocumentView_LayoutChanged);
				}
				#endregion //OnUnloaded	
        
			#endregion //Public 

		#endregion //Methods
	}
}
