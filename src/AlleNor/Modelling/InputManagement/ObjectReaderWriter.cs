/*
 * Persists and restores the code generator's inputs under fixed object names, passing the actual
 * reading and writing to the inherited ReadXml, Write and ReadFiles members. Each Read method asks
 * for the object stored under a name from ObjectNames, some with the context postfix added, and
 * the matching Write stores one under the same name. SetGenerationManagerValues ties it together.
 * It loads every known generator's attribute collection, turns each stored setting into a typed
 * object and hands it to the generation manager by generator name and key. It then adds the
 * selection group, the virtual views and the context documents.
 */
using System;
using System.Collections.Generic;

using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.MetaDataOperations;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.InputManagement
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

	public class ObjectReaderWriter : IO.ObjectReaderWriter
	{
		#region Const Decl
		/// <summary>
		/// Appended to the names of template and stored-procedure override objects, and also passed
		/// to ReadFiles when gathering context documents.
		/// </summary>
		private const string CONTEXT_POSTFIX = "_Ctx";
		#endregion

		#region Constructor + Init
		/// <summary>
		/// All storage goes through the folder handed to the base class; this type adds no fields
		/// of its own.
		/// </summary>
		public ObjectReaderWriter(string dataExchangeFolder) : base(dataExchangeFolder)
		{
		}
		#endregion

		#region Operations
		public List<Operation> ReadDefaultGenerationOperationsOverride()
		{
			// The override list is kept under its own name, separate from the default list read
			// below, so each is stored as a separate object.
			return ReadXml<List<Operation>>(ObjectNames.OPERATIONS_OVERIDE);
		}

		public string WriteDefaultGenerationOperationsOverride(List<Operation> operations)
		{
			InputValidator.ArgumentNullCheck(operations, "operations");
			return Write((object)operations, ObjectNames.OPERATIONS_OVERIDE);
		}

		public List<Operation> ReadDefaultGenerationOperations()
		{
			return ReadXml<List<Operation>>(ObjectNames.OPERATIONS_DEFAULT);
		}

		public string WriteDefaultGenerationOperations(List<Operation> operations)
		{
			InputValidator.ArgumentNullCheck(operations, "operations");
			return Write((object)operations, ObjectNames.OPERATIONS_DEFAULT);
		}

		public BatchableOperations ReadDefaultBatchedGenerationOperations()
		{
			return ReadXml<BatchableOperations>(ObjectNames.OPERATIONS_BATCHED_DEFAULT);
		}

		public string WriteDefaultBatchedGenerationOperations(BatchableOperations operations)
		{
			InputValidator.ArgumentNullCheck(operations, "operations");
			return Write((object)operations, ObjectNames.OPERATIONS_BATCHED_DEFAULT);
		}
		#endregion

		#region Template Container
		/// <summary>
		/// Reads and deserializes an object of type TemplateContainers, based on the specified consumerType
		/// </summary>
		public TemplateContainers ReadMarkUpTemplates(TemplateConsumerTypes templateConsumer)
		{
			// Throws for consumer types other than Aspx and WCF.
			string name = TemplateConsumerCheck(templateConsumer);

			// The stored name carries the context postfix, so the Aspx consumer reads
			// AspTemplatesInfo_Ctx.
			return ReadXml<TemplateContainers>(GetNameAsContextObjectName(name));
		}
		
		public string WriteMarkUpTemplates(TemplateContainers templates, TemplateConsumerTypes templateConsumer)
		{
			InputValidator.ArgumentNullCheck(templates, "templates");

			// Resolved after the null check on templates, so an unsupported consumer throws before
			// Write is called.
			string name = TemplateConsumerCheck(templateConsumer);
			
			return Write(templates, GetNameAsContextObjectName(name));
		}

		public TextContainerGroup ReadGeneratedSPOverrides()
		{
			// Unlike the table groups and the configuration, the override texts are stored under
			// the name with the context postfix.
			return ReadXml<TextContainerGroup>(GetNameAsContextObjectName(ObjectNames.SP_TEXTOVERRIDE_CONTAINER));
		}

		public string WriteGeneratedSPOverrides(TextContainerGroup spDefinitions)
		{
			InputValidator.ArgumentNullCheck(spDefinitions, "spDefinitions");
			return Write(spDefinitions, GetNameAsContextObjectName(ObjectNames.SP_TEXTOVERRIDE_CONTAINER));
		}
		#endregion

		#region View Group
		public TableViewIdentifierGroups ReadTableGroups()
		{
			return ReadXml<TableViewIdentifierGroups>(ObjectNames.TABLEGROUPING_INFO);
		}

		public string WriteTableGroups(TableViewIdentifierGroups tableGroups)
		{
			InputValidator.ArgumentNullCheck(tableGroups, "tableGroups");

			return Write(tableGroups, ObjectNames.TABLEGROUPING_INFO);
		}
		#endregion

		#region Configuration
		public Configuration ReadConfiguration()
		{
			return ReadXml<Configuration>(ObjectNames.CONFIGURATION);
		}

		public string WriteConfiguration(Configuration config )
		{
			InputValidator.ArgumentNullCheck(config, "config");

			return Write(config, ObjectNames.CONFIGURATION);
		}
		#endregion

		#region GenAttrType

		public NamedGroup<Attribute> ReadDynamicConstants()
		{
			return ReadXml<NamedGroup<Attribute>>(ObjectNames.DYNAMIC_CONSTANTS);
		}

		public string WriteDynamicConstants(NamedGroup<Attribute> dynamicConstants)
		{
			InputValidator.ArgumentNullCheck(dynamicConstants);

			return Write(dynamicConstants, ObjectNames.DYNAMIC_CONSTANTS);
		}

		public NamedGroups<Attribute> ReadGeneratorAttributes(string generatorName)
		{
			InputValidator.ArgumentNullOrEmptyCheck(generatorName, "generatorName");

			// SetGenerationManagerValues skips a null result, which is how generators with no
			// stored settings are passed over.
			return ReadXml<NamedGroups<Attribute>>(GetGeneratorPersistanceName(generatorName));
		}

		public string WriteGeneratorAttributes(NamedGroups<Attribute> generatorAttributes)
		{
			InputValidator.ArgumentNullCheck(generatorAttributes, "generatorAttributes");

			// The name comes from the collection's own Name, which GeneratorAttributeGroupCreator
			// sets to the generator's enum name, so ReadGeneratorAttributes with that enum name
			// builds the same name.
			return Write(generatorAttributes, GetGeneratorPersistanceName(generatorAttributes.Name));
		}

		public static string GetGeneratorPersistanceName(string generatorName)
		{
			// For example, SqlEntityModelGenerator becomes SqlEntityModelGenerator.GenData. A null
			// name yields just the postfix, because concatenating null gives an empty string.
			return generatorName + ObjectNames.POSTFIX_GENERATORNAME;
		}
		#endregion

		#region ObjectSelectionGroup
		public SelectionGroup ReadObjectSelectionGroup()
		{
			return ReadXml<SelectionGroup>(ObjectNames.OBJECT_SELECTION_INFO);
		}

		public string WriteObjectSelectionGroup(SelectionGroup selectionGroup)
		{
			return Write(selectionGroup, ObjectNames.OBJECT_SELECTION_INFO);
		}
		#endregion

		#region Virtual Views
		/// <summary>
		/// Reads a Virtual Views File
		/// </summary>
		/// <returns>A named group of data views or NULL</returns>
		public NamedGroup<DataView<DataColumn>> ReadVirtualViews()
		{
			return ReadXml<NamedGroup<DataView<DataColumn>>>(ObjectNames.VIRTUAL_VIEW_INFO);
		}

		public string WriteVirtualViews(NamedGroup<DataView<DataColumn>> virtualViews)
		{
			return Write(virtualViews, ObjectNames.VIRTUAL_VIEW_INFO);
		}

		public string WriteVirtualViews(List<DataView<DataColumn>> virtualViews)
		{
			// The list is wrapped in a group named VirtualViews before writing, so it is stored in
			// the form ReadVirtualViews returns.
			NamedGroup<DataView<DataColumn>> group = new NamedGroup<DataView<DataColumn>>("VirtualViews", virtualViews);
			return WriteVirtualViews(group);
		}
		#endregion

		#region Generation Manager Helpers
		//Distribute Generator data into the Generation Manager
		public void SetGenerationManagerValues(IGrouped<object> generationManager)
		{
			// Every member name of KnownGenerators is tried, whether or not settings were ever
			// saved for it.
			string[] names = Enum.GetNames(typeof(KnownGenerators));

			foreach (string name in names)
			{
				NamedGroups<Attribute> attributes = ReadGeneratorAttributes(name);

				// Generators whose attribute object reads back as null are skipped.
				if (attributes != null)
				{
					foreach (var grp in attributes.Items)
					{
						// Groups with no recorded type are decoded by key through
						// GetSpecificObject; all other groups are parsed as their recorded type.
						if (string.IsNullOrEmpty(grp.UserDefinedType))
						{
							GroupedGeneratorAttributeSelector gs = new GroupedGeneratorAttributeSelector(name, grp.Name, grp);
							// The first key is the enum member name, the same name the creator
							// gave the collection when it was written.
							generationManager.SetGroup(name, grp.Name, GetSpecificObject(gs));
						}
						else
						{
							Type ud = null;
							try
							{
								// First try the type name exactly as stored. Any exception is
								// swallowed so the shorter form below gets a chance.
								ud = Type.GetType(grp.UserDefinedType);
							}
							catch
							{ }

							if (ud == null)
							{
								try
								{
									// Retry with the short type name and throwOnError set, so a
									// type that still cannot be found throws, wrapped with the
									// name that failed.
									ud = Type.GetType(IO.ObjectReaderWriter.DeriveShortFullyQualifiedTypeName(grp.UserDefinedType), true);
								}
								catch(Exception ex)
								{
									throw new Exception(string.Format("Type.GetType failed for: '{0}'", grp.UserDefinedType), ex);
								}
							}

							object obj;
							// When the recorded type is the group's own type, the group itself is
							// handed on instead of parsing its Value.
							if (ud.FullName.Equals(grp.GetType().FullName, StringComparison.Ordinal))
							{
								obj = grp;
							}
							else
							{
								// Otherwise Value is parsed as the resolved type; for example, a
								// setting written from a bool through
								// GeneratorAttributeGroupCreator is parsed with typeof(bool).
								obj = AlleNor.IO.ObjectReaderWriter.ParseObject(grp.Value, ud);
							}

							generationManager.SetGroup(name, grp.Name, obj);
						}
					}
				}
			}

			// These two are set after the per-generator loop, so they replace any values stored
			// under the same keys in the SqlEntityModelGenerator attribute file.
			string str_KName = KnownGenerators.SqlEntityModelGenerator.ToString();
			////Object Selection Group
			generationManager.SetGroup(str_KName, "SM_O_DB_32", ReadObjectSelectionGroup());
			generationManager.SetGroup(str_KName, "VV_O_DB_32", ReadVirtualViews());

			//GeneratorContext
			List<KeyValuePair<string, string>> ctxDocs = GetContextDocuments();
			// The context pairs come from ReadFiles with the context postfix and are handed to the
			// manager as one list.
			generationManager.SetContext(ctxDocs);
		}

		private List<KeyValuePair<string, string>> GetContextDocuments()
		{
			return ReadFiles(CONTEXT_POSTFIX, false);
		}
		#endregion

		#region Helpers
		private static string TemplateConsumerCheck(TemplateConsumerTypes templateConsumer)
		{
			string name;
			switch (templateConsumer)
			{
				case TemplateConsumerTypes.Aspx:
					name = ObjectNames.ASP_TEMPLATE_CONTAINER;
					break;
				case TemplateConsumerTypes.WCF:
					name = ObjectNames.WCF_TEMPLATE_CONTAINER;
					break;
				default:
					throw new InvalidOperationException(string.Format("The specified TemplateConsumer is not implemented. Value was :{0}", templateConsumer));
			}

			return name;
		}

		private string GetNameAsContextObjectName(string objectName)
		{
			// For example, SPTextOverrideInfo becomes SPTextOverrideInfo_Ctx.
			return objectName + CONTEXT_POSTFIX;
		}

		/// <summary>
		/// Checks are tried in order and the first generator/key match wins; with no match the group
		/// itself is returned.
		/// </summary>
		private object GetSpecificObject(GroupedGeneratorAttributeSelector attributeSelector)
		{
			// Local aliases for the generators the checks below test. BLL and EntityClassGenerator
			// are each checked for the same eight keys.
			KnownGenerators gen_DBGen = KnownGenerators.SqlEntityModelGenerator;
			KnownGenerators gen_BusinessCreateUpdateDelete = KnownGenerators.BLL;
			KnownGenerators gen_BusinessGen = KnownGenerators.EntityClassGenerator;
			KnownGenerators gen_InterfaceGen = KnownGenerators.ClassInterface;
			KnownGenerators gen_BusinessDP = KnownGenerators.SpecificDataProviderEngine;
			KnownGenerators gen_DAO = KnownGenerators.DataEntityClassGenerator;
			KnownGenerators gen_DALGenerator = KnownGenerators.DataLayer;

			object value = attributeSelector.Group;

			// No two checks below test the same generator and key pair, so at most one can match.
			// The key decides the result type; for example, a BC_0_GEN_32 setting of BLL is parsed
			// as string[].
			if (attributeSelector.IsSpecificObject<SelectionGroup>("SM_O_DB_32", gen_DBGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<NamedGroup<DataView<DataColumn>>>("VV_O_DB_32", gen_DBGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("BC_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("BC_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("IC_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("IC_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CA_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CA_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CM_1_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CM_1_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CM_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("CM_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("BC_0_DP_GEN_32", gen_BusinessDP, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("ES_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<string[]>("ES_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			// Flags under SI_0_GEN_32 and IL_0_GEN_32 are parsed as bool for each of six
			// generators, so the manager receives a boxed bool instead of the group.
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_BusinessDP, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_DAO, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_DALGenerator, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("SI_0_GEN_32", gen_InterfaceGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_BusinessDP, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_BusinessCreateUpdateDelete, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_BusinessGen, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_DAO, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_DALGenerator, out value))
			{
				return value;
			}
			if (attributeSelector.IsSpecificObject<bool>("IL_0_GEN_32", gen_InterfaceGen, out value))
			{
				return value;
			}

			// Reached only when nothing matched, so the group itself is returned.
			return attributeSelector.Group;
		}

		/// <summary>
		/// Uses the same matching rule as the selector's IsSpecificObject, but takes the parts
		/// separately and deserializes with Serialization.XmlSerializer instead of ParseObject.
		/// </summary>
		private bool IsSpecificObject<T>(string generatorName, string currentKey, NamedGroup<Attribute> group, string desiredKey, KnownGenerators desiredGenerator, out object value)
		{
			bool isSpecificObject;
			if (generatorName.Equals(desiredGenerator.ToString(), StringComparison.Ordinal) 
				&& currentKey.Equals(desiredKey, StringComparison.Ordinal))
			{
				value = Serialization.XmlSerializer.Deserialize(group.Value, typeof(T));
				isSpecificObject = true;
			}
			else
			{
				// On no match this is default(T) boxed: null for reference types and false for
				// bool.
				value = default(T);
				isSpecificObject = false;
			}

			return isSpecificObject;
		}
		#endregion
	}
}
