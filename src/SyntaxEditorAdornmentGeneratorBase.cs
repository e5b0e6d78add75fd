using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Base class of the objects that draw adornments on a layer of a document view.
	/// </summary>
	public abstract class SyntaxEditorAdornmentGeneratorBase
	{
		#region Member Variables

		private AdornmentLayerInfo _adornmentLayerInfo;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SyntaxEditorAdornmentGeneratorBase"/> class.
		/// </summary>
		/// <param name="documentView">The document view to adorn.</param>
		/// <param name="adornmentLayerInfo">The layer the adornments are drawn on.</param>
		protected SyntaxEditorAdornmentGeneratorBase(DocumentViewBase documentView, AdornmentLayerInfo adornmentLayerInfo)
		{
			this.DocumentView = documentView;
			this.SyntaxEditor = documentView.SyntaxEditor;
			_adornmentLayerInfo = adornmentLayerInfo;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the layer the adornments are drawn on, or null until the text area of the view is initialized.
		/// </summary>
		protected internal AdornmentLayer AdornmentLayer { get; private set; }

		/// <summary>
		/// Returns the adorned document view, or null once the generator is unloaded.
		/// </summary>
		protected DocumentViewBase DocumentView { get; private set; }

		/// <summary>
		/// Returns the editor of the adorned document view.
		/// </summary>
		protected XamSyntaxEditor SyntaxEditor { get; private set; }

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Invoked when the adornments must be drawn again.
		/// </summary>
		protected internal abstract void OnRefreshAdornments();

		/// <summary>
		/// Invoked when the text area of the view is initialized; finds or creates the adornment layer.
		/// </summary>
		protected internal virtual void OnTextAreaInitialized()
		{
			AdornmentLayersManager layersManager = this.DocumentView.Presenter.TextArea.AdornmentLayersManager;

			this.AdornmentLayer = layersManager.GetAdornmentLayer(_adornmentLayerInfo);

			if (this.AdornmentLayer == null)
			{
				this.AdornmentLayer = new AdornmentLayer(this.DocumentView, _adornmentLayerInfo);
				layersManager.AddAdornmentLayer(this.AdornmentLayer);
			}
		}

		/// <summary>
		/// Invoked when the view no longer uses the generator.
		/// </summary>
		protected internal abstract void OnUnloaded();

		internal void Unload()
		{
			this.OnUnloaded();
			this.DocumentView = null;
		}

		#endregion //Methods
	}
}
