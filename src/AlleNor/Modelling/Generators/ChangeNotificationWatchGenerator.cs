/*
 * Generates the source of one static partial class, ChangeNotificationWatch, and returns it as a
 * single output file. Execute walks every table of every entity. For each table with caching
 * enabled, while the configuration allows cacheability code, it emits a line that maps the table's
 * two-part name to the type-name strings of that entity's PrimaryData and PrimaryModel classes.
 * Those lines become the body of a static StaticMap property that returns the map. Execute then
 * appends a GetStatementsToWatch method built from the model's watched tables.
 * GetGetStatementsToWatch reads _ClassCreator, so Execute must assign that field before calling
 * it.
 */
namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	using System;
    using System.Text;
	using System.Collections.Generic;
	using AlleNor.Diagnostics;
	using AlleNor.Data;
	using AlleNor.DBMS;
	using AlleNor.DBMS.MetaData;
	using AlleNor.DBMS.Oracle;
	using AlleNor.DBMS.SqlServer;
	using AlleNor.Modelling;
	using AlleNor.Modelling.MetaData;
	using AlleNor.Modelling.Generators;
    using AlleNor.Modelling.GenerationManagement;

    public class ChangeNotificationWatchGenerator : RuntimeStatements
    {
        /// <summary>
        /// Indentation placed before each element of the string array in the generated
        /// GetStatementsToWatch body.
        /// </summary>
        const string METHOD_INDENT = "            ";
        /// <summary>
        /// Null until Execute assigns it; GetGetStatementsToWatch uses it for the method statement
        /// container, so it must not be called before Execute.
        /// </summary>
        private BaseClassCreator _ClassCreator;


        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.GeneratedObjects; } }
        public ChangeNotificationWatchGenerator(
            string xmldata,
            EntityModel entityModel, 
            Configuration config)
            : base(xmldata, entityModel, config)
        {

        }

        #region Members


        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.ChangeNotificationWatchGenerator; }
        }

        public override List<OutputStatement> Execute()
        {
            // The creator gets no fields, and it is marked static with no default constructor
            // because the generated class only carries static members.
            _ClassCreator = new BaseClassCreator("AlleNor.Data", "ChangeNotificationWatch",
                                                 "public", new List<ClassField>(), ClassTypes.Unknown,
                                                 StructureTypes.PartialClass, null, this, "ChangeNotificationWatch");
            _ClassCreator.IsStatic = true;
            _ClassCreator.WriteDefaultConstructor = false;

            StringBuilder busInitBody = new StringBuilder(500);
            // The generated body first declares dependencyMap, then gets one Add line per cached
            // table, and finally gets the return statement after the loops.
            busInitBody.AppendLine("AlleNor.Data.Caching.CacheDependencyMap dependencyMap = new AlleNor.Data.Caching.CacheDependencyMap();").AppendLine();

            List<string> classList;
            int tcount;
            RuntimeClass clas;

            string fulclName;
            string listclName;
            string lisclName;

            string fulmName;
            string lismName;
            int lclCount;
            foreach (Entity entity in EntityModel.Entities)
            {
                foreach (TableView table in entity.Tables)
                {
                    // When GenerateCodeForCacheability is false, no Add lines are written, but
                    // StaticMap is still generated and returns an empty map.
                    if (table.EnableCaching && Config.GenerateCodeForCacheability)
                    {

                        // A fresh list is used for each table, and the Contains checks keep each
                        // type name once, for example when the full name and the short name render
                        // to the same text.
                        classList = new List<string>(6);
                        busInitBody.Append("               ");
                        busInitBody.Append("dependencyMap.Mappings.Add(new CacheDependencyMapping(\"").Append(table.TwoPartName).Append("\", new string[]{ ");
                        // Only classes already present in entity.Classes are seen, such as the
                        // PrimaryData classes that DataEntityClassGenerator adds, so they must be
                        // added before this runs. If none qualify, the emitted array literal is
                        // empty.
                        for (tcount = 0; tcount < entity.Classes.Count; tcount++)
                        {
                            clas = entity.Classes[tcount];
                            #region if (clas.Type == ClassTypes.PrimaryData || clas.Type == ClassTypes.PrimaryModel)
                            // Each qualifying class contributes up to five names: its full name, a
                            // generic list of its full name, a generic list of its short name, and
                            // a multi-resultset of each of those two names.
                            if (clas.Type == ClassTypes.PrimaryData || clas.Type == ClassTypes.PrimaryModel)
                            {
                                fulclName = clas.GetFullName();
                                if (!classList.Contains(fulclName))
                                    classList.Add(fulclName);
                                listclName = CodeCreator.CreateGenericListOfItemTypeText(clas.GetFullName(), null);
                                if (!classList.Contains(listclName))
                                    classList.Add(listclName);
                                lisclName = CodeCreator.CreateGenericListOfItemTypeText(clas.Name, null);
                                if (!classList.Contains(lisclName))
                                    classList.Add(lisclName);
                                fulmName = CodeCreator.CreateMultiResultsetOfItemTypeText(clas.GetFullName(), null);
                                if (!classList.Contains(fulmName))
                                    classList.Add(fulmName);
                                lismName = CodeCreator.CreateMultiResultsetOfItemTypeText(clas.Name, null);
                                if (!classList.Contains(lismName))
                                    classList.Add(lismName);
                            }
                            #endregion
                        }
                        // The first name is written without a comma and each later one with a
                        // leading comma, so names A and B give "A","B". An empty list leaves new
                        // string[]{ }.
                        if (classList.Count > 0)
                        {
                            busInitBody.Append("\"").Append(classList[0]).Append("\"");
                            for (lclCount = 1; lclCount < classList.Count; lclCount++)
                            {
                                busInitBody.Append(",\"").Append(classList[lclCount]).Append("\"");
                            }
                        }
                        // Closes the string array, the CacheDependencyMapping constructor and the
                        // Add call.
                        busInitBody.AppendLine("}));");
                    }
                }
            }

            busInitBody.AppendLine();
            busInitBody.Append("               ");
            busInitBody.Append("return dependencyMap;");



            // StaticMap is public static with return type CacheDependencyMap and uses busInitBody
            // as its body text, so each evaluation builds a fresh map.
            ClassProperty classProp = 
				new ClassProperty(new ReturnType("CacheDependencyMap", "AlleNor.Data.Caching", false), true, 
				"StaticMap", "public static", true, false, null, busInitBody.ToString(), null, null)
				{ IsVirtualProperty = false, UseReturnTypeNamespace = true};

            RuntimeClass clasType = null;
            // GetClass fills clasType through the ref parameter, which must happen before
            // Properties.Add below. The extra using lets the generated code name
            // CacheDependencyMapping without qualification.
            StringBuilder clsCont = _ClassCreator.GetClass(ref clasType, new string[] { "using AlleNor.Data.Caching;" }, null, false, false);
            clasType.Properties.Add(classProp);

            BaseClassCreator.AppendClassMember(classProp.CreateText(), clsCont);
            
            List<TableView> watchTables;
            IList<TableViewIdentifier> watchTableIds = EntityModel.WatchedTableViews;
            
            clsCont.AppendLine();
            // Identifiers that FindTable cannot resolve are dropped silently. If none resolve, the
            // array is empty and the generated method returns an empty array, just as it does for
            // a null or empty identifier list.
            if (watchTableIds != null && watchTableIds.Count > 0)
            {
                watchTables = new List<TableView>(watchTableIds.Count);
                foreach (TableViewIdentifier to in watchTableIds)
                {
                    TableView wt = EntityModel.FindTable(to);
                    if (wt != null)
                    {
                        watchTables.Add(wt);   
                    }
                }
                BaseClassCreator.AppendClassMember(GetGetStatementsToWatch(watchTables.ToArray()), clsCont);
            }
            else
            {
                BaseClassCreator.AppendClassMember(GetGetStatementsToWatch(null), clsCont);
            }

            
			// The class text is normalized and returned as the only output statement.
			List<OutputStatement> results = new List<OutputStatement>(new OutputStatement[1]{new OutputStatement(BaseClassCreator.NormalizeContent(clsCont).ToString(), "ChangeNotificationWatch.cs", "ChangeNotificationWatch.cs", Config.VirtualLocation, "Generated")});
            return results;
        }

        /// <summary>
        /// Builds the text of a public static GetStatementsToWatch method. For two tables the body
        /// reads return new string[]{, then on separate indented lines @"select1", and @"select2"};
        /// where each element is a verbatim string of the table's select statement under the
        /// model's default schema name.
        /// </summary>
        private StringBuilder GetGetStatementsToWatch(TableView[] tablesToWatch)
        {
            MethodSignature mSign = new MethodSignature(new ReturnType("string[]", String.Empty, false, "string[]", String.Empty), 
				"GetStatementsToWatch", null, DataCentricOperationTypes.None, ModelUsageTypes.Unknown);

            string schemaName = EntityModel.GetAttributeValue(WellKnownAttributes.DefaultSchemaName);

            StringBuilder methodBodyContent = new StringBuilder(100);
            if (tablesToWatch != null && tablesToWatch.Length > 0)
            {
                methodBodyContent.AppendLine("return new string[]{").Append(METHOD_INDENT).Append('@').Append("\"").Append(tablesToWatch[0].GetSelectStatement(schemaName)).Append("\"");
                for (int i = 1; i < tablesToWatch.Length; i++)
                {
                    methodBodyContent.AppendLine(",").Append(METHOD_INDENT).Append('@').Append("\"").Append(tablesToWatch[i].GetSelectStatement(schemaName)).Append("\"");
                }
                methodBodyContent.Append("};");
            }
            else
            {
                methodBodyContent.Append("return new string[]{};");
            }

            mSign.Description = Comments.Comment_GetStatementsToWatch;
            StringBuilder methodComments;

            // The signature is followed by the statement container that MethodBodyWriter fills.
            StringBuilder method = mSign.GetConcreteClassDefinition("public static", null, null, null, out methodComments, false)
                .Append(_ClassCreator.GetMethodStatementContainer());

            // The two inserts at index 0 run in this order so the result is comments, then
            // indentation, then signature, leaving the comments above the indented signature.
            method.Insert(0, "        ");
            method.Insert(0, methodComments);

            return BaseClassCreator.MethodBodyWriter(methodBodyContent, method);
        }
        #endregion

    }

}
