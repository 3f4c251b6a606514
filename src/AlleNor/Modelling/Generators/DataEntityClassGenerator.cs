/*
 * Generates one data entity class per table of each entity, tags it PrimaryData and adds it to
 * that entity's class list. The constructor resolves the root namespace and stores it on the
 * model. Execute queues every group, entity and table triple and processes them in passes. A table
 * whose inheritance hierarchy needs classes that are not yet available waits for a later pass, and
 * ProcessTable returns its index once its class is created. Processed items are removed after each
 * pass. When a pass removes nothing, a warning is logged and the next pass creates every remaining
 * class without the inheritance check. Field definitions come from the table columns, with column
 * types mapped through _TypeMapper.
 */
namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	using System;
	using Attribute = AlleNor.Modelling.Attribute;
	using System.Linq;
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
    using AlleNor.Modelling.TypeMapping;
    using AlleNor.Modelling.Generators;
    using AlleNor.Modelling.GenerationManagement;

    public class DataEntityClassGenerator : EntityClassGenerator
    {
        /// <summary>
        /// Maps a column's database type to the client type name used for the field.
        /// </summary>
        private StringTypesMapper<CommonDbTypeEnum, SystemValueTypes> _TypeMapper;
        /// <summary>
        /// Resolved once in the constructor; EntityGroups derives group namespaces from it.
        /// </summary>
        private string _RootNamespace;
        #region Internal members

		// The data and business layers always build as class libraries.
		public override bool UseClassLibrary { get { return true; } }

		public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.DataBusinessLogic; } }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.DataEntityClassGenerator; }
        }



        #endregion

        #region Constructors

        /// <summary>
        /// When no primary data namespace is configured, it falls back to "AlleNor.Data." plus the
        /// database name, or "AlleNor.Data.UnknownDb" if that is empty. The chosen namespace is
        /// written back to the model so later generators read the same value.
        /// </summary>
        public DataEntityClassGenerator(
                    string xmldata,
                    EntityModel eModel, 
                    Configuration config)
            : base(xmldata, eModel, config)
        {
            _TypeMapper = new TypeMapping.StringTypesMapper<CommonDbTypeEnum, SystemValueTypes>();
            _RootNamespace = config.PrimaryDataNamespace;
            if (string.IsNullOrEmpty(_RootNamespace))
            {
                string prefix = EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName);
                _RootNamespace = "AlleNor.Data." + (string.IsNullOrEmpty(prefix) ? "UnknownDb" : prefix);
            }

            EntityModel.SetAttributeValue(WellKnownAttributes.PrimaryDataNamespace, _RootNamespace);
        }



        #endregion

        #region Public Members

        public override List<OutputStatement> Execute()
        {
            // When the model has no entities, the result is an empty list.
            List<ClassStatement<RuntimeClass>> entityDataClasses = new List<ClassStatement<RuntimeClass>>(0);

            if (EntityModel.Entities != null)
            {
                entityDataClasses = new List<ClassStatement<RuntimeClass>>(180);

                List<Entity> entities = this.EntityModel.Entities;
                // CreateLogicalGroups false means all classes share one flat namespace hierarchy
                // instead of per-group namespaces.
                bool flatClassHierarchy = !this.EntityModel.CreateLogicalGroups;
                EntityGroups entityGroups = new EntityGroups(entities, _RootNamespace, flatClassHierarchy);

                List<EntityAndChild<TableView>> unprocessedTables = new List<EntityAndChild<TableView>>(20);

                EntityGroup entityGroup;
                foreach (Entity entity in entities)
                {
                    entityGroup = entityGroups.GetEntityGroup(entity);
                    foreach (TableView table in entity.Tables)
                    {
                        unprocessedTables.Add(new EntityAndChild<TableView>(entityGroup, entity, table));
                    }
                }

                int result;
                // Queue size after the last pass that made progress; a pass that leaves the count
                // at or above it triggers forced processing.
                int lastCount = unprocessedTables.Count;
                bool forceProgress = false;
                List<int> processedIndices;

                while (unprocessedTables.Count != 0)
                {
                    processedIndices = new List<int>(50);
                    foreach (EntityAndChild<TableView> et in unprocessedTables)
                    {
                        // ProcessTable only looks up the item's index and does not change
                        // unprocessedTables, so the foreach stays valid. Indices refer to
                        // positions at the start of the pass.
                        result = ProcessTable(entityDataClasses, unprocessedTables, et, forceProgress, entityGroups);

                        if (result != -1)
                        {
                            processedIndices.Add(result);
                        }
                    }

                    // Removing from the largest index down keeps the remaining indices valid. With
                    // indices 1 and 3, removing 3 then 1 is correct, while removing 1 first would
                    // shift the old 3 to position 2.
                    processedIndices.Sort();//Ascending
                    //Remove in reverse order, largest to smallest
                    for (int i = processedIndices.Count - 1; i >= 0; i--)
                    {
                        unprocessedTables.RemoveAt(processedIndices[i]);
                    }

                    // No progress means the remaining tables depend on each other. The next pass
                    // then skips the required-class check for every remaining table, and the flag
                    // is cleared again once a pass makes progress.
                    if (unprocessedTables.Count >= lastCount)
                    {
                        ActivityMessages.AddWarning(string.Format("A relationship will be ignored during processing."), "Mutually dependent entities are not allowed");
                        forceProgress = true;
                    }
                    else
                    {
                        lastCount = unprocessedTables.Count;
                        forceProgress = false;
                    }
                }
            }

            return entityDataClasses.ConvertAll<OutputStatement>(rc => rc);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Returns the index of gec in unprocessedTables when its class was created, otherwise -1.
        /// Tables without an inheritance hierarchy, and every table in a forced pass, are always
        /// created. In a forced pass cih and reqClasses stay null, so the class gets no base class.
        /// </summary>
        private int ProcessTable(List<ClassStatement<RuntimeClass>> statements,
                                List<EntityAndChild<TableView>> unprocessedTables,
                                EntityAndChild<TableView> gec,
                                bool forceProgress,
                                EntityGroups entityGroups)
        {
            int resultIndex = -1;
            ClassInheritanceHierarchy cih = null;
            List<RuntimeClass> reqClasses = null;
            bool result = false;
            EntityGroup entityGroup = gec.Group;

            Entity parentEntity = gec.ParentEntity;
            TableView table = gec.Child;
            if (!forceProgress)
            {
                if (table.InheritanceHierarchy != null)
                {
                    // Identifies the class this table will produce, the entity name in its group's
                    // namespace as PrimaryData, as the owner of the hierarchy.
                    ClassIdentifier ownerClass = new ClassIdentifier(parentEntity.Name, entityGroup.Namespace, ClassTypes.PrimaryData, table.Description);
                    ownerClass.GroupName = entityGroup.Name;
                    cih = GetClassInheritancyHierarchy(table.InheritanceHierarchy, ownerClass, entityGroups);

                    // False leaves the table queued for a later pass.
                    result = this.CheckForRequiredClasses(cih, out reqClasses);
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            if (result)
            {
                CreateDataEntityClass(statements, gec, cih, reqClasses);
                // Matching uses reference equality on both the table and the entity, not value
                // equality.
                resultIndex = unprocessedTables.FindIndex(et => object.ReferenceEquals(et.Child, table) && object.ReferenceEquals(et.ParentEntity, parentEntity));
            }
            return resultIndex;
        }

        private void CreateDataEntityClass(List<ClassStatement<RuntimeClass>> statements, 
                                            EntityAndChild<TableView> gec,
                                            ClassInheritanceHierarchy classInheritanceHierarchy, 
                                            List<RuntimeClass> inheritanceHeirarchyClasses)
        {
            EntityGroup group = gec.Group;
            Entity entity = gec.ParentEntity;
            TableView table = gec.Child;
            #region CreateDataEntityClass(params)
            StringBuilder classContent = null;

            string className = entity.Name;
            string classShortName = entity.ShortName;
            RuntimeClass rc = null;
            List<ClassField> unknownFields = null;
            List<ClassField> fields = GetFieldDefinition(table);

            RuntimeClass source = null;
            string baseClassName;
            // A base class is used only when the hierarchy lists at least two classes. Element 1
            // is taken as the direct base, matching ClassInheritanceHierarchy.GetBaseClass.
            if (inheritanceHeirarchyClasses == null || inheritanceHeirarchyClasses.Count < 2)
            {
                source = null;
                baseClassName = null;
            }
            else
            {
                source = (inheritanceHeirarchyClasses == null ? null : inheritanceHeirarchyClasses[1]);
                baseClassName = source.GetAsFullName().ToString();

                // Compares this table's fields with those inherited through the hierarchy and
                // outputs unknownFields, whose names become RedefinedFields on the creator.
                Attribute.GetUniqueAttributes(fields, RuntimeClass.GetInheritedFields(inheritanceHeirarchyClasses), out unknownFields);
            }

            DataEntityClassCreator clsCreator = new DataEntityClassCreator(group.Namespace, className, "public", fields,
                                                this.StructureType,
                                                GetBaseClassesAndInterfaces(baseClassName),
                                                ClassMemberCodeAttributesList,
                                                true,
                                                this,
                                                classShortName);

            clsCreator.ClassAttributes = this.ClassAttributeList;
            clsCreator.RedefinedFields = unknownFields == null ? null : unknownFields.ConvertAll<string>(cf => cf.Name);
            classContent = clsCreator.GetClass(ref rc, source, inheritanceHeirarchyClasses);

            // rc is set by GetClass through the ref parameter. Fields is assigned even when no
            // content came back, but the class is only registered and emitted when content exists.
            rc.Fields = fields;
            if (classContent != null && fields != null)
            {
                rc.InheritanceHierarchy = classInheritanceHierarchy;
                rc.RedefinedFields = clsCreator.RedefinedFields;
                rc.Description = table.Description;

                rc.Type = ClassTypes.PrimaryData;
                rc.PrimaryKeyUpdateable = table.IsPrimaryKeyUpdateable;

                rc.QueryDescriptors = table.GetQueryDescriptors();
                rc.GroupName = group.Name;

                rc.ChildRelationships = ClassRelationship.GetClassRelationships(table.ChildRelationships, entity);
                rc.ParentRelationships = ClassRelationship.GetClassRelationships(table.ParentRelationships, entity);

                BaseClassCreator.AddClassComment(rc, classContent);
                // Adding to entity.Classes makes the class visible to code that reads it later,
                // such as ChangeNotificationWatchGenerator's PrimaryData lookup.
                entity.Classes.Add(rc);
                ClassStatement<RuntimeClass> statement = new ClassStatement<RuntimeClass>(rc, BaseClassCreator.NormalizeContent(classContent), new StringBuilder(className), new StringBuilder(className), Config.VirtualLocation);
                // The output goes under the group's container path for "Generated".
                statement.ContainerName = group.GetContainerPath("Generated");
                statements.Add(statement);
            }
            #endregion
        }

        private bool CheckForRequiredClasses(ClassInheritanceHierarchy cih, out List<RuntimeClass> reqClasses)
        {
            bool result = RuntimeClass.CheckForInheritanceRequiredClasses(EntityModel, cih, out reqClasses);
            return result;
        }

        /// <summary>
        /// Maps each table in the table hierarchy, in order, to a class identifier using the
        /// table's parent entity name and group namespace, with the owner's class type. Tables that
        /// cannot be found, or that have no group, are skipped silently, so the list can shrink
        /// below two entries and then yield no base class.
        /// </summary>
        private ClassInheritanceHierarchy GetClassInheritancyHierarchy(TableInheritanceHierarchy tableInheritance, ClassIdentifier ownerClass, EntityGroups entityGroups)
        {
            if (tableInheritance == null)
            {
                return null;
            }
            ClassInheritanceHierarchy classInheritance = new ClassInheritanceHierarchy();
            classInheritance.OwnerObject = ownerClass;
            classInheritance.ClassHierarchy = new List<ClassIdentifier>(6);

            TableView table;
            EntityGroup tableGroup;
            ClassIdentifier cls;
            foreach (ObjectName tname in tableInheritance.TableHierarchy)
            {
                table = EntityModel.FindTable(tname.SchemaObject, tname.Schema);
                if (table != null && entityGroups != null)
                {
                    tableGroup = entityGroups.GetParentGroup(table.ParentEntityName);
                    if (tableGroup != null)
                    {
                        cls = new ClassIdentifier(table.ParentEntityName,
                                                    tableGroup.Namespace,
                                                    ownerClass.Type, table.Description);
                        cls.GroupName = tableGroup.Name;
                        classInheritance.ClassHierarchy.Add(cls);
                    }
                }
            }
            return classInheritance;
        }

        /// <summary>
        /// Produces one field per column in column order. Names come from the column alias made
        /// safe by SafeRuntimeName with the entity name passed in, and null InsertDisabled or
        /// UpdateDisabled values count as false.
        /// </summary>
        private List<ClassField> GetFieldDefinition(TableView table)
        {
			List<ClassField> fields = new List<ClassField>(table.Columns.Count);
			string fieldName;
			DataClassField field;

            foreach (DataColumn column in table.Columns)
            {
                fieldName = BaseClassCreator.SafeRuntimeName.GetSafeName(column.Alias, new string[]{table.ParentEntityName});
				field = new DataClassField(new ClassField(fieldName, ConvertToClientDataType(new CommonDbTypeEnum(column.DataType)), column.IsNullable, false, false, fieldName,
					column.InPrimaryKey, column.IsForeignKey, column.IsIdentity, column.Description, column.IsComputed,
					MetaEngine.GetVersionNeutralMaxLength(column),
					column.IsFullTextIndexed, column.IsNameField, column.IsIDField, false, column.InsertDisabled ?? false, column.UpdateDisabled ?? false, column.IsVersionMarker), column.DataSourceName);

				// The ordinal and the original alias are kept because the safe field name can
				// differ from the column alias.
				field.Ordinal = column.Ordinal;
				field.OriginalAlias = column.Alias;
				fields.Add(field);
            }
            return fields;
        }

        private string ConvertToClientDataType(CommonDbTypeEnum sqldatatype)
        {
            return this._TypeMapper.MapType(sqldatatype);
        }


        #endregion
    }

}
