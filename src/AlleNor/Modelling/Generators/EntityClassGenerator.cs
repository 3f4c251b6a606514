/*
 * Abstract base for generators that build code from an EntityModel; it collects per-entity
 * settings through the configuration attributes of RuntimeStatements. The constructor reads the
 * string-array settings and turns the class, member and method attribute strings into typed
 * attribute lists, each built once. It also sets the structure type. GetBaseClassesAndInterfaces
 * later merges the stored base classes and interfaces into one list for derived generators.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor;
using AlleNor.DBMS;
using AlleNor.Modelling;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Diagnostics;
using AlleNor.Data;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    #region EntityClassGenerator
    /// <summary>
    /// Derived generators will generate native code based upon 
    /// an EntityModel that is provided.
    /// </summary>
    public abstract class EntityClassGenerator : RuntimeStatements
    {
        private StructureTypes _StructureType;
        private string[] _EntityBaseClasses;
        private string[] _EntityInterfaces;
        private string[] _EntityClassCustomAttributes;
        private string[] _EntityMethodCustomAttributes;
        private string[] _EntityMemberCustomAttributes;
        /// <summary>
        /// The three converted lists stay null when their source array was absent, so derived
        /// generators must null-check them before iterating.
        /// </summary>
        private List<CodeAttribute> _ClassAttributeList;
        private List<ClassMemberCodeAttributes> _ClassMemberCodeAttributesList;
        private List<CodeAttribute> _ClassMethodCodeAttributesList;
        private StructuredInterceptBuilder _StructuredInterceptBuilder;

        /// <summary>
        /// Comes from StructuredInterceptsManager at construction and is never reassigned here, so
        /// all uses by one generator share the same builder instance.
        /// </summary>
        protected internal StructuredInterceptBuilder StructuredInterceptBuilder
        {
            get { return _StructuredInterceptBuilder; }
        }


        protected StructureTypes StructureType { get { return _StructureType; } set { _StructureType = value; } }
        protected List<ClassMemberCodeAttributes> ClassMemberCodeAttributesList { get { return _ClassMemberCodeAttributesList; } set { _ClassMemberCodeAttributesList = value; } }
        protected List<CodeAttribute> ClassAttributeList { get { return _ClassAttributeList; } set { _ClassAttributeList = value; } }
        protected List<CodeAttribute> ClassMethodCodeAttributesList { get { return _ClassMethodCodeAttributesList; } set { _ClassMethodCodeAttributesList = value; } }
        /// <summary>
        /// These setters only replace the stored array. The converted attribute lists are built
        /// solely in the constructor, so assigning a new array later does not rebuild them.
        /// </summary>
        protected string[] EntityBaseClasses { get { return _EntityBaseClasses; } set { _EntityBaseClasses = value; } }
        protected string[] EntityInterfaces { get { return _EntityInterfaces; } set { _EntityInterfaces = value; } }
        protected string[] EntityClassCustomAttributes { get { return _EntityClassCustomAttributes; } set { _EntityClassCustomAttributes = value; } }
        protected string[] EntityMemberCustomAttributes { get { return _EntityMemberCustomAttributes; } set { _EntityMemberCustomAttributes = value; } }
        /// <summary>
        /// Unlike the other settings, this one is protected internal, so other code in the same
        /// assembly can read or replace it.
        /// </summary>
        protected internal string[] EntityMethodCustomAttributes { get { return _EntityMethodCustomAttributes; } set { _EntityMethodCustomAttributes = value; } }

        #region Constructors
        /// <summary>
        /// Reads the configured base classes, interfaces and custom attribute lists; any that are
        /// not configured stay null, and the structure type defaults to a partial class.
        /// </summary>
        public EntityClassGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config)
        {
            // All string arrays are read before any conversion below, because each conversion
            // depends on the array it converts.
            this.GetAttribute<string[]>("BC_0_GEN_32", out _EntityBaseClasses);
            this.GetAttribute<string[]>("IC_0_GEN_32", out _EntityInterfaces);
            this.GetAttribute<string[]>("CA_0_GEN_32", out _EntityClassCustomAttributes);
            this.GetAttribute<string[]>("CM_0_GEN_32", out _EntityMethodCustomAttributes);
            this.GetAttribute<string[]>("CM_1_GEN_32", out _EntityMemberCustomAttributes);
            // Passing StructureTypes.PartialClass as the default means _StructureType always holds
            // a value, even when the setting is absent.
            this.GetEnumAttribute<StructureTypes>("ES_0_GEN_32", out _StructureType, StructureTypes.PartialClass);

            if (_EntityClassCustomAttributes != null)
            {
                _ClassAttributeList = CodeAttribute.Convert(_EntityClassCustomAttributes);
            }

            if (_EntityMemberCustomAttributes != null)
            {
                _ClassMemberCodeAttributesList = ClassMemberCodeAttributes.Convert(_EntityMemberCustomAttributes);
            }

            if (_EntityMethodCustomAttributes != null)
            {
                _ClassMethodCodeAttributesList = CodeAttribute.Convert(_EntityMethodCustomAttributes);
            }

            // The intercept builder exists only when structured intercepts are enabled, so
            // StructuredInterceptBuilder is null otherwise.
            if (base.UseStructuredIntercepts)
            {
                _StructuredInterceptBuilder = StructuredInterceptsManager.GetStructuredInterceptBuilder();
            }


        }
        #endregion


        #region Methods

        /// <summary>
        /// Gets a listing of the inherited class types and the implemented interfaces.
        /// </summary>
        /// <returns></returns>
        public List<string> GetBaseClassesAndInterfaces(string baseClassName)
        {
            // The capacity of 5 is only an initial size; the list grows if more names are added.
            List<string> classesAndInterfaces = new List<string>(5);
            // A non-empty baseClassName replaces the configured base classes instead of joining
            // them. With configured base classes {"A"} and interfaces {"I1","I2"}, passing "Root"
            // gives ["Root","I1","I2"], while passing null or "" gives ["A","I1","I2"].
            if (string.IsNullOrEmpty(baseClassName))
            {
                if (_EntityBaseClasses != null)
                {
                    classesAndInterfaces.AddRange(_EntityBaseClasses);
                }
            }
            else
            {
                classesAndInterfaces.Add(baseClassName);
            }

            // Interfaces are appended in both branches and always after the base class entries, so
            // base classes lead the list.
            if (_EntityInterfaces != null)
            {
                classesAndInterfaces.AddRange(_EntityInterfaces);
            }
            // The result is never null. It is empty when baseClassName is null or empty and
            // neither array is configured.
            return classesAndInterfaces;
        }

        #endregion

    }
    #endregion
}
