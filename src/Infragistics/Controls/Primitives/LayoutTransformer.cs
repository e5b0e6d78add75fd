using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// A control that applies a layout transformation to its Content.
	/// </summary>
	/// <remarks>
	/// The transformation is the element's <see cref="FrameworkElement.LayoutTransform"/>. Call
	/// <see cref="ApplyLayoutTransform"/> after changing the transform in place (e.g. the scale of a ScaleTransform).
	/// </remarks>
	public class LayoutTransformer : ContentControl
	{
		#region Constructor

		static LayoutTransformer()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutTransformer), new FrameworkPropertyMetadata(typeof(LayoutTransformer)));
		}

		#endregion //Constructor

		#region ApplyLayoutTransform

		/// <summary>
		/// Lays out the content again with the current transform.
		/// </summary>
		public void ApplyLayoutTransform()
		{
			this.InvalidateMeasure();
			this.InvalidateArrange();
		}

		#endregion //ApplyLayoutTransform
	}
}
