using System.Windows;
using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// An element added to an <see cref="AdornmentLayer"/> and its location in the layer.
	/// </summary>
	public class AdornmentInfo
	{
		#region Member Variables

		private Point _pixelLocation;

		#endregion //Member Variables

		#region Constructor

		internal AdornmentInfo(AdornmentLayer layer, UIElement element, Point pixelLocation)
		{
			this.Layer = layer;
			this.Element = element;
			_pixelLocation = pixelLocation;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the element of the adornment.
		/// </summary>
		public UIElement Element { get; private set; }

		/// <summary>
		/// Gets or sets the location of the element's top left corner in the layer, in device independent pixels.
		/// </summary>
		public Point PixelLocation
		{
			get { return _pixelLocation; }
			set
			{
				_pixelLocation = value;
				this.Layer.InvalidateArrange();
			}
		}

		internal AdornmentLayer Layer { get; private set; }

		#endregion //Properties
	}
}
