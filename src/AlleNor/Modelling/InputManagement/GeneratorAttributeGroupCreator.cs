/*
 * Collects the settings of one generator into a named collection, named after the generator's enum
 * value, so it can be saved. Each setting becomes a child group keyed by its key and holds the
 * serialized value plus a short type name, which lets a reader rebuild the typed value later.
 * Callers add settings and then fetch the collection with GetGeneratorSettings.
 */
using System;
using AlleNor.Collections;
using AlleNor.IO;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.InputManagement
{
	public class GeneratorAttributeGroupCreator
	{
		private KnownGenerators _GeneratorName;
		private NamedGroups<Attribute> _GeneratorAttributes;

		public KnownGenerators GeneratorName
		{
			get { return _GeneratorName; }
		}

		public GeneratorAttributeGroupCreator(KnownGenerators generator)
		{
			_GeneratorName = generator;
			_GeneratorAttributes = new NamedGroups<Attribute>();
			_GeneratorAttributes.Name = _GeneratorName.ToString();
		}

		/// <summary>
		/// Both strings must be non-empty and the type must be non-null. The recorded type name is
		/// what SetGenerationManagerValues resolves later to parse Value back.
		/// </summary>
		private void AddGeneratorSetting(string key, string value, Type typeInfo)
		{
			InputValidator.ArgumentNullOrEmptyCheck(key, "key");
			InputValidator.ArgumentNullOrEmptyCheck(value, "value");
			InputValidator.ArgumentNullCheck(typeInfo, "typeInfo");

			NamedGroup<Attribute> attribute = new NamedGroup<Attribute>(key);
			
			attribute.Value = value;
			attribute.UserDefinedType = ObjectReaderWriter.DeriveShortFullyQualifiedTypeName(typeInfo.AssemblyQualifiedName);

			_GeneratorAttributes.AddGroup(attribute);
		}

		public void AddGeneratorSetting(string key, object value)
		{
			InputValidator.ArgumentNullCheck(value, "value");
			Type valueType = value.GetType();
			// The value is serialized using its runtime type, so a value whose serialized form is
			// empty is rejected by the private overload's empty check.
			AddGeneratorSetting(key, ObjectReaderWriter.SerializeObject(value, valueType), valueType);
		}

		public void AddGeneratorSetting(NamedGroup<Attribute> grp)
		{
			_GeneratorAttributes.AddGroup(grp);
		}

		/// <summary>
		/// Returns the live collection, so settings added after this call also appear in it.
		/// </summary>
		public NamedGroups<Attribute> GetGeneratorSettings()
		{
			return _GeneratorAttributes;
		}
	}
}
