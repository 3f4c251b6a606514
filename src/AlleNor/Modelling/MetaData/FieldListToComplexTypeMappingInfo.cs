using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Specifies a mapping from a list of fields (ClassFields) to a complex type.
    /// the ComplexType/TypeName + Namespace
    /// property must have a value of one of the inner types (TypeName) here.
    /// In addition if the derived class can instantiate the complex type
    /// then place that code in ComplexObjectRecreationStatement.
    /// </summary>
    public class FieldListToComplexTypeMappingInfo
    {
        private string _TypeName;
        private string _NamespaceName;
        private List<ClassField> _FieldsToConsolidate;
        private string _ComplexObjectRecreationStatement;

        public string ComplexObjectRecreationStatement
        {
            get { return _ComplexObjectRecreationStatement; }
            set { _ComplexObjectRecreationStatement = value; }
        }

        public List<ClassField> FieldsToConsolidate
        {
            get { return _FieldsToConsolidate; }
            set { _FieldsToConsolidate = value; }
        }

        public string NamespaceName
        {
            get { return _NamespaceName; }
            set { _NamespaceName = value; }
        }

        public string TypeName
        {
            get { return _TypeName; }
            set { _TypeName = value; }
        }

        /// <summary>
        /// Starts with an empty list so CreateExpandedParamList can insert it without a null check.
        /// </summary>
        public FieldListToComplexTypeMappingInfo()
        {
            _FieldsToConsolidate = new List<ClassField>(5);
        }

        /// <summary>
        /// Returns a new list in which the first field whose TypeName equals this TypeName is
        /// replaced, at the same position, by FieldsToConsolidate; the input list is not changed.
        /// </summary>
        public List<ClassField> CreateExpandedParamList(List<ClassField> paramList)
        {            
            List<ClassField> newList = new List<ClassField>(paramList);
            int index = newList.FindIndex(delegate(ClassField p) { return p.TypeName == TypeName; });
            // With no matching field the copy is returned unchanged, and only the first match is
            // expanded, so a second field of the same type stays as it is.
            if (index != -1)
            {
                newList.RemoveAt(index);
                newList.InsertRange(index, _FieldsToConsolidate);
            }
            return newList;
        }
    }
}
