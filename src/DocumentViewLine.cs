using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Diagnostics;
using Infragistics.Controls.Editors;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using Infragistics.Controls.Editors.Primitives;
using System.Windows.Threading;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A wrapper object that represents a specific line in a <see cref="DocumentViewBase"/>.
	/// </summary>
	public class DocumentViewLine
	{
        #region Constructors [Internal]

		/// <summary>
		/// Both arguments are required. Every geometry member below reaches the rendered line
		/// through DocumentView or AssociatedElement, so neither can be null.
		/// </summary>
		internal DocumentViewLine ( SnapshotLineInfo snapshotLineInfo, DocumentViewBase documentView )
		{
			Infragistics.CoreUtilities.ValidateNotNull( snapshotLineInfo, "snapshotLineInfo" );
			Infragistics.CoreUtilities.ValidateNotNull( documentView, "documentView" );

			this.SnapshotLineInfo = snapshotLineInfo;
			this.DocumentView = documentView;
		} 
		#endregion // Constructors [Internal]

		#region Overrides
		#region ToString
		/// <summary>
		/// Returns string representation of the object.
		/// </summary>
		/// <returns>The string representation of the object.</returns>
		public override string ToString ( )
		{
			return "DocumentViewLine wrapping SnapshotLineInfo: " + this.SnapshotLineInfo.ToString( );
		} 
		#endregion // ToString
		#endregion // Overrides

		#region Properties

		#region Public Properties
		/// <summary>
		/// Gets or sets the bounds of the view line in device independent pixels.
		/// </summary>
		/// <remarks>
		/// This value is relative to the presenter of the document view, not the top left point of the printed text. Therefore, the 
		/// <see cref="DocumentViewBase.HorizontalLineOffset"/> will need to be subtracted from the view line bounds' X value before 
		/// the rectangle is displayed properly in the view.
		/// </remarks>
		public Rect Bounds { get; internal set; }

		/// <summary>
		/// Gets the type of layout change that occurred on this line to occur when the document last generated its visuals.
		/// </summary>
		public EditorDocumentViewLayoutChangeType LayoutChangeType { get; internal set; }

		/// <summary>
		/// Gets the horizontal layout translation offset that came into effect during the last visual update of the document view.
		/// </summary>
		/// <remarks>
		/// The "view line" provides the offset into which the translation was placed. A positive value denotes that the visual of this line was 
		/// moved to the right from its logical position in relation to other lines. A negative value denotes that the visual of this line was 
		/// moved to the left.
		/// </remarks>
		public double LayoutTranslationOffset { get; internal set;}

		/// <summary>
		/// Gets the <see cref="TextLocation"/> of the end of the line.
		/// </summary>
		public TextLocation LineEndTextLocation
		{
			get
			{
				// TextLength is the position just past the last character of text. This is a caret
				// position after the text, not a character on the line.
				return new TextLocation( 
					SnapshotLineInfo.LineIndex,
					SnapshotLineInfo.TextLength );
			}
		}

		/// <summary>
		/// Gets the point in device independent pixels of where the end of the line is.
		/// </summary>
		public Point LineEndPoint
		{
			get
			{
				return this.PointFromCharacterIndex( this.SnapshotLineInfo.TextLength );
			}
		}

		/// <summary>
		/// Gets the point in device independent pixels of where the first character of the line is.
		/// </summary>
		public Point LineFirstCharacterPoint
		{
			get
			{
				return this.PointFromCharacterIndex( 0 );
			}
		}

		/// <summary>
		/// Gets the <see cref="TextLocation"/> of the first character of the line.
		/// </summary>
		public TextLocation LineFirstTextLocation
		{
			get
			{
				return new TextLocation( this.SnapshotLineInfo.LineIndex, 0 );
			}
		}

		/// <summary>
		/// Gets the point in device independent pixels of where the last character of the line is.
		/// </summary>
		public Point LineLastCharacterPoint
		{
			get
			{
				// On an empty line this passes -1 to the part manager.
				return this.PointFromCharacterIndex( this.SnapshotLineInfo.TextLength - 1 );
			}
		}

		/// <summary>
		/// Gets the <see cref="TextLocation"/> of the last character of the line.
		/// </summary>
		public TextLocation LineLastTextLocation
		{
			get
			{
				// On an empty line the character is -1, which ContainsLocation rejects.
				return new TextLocation(
					this.SnapshotLineInfo.LineIndex,
					this.SnapshotLineInfo.TextLength - 1 );
			}
		}

		/// <summary>
		/// Gets the point in device independent pixels of where the start of the line is.
		/// </summary>
		public Point LineStartPoint
		{
			get
			{
				return this.PointFromCharacterIndex( 0 );
			}
		}

		/// <summary>
		/// Gets the <see cref="TextLocation"/> of the start of the line.
		/// </summary>
		public TextLocation LineStartTextLocation
		{
			get
			{
				return new TextLocation( this.SnapshotLineInfo.LineIndex, 0 );
			}
		}

		/// <summary>
		/// Gets the <see cref="SnapshotLineInfo"/> of the line represented by this view line.
		/// </summary>
		public SnapshotLineInfo SnapshotLineInfo { get; internal set; } 
		#endregion // Public Properties

		#region Internal Properties
		/// <summary>
		/// Gets or sets an element associated with the view line.
		/// </summary>
		internal DependencyObject AssociatedElement { get; set; }

		/// <summary>
		/// Is null unless the associated element is a DocumentViewLineVisual. Every member that
		/// goes through PartManager depends on this being set.
		/// </summary>
		internal DocumentViewLineVisual AssociatedVisual
		{
			get { return this.AssociatedElement as DocumentViewLineVisual; }
		}

		internal TextDocumentAppearance DefaultAppearance
		{
			get { return this.PartManager.DefaultAppearance; }
		}

		internal DocumentViewBase DocumentView { get; private set; }

		internal LineElementProxy ElementProxy { get; set; }

		internal bool IsFirstLine
		{
			get { return this.SnapshotLineInfo.LineIndex == 0; }
		}

		internal bool IsLastLine
		{
			get 
			{
				// LineNumber counts from one, while LineIndex counts from zero. The last of 5
				// lines has LineNumber 5 and LineIndex 4.
				Debug.Assert( this.DocumentView.CurrentSnapshot.LineCount >= this.SnapshotLineInfo.LineNumber );

				return this.DocumentView.CurrentSnapshot.LineCount == this.SnapshotLineInfo.LineNumber;
			}
		} 

		internal bool IsFirstVisibleLine
		{
			// Compares references, and assumes the view has at least one visible line.
			get { return this == this.DocumentView.VisibleLines[0]; }
		}

		internal bool IsLastVisibleLine
		{
			get
			{
				var visibleLines = this.DocumentView.VisibleLines;
				return this == visibleLines[visibleLines.Count - 1];
			}
		}

		internal double LineHeight
		{
			get { return this.PartManager.LineHeight; }
		}

		internal double LineWidth
		{
			get { return this.PartManager.LineWidth; }
		}

		private DocumentViewLinePartManager PartManager
		{
			get { return this.AssociatedVisual.PartManager; }
		} 
		#endregion // Internal Properties
		#endregion // Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Determines whether the specified <see cref="TextLocation"/> resides on the line represented by the view line.
		/// </summary>
		/// <param name="textLocation">The value to compare with the line represented by the view line.</param>
		/// <returns>True if the TextLocation is contained on the line represented by the view line; otherwise, false.</returns>
		/// <remarks>
		/// This method returns true if the character index of the specified <see cref="TextLocation"/> is contained by the value of the 
		/// <see cref="SnapshotLineInfo.TextLength"/> of the view line's SnapshotLineInfo.
		/// </remarks>
		public bool ContainsLocation ( TextLocation textLocation )
		{
			SnapshotLineInfo lineInfo = this.SnapshotLineInfo;
			// Negative characters are rejected. On a non-empty line the range is half-open: for
			// "abc" (TextLength 3) the indexes 0 to 2 match and 3 does not. On an empty line only
			// index 0 matches.
			if ( textLocation.Line == lineInfo.LineIndex &&
				textLocation.Character > -1 )
			{
				if ( ( lineInfo.TextLength > 0 && textLocation.Character < lineInfo.TextLength ) ||
					( lineInfo.TextLength == 0 && textLocation.Character == 0 ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets a character index of the text on the line represented by of the position of the specified x value.
		/// </summary>
		/// <param name="xOffset">
		/// The horizontal position relative to the line represented by this view line.
		/// </param>
		/// <returns>The character index that corresponds to the location of the specified x value.</returns>
		public int GetCharacterIndexFromXOffset ( double xOffset )
		{
			return this.PartManager.GetCharacterIndexFromXOffset( xOffset );
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable&lt;T&gt;"/> of <see cref="IDocumentViewLinePart"/>s contained in the <see cref="DocumentViewLine"/>.
		/// </summary>
		/// <returns>An IEnumerable&lt;T&gt; of IDocumentViewLinePart instances contained in the DocumentViewLine.</returns>
		/// <seealso cref="IDocumentViewLinePart"/>
		/// <seealso cref="DocumentViewLinePartType"/>
		public IEnumerable<IDocumentViewLinePart> GetParts ( )
		{
			return this.PartManager.GetParts( );
		}

		/// <summary>
		/// Gets the width in device independent pixels of a specified <see cref="TextSpan"/>.
		/// </summary>
		/// <remarks>
		/// This method calculates the width by getting the upper bounds (as measured by the 
		/// <see cref="PointFromCharacterIndex"/> method) of the first character index of the text span that resides on the line 
		/// represented by the view line, then getting the corresponding bounds of the last character index of the text span, and 
		/// subtracting their x values to arrive at a resulting width.
		/// </remarks>
		/// <param name="textSpan">The text span which represents the text for which the width in pixels is to calculated.</param>
		/// <returns>The width of the specified text span as represented on the view line in device independent pixels.</returns>
		public double GetPixelLengthOfTextSpan(TextSpan textSpan)
		{
			SnapshotLineInfo lineInfo = this.SnapshotLineInfo;
			// interceptSpan.End is the position just after the line's text. A one-character span
			// starting there has no rendered glyph to measure.
			TextSpan interceptSpan = new TextSpan( lineInfo.OverallOffset, lineInfo.TextLength );

			// A single character span starting at the end of the line text gets the width of the default character.
			if (textSpan.Length == 1 && textSpan.Start == interceptSpan.End)
				return this.PartManager.DefaultAppearance.GetStringSize("W", true).Width;

			// Uses Length rather than TextLength. A span may reach into the part of the line
			// beyond its text, but any span extending off the line measures 0.
			TextSpan charSpan = new TextSpan( lineInfo.OverallOffset, lineInfo.Length );
			if ( !charSpan.Contains( textSpan ) )
			{
				return 0;
			}

			// Both points are indexed from the line start. On a line at offset 10, a span at 12 of
			// length 3 measures from index 2 to index 5.
			Point p1 = this.PointFromCharacterIndex( textSpan.Offset - lineInfo.OverallOffset );
			Point p2 = this.PointFromCharacterIndex( ( textSpan.Offset + textSpan.Length ) - lineInfo.OverallOffset );
			
			return p2.X - p1.X;
		}

		/// <summary>
		/// Gets the horizontal offset in device independent pixels of the specified character index on the line represented by the view line.
		/// </summary>
		/// <param name="characterIndex">
		/// The index of the character to calculate the x value.
		/// </param>
		/// <returns>The horizontal offset of the specified character index.</returns>
		public double GetXOffsetFromCharacterIndex ( int characterIndex )
		{
			return this.PartManager.GetXOffsetFromCharacterIndex( characterIndex );
		}

		/// <summary>
		/// Gets the upper bounds point in device independent pixels of the specified character index on the line represented by the view line.
		/// </summary>
		/// <param name="characterIndex">The index of the character to get the pixel point.</param>
		/// <returns>The pixel point of the specified character index.</returns>
		public Point PointFromCharacterIndex ( int characterIndex )
		{
			return this.PartManager.PointFromCharacterIndex( characterIndex );
		}

		/// <summary>
		/// Converts the specified value into a <see cref="TextLocation"/> of the text on the line represented by the view line.
		/// </summary>
		/// <param name="point">The device independent point relative to the presenter of the document view control.</param>
		/// <returns>A TextLocation of the specified Point on the line represented by the view line.</returns>
		public TextLocation TextLocationFromPoint ( Point point )
		{
			return this.PartManager.TextLocationFromPoint( point );
		}
		#endregion // Public Methods

		#region Internal Methods

		/// <summary>
		/// Half-open range. A line at offset 10 with Length 4 contains offsets 10 to 13.
		/// </summary>
		internal bool ContainsOffset ( int offset )
		{
			var lineInfo = this.SnapshotLineInfo;
			return offset >= lineInfo.OverallOffset && offset < lineInfo.OverallOffset + lineInfo.Length;
		}

		/// <summary>
		/// Gets the intersection of the specified text span with the text represented by the view line.
		/// </summary>
		/// <param name="textSpan">The text span used to intersect the text represented by the view line.</param>
		/// <returns>The intersection of the text of the view line</returns>
		/// <remarks>
		/// If the specified comparison has no intersection with the text of the view line, the value of 
		/// <see cref="TextSpan.Empty"/> will be returned.
		/// </remarks>
		internal TextSpan GetIntersectionWithTextSpan(TextSpan textSpan)
		{
			// Ends are inclusive here. For a line at offset 10 with Length 5, lineSpanEnd is 14. A
			// span at 8 of length 4 (end 11) gives start 10, length 2. A span at 12 of length 10
			// gives start 12, length 3.
			if ( TextSpan.Empty != textSpan )
			{
				int start = 0;
				int length = 0;

				SnapshotLineInfo lineInfo = this.SnapshotLineInfo;
				int lineOffset = lineInfo.OverallOffset;

				// The Math.Max clamps make an empty line or an empty span end at its own start, so
				// it can still intersect at that one offset.
				int lineSpanEnd = Math.Max( 0, lineInfo.Length - 1 ) + lineOffset;
				int compSpanStart = textSpan.Start;
				int compSpanLength = textSpan.Length;
				int compSpanEnd = compSpanStart + Math.Max( 0, compSpanLength - 1 );

				// The two spans don't intersect at all. 
				if ( compSpanEnd < lineOffset ||
					compSpanStart > lineSpanEnd )
				{
					return TextSpan.Empty;
				}

				// The comparison span starts before the start of the line span.
				if ( compSpanStart < lineOffset )
				{
					start = lineOffset;

					if ( compSpanEnd <= lineSpanEnd )
					{
						length = ( compSpanEnd - start ) + 1;
					}
						// The comparison span extends past the end of this line text span.
					else
					{
						length = ( lineSpanEnd - start ) + 1;
					}
				}
					// The comparison span starts on the line.
				else
				{
					start = compSpanStart;

					// The comparison span ends on the line.
					if ( compSpanEnd <= lineSpanEnd )
					{
						// Keeps the original length, so an empty span starting on the line yields
						// an empty span at that position.
						length = compSpanLength;
					}
						// The comparison span extends past the end of this line text span.
					else
					{
						length = ( lineSpanEnd - start ) + 1;
					}
				}

				return new TextSpan( start, length );
			}


			return TextSpan.Empty;
		}

		/// <summary>
		/// Determines whether the character at the specified zero-based character index is in view.
		/// </summary>
		/// <param name="character">The zero- based index to test whether it is in view.</param>
		/// <returns>True if the character is in view; otherwise, false.</returns>
		internal bool IsCharacterInView(int character)
		{
			// X is relative to the presenter, so the horizontal offset is subtracted before
			// comparing with the text area width. A character exactly at the left edge counts as
			// out of view.
			Point point = this.PointFromCharacterIndex( character );
			DocumentViewBase documentView = this.DocumentView;
			double hOffset = documentView.HorizontalLineOffset;
			return point.X > hOffset && point.X - hOffset < documentView.Presenter.TextArea.ActualWidth;
		} 
		#endregion // Internal Methods
		#endregion // Methods
	}
}
