using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Represents a margin that extends off the side of the document view.
    /// </summary>
	public abstract class MarginBase : Infragistics.ISupportPositioning
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MarginBase"/> class.
        /// </summary>
        public MarginBase()
        {
        }

        #endregion // Constructors

        #region Properties

        #region Abstract Properties

        #region Public Abstract Properties
        /// <summary>
        /// Gets the location of the margin.
        /// </summary>
        public abstract EditorDocumentViewMarginLocation Location { get; }
        #endregion // Public Abstract Properties

        #endregion // Abstract Properties

        #region Internal Properties 
		/// <summary>
		/// Derived classes outside this assembly cannot override an internal member, so they always
		/// report false. LineNumberMargin and RulerMargin return true.
		/// </summary>
		internal virtual bool IsBuiltInMargin
		{
			get { return false; }
		} 
		#endregion // Internal Properties 
        #endregion // Properties 

        #region Methods

        #region Public Methods

        /// <summary>
        /// Gets the keys of the items this margin should be positioned after.
        /// </summary>
        public abstract IEnumerable<string> After { get; }

        /// <summary>
        /// Gets the keys of the items this margin should be positioned before.
        /// </summary>
        public abstract IEnumerable<string> Before { get; }

        /// <summary>
        /// Creates a framework element that will be presented in the document view.
        /// </summary>
        /// <param name="documentView">The document view the new framework element will reside within.</param>
        /// <returns>Returns an instance of <see cref="FrameworkElement"/> that can be hosted by a document view.</returns>
        public abstract FrameworkElement CreatePresenter( DocumentViewBase documentView );

        /// <summary>
        /// Gets a string value used to describe the margin. The value is unique in the collection of the 
        /// owning <see cref="EditorDocumentView"/>.
        /// </summary>
        public abstract string Key { get; }

        /// <summary>
        /// Called to clean up when a presenter is discarded.
        /// </summary>
        /// <param name="discardedPresenter">The discarded <see cref="FrameworkElement"/> instance.</param>
        public virtual void OnPresenterDiscarded(FrameworkElement discardedPresenter)
        {

        }
        #endregion // Public Methods

        #endregion // Methods
    }
}
