/*
 * Ties four string tables into parallel mapping nodes: the SqlClient type names, SqlDbType
 * parameter names, SQL Server type names and system value type names. GetReference finds a type's
 * reference in the table of its own kind. GetMappedInstances reads the entry for that reference
 * from all four tables at once, so a type found in one representation can be translated into the
 * others.
 */
using AlleNor.DBMS.SqlServer;

namespace AlleNor.Modelling.TypeMapping
{
    /// <summary>
    /// Provides a way to facilitate the mapping of one type to another so long as the underlying representations are
    /// value equivalent and enumerable.
    /// </summary>
    public class TypesMapper
    {
        private IMappingNodes<string> _SQLClientMappingNodes;
        private IMappingNodes<string> _SqlDbTypeParameterMappingNodes;
        private IMappingNodes<string> _SQLServerMappingNodes;
        /// <summary>
        /// Read only by GetMappedInstances and the SystemValueTypes overload of GetReference;
        /// unlike the other three tables it has no public property.
        /// </summary>
        private IMappingNodes<string> _SystemValueTypes;

        public IMappingNodes<string> SQLClientMappingNodes
        {
            get
            {
                return _SQLClientMappingNodes;
            }

            set
            {
                this._SQLClientMappingNodes = value;
            }
        }

        public IMappingNodes<string> SQLServerMappingNodes
        {
            get
            {
                return _SQLServerMappingNodes;
            }

            set
            {
                this._SQLServerMappingNodes = value;
            }
        }
        public IMappingNodes<string> SqlDbTypeParameterMappingNodes
        {
            get
            {
                return this._SqlDbTypeParameterMappingNodes;
            }
            set
            {
                this._SqlDbTypeParameterMappingNodes = value;
            }
        }
        /// <summary>
        /// All four tables are built from the static Values arrays, so each instance starts with
        /// the same mappings; the public setters can replace three of them afterwards.
        /// </summary>
        public TypesMapper()
        {
            this._SQLClientMappingNodes = new StringMappingNodes(SQLClientTypes.Values);
            this._SqlDbTypeParameterMappingNodes = new StringMappingNodes(SQLTypeEnum.Values);
            this._SQLServerMappingNodes = new StringMappingNodes(SQLServerDBTypes.Values);
            _SystemValueTypes = new StringMappingNodes(SystemValueTypes.Values);
        }
        /// <summary>
        /// reference is expected to come from one of the GetReference overloads; the same number is
        /// looked up in each of the four tables.
        /// </summary>
        public MappedTypes GetMappedInstances(int reference)
        {
            return new MappedTypes(
                this._SqlDbTypeParameterMappingNodes.GetNode(reference),
                this._SQLClientMappingNodes.GetNode(reference),
                this._SQLServerMappingNodes.GetNode(reference),
                this._SystemValueTypes.GetNode(reference));

        }
        /// <summary>
        /// Each overload looks up node.Value only in the table matching the node's type.
        /// </summary>
        public int GetReference(SQLServerDBTypes node)
        {
            return this._SQLServerMappingNodes.GetReference(node.Value);

        }

        public int GetReference(SQLTypeEnum node)
        {
            return this._SqlDbTypeParameterMappingNodes.GetReference(node.Value);

        }
        public int GetReference(SQLClientTypes node)
        {
            return this._SQLClientMappingNodes.GetReference(node.Value);
        }
        public int GetReference(SystemValueTypes node)
        {
            return this._SystemValueTypes.GetReference(node.Value);
        }
    }



}
