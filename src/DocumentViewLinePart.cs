using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Infragistics.Documents.Parsing;
using Infragistics.Controls.Editors.Primitives;
using System.Diagnostics;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A part of a <see cref="DocumentViewLine"/> that contains information regarding the line fragment.
    /// </summary>
    public interface IDocumentViewLinePart
    {
        #region Members

        /// <summary>
        /// Gets the bounds of the <see cref="DocumentViewLine"/>.
        /// </summary>
        Rect Bounds { get; }

        /// <summary>
        /// Gets the <see cref="TextDocumentAppearance"/> so that clients may determine the proper rendering of the line part.
        /// </summary>
        TextDocumentAppearance Appearance { get; }

        /// <summary>
        /// Gets a <see cref="DocumentViewLinePartType"/> value that determines what kind of fragment this is.
        /// </summary>
        DocumentViewLinePartType PartType { get; }

        /// <summary>
        /// Gets the text value of the line part.
        /// </summary>
        [DebuggerDisplay("{Text}")]
        string Text { get; }

        #endregion Members
    }

    /// <summary>
    /// A run of text on one view line with a single part type and appearance. IsCompatibleWith
    /// tests whether another part shares all three.
    /// </summary>
    internal class DocumentViewLinePartInfo : IDocumentViewLinePart
    {
        private System.Text.StringBuilder _textBuilder;

        internal DocumentViewLinePartInfo(DocumentViewLine documentViewLine, DocumentViewLinePartType partType, string text, double left, TextDocumentAppearance appearance)
        {
            this.ViewLine = documentViewLine;
            this.PartType = partType;
            // 200 is only the initial capacity; the builder grows as AppendText adds more.
            _textBuilder = new System.Text.StringBuilder(text, 200);
            this.Left = left;
            this.Appearance = appearance;
        }

        /// <summary>
        /// The shorter constructor leaves Width at 0 until it is set.
        /// </summary>
        internal DocumentViewLinePartInfo(DocumentViewLine documentViewLine, DocumentViewLinePartType partType, string text, double left, TextDocumentAppearance appearance, double width)
            : this(documentViewLine, partType, text, left, appearance)
        {
            this.Width = width;
        }

        internal DocumentViewLine ViewLine { get; private set; }

        internal DocumentViewLinePartType PartType { get; private set; }

        internal TextDocumentAppearance Appearance { get; private set; }

        internal double Left { get; private set; }

		internal double Width { get; set; }

		internal string Text 
		{
			get 
			{
				// Builds a new string on every read.
				return _textBuilder.ToString();
			}
		}

        internal FormattedText FormattedText { get; set; }

		internal void AppendText(string text) 
		{ 
			_textBuilder.Append(text); 
		}

        internal bool IsCompatibleWith(DocumentViewLinePartInfo partInfo)
        {
            // View lines are compared by reference.
            if (this.ViewLine != partInfo.ViewLine)
            {
                return false;
            }

            if (this.PartType != partInfo.PartType)            
			{
                return false; 
			}
			
			return this.Appearance.IsSameAs(partInfo.Appearance);
		}
		
		#region IDocumentViewLinePart Members 

		DocumentViewLinePartType IDocumentViewLinePart.PartType
		{
			get { return this.PartType; }
		}

		Rect IDocumentViewLinePart.Bounds
		{
			get 
			{
				Rect bounds = this.ViewLine.Bounds;
				// X and width come from the part; Y and height come from the line's current
				// bounds. Left 40 and width 25 on line bounds (0, 60, 500, 15) give (40, 60, 25,
				// 15).
				return new Rect( this.Left, bounds.Top, this.Width, bounds.Height );
			}
		}

		string IDocumentViewLinePart.Text
		{
			get { return this.Text; }
		}

		TextDocumentAppearance IDocumentViewLinePart.Appearance
		{
			get { return this.Appearance; }
		}

		#endregion // IDocumentViewLinePart Members 
    }
}
