using System.Windows.Controls;

namespace Infragistics.Controls
{
	/// <summary>
	/// Boxed values shared to avoid repeated boxing.
	/// </summary>
	public static class KnownBoxes
	{
		/// <summary>
		/// A boxed <see cref="Orientation.Vertical"/>.
		/// </summary>
		public static readonly object OrientationVerticalBox = Orientation.Vertical;
	}
}
