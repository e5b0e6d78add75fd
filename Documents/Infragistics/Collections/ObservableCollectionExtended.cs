using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Infragistics.Collections
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> whose change notifications can be suspended during a batch of changes.
	/// </summary>
	public class ObservableCollectionExtended<T> : ObservableCollection<T>
	{
		#region Member Variables

		private int _updateCount;

		#endregion //Member Variables

		#region Base Class Overrides

		/// <summary>
		/// Raises the event unless an update is in progress.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_updateCount == 0)
				base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Raises the event unless an update is in progress.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (_updateCount == 0)
				base.OnPropertyChanged(e);
		}

		#endregion //Base Class Overrides

		#region Methods

		/// <summary>
		/// Suspends change notifications until the matching <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			_updateCount++;
		}

		/// <summary>
		/// Ends an update begun with <see cref="BeginUpdate"/>; the last one raises a single Reset notification.
		/// </summary>
		public void EndUpdate()
		{
			if (--_updateCount > 0)
				return;

			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		#endregion //Methods
	}
}
