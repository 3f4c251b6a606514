/*
 * Wraps either a live object or, for static use, only a Type, and routes reflection calls through
 * it. Methods are invoked by name with Type.InvokeMember, while field and property access is
 * delegated to InvocationUtil with the stored type and instance. The stored type is the object's
 * runtime type when there is an object, otherwise the Type passed in. In the static case the
 * instance is null, so only static members can be reached.
 */
using System;
using System.Reflection;

namespace AlleNor.MetaDataOperations
{
	public class ObjectInstance
	{
		#region props
		private object _Instance;
		/// <summary>
		/// Replacing the instance does not update the stored type, which stays the one captured at
		/// construction.
		/// </summary>
		public object Instance { get { return _Instance; } set { _Instance=value; } }

		private Type _InstanceType;
		#endregion

		#region ctors
		public ObjectInstance(object instance)
		{
			InputValidator.ArgumentNullCheck(instance, "instance");

			_Instance=instance;
			_InstanceType=_Instance.GetType();
		}

		/// <param name="isStaticClass">if true then the object instance is not created using the args, it is always null; a class can not
		/// have a 'static constructor' and also can not be an extention class</param>
		public ObjectInstance(Type t, object[] args, bool isStaticClass)
		{
			InputValidator.ArgumentNullCheck(t, "t");

			// With isStaticClass false, InvocationUtil builds the object from args and the type is
			// re-read from the result; with true, no object is created and args are ignored.
			if(!isStaticClass) {
				_Instance=InvocationUtil.CreateInstance(t, args);
				_InstanceType=_Instance.GetType();
			} else {
				_Instance=null;
				_InstanceType=t;
			}
		}
		#endregion ctors

		#region public
		public object CallInstanceMethod(string MethodName, object[] parameters)
		{
			return _InstanceType.InvokeMember(
				MethodName,
				BindingFlags.InvokeMethod,
				null,
				_Instance,
				parameters
				);
		}

		public object CallStaticMethod(string MethodName, object[] parameters)
		{
			// The instance is passed as the target, but reflection ignores the target for static
			// members, so a null instance from the static-class constructor works here.
			return _InstanceType.InvokeMember(
				MethodName,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,
				_Instance,
				parameters
				);
		}

		public object GetFieldOrProperty(string name, bool isStatic, bool isField)
		{
			// The trailing true selects a read with no value; SetFieldOrProperty passes the same
			// arguments with false and the value to assign.
			return InvocationUtil.GetOrSetFieldOrProperty(_InstanceType, _Instance, name, null, isStatic, isField, true);
		}

		public void SetFieldOrProperty(string name, bool isStatic, bool isField, object value)
		{
			InvocationUtil.GetOrSetFieldOrProperty(_InstanceType, _Instance, name, value, isStatic, isField, false);
		}

		public object GetInstanceProperty(string name)
		{
			return InvocationUtil.GetFieldOrProperty(_InstanceType, _Instance, name, false, false);
		}

		public void SetInstanceProperty(string name, object value)
		{
			InvocationUtil.SetFieldOrProperty(_InstanceType, _Instance, name, false, false, value);
		}

		public static object CallInstanceMethod(Type t, object[] args, bool isStaticClass, string methodName, object[] parameters)
		{
			// Builds a throwaway wrapper for each call; with isStaticClass false a new object is
			// created from args, used once and not kept.
			var oi=new ObjectInstance(t, args, isStaticClass);
			return oi.CallInstanceMethod(methodName, parameters);
		}

		public static object CallStaticMethod(Type t, object[] args, bool isStaticClass, string methodName, object[] parameters)
		{
			var oi=new ObjectInstance(t, args, isStaticClass);
			return oi.CallStaticMethod(methodName, parameters);
		}

		public bool IsProperty(string propertyName)
		{
			var result =false;
			// Null or empty names give false without a lookup; otherwise any property that
			// GetProperty resolves by that exact name counts.
			if(!string.IsNullOrEmpty(propertyName) && _InstanceType.GetProperty(propertyName)!=null) {
				result = true;
			}
			return result;
		}
		#endregion
	}
}
