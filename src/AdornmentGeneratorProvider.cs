namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Creates the <see cref="SyntaxEditorAdornmentGeneratorBase"/> of a document view.
	/// </summary>
	public abstract class AdornmentGeneratorProvider
	{
		/// <summary>
		/// Creates an adornment generator for the specified document view.
		/// </summary>
		/// <param name="documentView">The document view to adorn.</param>
		/// <returns>The new adornment generator.</returns>
		public abstract SyntaxEditorAdornmentGeneratorBase CreateAdornmentGenerator(DocumentViewBase documentView);
	}
}
