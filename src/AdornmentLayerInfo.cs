using System.Collections.Generic;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies an <see cref="Primitives.AdornmentLayer"/> of a document view and its position relative to the other layers.
	/// </summary>
	public class AdornmentLayerInfo : ISupportPositioning
	{
		#region Member Variables

		private static readonly AdornmentLayerInfo s_textBackground = new AdornmentLayerInfo("TextBackground", new string[] { "Selection" }, null);
		private static readonly AdornmentLayerInfo s_selection = new AdornmentLayerInfo("Selection", new string[] { "TextForeground" }, new string[] { "TextBackground" });
		private static readonly AdornmentLayerInfo s_textForeground = new AdornmentLayerInfo("TextForeground", new string[] { "SyntaxError" }, new string[] { "Selection" });
		private static readonly AdornmentLayerInfo s_syntaxError = new AdornmentLayerInfo("SyntaxError", new string[] { "Caret" }, new string[] { "TextForeground" });
		private static readonly AdornmentLayerInfo s_caret = new AdornmentLayerInfo("Caret", null, new string[] { "SyntaxError" });

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerInfo"/> class.
		/// </summary>
		/// <param name="key">The key that identifies the layer.</param>
		/// <param name="beforeKeys">The keys of the layers this layer is placed below.</param>
		/// <param name="afterKeys">The keys of the layers this layer is placed above.</param>
		public AdornmentLayerInfo(string key, IEnumerable<string> beforeKeys, IEnumerable<string> afterKeys)
		{
			this.Key = key;
			this.Before = beforeKeys;
			this.After = afterKeys;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the keys of the layers this layer is placed above.
		/// </summary>
		public IEnumerable<string> After { get; private set; }

		/// <summary>
		/// Returns the keys of the layers this layer is placed below.
		/// </summary>
		public IEnumerable<string> Before { get; private set; }

		/// <summary>
		/// Returns the key that identifies the layer.
		/// </summary>
		public string Key { get; private set; }

		#region Built-in layers (bottom to top)

		/// <summary>
		/// Returns the layer drawn behind the text.
		/// </summary>
		public static AdornmentLayerInfo TextBackground
		{
			get { return s_textBackground; }
		}

		/// <summary>
		/// Returns the layer of the selection highlight.
		/// </summary>
		public static AdornmentLayerInfo Selection
		{
			get { return s_selection; }
		}

		/// <summary>
		/// Returns the layer of the text.
		/// </summary>
		public static AdornmentLayerInfo TextForeground
		{
			get { return s_textForeground; }
		}

		/// <summary>
		/// Returns the layer of the syntax error squiggles.
		/// </summary>
		public static AdornmentLayerInfo SyntaxError
		{
			get { return s_syntaxError; }
		}

		/// <summary>
		/// Returns the layer of the caret.
		/// </summary>
		public static AdornmentLayerInfo Caret
		{
			get { return s_caret; }
		}

		#endregion //Built-in layers (bottom to top)

		#endregion //Properties
	}
}
