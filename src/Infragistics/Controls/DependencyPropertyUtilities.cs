using System;
using System.Windows;

namespace Infragistics.Controls
{
	/// <summary>
	/// Helper methods for registering and describing dependency properties.
	/// </summary>
	public static class DependencyPropertyUtilities
	{
		#region CreateMetadata

		/// <summary>
		/// Creates property metadata with the specified default value.
		/// </summary>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <returns>The new metadata.</returns>
		public static PropertyMetadata CreateMetadata(object defaultValue)
		{
			return new PropertyMetadata(defaultValue);
		}

		/// <summary>
		/// Creates property metadata with the specified default value and change callback.
		/// </summary>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="propertyChangedCallback">Invoked when the value of the property changes.</param>
		/// <returns>The new metadata.</returns>
		public static PropertyMetadata CreateMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
		{
			return new PropertyMetadata(defaultValue, propertyChangedCallback);
		}

		#endregion //CreateMetadata

		#region GetName

		/// <summary>
		/// Returns the name of the specified dependency property.
		/// </summary>
		/// <param name="property">The dependency property.</param>
		/// <returns>The name with which the property was registered.</returns>
		public static string GetName(DependencyProperty property)
		{
			return property.Name;
		}

		#endregion //GetName

		#region Register

		/// <summary>
		/// Registers a dependency property.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		/// <param name="ownerType">The type that registers the property.</param>
		/// <param name="metadata">The metadata of the property.</param>
		/// <returns>The registered property.</returns>
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.Register(name, propertyType, ownerType, metadata);
		}

		#endregion //Register

		#region RegisterAttachedReadOnly

		/// <summary>
		/// Registers a read-only attached dependency property.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		/// <param name="ownerType">The type that registers the property.</param>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="propertyChangedCallback">Invoked when the value of the property changes, or null.</param>
		/// <returns>The key with which the property is set.</returns>
		public static DependencyPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback propertyChangedCallback)
		{
			return DependencyProperty.RegisterAttachedReadOnly(name, propertyType, ownerType, new PropertyMetadata(defaultValue, propertyChangedCallback));
		}

		#endregion //RegisterAttachedReadOnly
	}
}
