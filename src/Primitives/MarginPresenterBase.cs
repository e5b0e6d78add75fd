/*
 * Base control for margin presenters. It stores the document view and margin definition passed at
 * construction and exposes them read-only. It also offers an overridable OnUnloaded hook, which
 * subclasses use to detach from view and editor events. Only internal code can construct it.
 */
using System.Windows.Controls;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Editors.Primitives
{
	public abstract class MarginPresenterBase : Control
	{

		#region Members

		private DocumentViewBase _documentView;
		private MarginBase _marginDefinition; 

		#endregion //Members

		#region Constructor
		internal MarginPresenterBase(DocumentViewBase documentView, MarginBase marginDefinition)
			: base()
		{
			#region Parameter Validation

			// The view is required because subclasses subscribe to its events in their
			// constructors.
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(Margin, "Margin");

			#endregion //Parameter Validation

			this._documentView = documentView;
			this._marginDefinition = marginDefinition; 
		}
		#endregion //Constructor

		#region Properties
		#region Public

		#region DocumentView
        public DocumentViewBase DocumentView
		{
			get { return this._documentView; }
		}
		#endregion //DocumentView

		#endregion //Public

		#region Internal

		#region MarginDefinition
		internal MarginBase MarginDefinition
		{
			get { return this._marginDefinition; }
		}
		#endregion //MarginDefinition

		#endregion //Internal

		#endregion //Properties

		#region Internal 

		#region OnUnloaded

		/// <summary>
		/// Empty by default; overrides unsubscribe their handlers and may clear cached elements.
		/// </summary>
		protected internal virtual void OnUnloaded()
		{
		}
		#endregion //OnUnloaded

	    #endregion //Internal	
    
	}

}
