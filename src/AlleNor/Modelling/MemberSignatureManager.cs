using System;
using System.Collections.Generic;
using System.Text;

namespace AlleNor.Modelling
{
	/// <summary>
	/// Hands out member names that do not clash with the ones it has seen. A clashing name gets
	/// the first free number appended ("Get", "Get1", "Get2", ...). Plain names and method
	/// signatures (name first, then one entry per parameter type) are kept apart, so overloads
	/// with different parameter types keep their name.
	/// </summary>
	public class MemberSignatureManager
	{
		private readonly HashSet<string> _ExistingNames = new HashSet<string>(StringComparer.Ordinal);
		private readonly List<List<string>> _ExistingSignatures = new List<List<string>>();

		public StringBuilder GetUniqueSignature(string name)
		{
			string candidate = name;
			for (int i = 1; _ExistingNames.Contains(candidate); i++)
			{
				candidate = name + i;
			}
			_ExistingNames.Add(candidate);
			return new StringBuilder(candidate);
		}

		/// <summary>
		/// signature[0] is replaced by the name; the name is numbered until no registered
		/// signature equals the result, which is then registered.
		/// </summary>
		public StringBuilder GetUniqueSignature(IList<string> signature, string name)
		{
			List<string> candidate = new List<string>(signature);
			candidate[0] = name;
			for (int i = 1; DoesMethodSignatureExist(candidate); i++)
			{
				candidate[0] = name + i;
			}
			_ExistingSignatures.Add(candidate);
			return new StringBuilder(candidate[0]);
		}

		public void SetExistingName(string name)
		{
			_ExistingNames.Add(name);
		}

		public void SetExistingNames(IEnumerable<string> names)
		{
			_ExistingNames.UnionWith(names);
		}

		public void ClearExistingNames()
		{
			_ExistingNames.Clear();
		}

		public void SetExistingSignatures(IList<string> signature)
		{
			_ExistingSignatures.Add(new List<string>(signature));
		}

		public bool DoesMethodSignatureExist(IList<string> signature)
		{
			foreach (List<string> existing in _ExistingSignatures)
			{
				if (existing.Count == signature.Count)
				{
					int i = 0;
					while (i < existing.Count && string.Equals(existing[i], signature[i], StringComparison.Ordinal))
						i++;
					if (i == existing.Count)
						return true;
				}
			}
			return false;
		}
	}
}
