/*
 * Generates the source of a CacheDependencyMap class whose static StaticMap property builds a map
 * from each cached table to the names of the types that read it. Execute walks every entity's
 * tables and writes one Mappings.Add statement per qualifying table into the property body. It
 * then attaches the property to the RuntimeClass produced by BaseClassCreator, writes it into the
 * class text, strips placeholders and returns one output named
 * CacheDependencyMap.StaticGenerator.cs at the configured virtual location.
 */
using System;
using System.Text;
using System.Collections.Generic;

using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	public class StaticDependencyGenerator : RuntimeStatements
	{
		public StaticDependencyGenerator(string xmldata, EntityModel entityModel, Configuration config)
			:base(xmldata, entityModel, config)
		{

		}

		public override List<OutputStatement> Execute()
		{
			// The class is placed in the namespace named by the model's PrimaryDataNamespace
			// attribute and starts with an empty field list.
			var builder = new BaseClassCreator(
                EntityModel.GetAttributeValue(WellKnownAttributes.PrimaryDataNamespace),
				"CacheDependencyMap", 
				"public", 
				new List<ClassField>(), 
				ClassTypes.Unknown, true, (string[])null, this);

			builder.WriteDefaultConstructor = false;

			var dep = new StringBuilder(500);
			dep.AppendLine("AlleNor.Data.Caching.CacheDependencyMap dependencyMap = new AlleNor.Data.Caching.CacheDependencyMap();").AppendLine();

		    foreach(Entity entity in EntityModel.Entities)
			{
                foreach (Table table in entity.Tables)
                {
                    //
                    // Only generate  a cache dependency for tables
                    // that are configured to be cached
                    //
                    if (table.EnableCaching && Config.GenerateCodeForCacheability)
                    {
                        // Holds the collected type names without duplicates. It is rebuilt for
                        // every cached table, but it depends only on the entity's classes, so all
                        // cached tables of one entity get the same names.
                        List<string> dependencyTypes = new List<string>(6);
                        // 
                        // Determine the list of classes (PrimaryData/PrimaryModel) in the current entity which will use this table
                        // 
                        dep.Append("               ");
                        // The start of the Add statement is written before any class is inspected.
                        // A table whose entity has no PrimaryData or PrimaryModel class therefore
                        // still gets a mapping, with an empty string array.
                        dep.Append("dependencyMap.Mappings.Add(new CacheDependencyMapping(\"").Append(table.TwoPartName).Append("\", new string[]{ ");

                        for (int d = 0; d < entity.Classes.Count; d++)
                        {
                            //
                            // Only process PrimaryData and PrimaryModel classes
                            // and, get the Fully Qualified Class Names and the 
                            // Fully qualified list of ClassTypes
                            //
                            RuntimeClass currentClass = entity.Classes[d];
                            if (currentClass.Type == ClassTypes.PrimaryData || currentClass.Type == ClassTypes.PrimaryModel)
                            {
                                string fullClassName = currentClass.GetFullName();
                                if (!dependencyTypes.Contains(fullClassName))
                                {
                                    dependencyTypes.Add(fullClassName);
                                }
                                // Each qualifying class contributes up to three names: its full
                                // name, a generic list of its full name, and a generic list of its
                                // short name. Contains skips any text already collected, for
                                // instance when two classes produce the same name.
                                string fullListName = CodeCreator.CreateGenericListOfItemTypeText(currentClass.GetFullName(), null);
                                if (!dependencyTypes.Contains(fullListName))
                                {
                                    dependencyTypes.Add(fullListName);
                                }

                                string shortListName = CodeCreator.CreateGenericListOfItemTypeText(currentClass.Name, null);
                                if (!dependencyTypes.Contains(shortListName))
                                {
                                    dependencyTypes.Add(shortListName);
                                }
                            }
                        }
                        // For collected names A and B, this writes { "A","B"})); after the table
                        // name; when there are no names it writes { })); instead.
                        if (dependencyTypes.Count > 0)
                        {
                            // Create the first entry without a leading comma
                            dep.Append("\"").Append(dependencyTypes[0]).Append("\"");

                            // All remaining types are prepended by a comma
                            for (int q = 1; q < dependencyTypes.Count; q++)
                            {
                                dep.Append(",\"").Append(dependencyTypes[q]).Append("\"");
                            }
                        }
                        dep.AppendLine("}));");
                    }
                }
			}
            // A blank line separates the mappings from the return statement. When the
            // configuration turns cacheability off, or no table enables caching, the getter only
            // creates and returns an empty map.
            dep.AppendLine();
            dep
                .Append("               ")
                .Append("return dependencyMap;");

			// Create the static map property
			ClassProperty environmentProperty = 
				new ClassProperty(
				new ReturnType("CacheDependencyMap", "AlleNor.Data.Caching", false),
				true, "StaticMap", "public static", true, false, null, dep.ToString(), null, null);

			environmentProperty.UseReturnTypeNamespace = true;

			RuntimeClass runtimeClass = null;
            string[] importList = new string[] { "using AlleNor.Data.Caching;" };
			// GetClass assigns runtimeClass through the ref argument, so the property can be added
			// only after this call. The import list brings the caching namespace into the
			// generated file.
			StringBuilder sb = builder.GetClass(ref runtimeClass, importList, null);
			runtimeClass.Properties.Add(environmentProperty);

			BaseClassCreator.ClassMemberWriter(environmentProperty.CreateText(), sb);
			List<OutputStatement> statements = new List<OutputStatement> (
				new OutputStatement[]{
										 new OutputStatement(
										 BaseClassCreator.RemovePlaceHolders(	sb).ToString(),
										 "CacheDependencyMap.StaticGenerator.cs", 
										 "CacheDependencyMap.StaticGenerator.cs", 
										 Config.VirtualLocation
										 )});
			return statements;
		}
	}
}
