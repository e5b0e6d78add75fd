using System;
using System.Collections.Generic;
using Infragistics.Controls.Editors;

namespace Infragistics
{
	/// <summary>
	/// Notifies the live commands of a type that the result of their CanExecute may have changed.
	/// </summary>
	public static class CommandSourceManager
	{
		#region Member Variables

		private static readonly List<WeakReference> s_commands = new List<WeakReference>();

		#endregion //Member Variables

		#region Methods

		/// <summary>
		/// Raises CanExecuteChanged on every live command of the specified type.
		/// </summary>
		/// <param name="commandType">The type of the commands to notify.</param>
		public static void NotifyCanExecuteChanged(Type commandType)
		{
			List<SyntaxEditorCommand> commands = new List<SyntaxEditorCommand>();

			lock (s_commands)
			{
				s_commands.RemoveAll(r => !r.IsAlive);

				foreach (WeakReference reference in s_commands)
				{
					SyntaxEditorCommand command = reference.Target as SyntaxEditorCommand;
					if (command != null && commandType.IsInstanceOfType(command))
						commands.Add(command);
				}
			}

			foreach (SyntaxEditorCommand command in commands)
				command.RaiseCanExecuteChanged();
		}

		internal static void Register(SyntaxEditorCommand command)
		{
			lock (s_commands)
				s_commands.Add(new WeakReference(command));
		}

		#endregion //Methods
	}
}
