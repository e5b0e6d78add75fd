namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// An enumeration representing how syntax errors will be displayed in the error banner.
	/// </summary>
	public enum SyntaxErrorDisplayMode
	{
		/// <summary>
		/// The syntax error banner will be shown and updated.
		/// </summary>
		Always,

		/// <summary>
		/// The syntax error banner will not be shown and will not be updated.
		/// </summary>
		Never,

		/// <summary>
		/// The syntax error banner will only be shown for documents that are editable
		/// (i.e. the document allows modification)
		/// </summary>
		EditableDocumentsOnly,
	}
}
