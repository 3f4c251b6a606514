/*
 * Builds the SQL delete statements for each deletable table in the entity model and wraps each one
 * in a TableStatement. GetStatements filters the tables and snapshots a "DELETE <name>" prefix
 * into a char array. It reuses that prefix for a primary-key delete, a delete without key columns,
 * and one foreign-key delete per parent relationship built by DeriveRelatedTableStatments. For
 * tables in an inheritance hierarchy, ProcessMultiTableDelete is passed as a callback, and the
 * per-level delete text it produces can replace the single-table primary-key delete. One
 * CrudConstraint per table is shared by these steps and is reinitialized with Init before the
 * WHERE clauses that use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Diagnostics;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Every statement name gets a "Delete_" prefix through GetObjectName, and every TableStatement
    /// built here is executed with ExecuteNonQuery.
    /// </summary>
    public class DBDeleteStatements : SQLStatementGenerator
    {
        public override KnownGenerators EngineName
        {
            get
            {
                return KnownGenerators.Stored_Procedures;
            }
        }

        public DBDeleteStatements(
            string entityModelXML,
            EntityModel entityModel,
            Configuration config
            ) : base(entityModelXML, entityModel, config)
        {

        }

        /// <summary>
        /// Hides the base Initialize with new and forwards the same arguments unchanged, so calls
        /// through either type reach the same base setup.
        /// </summary>
        new internal void Initialize(
            string entityModelXML,
            EntityModel entityModel,
            Configuration config
            )
        {
            base.Initialize(entityModelXML, entityModel, config);
        }

        /// <summary>
        /// For each qualifying table, appends the primary-key delete first, then the delete without
        /// key parameters, then any foreign-key deletes, so that order holds per table in the
        /// returned list.
        /// </summary>
        public override List<TableStatement> GetStatements()
        {
            // The capacity is only a sizing hint; the list grows if a table contributes more
            // statements.
            List<TableStatement> tsl = new List<TableStatement>(EntityModel.Entities.Count * 6);
            List<TableView> nonReadOnlyTables = GetMetaDataTables();
            foreach (TableView tv in nonReadOnlyTables)
            {
                // A null DeleteDisabled is treated like true, so only tables that explicitly set
                // it to false and are not EnumCombo get delete statements.
                if (tv.Type != TableViewTypes.EnumCombo && tv.DeleteDisabled.HasValue && !tv.DeleteDisabled.Value)
                {
                    List<String> primaryKeyColumnNames = tv.PrimaryKey;
                    // A table with no primary key columns produces no statements at all, not even
                    // the keyless delete or the foreign-key deletes.
                    if (primaryKeyColumnNames.Count > 0)
                    {
                        List<TableView> inheritanceHierarchy = 
                            GetTableInheritanceHierarchy(tv.InheritanceHierarchy);
                        if(inheritanceHierarchy != null) 
                        {
                           // EnumCombo entries are dropped from the hierarchy; if only one table
                           // is left (the table itself), the hierarchy is set to null so it is
                           // handled as a plain single table.
                           inheritanceHierarchy.RemoveAll(delegate(TableView ttv) { return ttv.Type == TableViewTypes.EnumCombo; });
                           if(inheritanceHierarchy.Count == 1)
                           {
                               inheritanceHierarchy = null;
                           }
                        }
                        // Receives null for single tables, and the resulting count is passed to
                        // both Init and GetWhereClause so the WHERE clauses name columns
                        // consistently with the hierarchy.
                        byte multiTableColNamePartCount = DetermineRequiredColumnNamePartCount(inheritanceHierarchy);
                        //Delete mainTable Where key = 1

                        DBStatementGenerator.CrudConstraint crudConstraint = 
                            DBStatementGenerator.CrudConstraint.GetCrudConstraint(
                            ParameterPrefix,
                            DBStatementClassifications.Delete,
                            tv.ProcessingRequests,
                            ActivityMessages
                            );

                        StringBuilder baseQueryCollector = new StringBuilder(500);
                        StringBuilder aliasQueryCollector = null;
                        baseQueryCollector.Append(TEXT_DELETE).Append(" ")
                            .Append(tv.GetQueryExpressionName(DBStatementClassifications.Delete)).AppendLine();

                        // Snapshots "DELETE <name>" plus the newline before any WHERE is appended;
                        // this clean prefix seeds the alias query and every foreign-key query in
                        // DeriveRelatedTableStatments.
                        char[] templateChars = new char[baseQueryCollector.Length];
                        baseQueryCollector.CopyTo(0, templateChars, 0, templateChars.Length);
                        if (crudConstraint != null)
                        {
                            crudConstraint.Init(tv, multiTableColNamePartCount);
                        }
                        // No key columns are passed here, so this WHERE is built without the
                        // primary key, matching the empty parameter list this statement is
                        // registered with further down.
                        StringBuilder whereClause = GetWhereClause(null, null, multiTableColNamePartCount,crudConstraint);
                        //well, something would have to be seriosly wrong for this to happen
                        if (whereClause != null && whereClause.Length > 0)
                        {
                            baseQueryCollector.Append(TEXT_WHERE).Append(" ").Append(whereClause);
                        }
                        // Starts from the snapshot, not from baseQueryCollector, so the keyless
                        // WHERE added above does not leak into the primary-key delete.
                        aliasQueryCollector = new StringBuilder(templateChars.Length)
                            .Insert(0, templateChars, 0, templateChars.Length);

                        List<DataColumn> primaryKeyColumns = tv.FindColumns(primaryKeyColumnNames);
                        // Throws when any primary key name fails to resolve to a column, e.g. two
                        // key names but only one matching column.
                        if (primaryKeyColumns.Count != primaryKeyColumnNames.Count)
                        {
                            throw new InvalidOperationException("Not all the columns in the relationship was found");
                        }
                        // Both WHERE clauses for this table are built before
                        // DeriveRelatedTableStatments calls Init again with a part count of 1,
                        // which would otherwise change the constraint used here.
                        StringBuilder whereForParentClasses = GetWhereClause(primaryKeyColumns, null, multiTableColNamePartCount,crudConstraint);

                        // The flag is checked again below so the hierarchy text gets the same
                        // primary-key WHERE.
                        bool whereForParentClassesNeeded = whereForParentClasses.Length > 0;
                        if (whereForParentClassesNeeded)
                        {
                            aliasQueryCollector.Append(TEXT_WHERE).Append(" ").Append(whereForParentClasses);
                        }

                        List<TableStatement> relatedTables = DeriveRelatedTableStatments(tv, templateChars, crudConstraint);
                        StringBuilder multiTableQueryBuilder = null;
                        if (inheritanceHierarchy != null && inheritanceHierarchy.Count > 1)
                        {
                            multiTableQueryBuilder = new StringBuilder(100);
                            // Depth 0 is the table itself, so only ancestor levels are visited;
                            // with three tables and a DeleteDepth of 2, only depth 1 is emitted,
                            // because 2 > 2 fails for depth 2.
                            for (int hierarchyDepth = 1; hierarchyDepth < inheritanceHierarchy.Count;
                                hierarchyDepth++)
                            {
                                if (tv.InheritanceHierarchy.DeleteDepth > hierarchyDepth)
                                {
                                    multiTableQueryBuilder.Append(GetBasicSignatureStatement(
                                        inheritanceHierarchy[hierarchyDepth],
                                        hierarchyDepth,
                                        ProcessMultiTableDelete,
                                        null
                                        ));
                                    multiTableQueryBuilder.AppendLine();
                                }

                            }
                            // The WHERE is only added when at least one level produced text, so an
                            // empty builder stays empty and the plain alias query is used.
                            if (whereForParentClassesNeeded && multiTableQueryBuilder.Length > 0)
                            {
                                multiTableQueryBuilder.Append(TEXT_WHERE).Append(" ").Append(whereForParentClasses);
                            }
                        }
                        //delete will be bounded to a View, execute it directly
                        StringBuilder getDeleteQueryName = GetObjectName(tv, ConstantsProvider["TEXT_POSTFIX_PRIMARY_KEY_QUERY"]);
                        // When the hierarchy produced text, that text replaces the single-table
                        // primary-key delete; otherwise the "DELETE <name> WHERE <key>" alias
                        // query is kept.
                        aliasQueryCollector = multiTableQueryBuilder != null && multiTableQueryBuilder.Length > 0 ? multiTableQueryBuilder : aliasQueryCollector;
                        // Append mutates the chosen builder in place, adding the statement
                        // terminator before it is stored.
                        tsl.Add(new TableStatement(aliasQueryCollector.Append(GetEndStatementText()),
                            getDeleteQueryName,
                            tv,
                            DataCentricOperationTypes.PrimaryKeyDelete,
                            DBParameter.GetDBParameter<DataColumn>(tv.FindColumns(tv.PrimaryKey),ParameterPrefix),
                            getDeleteQueryName,
                            VirtualLocation, CommandExecutionTypes.ExecuteNonQuery, null
                            ));
                        //Delete child in hierarchy table only
                        StringBuilder setDeleteQueryName = GetObjectName(tv, null);
                        // Registered with an empty parameter list because its WHERE, if any, was
                        // built without key columns.
                        tsl.Add(new TableStatement(baseQueryCollector.Append(GetEndStatementText()),
                            setDeleteQueryName,
                            tv,
                            DataCentricOperationTypes.Delete,
                            new List<DBParameter>(),
                            setDeleteQueryName,
                            VirtualLocation, CommandExecutionTypes.ExecuteNonQuery, null
                            ));

                        // Null only when the table has no ParentRelationships; these foreign-key
                        // deletes follow the two main statements.
                        if (relatedTables != null)
                        {
                            foreach (TableStatement relatedts in relatedTables)
                            {
                                tsl.Add(relatedts);
                            }
                        }
                    }

                }
            }
            return tsl;
        }

        /// <summary>
        /// Prefixes the base name, e.g. a base name "Orders" with no postfix becomes
        /// "Delete_Orders".
        /// </summary>
        public override StringBuilder GetObjectName(TableView t, string postfix)
        {
            return new StringBuilder(200).Append("Delete_")
                .Append(base.GetObjectName(t, postfix));
        }

        /// <summary>
        /// Callback for GetBasicSignatureStatement: it adds a line break and then the delete source
        /// for the given hierarchy level to the shared target builder.
        /// </summary>
        void ProcessMultiTableDelete(        
            TableView subjectTable,
            List<TableView> tableHierarchy,
            List<DBRelationship> relationHierarchy,
            int hierarchyDepth,
            StringBuilder target
            )
        {
            target.AppendLine();
            target.Append(GetStatementSource(
                DBStatementClassifications.Delete,
                null,
                tableHierarchy, 
                relationHierarchy, 
                hierarchyDepth));
        }
        /// <summary>
        /// Returns null when metaTable or its ParentRelationships is null; otherwise returns one
        /// ForeignKeyDelete statement per relationship that has IncludedColumns. Each statement
        /// reuses the DELETE prefix in baseQuery.
        /// </summary>
        List<TableStatement> DeriveRelatedTableStatments(
           
            TableView metaTable,
            char[] baseQuery, 
            DBStatementGenerator.CrudConstraint crudConstraint)
        {
            List<TableStatement> statements = null;
            if (metaTable != null && metaTable.ParentRelationships != null)
            {
                statements = new List<TableStatement>(metaTable.ParentRelationships.Count);
                int pKIdx = 0;
                foreach (DBRelationship rel in metaTable.ParentRelationships)
                {
                    if (rel.IncludedColumns != null)
                    {
                        // Each relationship gets its own copy of the prefix, so WHERE clauses from
                        // earlier relationships never carry over.
                        StringBuilder relatedTableQuery = new StringBuilder(baseQuery.Length).Insert(0, baseQuery, 0, baseQuery.Length);
                        List<string> relatedTablePKColumnNames = rel.GetIncludedColumnNames();
                        List<DataColumn> relatedTablePKColumns = metaTable.FindColumns(relatedTablePKColumnNames);
                        // Throws when any included column name fails to resolve on metaTable.
                        if (relatedTablePKColumns.Count != relatedTablePKColumnNames.Count)
                        {
                            throw new InvalidOperationException("Not all the columns in the relationship was found");
                        }
                        if (crudConstraint != null)
                        {
                            // Reinitializes the shared constraint with a part count of 1 for every
                            // relationship, so the caller must finish its own WHERE clauses before
                            // calling this method.
                            crudConstraint.Init(metaTable, 1);//child table...
                        }
                        StringBuilder whereForRelatedTable =
                            GetWhereClause(relatedTablePKColumns, null, 1, crudConstraint);//child table...

                        if (whereForRelatedTable.Length > 0)
                        {
                            relatedTableQuery.Append(TEXT_WHERE).Append(" ").Append(whereForRelatedTable);
                        }

                        // The suffix index counts only relationships that have included columns,
                        // e.g. relationships [A without columns, B, C] get suffixes 0 and 1 for B
                        // and C.
                        StringBuilder relatedTableQueryName =
                            GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_FOREIGN_KEY_QUERY"] + pKIdx.ToString());
                        // The relationship itself is stored with the statement, and its parameters
                        // come from the same included columns that the WHERE uses.
                        statements.Add(new TableStatement(
                            relatedTableQuery.Append(GetEndStatementText()),
                            relatedTableQueryName,
                            metaTable,
                            DataCentricOperationTypes.ForeignKeyDelete,
                            rel,
                            DBParameter.GetDBParameter<DataColumn>(metaTable.FindColumns(rel.GetIncludedColumnNames()),ParameterPrefix),
                            relatedTableQueryName,
                            VirtualLocation, CommandExecutionTypes.ExecuteNonQuery, null
                            ));
                        pKIdx++;
                    }
                }
            }
            return statements;
        }
        /// <summary>
        /// Adds nothing; each TableStatement gets its parameter list when it is constructed in
        /// GetStatements or DeriveRelatedTableStatments.
        /// </summary>
        protected override void AddAdditionalParameters(TableStatement ts)
        {
        }
    }
}
