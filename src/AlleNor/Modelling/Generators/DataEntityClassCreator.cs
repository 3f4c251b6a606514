/*
 * Builds the source text of a data entity class and adds a constructor region when there are
 * fields to take as parameters. GetClass first asks the base creator for the class body. It then
 * joins the class's own fields with fields inherited through the hierarchy, so the constructor
 * takes both. GetConstructorContainer turns that joined list into "type name" parameter strings
 * plus a pre-construct string for the inherited fields, and hands both to the base GetConstructor.
 * Field assignments are written only for the class's own fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS.MetaData;
using System.Web;


namespace AlleNor.Modelling.Generators
{
	/// <summary>
	/// Generates the data entity class file.
	/// </summary>
	internal class DataEntityClassCreator : BaseClassCreator
	{
		internal const string DESCRIPTION_DATA_ENTITY_CLASS = "This is a data transfer object that is used to fetch data from the database";

		/// <summary>
		/// Initializes a new instance of the DataEntityClassCreator.
		/// </summary>
		public DataEntityClassCreator(string namespaceName, string className, string fieldModifier,
			List<ClassField> fieldDefinitions, StructureTypes structureType, IList<string> baseClassesAndInterfaces,
			List<ClassMemberCodeAttributes> classMemberCodeAttributes, 
			bool writeCodeAttribute, IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName)
			: base(namespaceName, className, fieldModifier, fieldDefinitions, true, 
			ClassTypes.PrimaryData, structureType, baseClassesAndInterfaces, 
			classMemberCodeAttributes, 
			writeCodeAttribute, parentGenerator, shortName)
		{
		}

		/// <summary>
		/// Returns a class for the complete structure containing attributes for the entire
		/// inheritance hierarchy, if any.
		/// </summary>
		public StringBuilder GetClass(ref RuntimeClass rClass, RuntimeClass baseClass, 
			List<RuntimeClass> inheritanceHeirarchyClasses)
		{
			// The base call produces the class skeleton with no base class name and with the data
			// namespaces; the constructor region is appended to this builder below.
			StringBuilder classContainer = 
				GetClass(ref rClass, null, DataNamespaces, false, false);

			// Working on a copy leaves FieldDefinitions holding only this class's own fields after
			// inherited ones are merged in, which is what WriteFieldAssignments needs later.
			var attributes = 
				new List<ClassField>(FieldDefinitions.Count);
			attributes.AddRange(FieldDefinitions);
			StringBuilder constructorContainer = null;
			if (baseClass != null && baseClass.Fields != null)
			{
				// Slot 0 of the caller's hierarchy list is overwritten with the class being built,
				// so the list must hold at least one element when a base class is given.
				inheritanceHeirarchyClasses[0] = rClass;
				List<ClassField> baseFields =
					RuntimeClass.GetInheritedFields(inheritanceHeirarchyClasses);
				// Inherited fields are merged into the copy, so the constructor parameters cover
				// them as well as the class's own fields.
				attributes.AddUniqueAttributes(baseFields);
				// For example, a derived class with no own fields but two inherited fields still
				// gets a constructor, because baseFields.Count is 2.
				if (attributes.Count > 0 || baseFields.Count > 0)
				{
					constructorContainer = GetConstructorContainer(attributes, baseFields);
				}
			}
			else if(attributes.Count > 0)
			{
				// Without a base class, a constructor is made only when the class has at least one
				// field; a class with zero fields gets no constructor region at all.
				constructorContainer = GetConstructorContainer(attributes, null);
			}

			// write assignments in class.
			if (FieldDefinitions.Count > 0 && constructorContainer != null)
			{
				// Assignments cover only FieldDefinitions; inherited fields reach the base through
				// the pre-construct string instead.
				WriteFieldAssignments(constructorContainer, FieldDefinitions);
			}

			// Append the container to class, if it was prepared.
			if (constructorContainer != null)
			{
				AppendClassMember(GetStartRegion("Constructors"), classContainer);
				AppendClassMember(constructorContainer, classContainer);
				AppendClassMember(GetEndRegion(), classContainer);
			}
			return classContainer;
		}

		private StringBuilder GetConstructorContainer(List<ClassField> fullParameterList, List<ClassField> baseFieldsList)
		{
			List<string> attributesList = new List<string>(fullParameterList.Count);
			StringBuilder sbuild = new StringBuilder(100);
			fullParameterList.ForEach(cf =>
			{
				// Each parameter string is the type, a space and NameAsParam. Nullable fields use
				// the nullable form of their type name, so a field whose NameAsParam is id yields
				// "<type> id".
				attributesList.Add(
					sbuild.Append(cf.IsNullable ? MetaType.GetNullableType(cf.TypeName) : cf.TypeName)
					.Append(' ').Append(cf.NameAsParam).ToString());
				// Resetting Length reuses one builder for every parameter; without it each string
				// would contain all earlier ones.
				sbuild.Length = 0;
			});

			// Receives null from GetClass when there is no base class. The builder is empty at
			// this point, so only the pre-construct text ends up in it.
			WritePreConstructParameters(baseFieldsList, sbuild);
			string preConstruct = sbuild.ToString();
			sbuild.Length = 0;

			// The parameter strings keep the order of fullParameterList.
			return GetConstructor(attributesList, false, preConstruct);
		}
	}
} 
