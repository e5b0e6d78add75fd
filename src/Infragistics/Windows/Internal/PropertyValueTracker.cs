using System;
using System.Windows;
using System.Windows.Data;

namespace Infragistics.Windows.Internal
{
	/// <summary>
	/// Calls a callback whenever the value of a property of a source object changes.
	/// </summary>
	/// <remarks>
	/// The tracked property is bound to a private property of the tracker, so any property a
	/// <see cref="Binding"/> can reach (dependency properties, attached properties, property paths) can be tracked.
	/// The tracker must be kept referenced for as long as it is to call back.
	/// </remarks>
	public class PropertyValueTracker : DependencyObject
	{
		#region Member Variables

		private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
			typeof(object), typeof(PropertyValueTracker), new PropertyMetadata(null, OnValueChanged));

		private Action _callback;
		private bool _isInitialized;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="PropertyValueTracker"/> for a property path.
		/// </summary>
		/// <param name="source">The object whose property is tracked.</param>
		/// <param name="propertyPath">The path of the property, e.g. "FontFamily" or "(TextOptions.TextFormattingMode)".</param>
		/// <param name="callback">Invoked after the value changes.</param>
		public PropertyValueTracker(object source, string propertyPath, Action callback)
			: this(source, new PropertyPath(propertyPath), callback)
		{
		}

		/// <summary>
		/// Initializes a new <see cref="PropertyValueTracker"/> for a dependency property.
		/// </summary>
		/// <param name="source">The object whose property is tracked.</param>
		/// <param name="property">The tracked property.</param>
		/// <param name="callback">Invoked after the value changes.</param>
		public PropertyValueTracker(object source, DependencyProperty property, Action callback)
			: this(source, new PropertyPath(property), callback)
		{
		}

		private PropertyValueTracker(object source, PropertyPath path, Action callback)
		{
			_callback = callback;

			Binding binding = new Binding();
			binding.Path = path;
			binding.Source = source;
			binding.Mode = BindingMode.OneWay;
			BindingOperations.SetBinding(this, ValueProperty, binding);

			_isInitialized = true;
		}

		#endregion //Constructor

		#region OnValueChanged

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PropertyValueTracker tracker = (PropertyValueTracker)d;

			if (tracker._isInitialized)
				tracker._callback();
		}

		#endregion //OnValueChanged
	}
}
