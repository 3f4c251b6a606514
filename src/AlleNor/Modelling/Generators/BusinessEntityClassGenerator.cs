/*
 * Generates business-layer class source for each PrimaryData class in the model. The constructor
 * fixes the root namespace, taken from configuration or else from the model's data namespace plus
 * ".Business", and records it on the model. Execute processes classes in repeated passes, building
 * only those whose required base or related classes are available. When a pass makes no progress,
 * it drops the dependency check so that the loop ends. Each built class yields a generated partial
 * class and can also yield an empty custom partial and an intercept partial, and new classes are
 * added back to their entity. Reference-type classes gathered along the way feed one
 * ReferenceConstantsGenerator class.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.CodeDom;
using System.Reflection;

using AlleNor;
using AlleNor.DBMS;

using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using AlleNor.Diagnostics;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Generator for the business layer; it is registered under the EntityClassGenerator engine
    /// name.
    /// </summary>
    public class BusinessEntityClassGenerator : EntityClassGenerator
    {
        #region Fields
        /// <summary>
        /// Placeholders that are replaced when the ReferenceConstantsGenerator source is built from
        /// its templates.
        /// </summary>
        internal const string TEXT_PLACEHOLDER_GETREFERENCECONSTANTs = "/-*GetReferenceConstants*-/";
        internal const string TEXT_PLACEHOLDER_REFTYPE_CLASSNAME = "/-*RefTypeClassName*-/";
        internal const string TEXT_PLACEHOLDER_IDFIELD_TYPENAME = "/-*IDFieldTypeName*-/";

        /// <summary>
        /// Field name looked up in each reference class to find the type of its ID property.
        /// </summary>
        internal const string NAME_ID_FIELD = "ID";

        /// <summary>
        /// Interface name kept as a constant for use by other code; nothing in this class uses it.
        /// </summary>
        internal const string NAME_INTERFACE_INSTANCEIDENTIFIER = "IInstanceIdentifier<T>";

        #endregion
        /// <summary>
        /// Set once in the constructor; it is the namespace for entity groups and for the
        /// ReferenceConstantsGenerator class.
        /// </summary>
        private string _RootNamespace;
        #region ApplicationLayers

        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.Business; }
        }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.EntityClassGenerator; }
        }
        #endregion Application Layers

        #region Constructor
        /// <summary>
        /// Resolves the business root namespace and stores it on the model for later generators.
        /// </summary>
        public BusinessEntityClassGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config)
        {
            _RootNamespace = config.PrimaryBusinessNamespace;

            if (string.IsNullOrEmpty(_RootNamespace))
            {
                // Fallback example: a data namespace of "Shop.Data" gives "Shop.Data.Business".
                string pdNS = EntityModel.GetAttributeValue(WellKnownAttributes.PrimaryDataNamespace);
                // The fallback requires the model to carry a data namespace; the check receives a
                // message describing the missing settings.
                InputValidator.InvalidOperationIfNullOrEmptyCheck(pdNS, "PrimaryBusinessNamespace not configured and the PrimaryDataNamespace not assigned in the EntityModel");
                 _RootNamespace = pdNS + ".Business";
            }

            // Recorded on the model so that later steps can read the chosen business namespace.
            EntityModel.SetAttributeValue(WellKnownAttributes.PrimaryBusinessNamespace, _RootNamespace);
        }
        #endregion Constructor


        #region Do the Work
        /// <summary>
        /// Builds the class statements in dependency order and returns them as plain output
        /// statements.
        /// </summary>
        [TimeTaken]
        public override List<OutputStatement> Execute()
        {
            // When Entities is null, this empty list is returned unchanged.
            List<ClassStatement<RuntimeClass>> statements = new List<ClassStatement<RuntimeClass>>(0);
            if (EntityModel.Entities != null)
            {
                // Capacity allows two statements per entity: the generated partial and the
                // optional empty partial.
                statements = new List<ClassStatement<RuntimeClass>>(EntityModel.Entities.Count * 2);

                List<RuntimeClass> refTypeClasses = new List<RuntimeClass>();

                List<EntityAndChild<RuntimeClass>> entitiesToProcess = new List<EntityAndChild<RuntimeClass>>(0);

                List<Entity> entities = EntityModel.Entities;
                bool useNonLogicalGroups = !EntityModel.CreateLogicalGroups;
                // Groups decide each class's namespace and container folders; non-logical grouping
                // is used when the model does not create logical groups.
                var entityGroups = new EntityGroups(entities, _RootNamespace, useNonLogicalGroups);

                EntityGroup entityGroup;
                foreach (Entity e in entities)
                {
                    entityGroup = entityGroups.GetEntityGroup(e);

                    foreach (RuntimeClass gc in e.Classes)
                    {
                        if (gc.Type == ClassTypes.PrimaryData)
                        {
                            // Only PrimaryData classes are queued; each is kept together with its
                            // group and its owning entity.
                            entitiesToProcess.Add(new EntityAndChild<RuntimeClass>(entityGroup, e, gc));
                        }
                    }
                }


                // While this is false, a class is built only after the classes it depends on are
                // available.
                bool ignoreMutualDependenciesCheck = false;

                {
                    // Ops Maintenance: Declared here, once per loop context, so we are not declaring it repeatedly in the loop
                    // ensure cleanliness at the end.
                    List<int> removedChildrenForEntities = null;
                    {
                        {
                            {
                                {
                                    EntityAndChild<RuntimeClass> gec;
                                    RuntimeClass gc;
                                    Entity e;
                                    RuntimeClass emptyDataClass = null;
                                    RuntimeClass primaryDataClass = null;
                                    string baseClassName = null;

                                    bool createClass;

                                    List<RuntimeClass> baseClasses = null;
                                    // Used for scoping inheritance (can be null)
                                    ClassInheritanceHierarchy converted = null;

                                    // Queue size after the previous pass; progress is measured
                                    // against it.
                                    int entitiesWithRelationshipsCount = entitiesToProcess.Count;

                                    while (entitiesToProcess.Count != 0)
                                    {
                                        // Indexes of the items built in this pass; a new list is
                                        // created for every pass.
                                        removedChildrenForEntities = new List<int>(6);

                                        for (int i = 0; i < entitiesToProcess.Count; i++)
                                        {
                                            gec = entitiesToProcess[i];

                                            gc = gec.Child;

                                            e = gec.ParentEntity;
                                            emptyDataClass = null;
                                            primaryDataClass = null;

                                            baseClassName = null;

                                            baseClasses = null;
                                            converted = null;

                                            createClass = false;
                                            if (!ignoreMutualDependenciesCheck)
                                            {
                                                // For a hierarchy with more than one class, it is
                                                // converted to PrimaryModel types under the root
                                                // namespace, and its entry at index 1 supplies the
                                                // base class name.
                                                if (gc.InheritanceHierarchy != null && gc.InheritanceHierarchy.ClassHierarchy.Count > 1)
                                                {
                                                    // We need to know the base class, so that we can set it 
                                                    converted = ClassInheritanceHierarchy.Convert(ClassTypes.PrimaryModel, gc.InheritanceHierarchy, _RootNamespace);
                                                    baseClassName = converted.ClassHierarchy[1].GetAsFullName().ToString();
                                                    createClass = RuntimeClass.CheckForInheritanceRequiredClasses(EntityModel, converted, out baseClasses);
                                                }
                                                else
                                                {
                                                    // Without inheritance, the class waits only on the
                                                    // classes its relationships require.
                                                    createClass = RuntimeClass.CheckForRelationshipRequiredClasses(gc, EntityModel, ClassTypes.PrimaryModel);
                                                }
                                            }
                                            else
                                            {
                                                // After a pass with no progress, the remaining
                                                // classes are built without checking dependencies.
                                                createClass = true;
                                            }

                                            if (createClass)
                                            {
                                                ProcessDataClass(statements, refTypeClasses, ref emptyDataClass, ref primaryDataClass, gec, baseClassName, baseClasses, converted, entityGroups);

                                                primaryDataClass.InheritanceHierarchy = converted; // We need this for proper single instance code generation

                                                // Indexes are removed only after the pass, so the
                                                // positions used inside the for loop stay valid.
                                                removedChildrenForEntities.Add(i);

                                                if (primaryDataClass != null)
                                                {
                                                    // The new class gets its id before it is added to
                                                    // the entity.
                                                    primaryDataClass.SetId();
                                                    e.Classes.Add(primaryDataClass);
                                                }

                                                if (emptyDataClass != null)
                                                {
                                                    e.Classes.Add(emptyDataClass);
                                                }
                                            }
                                        }

                                        // Removal runs from the highest index down, so earlier
                                        // removals do not shift later ones. Example: indexes [1,
                                        // 3] remove 3 first, then 1.
                                        removedChildrenForEntities.Sort();

                                        for (int i = removedChildrenForEntities.Count - 1; i >= 0; i--)
                                        {
                                            entitiesToProcess.RemoveAt(removedChildrenForEntities[i]);
                                        }


                                        // No progress means the queue did not shrink. Example: 4
                                        // items before the pass and 4 after switch the check off,
                                        // so the next pass builds all remaining items.
                                        if (entitiesToProcess.Count >= entitiesWithRelationshipsCount)
                                        {
                                            ActivityMessages.AddWarning(string.Format("A relationship will be ignored during processing."), "Mutually dependent entities are not allowed");
                                            ignoreMutualDependenciesCheck = true;
                                            // We need to ignore mutually dependent classes to avoid an endless loop
                                        }
                                        else
                                        {
                                            // Progress was made, so the new size becomes the
                                            // baseline and the dependency check stays on.
                                            entitiesWithRelationshipsCount = entitiesToProcess.Count;
                                            ignoreMutualDependenciesCheck = false;
                                        }
                                    }

                                    // A single constants class is produced only when at least one
                                    // reference-type class was built.
                                    if (refTypeClasses.Count > 0)
                                    {
                                        string className = "ReferenceConstantsGenerator";

                                        // The file name is the class name followed by the
                                        // configured postfix for generated classes.
                                        StringBuilder scid = (new StringBuilder(className)).Append(Config.GeneratedClassPostFix);

                                        RuntimeClass rc = new RuntimeClass(className, null, _RootNamespace, ClassTypes.Model, "public", null, className);

                                        ClassStatement<RuntimeClass> cs = new ClassStatement<RuntimeClass>(rc, GetReferenceConstantsGeneratorText(refTypeClasses), scid, scid, Config.VirtualLocation);
                                        cs.ContainerName = "Generated";
                                        statements.Add(cs);
                                    }
                                }
                            }
                        }
                    }
                }

            }


            // ClassStatement values are upcast one by one to OutputStatement.
            return statements.ConvertAll<OutputStatement>(rc => rc);
        }

        /// <summary>
        /// Builds one business class from a data class through BusinessEntityCreator, which fills
        /// primaryPartialClass by ref. It then copies metadata across and adds the generated
        /// partial, the optional empty partial and the intercept partial to statements.
        /// </summary>
        [TimeTaken]
        private void ProcessDataClass( List<ClassStatement<RuntimeClass>> statements, List<RuntimeClass> refTypeClasses, 
                                       ref RuntimeClass emptyPartialClass, ref RuntimeClass primaryPartialClass, 
                                       EntityAndChild<RuntimeClass> gec, string baseClassName, 
            List<RuntimeClass> baseClasses, ClassInheritanceHierarchy inheritanceHierarchy, 
                                       EntityGroups entityGroups)
        {

            RuntimeClass gc = gec.Child;
            EntityGroup eg = gec.Group;
            StringBuilder sb = null;

            // The list entry at index 1 is used as the base class, matching the hierarchy entry at
            // index 1 in Execute.
            RuntimeClass baseClass = baseClasses == null ? null : baseClasses[1];

            string simpleName = gc.Name;
            string entityShortName = gc.ShortName;
            DataProviderBase provider = GetMatchingDataProvider(gc);
            // Works on a copy of the fields, so gc.Fields is left intact.
            List<ClassField> fieldsToUse = ReMapFieldNamesAndTypes(gc.Fields);
            sb = new BusinessEntityCreator(eg.RootNamespace,
                                eg.Namespace,
                                simpleName,
                                "public", // we can never have a non-public base class
                                fieldsToUse,
                                true, // needed to enable/disable inheritance
                                provider,
                                gc,
                                StructureType,
                                GetBaseClassesAndInterfaces(baseClassName),
                                ClassMemberCodeAttributesList,
                                true /* we are declaring the BC, and not the full class*/,
                                Config.GeneratePagingStatements,
                                this,
                                entityShortName,
                                entityGroups)
            {
                FireOnOperationExecutedEvent = this.FireOnOperationExecutedEvent,
                AddOperationExecutedEventDefinition = this.AddOperationExecutedEventDefinition,
                ClassAttributes = ClassAttributeList,

                InterceptBuilder = this.StructuredInterceptBuilder,
                UseStructuredIntercepts = this.UseStructuredIntercepts && this.StructuredInterceptBuilder != null,

                MethodAttributes = ClassMethodCodeAttributesList,
                RedefinedFields = gc.RedefinedFields
            }
            .GetClass(ref primaryPartialClass, baseClass, baseClasses, inheritanceHierarchy);

            // Relationship, description and key settings are copied from the data class onto the
            // new class.
            primaryPartialClass.Description = gc.Description;
            primaryPartialClass.PrimaryKeyUpdateable = gc.PrimaryKeyUpdateable;
            primaryPartialClass.ParentRelationships = gc.ParentRelationships;
            primaryPartialClass.ChildRelationships = gc.ChildRelationships;
            primaryPartialClass.HasPrimaryQueryMethod = gc.HasPrimaryQueryMethod;
            primaryPartialClass.GroupName = gc.GroupName;

            // For later generation.
            if (primaryPartialClass.IsRef) refTypeClasses.Add(primaryPartialClass);

            // When the creator returns no text, the class is still built and may be listed as a
            // reference class, but no file statements are added.
            if (sb != null)
            {
                BaseClassCreator.AddClassComment(primaryPartialClass, sb);

                // BC Part

                StringBuilder fileBaseName = (new StringBuilder(simpleName)).Append(Config.GeneratedClassPostFix);
                // The generated part goes to the group's "Generated" folder.
                ClassStatement<RuntimeClass> cs = new ClassStatement<RuntimeClass>(primaryPartialClass, BaseClassCreator.NormalizeContent(sb), fileBaseName, fileBaseName, Config.VirtualLocation);
                cs.ContainerName = eg.GetContainerPath("Generated");

                statements.Add(cs);

                // Empty Part
                if (Config.GenerateEmptyPartialClasses)
                {
                    // The empty partial is typed as Model and placed in the group's "Custom"
                    // folder.
                    sb = BaseClassCreator.GetEmptyClassDeclaration(primaryPartialClass, out emptyPartialClass);
                    emptyPartialClass.Type = ClassTypes.Model;
                    BaseClassCreator.AddClassComment(emptyPartialClass, sb);

                    StringBuilder fileEmptyName = new StringBuilder(emptyPartialClass.Name);
                    ClassStatement<RuntimeClass> cs2 = new ClassStatement<RuntimeClass>(emptyPartialClass, BaseClassCreator.NormalizeContent(sb), fileEmptyName, fileEmptyName, Config.VirtualLocation);
                    cs2.ContainerName = eg.GetContainerPath("Custom");
                    statements.Add(cs2);
                }

                ClassStatement<RuntimeClass> partialInterceptClass;
                // The intercept partial is added only when GetInterceptPartialClass reports that
                // it produced one.
                if (GetInterceptPartialClass(primaryPartialClass, out partialInterceptClass, primaryPartialClass, eg.GetContainerPath(TEXT_INTERCEPTS_PATH), null, null, null))
                {
                    statements.Add(partialInterceptClass);
                }
            }

        }

        /// <summary>
        /// Returns the first provider whose namespace matches the class namespace by ordinal
        /// comparison, or null when none matches.
        /// </summary>
        [TimeTaken]
        private DataProviderBase GetMatchingDataProvider(RuntimeClass dataClass)
        {
            DataProviderBase pd = EntityModel.DataProviders.Find(p => p.Namespace.Equals(dataClass.Namespace, StringComparison.Ordinal));

            return pd;
        }

        /// <summary>
        /// Fills the template's namespace placeholder with the root namespace and its constants
        /// placeholder with one statement per reference class.
        /// </summary>
        [TimeTaken]
        private StringBuilder GetReferenceConstantsGeneratorText(List<RuntimeClass> refTypeClasses)
        {
            StringBuilder sbGetConstStatements = GetGetConstStatments(refTypeClasses); 
            return new StringBuilder(500).Append(BusinessLayerFiles.Template_ReferenceConstantsGenerator).Replace("/-*NAMESPACE DECLARATION*-/", _RootNamespace).Replace(TEXT_PLACEHOLDER_GETREFERENCECONSTANTs, sbGetConstStatements.ToString());
        }

        /// <summary>
        /// Appends one fragment per reference class and replaces its placeholders. Replace runs
        /// over the whole builder, but earlier fragments no longer contain placeholders, so only
        /// the new fragment changes. Each class must have a property that wraps a field named ID.
        /// </summary>
        [TimeTaken]
        private StringBuilder GetGetConstStatments(List<RuntimeClass> refTypeClasses)
        {
            StringBuilder getConstStatements = new StringBuilder(300);
            string fullName;
            string idFieldType;

            foreach (RuntimeClass rc in refTypeClasses)
            {
                fullName = rc.GetFullName();
                idFieldType = MetaType.GetAlias(rc.Properties.Find(cp => cp.EncapsulatedField.Name == NAME_ID_FIELD).ReturnType.TypeName);
                getConstStatements.Append(QueriesAndMethods.CODE_FRAG_GETREFERENCECONSTANT_TEXT).Replace(TEXT_PLACEHOLDER_REFTYPE_CLASSNAME, fullName).Replace(TEXT_PLACEHOLDER_IDFIELD_TYPENAME, idFieldType);
            }

            return getConstStatements;
        }

        /// <summary>
        /// Returns a copy of the field list; the names and types are not changed here.
        /// </summary>
        [TimeTaken]
        private List<ClassField> ReMapFieldNamesAndTypes(List<ClassField> fields)
        {
            // We need to make a duplicate of the List, because we need to leave some information intact for later, when encapsulating each field with its property.
            List<ClassField> newFields = ClassField.CopyClassFields(fields);

            return newFields;
        }

        #endregion Do the Work

    }
}
