/*
 * Keeps one message hook attached to whichever HwndSource currently hosts each added element, and
 * moves the hook when the element's presentation source changes. The dictionary maps each element
 * to the source that holds the hook for it, or null when it has none. SetSource does every hook
 * change: it unhooks the old source, hooks the new one and records it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Adds a message hook to the <see cref="HwndSource"/> of each added element, following the element
	/// when it moves to another source.
	/// </summary>
	internal class HwndSourceHelper
	{
		#region Member Variables

		private HwndSourceHook _hook;
		private Dictionary<FrameworkElement, HwndSource> _sources = new Dictionary<FrameworkElement, HwndSource>();

		#endregion //Member Variables

		#region Constructor

		internal HwndSourceHelper(HwndSourceHook hook)
		{
			_hook = hook;
		}

		#endregion //Constructor

		#region Methods

		internal void AddElement(FrameworkElement element)
		{
			if (_sources.ContainsKey(element))
				return;

			// The null entry must exist before SetSource runs, because SetSource reads the
			// element's current source from the dictionary.
			_sources.Add(element, null);
			PresentationSource.AddSourceChangedHandler(element, this.OnSourceChanged);
			this.SetSource(element, PresentationSource.FromVisual(element) as HwndSource);
		}

		internal void RemoveElement(FrameworkElement element)
		{
			if (!_sources.ContainsKey(element))
				return;

			PresentationSource.RemoveSourceChangedHandler(element, this.OnSourceChanged);
			// Unhooking comes before the entry is removed, since SetSource looks the element up
			// and needs the entry.
			this.SetSource(element, null);
			_sources.Remove(element);
		}

		private void OnSourceChanged(object sender, SourceChangedEventArgs e)
		{
			this.SetSource((FrameworkElement)sender, e.NewSource as HwndSource);
		}

		private void SetSource(FrameworkElement element, HwndSource source)
		{
			HwndSource oldSource = _sources[element];

			// Setting the same source again, null to null included, changes nothing, so one
			// element never hooks one source twice.
			if (oldSource == source)
				return;

			if (oldSource != null)
				oldSource.RemoveHook(_hook);

			if (source != null)
				source.AddHook(_hook);

			_sources[element] = source;
		}

		#endregion //Methods
	}
}
