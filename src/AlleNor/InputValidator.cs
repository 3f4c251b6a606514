/*
 * Two kinds of guard: the Argument checks throw ArgumentNullException or ArgumentException naming
 * the parameter, and the InvalidOperation checks throw InvalidOperationException carrying the
 * caller's message.
 */
using System;
using System.Collections.Generic;

namespace AlleNor
{
	/// <summary>
	/// Argument and state checks shared by every part: each throws when its check fails.
	/// </summary>
	public static class InputValidator
	{
		/// <summary>
		/// Passes a null name, so the exception names no parameter.
		/// </summary>
		public static void ArgumentNullCheck(object argument)
		{
			ArgumentNullCheck(argument, null);
		}
		public static void ArgumentNullCheck(object argument, string argumentName)
		{
			if (argument == null)
				throw new ArgumentNullException(argumentName);
		}
		public static void ArgumentNullOrEmptyCheck(string argument)
		{
			ArgumentNullOrEmptyCheck(argument, null);
		}
		public static void ArgumentNullOrEmptyCheck(string argument, string argumentName)
		{
			// Runs first so that Length is never read on null: null gives ArgumentNullException
			// and "" gives ArgumentException.
			ArgumentNullCheck(argument, argumentName);
			if (argument.Length == 0)
				throw new ArgumentException("The value can not be empty.", argumentName);
		}
		public static void ArgumentNullOrEmptyCheck<T>(ICollection<T> argument, string argumentName)
		{
			ArgumentNullCheck(argument, argumentName);
			if (argument.Count == 0)
				throw new ArgumentException("The collection can not be empty.", argumentName);
		}
		public static void InvalidOperationIfNullCheck(object value, string message)
		{
			if (value == null)
				throw new InvalidOperationException(message);
		}
		public static void InvalidOperationIfNullOrEmptyCheck(string value, string message)
		{
			// Unlike the argument checks, null and "" both throw the same exception here.
			if (string.IsNullOrEmpty(value))
				throw new InvalidOperationException(message);
		}
	}
}
