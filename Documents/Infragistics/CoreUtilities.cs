using System;
using System.ComponentModel;

namespace Infragistics
{
	/// <summary>
	/// Shared helper methods.
	/// </summary>
	public static class CoreUtilities
	{
		#region AreClose

		/// <summary>
		/// Returns true if the two values are equal or differ only by a rounding error.
		/// </summary>
		public static bool AreClose(double value1, double value2)
		{
			if (value1 == value2)
				return true;

			double epsilon = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.2204460492503131E-16;
			double delta = value1 - value2;
			return -epsilon < delta && delta < epsilon;
		}

		#endregion //AreClose

		#region GetWeakReferenceTargetSafe

		/// <summary>
		/// Returns the target of the weak reference, or null if it is null, collected or invalid.
		/// </summary>
		public static object GetWeakReferenceTargetSafe(WeakReference weakReference)
		{
			try
			{
				return weakReference != null ? weakReference.Target : null;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		#endregion //GetWeakReferenceTargetSafe

		#region ValidateEnum

		/// <summary>
		/// Throws an <see cref="InvalidEnumArgumentException"/> if the value is not a member of the enum.
		/// </summary>
		public static void ValidateEnum(string argumentName, Type enumType, object enumValue)
		{
			if (!Enum.IsDefined(enumType, enumValue))
				throw new InvalidEnumArgumentException(argumentName, Convert.ToInt32(enumValue), enumType);
		}

		#endregion //ValidateEnum

		#region ValidateIsNotInfinity

		/// <summary>
		/// Throws an <see cref="ArgumentOutOfRangeException"/> if the value is infinite.
		/// </summary>
		public static void ValidateIsNotInfinity(double value)
		{
			if (double.IsInfinity(value))
				throw new ArgumentOutOfRangeException("value", value, null);
		}

		#endregion //ValidateIsNotInfinity

		#region ValidateIsNotNan

		/// <summary>
		/// Throws an <see cref="ArgumentOutOfRangeException"/> if the value is NaN.
		/// </summary>
		public static void ValidateIsNotNan(double value)
		{
			if (double.IsNaN(value))
				throw new ArgumentOutOfRangeException("value", value, null);
		}

		#endregion //ValidateIsNotNan

		#region ValidateNotNull

		/// <summary>
		/// Throws an <see cref="ArgumentNullException"/> if the value is null.
		/// </summary>
		public static void ValidateNotNull(object value, string paramName)
		{
			if (value == null)
				throw new ArgumentNullException(paramName);
		}

		#endregion //ValidateNotNull
	}
}
