/*
 * Holds the IME composition flag and the current clause list shared between an editor and its
 * helper, logging each change and raising PropertyChanged so listeners can follow along.
 */
using System.ComponentModel;

namespace Infragistics.Windows.Ime
{
    /// <summary>
    /// This class serves as a general state helper for IME operations.
    /// </summary>
    internal class ImeEditorHelperState : INotifyPropertyChanged
    {
        private bool _isInComposition = false;
        private ImeClauseInfo[] _currentImeClauses = null;

        #region Properties

        /// <summary>
        /// Stores, logs and raises PropertyChanged on every assignment, even when the same array is
        /// set again.
        /// </summary>
        internal ImeClauseInfo[] CurrentCompositionClauses
        {
            get { return _currentImeClauses; }
            set
            {
                _currentImeClauses = value;

                ImeDebugHelpers.WriteImeDebugMessage("^^^^   \u3000\u3000\u3000\u3000ImeState.CurrentCompositionClauses set to '" + (ImeClauseInfo.ArrayToString(value)) + "'", null);
                this.RaisePropertyChanged("CurrentCompositionClauses");
            }
        }

         /// <summary>
         /// Setting false also clears CurrentCompositionClauses, so listeners get the clauses
         /// change before the IsInComposition change; assigning the current value does nothing.
         /// </summary>
         internal bool IsInComposition
        {
            get
            {
                return _isInComposition;
            }
            set
            {
                if ( _isInComposition == value )
                {
                return;
                }

                _isInComposition = value;

                ImeDebugHelpers.WriteImeDebugMessage("^^^^   \u3000\u3000\u3000\u3000ImeState.IsInComposition set to '" + value.ToString() + "'", null);
                if ( value == false )
                {
                    this.CurrentCompositionClauses = null;
                }

                this.RaisePropertyChanged( "IsInComposition" );
            }
        }
        #endregion //Properties

        /// <summary>
        /// Writes the fields directly, so neither a debug message nor PropertyChanged is raised,
        /// and listeners keep the last values they saw.
        /// </summary>
        internal void ResetState()
        {
            _isInComposition = false;
            _currentImeClauses = null;
        }

        /// <summary>
        /// Raises the event with this object as sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void RaisePropertyChanged( string propertyName )
        {
            if ( this.PropertyChanged != null )
            {
                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
