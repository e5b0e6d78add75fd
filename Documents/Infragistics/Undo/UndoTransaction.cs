using System.Collections.Generic;

namespace Infragistics.Undo
{
	/// <summary>
	/// A group of <see cref="UndoUnit"/> instances that is undone and redone as one step.
	/// </summary>
	public class UndoTransaction : UndoUnit
	{
		#region Member Variables

		private string _description;
		private string _detailedDescription;
		private List<UndoUnit> _units = new List<UndoUnit>();
		private UndoManager _manager;
		private bool _isClosed;

		#endregion //Member Variables

		#region Constructor

		internal UndoTransaction(string description)
			: this(description, null)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="UndoTransaction"/>.
		/// </summary>
		/// <param name="description">The description of the transaction</param>
		/// <param name="detailedDescription">The detailed description of the transaction</param>
		protected UndoTransaction(string description, string detailedDescription)
		{
			_description = description;
			_detailedDescription = detailedDescription;
		}

		#endregion //Constructor

		#region Base Class Overrides

		#region Execute

		/// <summary>
		/// Executes the units of the transaction in reverse order.
		/// </summary>
		/// <param name="executeInfo">Information about the operation</param>
		protected override bool Execute(UndoExecuteContext executeInfo)
		{
			for (int i = _units.Count - 1; i >= 0; i--)
				_units[i].ExecuteInternal(executeInfo);

			return _units.Count > 0;
		}

		#endregion //Execute

		#region GetDescription

		/// <summary>
		/// Returns the description given to the transaction.
		/// </summary>
		public override string GetDescription(UndoHistoryItemType itemType, bool detailed)
		{
			return detailed && _detailedDescription != null ? _detailedDescription : _description;
		}

		#endregion //GetDescription

		#region Target

		/// <summary>
		/// Returns the object affected by the transaction (null by default).
		/// </summary>
		public override object Target
		{
			get { return null; }
		}

		#endregion //Target

		#endregion //Base Class Overrides

		#region Properties

		/// <summary>
		/// Returns true once the transaction has been committed or rolled back.
		/// </summary>
		public bool IsClosed
		{
			get { return _isClosed; }
		}

		internal List<UndoUnit> Units
		{
			get { return _units; }
		}

		#endregion //Properties

		#region Methods

		#region Commit

		/// <summary>
		/// Closes the transaction and adds it, if it holds any unit, as one unit to its <see cref="UndoManager"/>.
		/// </summary>
		public void Commit()
		{
			if (this.Close())
				_manager.AddChange(this);
		}

		#endregion //Commit

		#region CreateExecuteTransaction

		/// <summary>
		/// Returns the transaction that collects the units added while this transaction is undone or redone.
		/// </summary>
		/// <param name="executeInfo">Information about the operation</param>
		protected virtual UndoTransaction CreateExecuteTransaction(UndoExecuteContext executeInfo)
		{
			return new UndoTransaction(_description, _detailedDescription);
		}

		internal UndoTransaction CreateExecuteTransactionInternal(UndoExecuteContext executeInfo)
		{
			return this.CreateExecuteTransaction(executeInfo);
		}

		#endregion //CreateExecuteTransaction

		#region Rollback

		/// <summary>
		/// Closes the transaction and undoes the units it collected, which are then discarded.
		/// </summary>
		public void Rollback()
		{
			if (this.Close())
				_manager.Execute(this, UndoHistoryItemType.Undo, null);
		}

		#endregion //Rollback

		#region Internal Methods

		internal void Open(UndoManager manager)
		{
			_manager = manager;
			_isClosed = false;
		}

		// closes this transaction (and any opened within it); true if it has units to commit/rollback
		private bool Close()
		{
			if (_isClosed)
				return false;

			_isClosed = true;
			_manager.OnTransactionClosed(this);
			return _units.Count > 0;
		}

		#endregion //Internal Methods

		#endregion //Methods
	}
}
