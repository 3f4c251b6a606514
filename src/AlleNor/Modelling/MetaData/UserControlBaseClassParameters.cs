/*
 * Bundles the inputs handed to a user-control base-class generator: display type, entity and root
 * names, namespace, an instance number, controls to declare, an inheritance construct, a code
 * location and a builder for code. It has no logic of its own. Callers either construct it empty
 * and set the properties, or use the internal constructor, which assigns all nine fields directly
 * from its arguments.
 */
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace AlleNor.Modelling.MetaData
{
    using AlleNor.Modelling.Generators;

    /// <summary>
    /// the class is added as a parameter to the UserControlBaseClassGenerator
    /// </summary>
    public class UserControlBaseClassParameters
    {
        private InformationDisplayTypes _DisplayType;
        private string _ShortEntityName;
        private string _RootName;
        private string _NamespaceName;
        /// <summary>
        /// Stored by reference, so text appended through CodeToWrite goes into the caller's own
        /// builder.
        /// </summary>
        private StringBuilder _CodeToWrite;
        private int _InstanceNumber;
        private List<ControlDeclarationInfo> _ControlsToDeclare;
        private string _InheritanceConstruct;
        private string _CodeLocation;

        /// <summary>
        /// Unlike the other properties, this can only be read and set from inside the assembly.
        /// </summary>
        internal List<ControlDeclarationInfo> ControlsToDeclare
        {
            get { return _ControlsToDeclare; }
            set { _ControlsToDeclare = value; }
        }

        public string InheritanceConstruct
        {
            get { return _InheritanceConstruct; }
            set { _InheritanceConstruct = value; }
        }

        public string CodeLocation
        {
            get { return _CodeLocation; }
            set { _CodeLocation = value; }
        }

        public InformationDisplayTypes DisplayType
        {
            get { return _DisplayType; }
            set { _DisplayType = value; }
        }

        public string ShortEntityName
        {
            get { return _ShortEntityName; }
            set { _ShortEntityName = value; }
        }

        public string RootName
        {
            get { return _RootName; }
            set { _RootName = value; }
        }

        public string NamespaceName
        {
            get { return _NamespaceName; }
            set { _NamespaceName = value; }
        }

        public StringBuilder CodeToWrite
        {
            get { return _CodeToWrite; }
            set { _CodeToWrite = value; }
        }

        public int InstanceNumber
        {
            get { return _InstanceNumber; }
            set { _InstanceNumber = value; }
        }

        /// <summary>
        /// Leaves every reference null and InstanceNumber zero until the properties are set.
        /// </summary>
        public UserControlBaseClassParameters() { }

        /// <summary>
        /// Parameters map one-to-one, in order, to the fields. The list and the builder are kept as
        /// the same instances the caller passed in.
        /// </summary>
        internal UserControlBaseClassParameters(InformationDisplayTypes displayType, string shortEntityName, string rootName, string namespaceName, StringBuilder codeToWrite, int instanceNumber, List<ControlDeclarationInfo> controlsToDeclare, string inheritanceConstruct, string codeLocation)
        {
            _DisplayType = displayType;
            _ShortEntityName = shortEntityName;
            _RootName = rootName;
            _NamespaceName = namespaceName;
            _CodeToWrite = codeToWrite;
            _InstanceNumber = instanceNumber;
            _ControlsToDeclare = controlsToDeclare;
            _InheritanceConstruct = inheritanceConstruct;
            _CodeLocation = codeLocation;
        }
    }
}
