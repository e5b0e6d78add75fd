using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Represents the margin on the side of the editor that houses line numbers.
    /// </summary>
    public sealed class LineNumberMargin : MarginBase
    {
        #region Members

        /// <summary>
        /// Empty arrays mean this margin declares no ordering relative to other margins. The same
        /// arrays are returned on every read.
        /// </summary>
        private readonly string[] AfterKeys = new string[0];
        private readonly string[] BeforeKeys = new string[0];

        #endregion
        #region Constructors

        internal LineNumberMargin()
        {
        }

        #endregion

        #region Properties
        #region Public Properties

        /// <summary>
        /// Gets the default location of the line number margin.
        /// </summary>
        public override EditorDocumentViewMarginLocation Location
        {
            get { return EditorDocumentViewMarginLocation.Left; }
        }

        #endregion 
        #region Internal Properties

        /// <summary>
        /// Only overrides inside this assembly can report true, since the member is internal.
        /// </summary>
        internal override bool IsBuiltInMargin
        {
            get { return true; }
        }

        #endregion
        #endregion

        #region Methods

        #region Public Methods

        #region CreatePresenter [override]

        /// <summary>
        /// Creates an instance of the framework element specific to the margin.
        /// </summary>
        /// <param name="documentView">The framework element which will host the view of the margin and presentation layers.</param>
        /// <returns>A framework element.</returns>
        public override FrameworkElement CreatePresenter(DocumentViewBase documentView)
        {
            // Returns a new presenter on each call. Each one is handed back to
            // OnPresenterDiscarded when it is dropped.
            return new Infragistics.Controls.Editors.Primitives.LineNumberMarginPresenter(documentView, this);
        }

        /// <summary>
        /// Called to clean up when a presenter is discarded.
        /// </summary>
        /// <param name="discardedPresenter">The discarded <see cref="FrameworkElement"/> instance.</param>
        public override void OnPresenterDiscarded(FrameworkElement discardedPresenter)
        {
            // Other element types are ignored. Only a LineNumberMarginPresenter gets OnUnloaded.
            LineNumberMarginPresenter presenter = discardedPresenter as LineNumberMarginPresenter;

            if (null != presenter)
                presenter.OnUnloaded();
        }

        #endregion

        #region After [override]

        /// <summary>
        /// Gets the keys of the items this margin should be positioned after.
        /// </summary>
        public override IEnumerable<string> After
        {
            get { return this.AfterKeys; }
        }

        #endregion

        #region Before [override]

        /// <summary>
        /// Gets the keys of the items this margin should be positioned before.
        /// </summary>
        public override IEnumerable<string> Before
        {
            get { return this.BeforeKeys; }
        }

        #endregion

        #region Key [override]

        /// <summary>
        /// Gets the string value used to uniquely identify the line number margin.
        /// </summary>
        public override string Key
        {
            // Must stay unique among the view's margins. Other margins name this key in their
            // After and Before lists to position themselves.
            get { return "###LineNumberMargin"; }
        }

        #endregion

        #endregion

        #endregion
    }
}
