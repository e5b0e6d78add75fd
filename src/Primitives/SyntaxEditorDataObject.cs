namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Holds the data of a clipboard or drag-and-drop operation of the <see cref="XamSyntaxEditor"/>.
	/// </summary>
	public class SyntaxEditorDataObject
	{
		#region Member Variables

		private object _data;
		private SyntaxEditorDataFormats _format;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="SyntaxEditorDataObject"/>.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="format">The format of the data.</param>
		public SyntaxEditorDataObject(object data, SyntaxEditorDataFormats format)
		{
			_data = data;
			_format = format;
		}

		#endregion //Constructor

		#region GetData

		/// <summary>
		/// Returns the data in the specified format.
		/// </summary>
		/// <param name="format">The format requested.</param>
		/// <returns>The data, or null if it is not available in that format.</returns>
		public object GetData(SyntaxEditorDataFormats format)
		{
			return format == _format ? _data : null;
		}

		#endregion //GetData
	}
}
