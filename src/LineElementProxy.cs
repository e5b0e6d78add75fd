/*
 * Wraps one document view line in a DocumentViewLineVisual, which Init builds at construction, and
 * exposes it as a DependencyObject. Text goes to the visual's PartManager through AddText, and
 * FinalizeContent is then called on the same manager. Size is read back from the manager's
 * LineWidth and the visual's HeightWithMargins.
 */
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.Parsing;
using System.Windows.Controls;
using Infragistics.Collections;
using System.Globalization;

namespace Infragistics.Controls.Editors
{
	internal class LineElementProxy
	{
		#region Fields

		private DocumentViewLineVisual _element;

		private CultureInfo _cultureInfo = null;

		private System.Windows.FlowDirection _flowDirection;

		private double _tabExtent;

		private TextDocumentAppearance _defaultAppearance = null;

		private DocumentViewLine _viewLine = null;

		#endregion Fields

		#region Constructor 

		internal LineElementProxy(DocumentViewLine viewLine, CultureInfo cultureInfo, FlowDirection flowDirection, double tabExtent, TextDocumentAppearance defaultAppearance)
		{
			this._viewLine = viewLine;
				
			this._cultureInfo = cultureInfo;
			this._flowDirection = flowDirection;
			this._tabExtent = tabExtent;
			this._defaultAppearance = defaultAppearance;
			// Init has to run here, because every other member reads _element, which stays null
			// until Init creates the visual.
			Init();
		}

		#endregion Constructor

		#region Properties

		#region Internal

		internal DependencyObject Element
		{
			get { return this._element; }
		}

		#endregion Internal

		#region Private

		private DocumentViewLineVisual LineVisual
		{
			get { return this._element; }
		}

		#endregion Private

		#endregion Properties

		#region Methods

		#region Internal Methods

		internal void AddText(string text, TextDocumentAppearance appearance)
		{
			this.LineVisual.PartManager.AddText(text, appearance);
		}

		internal void FinalizeContent()
		{
			this.LineVisual.PartManager.FinalizeContent();
		}

		#region GetElementSize

		internal Size GetElementSize(Size availableSize)
		{
			// availableSize is ignored: the width is whatever LineWidth the part manager reports,
			// and the height includes the visual's margins.
			return new Size(LineVisual.PartManager.LineWidth, LineVisual.HeightWithMargins);
		}

		#endregion GetElementSize

		#endregion Internal Methods

		#region Private Methods

		private void Init()
		{
			this._element = new DocumentViewLineVisual(_viewLine, _cultureInfo, _flowDirection, _tabExtent, _defaultAppearance);
			// This sets a one pixel margin above the line and a two pixel margin below it.
			this._element.Margin = new Thickness(0.0, 1.0, 0.0, 2.0);
		}




		#endregion Private Methods

		#endregion Methods
	}
}
