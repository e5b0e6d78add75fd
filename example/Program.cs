/*
 * Starts a WPF application whose one window hosts a XamSyntaxEditor showing a TextDocument filled
 * with three lines, given to the editor before the window runs.
 */
using System;
using System.Windows;
using Infragistics.Controls.Editors;
using Infragistics.Documents;

namespace SyntaxEditorExample
{
	/// <summary>
	/// Shows a <see cref="XamSyntaxEditor"/> editing a few lines of text.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// WPF needs its UI thread in a single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application app = new Application();

			TextDocument document = new TextDocument();
			document.InitializeText("Hello from XamSyntaxEditor.\r\n\tType, select, cut, copy, paste, undo and redo.\r\nSplit the view with the mini splitters.\r\n");

			XamSyntaxEditor editor = new XamSyntaxEditor();
			editor.Document = document;

			Window window = new Window();
			window.Title = "XamSyntaxEditor";
			window.Content = editor;

			// Shows the window and blocks until the application shuts down.
			app.Run(window);
		}
	}
}
