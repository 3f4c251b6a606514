using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.DBMS.MetaData
{
    /// <summary>
    /// Represents a Stored Procedure and its attributes in the database.
    /// </summary>
    [Serializable]
    public class StoredProcedureInfo : SchemaObjectInfo
    {
        private CommandExecutionTypes _ExecutionType;
        private DBStatementClassifications _StatementClassification;
        private bool _UsesSystemReturnType;
        private string _SystemReturnTypeFullName;
        private bool _IsPagedQuery;
        private ObjectName _Container;
        private string _FunctionName;
        /// <summary>
        /// Defaults to one result set; XML deserialization keeps this value when the RSC attribute
        /// is absent.
        /// </summary>
        int _ResultSetCount = 1;
        /// <summary>
        /// Null until assigned; no constructor creates this list, so callers must check it before
        /// enumerating.
        /// </summary>
        List<ObjectName> _ResultSetTypes;
        /// <summary>
        /// Null until assigned; the order of items is the parameter order of the procedure, which
        /// generated calls rely on.
        /// </summary>
        List<DBParameter> _Parameters;
        /// <summary>
        /// Holds a live object at run time only; XmlIgnore keeps it out of the XML form, so it is
        /// null after loading from XML.
        /// </summary>
        object _ActualStoredProcedure;

        public StoredProcedureInfo()
        {
        }

        /// <summary>
        /// Copies only the four base members; Parameters, ResultSetTypes, Container and the other
        /// procedure fields stay at their defaults, so ResultSetCount starts at 1 and the lists
        /// start null.
        /// </summary>
        public StoredProcedureInfo(SchemaObjectInfo spInfo)
        {
            // The dependency lists are shared by reference with spInfo, not copied, so changes
            // through either object show in both.
            this.DependentObjects = spInfo.DependentObjects;
            this.IsReadOnly = spInfo.IsReadOnly;
            this.Name = spInfo.Name;
            this.RequiredObjects = spInfo.RequiredObjects;
        }

        /// <summary>
        /// run-time only property, do not serialize
        /// </summary>
        [XmlIgnore]
        public object ActualStoredProcedure
        {
            get { return _ActualStoredProcedure; }
            set { _ActualStoredProcedure = value; }
        }

        /// <summary>
        /// Gets or sets the parameter names.
        /// </summary>
        /// <value>The parameters.</value>
        /// <remarks>
        /// maps to sp_parameters using sys.system_columns
        /// this list represents the parameters in the order in which they have been defined in the database schema
        /// </remarks>
        [XmlArray("Params")]
        [XmlArrayItem("Param")]
        public List<DBParameter> Parameters
        {
            get { return _Parameters; }
            set { _Parameters = value; }
        }

        /// <summary>
        /// Gets or sets the result sets this stored procedure returns.
        /// </summary>
        /// <value>The result set types.</value>
        /// <remarks>
        ///<![CDATA[
        ///"ObjectName" represents a database source object (table/view) from which the stored procedure sources its data
        /// ]]>
        /// </remarks>
        [XmlArrayItem("ObjName")]
        [XmlArray("RsObj")]
        public List<ObjectName> ResultSetTypes
        {
            get { return _ResultSetTypes; }
            set { _ResultSetTypes = value; }
        }

        /// <summary>
        /// Gets or sets the number of result sets this object returns.
        /// </summary>
        [XmlAttribute("RSC")]
        public int ResultSetCount
        {
            get { return _ResultSetCount; }
            set { _ResultSetCount = value; }
        }

        /// <summary>
        /// Gets or sets the name of the function represented by the stored procedure.
        /// </summary>
        /// <value>The name of the function.</value>
        /// <remarks>
        /// <![CDATA[
        ///  This is only useful in the case where stored procedures are created using context-specific and pointing patterns.
        ///  When a domain class object created, update, deleted, or selected by Primary Key capabilities are modelled 
        ///  in the system, and stored procedures are used for database access.
        ///  the stored procedures would have names like FooterUpdate, FooterSelect, etc. In this case,
        ///  the FunctionName property would contain the words "Select" or "Update".  This is useful
        ///  for The Components.
        /// ]]>
        /// </remarks>
        [XmlAttribute("FN")]
        public string FunctionName
        {
            get { return _FunctionName; }
            set { _FunctionName = value; }
        }

        /// <summary>
        /// Gets or sets the Database Object that owns this stored procedure
        /// </summary>
        /// <value>The database object.</value>
        public ObjectName Container
        {
            get { return _Container; }
            set { _Container = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is paged query.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is paged query; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// if this property is true, the stored procedure meets the criteria for a paged SP
        /// and can be called accordingly using an initializer class.
        /// </remarks>
        [XmlAttribute("IsPg")]
        public bool IsPagedQuery
        {
            get { return _IsPagedQuery; }
            set { _IsPagedQuery = value; }
        }

        /// <summary>
        /// Serialized as the SysT attribute and read alongside UsesSystemReturnType; neither value
        /// is checked against the other here.
        /// </summary>
        [XmlAttribute("SysT")]
        public string SystemReturnTypeFullName
        {
            get { return _SystemReturnTypeFullName; }
            set { _SystemReturnTypeFullName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance uses system return type.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance uses system return type; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("USysT")]
        public bool UsesSystemReturnType
        {
            get { return (_UsesSystemReturnType); }
            set { _UsesSystemReturnType = value; }
        }

        /// <summary>
        /// Gets or sets the statement classification.
        /// </summary>
        /// <value>The statement classification.</value>
        [XmlAttribute("SClfy")]
        public DBStatementClassifications StatementClassification
        {
            get { return _StatementClassification; }
            set { _StatementClassification = value; }
        }

        /// <summary>
        /// Gets or sets the type of the execution.
        /// </summary>
        /// <value>The type of the execution.</value>
        [XmlAttribute("ExeT")]
        public CommandExecutionTypes ExecutionType
        {
            get { return _ExecutionType; }
            set { _ExecutionType = value; }
        }
    }
}
