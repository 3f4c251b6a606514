/*
 * Turns each primary-model class of the entity model into a C# model-view source file for the
 * ASP.NET presentation layer, plus an optional partial intercept class. The constructor passes the
 * configured UI namespace to the model and reads the flag that switches generation on. Execute
 * then groups the entities. For every PrimaryModel class it hands a configured
 * ASPObjectDataSourceModelViewCreator the class and collects the normalized text as a
 * ClassStatement placed under the model-view folder. It adds the intercept statement when one is
 * produced. When the flag is false, Execute yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using static AlleNor.Modelling.Generators.RuntimeStatements;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class ASPObjectDataSourceModelViewGenerator : EntityClassGenerator
    {
        public override bool UseClassLibrary
        {
            get
            {
                // Output goes into a class library exactly when the configuration asks for the
                // ASP.NET site to be a web application project.
                return Config.GenerateAspNetAsWebAppProject;
            }
        }

        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.PresentationUI; }
        }

        public ASPObjectDataSourceModelViewGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config)
        {
            // Hands the configured UI namespace to the model before the flag is read; Execute
            // later reads the UI namespace back from the model, not from the configuration.
            EntityModel.EnsureUINamespace(this.Config.UINamespace);
            GetAttribute<bool>("UF_0_GEN_32", out _AddUIFacade);
        }
        /// <summary>
        /// Filled from a generator attribute in the constructor; false makes Execute return an
        /// empty list without touching the model.
        /// </summary>
        private bool _AddUIFacade;
        EntityGroups _EntityGroups;

        #region Generation of Items from an XML Document
        public override List<OutputStatement> Execute()
        {
            if (!this._AddUIFacade)
            {
                return new List<OutputStatement>(0);
            }
            List<RuntimeStatements.ClassStatement<RuntimeClass>> classStatements = new List<RuntimeStatements.ClassStatement<RuntimeClass>>(EntityModel.Entities.Count);
            string rootNameSpace = EntityModel.GetAttributeValue(WellKnownAttributes.UINamespace);

            List<Entity> entities = EntityModel != null ? EntityModel.Entities : null;
            string[] usingStatements = new string[] { CodeCreator.CreateUsingStatement(rootNameSpace) };
            if (entities != null)
            {
                bool mustCreateNamespaceFolders = !EntityModel.CreateLogicalGroups;
                string uiNameSpace = EntityModel.GetUINamespace();
                // Rebuilt on each Execute call; namespace folders are requested only when the
                // model does not create logical groups.
                _EntityGroups = new EntityGroups(entities, uiNameSpace, mustCreateNamespaceFolders);
                foreach (Entity curEntity in entities)
                {
                    EntityGroup curEntityGroup = _EntityGroups.GetEntityGroup(curEntity);
                    foreach (RuntimeClass curClass in curEntity.Classes)
                    {
                        // Only primary-model classes get a model view; every other class type of
                        // the entity is skipped.
                        if (curClass.Type == ClassTypes.PrimaryModel)
                        {
                            string curNameSpace = curEntityGroup.Namespace;
                            CodeExpressionContext exprContext = new CodeExpressionContext(uiNameSpace, curNameSpace);
                            string currentClassName = EntityModel.DeriveModelViewName(curClass.Name);
                            ASPObjectDataSourceModelViewCreator templateCreator = new ASPObjectDataSourceModelViewCreator(usingStatements, curNameSpace, currentClassName, this);
                            templateCreator.EntityGroup = curEntityGroup;
                            templateCreator.ClassExpressionContext = exprContext;
                            templateCreator.InterceptBuilder = this.StructuredInterceptBuilder;
                            RuntimeClass concreateRC = null;
                            // GetClass fills concreateRC through the ref argument; that class
                            // becomes the subject of the statement and the base of the intercept
                            // partial class below.
                            StringBuilder templateContent = templateCreator.GetClass(ref concreateRC, curClass);
                            // The file name is the derived model-view name plus ".cs" (a
                            // model-view name OrderView gives OrderView.cs), and the same builder
                            // is passed twice to the statement.
                            StringBuilder fileName = new StringBuilder(currentClassName).Append(".cs");
                            ClassStatement<RuntimeClass> rc = new RuntimeStatements.ClassStatement<RuntimeClass>(concreateRC, BaseClassCreator.NormalizeContent(templateContent), fileName, fileName, this.Config.VirtualLocation);

                            rc.ContainerName = GetCodeFolder(TEXT_MODELVIEW_PATH);
                            classStatements.Add(rc);

                            RuntimeStatements.ClassStatement<RuntimeClass> interceptRC;
                            // The intercept partial class is added only when
                            // GetInterceptPartialClass reports that it produced one.
                            if (GetInterceptPartialClass<RuntimeClass>(concreateRC, out interceptRC, concreateRC, TEXT_INTERCEPTS_PATH, null, "private", null))
                            {
                                classStatements.Add(interceptRC);
                            }
                        }
                    }
                }
            }
            // Upcasts each ClassStatement to OutputStatement; the list is empty when the model has
            // no entities.
            return classStatements.ConvertAll<OutputStatement>(rc => rc);
        }
        #endregion
        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.AspCodeBehind; }
        }

    }
}
