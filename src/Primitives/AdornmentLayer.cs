using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// A panel of the text area of a document view that shows adornments, each at its pixel location.
	/// </summary>
	public class AdornmentLayer : Panel
	{
		#region Member Variables

		private List<AdornmentInfo> _adornments = new List<AdornmentInfo>();

		#endregion //Member Variables

		#region Constructor

		internal AdornmentLayer(DocumentViewBase documentView, AdornmentLayerInfo adornmentLayerInfo)
		{
			this.DocumentView = documentView;
			this.AdornmentLayerInfo = adornmentLayerInfo;
		}

		#endregion //Constructor

		#region Base Class Overrides

		/// <summary>
		/// Arranges each adornment at its pixel location with its desired size.
		/// </summary>
		/// <param name="finalSize">The size of the layer.</param>
		/// <returns>The size used.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (AdornmentInfo adornment in _adornments)
				adornment.Element.Arrange(new Rect(adornment.PixelLocation, adornment.Element.DesiredSize));

			return finalSize;
		}

		/// <summary>
		/// Measures the adornments; the layer itself asks for no space, so its adornments are never clipped.
		/// </summary>
		/// <param name="availableSize">The available size.</param>
		/// <returns>The desired size.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement child in this.Children)
				child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

			return new Size();
		}

		#endregion //Base Class Overrides

		#region Properties

		/// <summary>
		/// Returns the information that identifies the layer.
		/// </summary>
		public AdornmentLayerInfo AdornmentLayerInfo { get; private set; }

		internal DocumentViewBase DocumentView { get; private set; }

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Adds an adornment to the layer.
		/// </summary>
		/// <param name="adornmentElement">The element to show.</param>
		/// <param name="adornmentLocation">The location of the element's top left corner in the layer.</param>
		/// <param name="userData">Data of the caller (not used by the layer).</param>
		/// <returns>The <see cref="AdornmentInfo"/> that represents the adornment.</returns>
		public AdornmentInfo AddAdornment(UIElement adornmentElement, Point adornmentLocation, object userData)
		{
			AdornmentInfo adornment = new AdornmentInfo(this, adornmentElement, adornmentLocation);

			_adornments.Add(adornment);
			this.Children.Add(adornmentElement);

			return adornment;
		}

		/// <summary>
		/// Removes an adornment from the layer.
		/// </summary>
		/// <param name="adornmentInfo">The adornment returned by <see cref="AddAdornment"/>.</param>
		public void RemoveAdornment(AdornmentInfo adornmentInfo)
		{
			_adornments.Remove(adornmentInfo);
			this.Children.Remove(adornmentInfo.Element);
		}

		#endregion //Methods
	}
}
