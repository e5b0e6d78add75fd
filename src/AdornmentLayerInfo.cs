using System.Collections.Generic;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies an <see cref="Primitives.AdornmentLayer"/> of a document view and its position relative to the other layers.
	/// </summary>
	public class AdornmentLayerInfo : ISupportPositioning
	{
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
		public static AdornmentLayerInfo TextBackground { get; } = new AdornmentLayerInfo("TextBackground", new[] { "Selection" }, null);

		/// <summary>
		/// Returns the layer of the selection highlight.
		/// </summary>
		public static AdornmentLayerInfo Selection { get; } = new AdornmentLayerInfo("Selection", new[] { "TextForeground" }, new[] { "TextBackground" });

		/// <summary>
		/// Returns the layer of the text.
		/// </summary>
		public static AdornmentLayerInfo TextForeground { get; } = new AdornmentLayerInfo("TextForeground", new[] { "SyntaxError" }, new[] { "Selection" });

		/// <summary>
		/// Returns the layer of the syntax error squiggles.
		/// </summary>
		public static AdornmentLayerInfo SyntaxError { get; } = new AdornmentLayerInfo("SyntaxError", new[] { "Caret" }, new[] { "TextForeground" });

		/// <summary>
		/// Returns the layer of the caret.
		/// </summary>
		public static AdornmentLayerInfo Caret { get; } = new AdornmentLayerInfo("Caret", null, new[] { "SyntaxError" });

		#endregion //Built-in layers (bottom to top)

		#endregion //Properties
	}
}
