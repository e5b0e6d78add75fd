using System.Windows;
using System.Windows.Controls;


namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// This class defines the supported data types for drag-and-drop and
	/// clipboard operations.
	/// </summary>
	public enum SyntaxEditorDataFormats
	{
		/// <summary>
		/// Indicates text data.
		/// </summary>
		Text,
	}
}
