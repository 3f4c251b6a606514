/*
 * Builds a bracketed SQL Server object path of the form
 * [server].[database].[schema].[object].[child] from up to five optional parts. The constructor
 * only stores the parts. ToString works out which parts are present and writes each one in
 * brackets with a trailing dot. Where the database or schema is missing but a part on both sides
 * of the gap is present, it writes a bare dot so the later parts keep their positions. The result
 * is cached on the first call, which holds because the parts cannot change after construction.
 */
using System;
using System.Text;

namespace AlleNor.Modelling
{
    /// <summary>
    /// A SQL Server database object name of the kind that would have four partitions
    /// of up to four levels deep.
    /// </summary>
    public class DatabaseObjectName : Attribute
    {

        /// <summary>
        /// The five name parts, kept as passed; a null or empty value means the part is absent.
        /// </summary>
        private string _Server;
        private string _Database;
        private string _Schema;
        private string _SchemaObject;
        private string _SchemaObjectChild;

        /// <summary>
        /// Presence flags, filled in by ToString from the parts above and read only there.
        /// </summary>
        private bool _HasServer;
        private bool _HasDatabase;
        private bool _HasSchema;
        private bool _HasSchemaObject;
        private bool _HasSchemaObjectChild;

        /// <summary>
        /// Cached result of ToString; null until the first call.
        /// </summary>
        private string _Output;

        public string SchemaObjectChild
        {
            get { return _SchemaObjectChild; }
        }

        public string SchemaObject
        {
            get { return _SchemaObject; }
        }

        public string Schema
        {
            get { return _Schema; }
        }

        public string Database
        {
            get { return _Database; }
        }

        public string Server
        {
            get { return _Server; }
        }

        public DatabaseObjectName(
            string server,
            string database,
            string schema,
            string schemaObject,
            string schemaObjectChild)
        {
            this._Server = server;
            this._Database = database;
            this._Schema = schema;
            this._SchemaObject = schemaObject;
            this._SchemaObjectChild = schemaObjectChild;
        }

        /// <summary>
        /// Gets the string representation of the database object path. 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The path is built only once; later calls return the cached string.
            if (_Output == null)
            {

                StringBuilder output = new StringBuilder(50);

                this._HasServer = !String.IsNullOrEmpty(this._Server);
                this._HasDatabase = !String.IsNullOrEmpty(this._Database);
                this._HasSchema = !String.IsNullOrEmpty(this._Schema);
                this._HasSchemaObject = !String.IsNullOrEmpty(this._SchemaObject);
                this._HasSchemaObjectChild = !String.IsNullOrEmpty(this._SchemaObjectChild);

                if (this._HasServer)
                {
                    output.Append('[').Append(this._Server).Append("].");
                }
                if (this._HasDatabase)
                {
                    output.Append('[').Append(this._Database).Append("].");
                }
                else if (this._HasServer && (this._HasSchema || this._HasSchemaObject || this._HasSchemaObjectChild))
                {
                    // A missing database between a server and any later part still needs its own
                    // dot, e.g. server S with only object T gives "[S].." before the schema step.
                    output.Append('.');
                }

                if (this._HasSchema)
                {
                    output.Append('[').Append(this._Schema).Append("].");
                }
                else if (this._HasDatabase || (this._HasServer && (this._HasSchemaObject || this._HasSchemaObjectChild)))
                {
                    // Same for a missing schema after a database, or after a server when an object
                    // or child follows: database D with object T ends as "[D]..[T]", and server S
                    // with object T ends as "[S]...[T]".
                    output.Append('.');
                }

                if (this._HasSchemaObject)
                {
                    output.Append('[').Append(this._SchemaObject).Append("].");
                }

                if (this._HasSchemaObjectChild)
                {
                    output.Append('[').Append(this._SchemaObjectChild).Append(']');
                }



                // Every bracketed part except the child ends with a dot, so a name that stops
                // before the child, such as "[dbo].[Orders].", loses that dot here. When all parts
                // are empty the result is an empty string.
                if (output.Length > 0 && output[output.Length - 1] == '.')
                {
                    _Output = output.ToString(0, output.Length - 1);

                }
                else
                {
                    _Output = output.ToString();
                }
            }

            return this._Output;
        }

    }
}
