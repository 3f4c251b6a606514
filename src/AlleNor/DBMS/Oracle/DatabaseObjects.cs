/*
 * Loads an Oracle schema's tables, views and stored procedures from a DatabaseObjectsProvider into
 * dictionaries keyed by ObjectName. Each dictionary is filled lazily, on the first read of its
 * property, and then reused. Keys keep only the schema, schema object and object type.
 * IsEqualColumns compares two column sets by name, ignoring order and case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlleNor.DBMS.Oracle
{
    public class DatabaseObjects
    {
        #region Members

        /// <summary>
        /// Null until Tables is first read, then built once, so database changes made later are not
        /// seen through this instance.
        /// </summary>
        private Dictionary<ObjectName, OracleTable> _Tables;

        private Dictionary<ObjectName, OracleView> _Views;

        private Dictionary<ObjectName, OracleStoredProcedure> _StoredProcedures;

        private DatabaseObjectsProvider _DBProvider;

        private SelectionGroup _InclusionGroup;

        private SelectionGroup _ExclusionGroup;

        #endregion

        #region Properties

        public SelectionGroup ExclusionGroup
        {
            get { return _ExclusionGroup; }
            set { _ExclusionGroup = value; }
        }

        public SelectionGroup InclusionGroup
        {
            get { return _InclusionGroup; }
            set { _InclusionGroup = value; }
        }
        public DatabaseObjectsProvider DBProvider
        {
            get { return _DBProvider; }
        }

        /// <summary>
        /// Gets the SPs for this schema.
        /// </summary>
        /// <value>The SPs.</value>
        public Dictionary<ObjectName, OracleStoredProcedure> StoredProcedures
        {
            get
            {
                // The first read pays for the provider call; later reads return the same
                // dictionary.
                if (_StoredProcedures == null)
                {
                    PopulateSPs();

                }

                return _StoredProcedures;
            }
        }

        /// <summary>
        /// Gets the Views for this schema.
        /// </summary>
        /// <value>The Views.</value>
        public Dictionary<ObjectName, OracleView> Views
        {
            get
            {
                if (_Views == null)
                {
                    PopulateViews();

                }

                return _Views;
            }
        }



        /// <summary>
        /// Gets the Tables for this schema.
        /// </summary>
        /// <value>The Tables.</value>
        public Dictionary<ObjectName, OracleTable> Tables
        {
            get
            {
                if (_Tables == null)
                {
                    PopulateTables();

                }

                return _Tables;
            }
        }

        #endregion

        public DatabaseObjects(DatabaseObjectsProvider dop)
        {
            InputValidator.ArgumentNullCheck(dop, "dop");
            _DBProvider = dop;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if two tables produce the same key, leaving
        /// _Tables partly filled.
        /// </summary>
        private void PopulateTables()
        {
            List<OracleTable> tables = _DBProvider.GetUserTables();
            _Tables = new Dictionary<ObjectName, OracleTable>();
            foreach (OracleTable table in tables)
            {
                _Tables.Add(GetObjectName(table), table);
            }
        }

        private void PopulateViews()
        {
            List<OracleView> views = _DBProvider.GetUserViews();
            _Views = new Dictionary<ObjectName, OracleView>();
            foreach (OracleView view in views)
            {
                _Views.Add(GetObjectName(view), view);
            }
        }

        private void PopulateSPs()
        {
            List<OracleStoredProcedure> sps = _DBProvider.GetUserStoredProcedures();
            _StoredProcedures = new Dictionary<ObjectName, OracleStoredProcedure>();
            foreach (OracleStoredProcedure sp in sps)
            {
                // Uses the fixed type "PROCEDURE" instead of calling GetObjectName, so every
                // procedure key gets the same type.
                _StoredProcedures.Add(new ObjectName(null, null, sp.Schema, sp.SchemaObject, null, "PROCEDURE"), sp);
            }
        }

        /// <summary>
        /// Passes null for the other three name parts, so the key depends only on schema, schema
        /// object and the type's string form.
        /// </summary>
        public static ObjectName GetObjectName(ObjectName obj)
        {
            return new ObjectName(null, null, obj.Schema, obj.SchemaObject, null, obj.ObjectType.ToString());
        }

        /// <summary>
        /// Example: a = {ID, Name} and b = {name, id} each sort to (id, name), and the pairs match
        /// ignoring case, so the result is true. Two empty sets give true.
        /// </summary>
        public bool IsEqualColumns<T>(IEnumerable<T> aList, IEnumerable<T> bList) where T : OracleColumn
        {
            List<T> a = new List<T>(aList);
            List<T> b = new List<T>(bList);

            // A count mismatch returns false before any sorting is done.
            if (a.Count != b.Count)
            {
                return false;
            }

            // Sorting copies leaves the caller's sequences untouched and lines up equal names by
            // position.
            a.Sort(delegate(T x, T y)
            {
                return x.ColumnName.CompareTo(y.ColumnName);
            });


            b.Sort(delegate(T x, T y)
            {
                return x.ColumnName.CompareTo(y.ColumnName);
            });

            for (int i = 0; i < a.Count; i++)
            {
                T ao = a[i];
                string left = ao.ColumnName;
                T bo = b[i];
                // Pairs are compared ordinally and ignoring case, while the sort itself uses
                // culture-sensitive CompareTo.
                if (!left.Equals(bo.ColumnName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
