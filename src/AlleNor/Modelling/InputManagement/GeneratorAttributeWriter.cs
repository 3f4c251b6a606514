/*
 * Gathers settings for several generators and saves them through an ObjectReaderWriter, one
 * attribute collection per generator. The first setting for a generator creates its
 * GeneratorAttributeGroupCreator, and later settings for that generator reuse it. Nothing is
 * written until Save, which writes each generator's collection under a name built from that
 * generator's name.
 */
using System;
using System.Collections.Generic;
using AlleNor.Collections;
using AlleNor.IO;
using AlleNor.Serialization;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.InputManagement
{
	public class GeneratorAttributeWriter
	{
		private ObjectReaderWriter _ReaderWriter;
		private Dictionary<KnownGenerators, GeneratorAttributeGroupCreator> _GeneratorConfigGroups;

		public ObjectReaderWriter ReaderWriter
		{
			get { return _ReaderWriter; }
			set { _ReaderWriter = value; }
		}

		public GeneratorAttributeWriter(ObjectReaderWriter orw)
		{
			InputValidator.ArgumentNullCheck(orw);
			_ReaderWriter = orw;
			_GeneratorConfigGroups = new Dictionary<KnownGenerators, GeneratorAttributeGroupCreator>(40);
		}
	
		public void AddGeneratorAttribute(KnownGenerators generatorName, string key, object value)
		{
			InputValidator.ArgumentNullOrEmptyCheck(key, "key");
			InputValidator.ArgumentNullCheck(value, "value");

			GeneratorAttributeGroupCreator creator;
			// Looking up the creator before making one keeps a single creator per generator, so
			// all of its settings land in one collection.
			if (_GeneratorConfigGroups.ContainsKey(generatorName))
			{
				creator = _GeneratorConfigGroups[generatorName];
			}
			else
			{
				creator = new GeneratorAttributeGroupCreator(generatorName);
				_GeneratorConfigGroups[generatorName] = creator;
			}

			creator.AddGeneratorSetting(key, value);
		}

		/// <summary>
		/// The group is added exactly as given, without the key and value checks that
		/// AddGeneratorAttribute applies.
		/// </summary>
		public void AddGeneratorAttributeGroup(KnownGenerators generatorName, NamedGroup<Attribute> group)
		{
			GeneratorAttributeGroupCreator creator;
			if (_GeneratorConfigGroups.ContainsKey(generatorName))
			{
				creator = _GeneratorConfigGroups[generatorName];
			}
			else
			{
				creator = new GeneratorAttributeGroupCreator(generatorName);
				_GeneratorConfigGroups[generatorName] = creator;
			}

			creator.AddGeneratorSetting(group);
		}

		/// <summary>
		/// Only generators that received at least one setting are written. For example, a single
		/// BLL setting produces one write, named BLL.GenData. Calling Save again writes the same
		/// collections again.
		/// </summary>
		public void Save()
		{
			foreach (var kvp in _GeneratorConfigGroups)
			{
				GeneratorAttributeGroupCreator creator = kvp.Value;
				_ReaderWriter.WriteGeneratorAttributes(creator.GetGeneratorSettings());
			}
		}
	}
}
