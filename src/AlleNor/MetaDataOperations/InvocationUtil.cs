using System;
using System.Reflection;

namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// Creates objects and reads or writes their public fields and properties by name.
	/// </summary>
	public static class InvocationUtil
	{
		/// <summary>
		/// Creates an instance through the public constructor that matches the arguments (the
		/// parameterless one when args is null or empty).
		/// </summary>
		public static object CreateInstance(Type type, params object[] args)
		{
			InputValidator.ArgumentNullCheck(type, "type");
			return Activator.CreateInstance(type, args);
		}

		public static object GetFieldOrProperty(Type type, object instance, string name, bool isStatic, bool isField)
		{
			return GetOrSetFieldOrProperty(type, instance, name, null, isStatic, isField, true);
		}

		public static void SetFieldOrProperty(Type type, object instance, string name, bool isStatic, bool isField, object value)
		{
			GetOrSetFieldOrProperty(type, instance, name, value, isStatic, isField, false);
		}

		/// <summary>
		/// Gets (isGet) or sets the public field (isField) or property called name, static or on the
		/// instance; returns the value read, or null after a set.
		/// </summary>
		public static object GetOrSetFieldOrProperty(Type type, object instance, string name, object value, bool isStatic, bool isField, bool isGet)
		{
			InputValidator.ArgumentNullCheck(type, "type");
			InputValidator.ArgumentNullOrEmptyCheck(name, "name");

			BindingFlags flags=BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			if(isField) {
				flags|=isGet ? BindingFlags.GetField : BindingFlags.SetField;
			} else {
				flags|=isGet ? BindingFlags.GetProperty : BindingFlags.SetProperty;
			}
			return type.InvokeMember(name, flags, null, isStatic ? null : instance, isGet ? null : new object[] { value });
		}
	}
}
