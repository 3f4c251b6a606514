/*
 * Produces C# interface source files for a chosen list of classes in the entity model. The
 * constructor stores the caller's list of ClassIdentity entries. Each entry names a class, its
 * kind and the interface sections to emit. Execute calls GetOutputStatements, which resolves every
 * entry to a RuntimeClass, asks BaseClassCreator for the interface text, normalizes it and wraps
 * it in an OutputStatement. Entries that cannot be resolved are skipped without error, so the
 * result may hold fewer files than there are targets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using DBMS = AlleNor.DBMS;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class ClassInterfaceGenerator : RuntimeStatements
    {
        /// <summary>
        /// Describes one generation target: the class name to look up, the class kind that decides
        /// where the lookup happens, and the interface sections handed to
        /// BaseClassCreator.GetInterface.
        /// </summary>
        public class ClassIdentity
        {
            private string _Name;

            private ClassTypes _ClassType;

            private InterfaceSections[] _InterfaceSections;

            public InterfaceSections[] InterfaceSections
            {
                get { return _InterfaceSections; }
                set { _InterfaceSections = value; }
            }

            public ClassTypes ClassType
            {
                get { return _ClassType; }
                set { _ClassType = value; }
            }

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }

            public ClassIdentity() 
            { 
            }

            /// <summary>
            /// Because interfaceSections is a params array, a call with no sections gets an empty
            /// array and passes; only an explicit null is rejected. An empty name is rejected just
            /// like a null one.
            /// </summary>
            public ClassIdentity(string name, ClassTypes type, params InterfaceSections[] interfaceSections)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException("name");
                }

                if (interfaceSections == null)
                {
                    throw new ArgumentNullException("interfaceSections");
                }

                _Name = name;
                _ClassType = type;
                _InterfaceSections = interfaceSections;
            }
        }


        /// <summary>
        /// Targets to generate, never null after construction; the caller's list is kept by
        /// reference, so later changes to it are seen by GetOutputStatements.
        /// </summary>
        private IList<ClassIdentity> _TargetClasses;

        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.Unknown; }
        }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.ClassInterface; }
        }

        public ClassInterfaceGenerator(string xmldata, EntityModel entityModel,
            IList<ClassIdentity> targetClasses, Configuration config)
            : base(xmldata, entityModel, config)
        {
            if (targetClasses == null)
            {
                throw new ArgumentNullException("targetClasses");
            }

            _TargetClasses = targetClasses;
        }

        /// <summary>
        /// GetOutputStatements is virtual, so a derived generator may return null; Execute turns
        /// that into an empty list so callers can always enumerate the result.
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            List<OutputStatement> statements = GetOutputStatements();
            if (statements == null)
            {
                statements = new List<OutputStatement>(0);
            }

            return statements;
        }

        public virtual List<OutputStatement> GetOutputStatements()
        {
            List<OutputStatement> statements = new List<OutputStatement>();
            RuntimeClass rtClass;
            string fileName;
            StringBuilder content;
            foreach (ClassIdentity id in _TargetClasses)
            {
                rtClass = null;
                // Model-backed kinds are found through EntityModel.FindClass by exact name and
                // kind, and data providers are matched by name in EntityModel.DataProviders. Any
                // other ClassTypes value leaves rtClass null, so the entry produces no file.
                switch (id.ClassType)
                {
                    case ClassTypes.Unknown:
                    case ClassTypes.Data:
                    case ClassTypes.Model:
                    case ClassTypes.PrimaryData:
                    case ClassTypes.PrimaryModel:
                        rtClass = EntityModel.FindClass(id.Name, id.ClassType);
                        break;

                    case ClassTypes.DataProvider:
                        // The break below leaves this loop at the first provider whose name
                        // matches, so with duplicate names the earliest provider wins.
                        foreach (DataProviderBase rtc in EntityModel.DataProviders)
                        {
                            if (rtc.Name == id.Name)
                            {
                                rtClass = rtc;
                                break;
                            }
                        }

                        break;
                }

                if (rtClass != null)
                {
                    // If GetInterfaceName returns IOrder, the file is IOrder.cs; the same value is
                    // passed for both name arguments of the statement.
                    fileName = string.Concat(rtClass.GetInterfaceName(), ".cs");
                    content = BaseClassCreator.GetInterface(rtClass, id.InterfaceSections);
                    // Content is normalized before it becomes a string, and every file is placed
                    // under the configured virtual location.
                    statements.Add(new OutputStatement(BaseClassCreator.NormalizeContent(content).ToString(),
                        fileName, fileName, this.Config.VirtualLocation, "Generated"));
                }
            }

            return statements;
        }
    }
}
