using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.Controls
{
	/// <summary>
	/// Helper methods for elements and input.
	/// </summary>
	public static class PresentationUtilities
	{
		#region GetVisualAncestor

		/// <summary>
		/// Returns the nearest ancestor of the specified type in the visual tree.
		/// </summary>
		/// <typeparam name="T">The type of the ancestor.</typeparam>
		/// <param name="descendant">The element whose ancestors are searched.</param>
		/// <param name="callback">Returns true for the ancestor to return, or null to accept the first of type T.</param>
		/// <param name="stopAtVisual">The search ends at this element (not included), or null.</param>
		/// <returns>The ancestor found, or null.</returns>
		public static T GetVisualAncestor<T>(DependencyObject descendant, Predicate<T> callback, DependencyObject stopAtVisual) where T : class
		{
			DependencyObject current = GetParent(descendant);

			while (current != null && current != stopAtVisual)
			{
				T ancestor = current as T;

				if (ancestor != null && (callback == null || callback(ancestor)))
					return ancestor;

				current = GetParent(current);
			}

			return null;
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			DependencyObject parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;

			return parent ?? LogicalTreeHelper.GetParent(element);
		}

		#endregion //GetVisualAncestor

		#region IsModifierPressed

		/// <summary>
		/// Returns true when exactly the specified modifier keys are pressed.
		/// </summary>
		/// <param name="modifiers">The modifier keys that must be down.</param>
		/// <returns>True if the pressed modifiers equal <paramref name="modifiers"/>.</returns>
		public static bool IsModifierPressed(ModifierKeys modifiers)
		{
			return IsModifierPressed(modifiers, ModifierKeys.None);
		}

		/// <summary>
		/// Returns true when exactly the specified modifier keys are pressed, disregarding the ignored ones.
		/// </summary>
		/// <param name="modifiers">The modifier keys that must be down.</param>
		/// <param name="ignoredModifiers">Modifier keys whose state does not matter.</param>
		/// <returns>True if the pressed modifiers, less the ignored ones, equal <paramref name="modifiers"/>.</returns>
		public static bool IsModifierPressed(ModifierKeys modifiers, ModifierKeys ignoredModifiers)
		{
			return (Keyboard.Modifiers & ~ignoredModifiers) == (modifiers & ~ignoredModifiers);
		}

		#endregion //IsModifierPressed
	}
}
