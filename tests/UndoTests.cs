/*
 * Tests UndoManager with a small Doc whose Set records a SetUnit holding the text it replaces.
 * Executing that unit calls Set again, which records the opposite unit, and that is how undone
 * steps become redoable. SelfUnit re-adds itself on execution, and MyTransaction groups units into
 * one step. The last two tests drive a TextDocument's own undo units.
 */
using System.Collections.Generic;
using Infragistics.Documents;
using Infragistics.Undo;
using Xunit;

public class UndoTests
{
	// a tiny document whose every change records a unit that reverts it through Set, like TextDocumentUndoUnit
	class Doc
	{
		public string Text = "";
		public bool MergeChanges;
		public UndoManager Manager = new UndoManager();

		public void Set(string text)
		{
			// The unit is added before the text changes so it captures the old text. An undo that
			// runs it calls Set again, recording a unit for the redo history.
			this.Manager.AddChange(new SetUnit(this, this.Text));
			this.Text = text;
		}
	}

	class SetUnit : UndoUnit
	{
		Doc _doc;
		string _oldText;

		public SetUnit(Doc doc, string oldText) { _doc = doc; _oldText = oldText; }

		public override object Target { get { return _doc; } }

		protected override bool Execute(UndoExecuteContext executeInfo) { _doc.Set(_oldText); return true; }

		public override string GetDescription(UndoHistoryItemType itemType, bool detailed) { return null; }

		protected override UndoMergeAction Merge(UndoMergeContext mergeInfo)
		{
			// Merged keeps the existing unit and drops the new one. The remaining unit still
			// restores the oldest text, so one undo returns past both Sets.
			return _doc.MergeChanges && mergeInfo.UnitBeingAdded is SetUnit ? UndoMergeAction.Merged : UndoMergeAction.NotMerged;
		}
	}

	// re-adds itself when executed, like SelectionUndoUnit
	class SelfUnit : UndoUnit
	{
		public List<UndoHistoryItemType> Calls = new List<UndoHistoryItemType>();

		public override object Target { get { return null; } }

		protected override bool Execute(UndoExecuteContext executeInfo)
		{
			this.Calls.Add(executeInfo.ExecuteItemType);
			// Re-adding itself is what gives the manager a unit for the opposite history; without
			// it nothing could be redone.
			executeInfo.UndoManager.AddChange(this);
			return true;
		}

		public override string GetDescription(UndoHistoryItemType itemType, bool detailed) { return null; }
	}

	class MyTransaction : UndoTransaction
	{
		public MyTransaction() : base(null, null) { }

		/// <summary>
		/// When a transaction is undone or redone, the units re-added during execution are grouped
		/// into the transaction returned here.
		/// </summary>
		protected override UndoTransaction CreateExecuteTransaction(UndoExecuteContext executeInfo) { return new MyTransaction(); }
	}

	[Fact]
	public void UndoAndRedoStepThroughTheHistory()
	{
		var doc = new Doc();
		// Three units restore "", "a" and "ab". Undo(1) goes back to "ab", and Undo(2) then goes
		// to "".
		doc.Set("a"); doc.Set("ab"); doc.Set("abc");

		doc.Manager.Undo(1);
		Assert.Equal("ab", doc.Text);
		doc.Manager.Undo(2);
		Assert.Equal("", doc.Text);
		Assert.False(doc.Manager.CanUndo);

		doc.Manager.Redo(1);
		Assert.Equal("a", doc.Text);
		doc.Manager.Redo(2);
		Assert.Equal("abc", doc.Text);
		Assert.False(doc.Manager.CanRedo);
		Assert.True(doc.Manager.CanUndo);
	}

	[Fact]
	public void NewChangeClearsRedo()
	{
		var doc = new Doc();
		doc.Set("a");
		doc.Manager.Undo(1);
		Assert.True(doc.Manager.CanRedo);

		doc.Set("b");
		// A new change after an undo discards the redo history.
		Assert.False(doc.Manager.CanRedo);
	}

