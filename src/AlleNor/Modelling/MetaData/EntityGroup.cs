using System;
using System.Collections.Generic;

using AlleNor.Collections;

namespace AlleNor.Modelling.MetaData
{
	public class EntityGroup : NamedGroup<Entity>
	{
		#region Constant Members

		/// <summary>
		/// Sentinel name that stands for the unnamed group. It is stored internally and shown as an
		/// empty string through Name.
		/// </summary>
		private const string NAME_DEFAULTGROUP = "-*DefaultGroup*-F8EB652AE1074af4927706DB88FAD538";

		#endregion

		#region Variables

		string _RootNamespace;
		string _Namespace;

		#endregion

		#region Properties

		public string RootNamespace
		{
			get { return _RootNamespace; }
		}
		public string Namespace
		{
			get { return GetNamespace(); }
		}

		/// <summary>
		/// Hides the base Name. Reading it maps the sentinel to an empty string, and writing null
		/// or empty stores the sentinel.
		/// </summary>
		public new string Name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		#endregion

		#region Constructors

		public EntityGroup(string rootNamespace)
		{
			_RootNamespace = rootNamespace;
		}

		public EntityGroup(string groupName, string rootNamespace)
			: base(GetNameOrDefault(groupName))
		{
			_RootNamespace = rootNamespace;
		}

		public EntityGroup(string rootNamespace, string groupName, int capacity)
			: base(GetNameOrDefault(groupName), capacity)
		{
			_RootNamespace = rootNamespace;
		}

		public EntityGroup(string rootNamespace, string groupName, IEnumerable<Entity> list)
			: base(GetNameOrDefault(groupName), list)
		{
			_RootNamespace = rootNamespace;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// If teh groupName equals the internal used group then it is replaced with the friendly string.empty
		/// </summary>
		public static string GetFriendlyGroupName(string groupName)
		{
			if (IsDefaultGroup(groupName)) groupName = string.Empty;

			return groupName;
		}

		/// <summary>
		/// Combines the Namespace and the GroupName
		/// </summary>
		public static string CreateNamespaceFromGroup(string rootNamespace, string groupName)
		{
			InputValidator.ArgumentNullOrEmptyCheck(rootNamespace, "rootNamespace");

			// For example, root "Root.Ns" with group "Sales" gives "Root.Ns.Sales". The default
			// group or an empty group gives just "Root.Ns".
			if (IsDefaultGroup(groupName)) groupName = string.Empty;

			string combinedNamespace;

			if (string.IsNullOrEmpty(groupName))
			{
				combinedNamespace = rootNamespace;
			}
			else
			{
				combinedNamespace = string.Format("{0}.{1}", rootNamespace, groupName);
			}

			return combinedNamespace;
		}

		/// <summary>
		/// Converts the Empty name into the default name, otherwise returns the parameter.
		/// </summary>
		/// <param name="name">name of the group</param>
		/// <returns>The name of the group, or the internal default name</returns>
		public static string GetValidGroupName(string name)
		{
			// Non-empty names are trimmed here, but GetNameOrDefault does not trim. A
			// whitespace-only name becomes an empty string here, while the constructors keep it as
			// given.
			if (string.IsNullOrEmpty(name))
			{
				name = NAME_DEFAULTGROUP;
			}
			else
			{
				name = name.Trim();
			}

			return name;
		}

		/// <summary>
		/// Compares the name to see if it is the default, internal used name.
		/// </summary>
		/// <param name="name">name of the group</param>
		/// <returns>True if it is the default name, false otherwise</returns>
		public static bool IsDefaultGroup(string name)
		{
			// Compares ordinally against the sentinel. Null and empty names are not treated as the
			// default group.
			if (string.IsNullOrEmpty(name)) return false;

			return NAME_DEFAULTGROUP.Equals(name, StringComparison.Ordinal);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the whole concatenated namespace consisting of the rootclass of the group and the Name of the group
		/// </summary>
		private string GetNamespace()
		{
			// The namespace is computed once and cached. Renaming the group afterwards does not
			// change the cached value, unless the result was empty.
			if (string.IsNullOrEmpty(_Namespace))
			{
				_Namespace = GetNamespace(_RootNamespace, Name);
			}

			return _Namespace;
		}

		/// <summary>
		/// Returns the whole concatenated namespace consisting of the rootclass and the grp name
		/// </summary>
		public static string GetNamespace(string rootNamespace, string grpName)
		{
			InputValidator.ArgumentNullOrEmptyCheck(rootNamespace, "rootNamespace");

			string groupNamespace;

			if (string.IsNullOrEmpty(grpName))
			{
				groupNamespace = rootNamespace;
			}
			else
			{
				groupNamespace = String.Format("{0}.{1}", rootNamespace, grpName);
			}

			return groupNamespace;
		}

		private string GetName()
		{
			return HideDefault(base.Name);
		}

		/// <summary>
		/// If the group equals the internal used default name then returns a emtpy string, otherwise returns the original name
		/// </summary>
		/// <param name="name">Name of the group</param>
		/// <returns>The name of the group, or string.Empty for the default group</returns>
		private string HideDefault(string name)
		{
			if (NAME_DEFAULTGROUP.Equals(name, StringComparison.Ordinal))
			{
				name = string.Empty;
			}

			return name;
		}


		private void SetName(string value)
		{
			base.Name = GetNameOrDefault(value);
		}

		private static string GetNameOrDefault(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return NAME_DEFAULTGROUP;
			}
			return name;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Example: container "Models" with group "Sales" gives "Models\Sales". For the default
		/// group this gives "Models", and with no container it gives the group name alone.
		/// </summary>
		internal string GetContainerPath(string containerName)
		{
			string href;
			if (string.IsNullOrEmpty(containerName))
				href = this.Name;
			else
			{
				if (string.IsNullOrEmpty(this.Name))
					href = containerName;
				else
					href = string.Format("{0}\\{1}", containerName, this.Name);
			}
			return href;
		}

		#endregion

	}
}
