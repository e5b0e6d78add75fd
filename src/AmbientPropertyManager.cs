/*
 * Exposes the syntax editor's font, brush and text formatting settings, and raises one
 * AmbientPropertyChanged event when any of them changes on the editor. Each of the seven trackers
 * watches one property path on the editor and calls the same handler. Subscribers therefore learn
 * that something changed but not which property, and must read the getters again. The getters
 * return the editor's current values on each call instead of caching them.
 */
using System;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Infragistics.Windows.Internal;


namespace Infragistics.Controls.Editors
{
	internal class AmbientPropertyManager
	{
		#region Private Memebers

		private XamSyntaxEditor _syntaxEditor;

		private PropertyValueTracker _fontFamilyTracker;
		private PropertyValueTracker _fontSizeTracker;
		private PropertyValueTracker _fontStyleTracker;
		private PropertyValueTracker _fontWeightTracker;
		private PropertyValueTracker _foregroundTracker;
		private PropertyValueTracker _backgroundTracker;
		private PropertyValueTracker _textFormattingModeTracker;
		
		#endregion // Private Memebers

		#region Constructor
		internal AmbientPropertyManager(XamSyntaxEditor syntaxEditor)
		{
			CoreUtilities.ValidateNotNull(syntaxEditor, "syntaxEditor");

			_syntaxEditor = syntaxEditor;

			_fontFamilyTracker = new PropertyValueTracker(syntaxEditor, "FontFamily", OnAmbientPropertyChanged);
			_fontSizeTracker = new PropertyValueTracker(syntaxEditor, "FontSize", OnAmbientPropertyChanged);
			_fontStyleTracker = new PropertyValueTracker(syntaxEditor, "FontStyle", OnAmbientPropertyChanged);
			_fontWeightTracker = new PropertyValueTracker(syntaxEditor, "FontWeight", OnAmbientPropertyChanged);			
			_foregroundTracker = new PropertyValueTracker(syntaxEditor, "Foreground", OnAmbientPropertyChanged);
			_backgroundTracker = new PropertyValueTracker(syntaxEditor, "Background", OnAmbientPropertyChanged);
			// The parenthesized path names the attached TextOptions.TextFormattingMode property
			// rather than a property declared on the editor.
			_textFormattingModeTracker = new PropertyValueTracker(syntaxEditor, "(TextOptions.TextFormattingMode)", OnAmbientPropertyChanged);
		} 
		#endregion //Constructor

		#region Internal Properties
		internal Brush Background 
		{ 
			get 
			{ 
				// A null editor background falls back to white, so this getter never returns null.
				return _syntaxEditor.Background != null ? _syntaxEditor.Background : Brushes.White; 
			} 
		}

		internal FontFamily FontFamily 
		{
			get
			{
				return _syntaxEditor.FontFamily;
			}
		}

		internal double FontSize
		{
			get
			{
				return _syntaxEditor.FontSize;
			}
		}

		internal FontStyle FontStyle
		{
			get
			{
				return _syntaxEditor.FontStyle;
			}
		}

		internal FontWeight FontWeight 
		{
			get
			{
				return _syntaxEditor.FontWeight;
			}
		}

		internal Brush Foreground 
		{ 
			get 
			{ 
				// Same fallback rule as Background, with black as the default.
				return _syntaxEditor.Foreground != null ? _syntaxEditor.Foreground : Brushes.Black; 
			} 
		}
		
		internal TextFormattingMode TextFormattingMode
		{
			get
			{
				// Read as an attached property value from the editor element, matching the path
				// its tracker watches.
				return System.Windows.Media.TextOptions.GetTextFormattingMode(_syntaxEditor);
			}
		}



		#endregion // Internal Properties

		#region Internal Events

		internal event EventHandler AmbientPropertyChanged;

		#endregion // Internal Events

		#region Private Methods
		#region OnAmbientPropertyChanged
		private void OnAmbientPropertyChanged()
		{
			// Handlers receive this manager as sender and EventArgs.Empty; nothing is raised when
			// no handler is attached.
			if (this.AmbientPropertyChanged != null)
				this.AmbientPropertyChanged(this, EventArgs.Empty);
		}
		#endregion // OnAmbientPropertyChanged
		#endregion // Private Methods
	}
}
