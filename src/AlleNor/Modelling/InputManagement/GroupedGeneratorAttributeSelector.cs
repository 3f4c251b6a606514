/*
 * Pairs one stored generator setting with the generator name and key it was found under. A caller
 * can test it against a wanted generator and key and, on a match, get its value parsed as a chosen
 * type. GetSpecificObject in the reader-writer builds one of these for each setting without a
 * recorded type and runs it through a fixed list of such tests.
 */
using System;
using AlleNor.Collections;
using AlleNor.IO;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.InputManagement
{
	public class GroupedGeneratorAttributeSelector
	{
		private string _GeneratorName;
		private NamedGroup<Attribute> _Group;
		private string _Key;
		
		public string GeneratorName
		{
			get { return _GeneratorName; }
			set { _GeneratorName = value; }
		}

		public string Key
		{
			get { return _Key; }
			set { _Key = value; }
		}

		public NamedGroup<Attribute> Group
		{
			get { return _Group; }
			set { _Group = value; }
		}

		public GroupedGeneratorAttributeSelector(string generatorName, string key, NamedGroup<Attribute> group)
		{
			InputValidator.ArgumentNullOrEmptyCheck(generatorName, "generatorName");
			InputValidator.ArgumentNullOrEmptyCheck(key, "key");
			InputValidator.ArgumentNullCheck(group, "group");

			_GeneratorName = generatorName;
			_Key = key;
			_Group = group;
		}

		/// <summary>
		/// Both names are compared ordinally, so case must match exactly. The generator is compared
		/// by its enum name, so KnownGenerators.BLL matches "BLL".
		/// </summary>
		public bool IsSpecificObject<T>(string desiredKey, KnownGenerators desiredGenerator, out object value)
		{
			bool isSpecificObject;
			if (_GeneratorName.Equals(desiredGenerator.ToString(), StringComparison.Ordinal)
							  && _Key.Equals(desiredKey, StringComparison.Ordinal))
			{
				Type baseType = typeof(T);
				value = ObjectReaderWriter.ParseObject(_Group.Value, baseType);
				isSpecificObject = true;
			}
			else
			{
				// On no match this is default(T) boxed: null for reference types and false for
				// bool. Callers must therefore rely on the return value, not on the out value.
				value = default(T);
				isSpecificObject = false;
			}

			return isSpecificObject;
		}
	}
}
