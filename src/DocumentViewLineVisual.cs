/*
 * A drawing visual for one document view line. It hands layout to a part manager built from the
 * line, its culture, flow direction, tab size and default appearance. The part manager gets a back
 * reference to this visual, and the heights come from its line height plus an adjustable margin. A
 * default height is measured from a sample glyph and cached on first use.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Media;


namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// DrawingVisual to encompass single <see cref="Infragistics.Documents.Model.TextLine"/>.
    /// </summary>
    internal class DocumentViewLineVisual : DrawingVisual
    {
        // partManager
        //
        private DocumentViewLinePartManager _partManager;

        // defaultHeight
        //
        private double _defaultHeight = Double.NaN;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Infragistics.Controls.Editors.DocumentViewLineVisual" />.
        /// </summary>
        /// <param name="viewLine"></param>
        /// <param name="cultureInfo"></param>
        /// <param name="defaultAppearance"></param>
        internal DocumentViewLineVisual(
            DocumentViewLine viewLine,
            CultureInfo cultureInfo,
            FlowDirection flowDirection,
            double tabSize,
            TextDocumentAppearance defaultAppearance)
        {
            _partManager = new DocumentViewLinePartManager(viewLine, cultureInfo, flowDirection, tabSize, defaultAppearance);
            _partManager.DocumentViewLineVisual = this;
            // Starts with a zero-offset translation as its transform.
            this.Transform = new TranslateTransform(0.0, 0.0);
        }
        #endregion //Constructor

        #region Properties

        internal double HeightWithoutMargins { get { return this.PartManager.LineHeight; } }

        /// <summary>
        /// Example: a line height of 16 with top and bottom margins of 2 gives 20.
        /// </summary>
        internal double HeightWithMargins { get { return this.PartManager.LineHeight + this.Margin.Top + this.Margin.Bottom; } }

        internal Thickness Margin
        {
            get;
            set;
        }

        internal DocumentViewLinePartManager PartManager
        {
            get
            {
                return _partManager;
            }
        }
        #endregion //Properties

        #region Methods

        #region Private
        private double GetDefaultHeight()
        {
            // NaN marks the value as not yet measured. After the first call the cached value is
            // returned, so later changes to the default appearance are not reflected.
            if (Double.IsNaN(_defaultHeight))
            {
                DocumentViewLinePartManager partManager = this.PartManager;
                FormattedText ft = new FormattedText(
                    "W",
                    partManager.CultureInfo,
                    partManager.FlowDirection,
                    partManager.DefaultAppearance.Typeface,
                    partManager.DefaultAppearance.FontSize,
                    partManager.DefaultAppearance.Foreground);
                // Takes the larger of the formatted line height and the drawn extent, so glyphs
                // that reach past the line box are still covered.
                _defaultHeight = Math.Max(ft.Height, ft.Extent);
            }
            return _defaultHeight;
        }
        #endregion //Private
        #endregion //Methods
    }
}