	[Fact]
	public void TransactionIsOneStepAndStaysOneAfterRedo()
	{
		var doc = new Doc();
		doc.Set("a");
		doc.Manager.StartTransaction(new MyTransaction());
		var self = new SelfUnit();
		doc.Manager.AddChange(self);
		doc.Set("ab");
		// While the transaction is open, the top history item is the unit just added.
		Assert.IsType<SetUnit>(doc.Manager.TopUndoHistoryItem.Unit);
		doc.Set("abc");
		// Commit closes the transaction, so its three units become a single undo step.
		doc.Manager.CurrentTransaction.Commit();

		doc.Manager.Undo(1);
		Assert.Equal("a", doc.Text);
		doc.Manager.Redo(1);
		Assert.Equal("abc", doc.Text);
		Assert.IsType<MyTransaction>(doc.Manager.TopUndoHistoryItem.Unit);
		// SelfUnit ran once for the undo and once for the redo.
		Assert.Equal(new UndoHistoryItemType[] { UndoHistoryItemType.Undo, UndoHistoryItemType.Redo }, self.Calls);

		doc.Manager.Undo(1);
		Assert.Equal("a", doc.Text);
	}

	[Fact]
	public void RollbackRevertsAndLeavesNothing()
	{
		var doc = new Doc();
		doc.Set("a");
		UndoTransaction transaction = doc.Manager.StartTransaction(null, null);
		doc.Set("ab");
		// Rollback reverts the units recorded so far, from "ab" to "a", closes the transaction and
		// leaves nothing to redo.
		transaction.Rollback();

		Assert.True(transaction.IsClosed);
		Assert.Null(doc.Manager.CurrentTransaction);
		Assert.Equal("a", doc.Text);
		Assert.False(doc.Manager.CanRedo);
		// Only the first Set remains, so one undo reaches "" and empties the history.
		doc.Manager.Undo(1);
		Assert.Equal("", doc.Text);
		Assert.False(doc.Manager.CanUndo);
	}

	[Fact]
	public void SelfAddingUnitIsRedoable()
	{
		var manager = new UndoManager();
		var unit = new SelfUnit();
		manager.AddChange(unit);

		manager.Undo(1);
		Assert.True(manager.CanRedo);
		// The unit was re-added during the undo and went to the redo history.
		Assert.False(manager.CanUndo);
		manager.Redo(1);
		Assert.Same(unit, manager.TopUndoHistoryItem.Unit);
		Assert.Equal(new UndoHistoryItemType[] { UndoHistoryItemType.Undo, UndoHistoryItemType.Redo }, unit.Calls);
	}

	[Fact]
	public void MergedUnitIsNotPushed()
	{
		var doc = new Doc { MergeChanges = true };
		doc.Set("a"); doc.Set("ab");

		// The second Set merged into the first, so a single undo reverts both.
		doc.Manager.Undo(1);
		Assert.Equal("", doc.Text);
		Assert.False(doc.Manager.CanUndo);
	}

	[Fact]
	public void DocumentEditUndoneAndRedone()
	{
		var doc = new TextDocument();
		doc.Insert(0, "x");
		// InitializeText discards the history left by the earlier Insert.
		doc.InitializeText("hello");
		Assert.False(doc.UndoManager.CanUndo);

		doc.Replace("J", 0, 1);
		TextDocumentSnapshot edited = doc.CurrentSnapshot;
		var changes = new List<TextChangedEventArgs>();
		doc.TextChanged += (s, e) => changes.Add(e);

		doc.UndoManager.Undo(1);
		Assert.Equal("hello", doc.CurrentSnapshot.GetText(0, doc.CurrentSnapshot.Length));
		// The undo raises TextChanged from the edited snapshot to the new current one.
		Assert.Same(edited, changes[0].BeforeSnapshot);
		Assert.Same(doc.CurrentSnapshot, changes[0].AfterSnapshot);

		doc.UndoManager.Redo(1);
		Assert.Equal("Jello", doc.CurrentSnapshot.GetText(0, doc.CurrentSnapshot.Length));
		Assert.Equal(2, changes.Count);
		Assert.True(doc.UndoManager.CanUndo);
		Assert.False(doc.UndoManager.CanRedo);
	}

	[Fact]
	public void DocumentUnitCallsExecuteActionAfterReverting()
	{
		var doc = new TextDocument();
		doc.Insert(0, "abc");
		var unit = (TextDocumentUndoUnit)doc.UndoManager.TopUndoHistoryItem.Unit;
		string textSeen = null;
		// ExecuteAction records the text it sees plus the item type.
		unit.ExecuteAction = (u, info) => textSeen = doc.CurrentSnapshot.GetText(0, doc.CurrentSnapshot.Length) + info.ExecuteItemType;

		doc.UndoManager.Undo(1);
		// The text is empty when ExecuteAction runs, so the inserted "abc" is already reverted and
		// only "Undo" remains.
		Assert.Equal("Undo", textSeen);
	}
}
