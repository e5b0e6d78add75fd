using System.Collections.Generic;

namespace Infragistics.Undo
{
	/// <summary>
	/// Keeps the undo and redo histories of <see cref="UndoUnit"/> instances and performs undo and redo.
	/// </summary>
	/// <remarks>
	/// Units added while a unit is undone go to the redo history, while it is redone to the undo history.
	/// A unit added otherwise goes into the open transaction, if any, else onto the undo history, clearing the redo history.
	/// </remarks>
	public class UndoManager
	{
		#region Member Variables

		private List<UndoUnit> _undoHistory = new List<UndoUnit>();
		private List<UndoUnit> _redoHistory = new List<UndoUnit>();

		// open transactions (started ones and those collecting the units added during an execute), innermost last
		private List<UndoTransaction> _transactions = new List<UndoTransaction>();

		#endregion //Member Variables

		#region Properties

		/// <summary>
		/// Returns true if the redo history holds a unit.
		/// </summary>
		public bool CanRedo
		{
			get { return _redoHistory.Count > 0; }
		}

		/// <summary>
		/// Returns true if the undo history holds a unit.
		/// </summary>
		public bool CanUndo
		{
			get { return _undoHistory.Count > 0; }
		}

		/// <summary>
		/// Returns the innermost open transaction or null.
		/// </summary>
		public UndoTransaction CurrentTransaction
		{
			get { return _transactions.Count > 0 ? _transactions[_transactions.Count - 1] : null; }
		}

		/// <summary>
		/// Returns the item holding the unit added last: the last unit of the open transaction, if one is open,
		/// else the top of the undo history; null if there is none.
		/// </summary>
		public UndoHistoryItem TopUndoHistoryItem
		{
			get
			{
				List<UndoUnit> units = this.CurrentUnits;
				return units.Count > 0 ? new UndoHistoryItem(units[units.Count - 1]) : null;
			}
		}

		private List<UndoUnit> CurrentUnits
		{
			get { return _transactions.Count > 0 ? this.CurrentTransaction.Units : _undoHistory; }
		}

		#endregion //Properties

		#region Methods

		#region AddChange

		/// <summary>
		/// Adds a unit to the open transaction or to the history, unless the unit added before it merges it.
		/// </summary>
		/// <param name="unit">The unit to add</param>
		public void AddChange(UndoUnit unit)
		{
			List<UndoUnit> units = this.CurrentUnits;

			if (_transactions.Count == 0)
				_redoHistory.Clear();

			if (units.Count > 0 && units[units.Count - 1].MergeInternal(new UndoMergeContext(unit)) == UndoMergeAction.Merged)
				return;

			units.Add(unit);
		}

		#endregion //AddChange

		#region ClearHistory

		/// <summary>
		/// Removes every unit from the undo and redo histories.
		/// </summary>
		public void ClearHistory()
		{
			_undoHistory.Clear();
			_redoHistory.Clear();
		}

		#endregion //ClearHistory

		#region Redo

		/// <summary>
		/// Redoes up to the given number of units from the redo history.
		/// </summary>
		/// <param name="count">The number of units to redo</param>
		public void Redo(int count)
		{
			this.Execute(_redoHistory, _undoHistory, UndoHistoryItemType.Redo, count);
		}

		#endregion //Redo

		#region StartTransaction

		/// <summary>
		/// Opens a transaction that collects the units added until it is committed or rolled back.
		/// </summary>
		/// <param name="transactionName">The description of the transaction</param>
		/// <param name="transactionContext">Not used</param>
		/// <returns>The opened transaction</returns>
		public UndoTransaction StartTransaction(string transactionName, object transactionContext)
		{
			UndoTransaction transaction = new UndoTransaction(transactionName);
			this.StartTransaction(transaction);
			return transaction;
		}

		/// <summary>
		/// Opens the given transaction, which collects the units added until it is committed or rolled back.
		/// </summary>
		/// <param name="transaction">The transaction to open</param>
		public void StartTransaction(UndoTransaction transaction)
		{
			transaction.Open(this);
			_transactions.Add(transaction);
		}

		#endregion //StartTransaction

		#region Undo

		/// <summary>
		/// Undoes up to the given number of units from the undo history.
		/// </summary>
		/// <param name="count">The number of units to undo</param>
		public void Undo(int count)
		{
			this.Execute(_undoHistory, _redoHistory, UndoHistoryItemType.Undo, count);
		}

		#endregion //Undo

		#region Internal Methods

		// executes the unit, collecting the units it adds; they go as one item onto the history (if not null)
		internal void Execute(UndoUnit unit, UndoHistoryItemType itemType, List<UndoUnit> history)
		{
			UndoExecuteContext context = new UndoExecuteContext(this, itemType);
			UndoTransaction transaction = unit as UndoTransaction;
			UndoTransaction collector = (transaction != null ? transaction.CreateExecuteTransactionInternal(context) : null) ?? new UndoTransaction(null);

			_transactions.Add(collector);

			try
			{
				unit.ExecuteInternal(context);
			}
			finally
			{
				_transactions.Remove(collector);
			}

			List<UndoUnit> units = collector.Units;

			if (history != null && units.Count > 0)
				history.Add(transaction == null && units.Count == 1 ? units[0] : collector);
		}

		// a started transaction was committed or rolled back: close those opened within it and remove it
		internal void OnTransactionClosed(UndoTransaction transaction)
		{
			int index = _transactions.LastIndexOf(transaction);

			if (index < 0)
				return;

			while (_transactions.Count > index + 1)
				this.CurrentTransaction.Commit();

			_transactions.RemoveAt(index);
		}

		private void Execute(List<UndoUnit> from, List<UndoUnit> to, UndoHistoryItemType itemType, int count)
		{
			for (; count > 0 && from.Count > 0; count--)
			{
				UndoUnit unit = from[from.Count - 1];
				from.RemoveAt(from.Count - 1);
				this.Execute(unit, itemType, to);
			}
		}

		#endregion //Internal Methods

		#endregion //Methods
	}
}
