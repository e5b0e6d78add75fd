/*
 * Reads and writes plain text through the system clipboard. Once any clipboard call throws a
 * SecurityException, it falls back to a private in-memory string. The fallback flag is never
 * reset, so after the first such failure all three methods use only the private string for the
 * life of the instance. Other exception types are not caught and reach the caller.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;


namespace Infragistics.Controls.Editors
{
	internal class ClipboardManager
	{
		#region Private Members

		// whether text was unable to be placed on the shared Clipboard
		// - _privateClipboardText holds the text if this happens
		bool _exceptionThrownWhenAccessingClipboard;
		
		// Clipboard text placed in this variable if something is preventing it from 
		// being placed on the shared clipboard
		string _privateClipboardText = String.Empty;  

		#endregion // Private Members
		
		#region Constructor
		internal ClipboardManager()
		{
		}
		#endregion //Constructor

		#region Methods

		#region ContainsText
		internal bool ContainsText()
		{
			// In fallback mode, text counts as present only when the private string is non-null
			// and non-empty. Before any fallback SetText the string is empty, so this returns
			// false.
			if (_exceptionThrownWhenAccessingClipboard)
				return !String.IsNullOrEmpty(_privateClipboardText);

			try
			{
                return System.Windows.Clipboard.ContainsText(TextDataFormat.Text) || System.Windows.Clipboard.ContainsText(TextDataFormat.UnicodeText);
			}
			catch (SecurityException)
			{
				_exceptionThrownWhenAccessingClipboard = true;
				return !String.IsNullOrEmpty(_privateClipboardText);
			}
		}
		#endregion //ContainsText

		#region GetText
		internal string GetText()
		{
			if (_exceptionThrownWhenAccessingClipboard)
				return GetTextPrivate();

			try
			{
                // Unicode text is preferred; the Text format is read only when no Unicode text is
                // offered.
                if (System.Windows.Clipboard.ContainsText(TextDataFormat.UnicodeText))
                    return System.Windows.Clipboard.GetText(TextDataFormat.UnicodeText);
                return System.Windows.Clipboard.GetText(TextDataFormat.Text);
			}
			catch (SecurityException)
			{
				_exceptionThrownWhenAccessingClipboard = true;
				return GetTextPrivate();
			}
		}
		#endregion //GetText

		#region SetText
		internal void SetText(String text)
		{
			if (_exceptionThrownWhenAccessingClipboard)
			{
				SetTextPrivate(text);
				return;
			}
			
			try
			{
                // The text is written in both formats. If either call throws a SecurityException,
                // the text is kept privately instead, even when the first call succeeded.
                System.Windows.Clipboard.SetText(text, TextDataFormat.Text);
                System.Windows.Clipboard.SetText(text, TextDataFormat.UnicodeText);
			}
			catch (SecurityException)
			{
				_exceptionThrownWhenAccessingClipboard = true;
				SetTextPrivate(text);
			}
		}
		#endregion //SetText

		#region PrivatePropertyAccessors
		private string GetTextPrivate()
		{
			return _privateClipboardText;
		}

		private void SetTextPrivate(string text)
		{
			// Stored as given, including null or empty text.
			_privateClipboardText = text;
		}

		#endregion // PrivatePropertyAccessors

		#endregion //Methods
	}
}
