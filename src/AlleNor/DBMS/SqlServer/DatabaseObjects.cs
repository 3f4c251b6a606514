/*
 * Caches a database's user tables, views and stored procedures as SMO objects in dictionaries
 * keyed by ObjectName. Each dictionary is filled from the DatabaseObjectsProvider the first time
 * its property is read and is returned as is on later reads, so these properties don't reload
 * objects created or dropped afterwards. GetObjectName builds the keys, and IsEqual compares two
 * collections of SMO objects by name only.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Smo;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.Collections;

namespace AlleNor.DBMS.SqlServer
{
    public class DatabaseObjects
    {               
        private Dictionary<ObjectName, Table> _Tables;
        private Dictionary<ObjectName, Microsoft.SqlServer.Management.Smo.View> _Views;
        private Dictionary<ObjectName, StoredProcedure> _StoredProcedures;

        private DatabaseObjectsProvider _DBProvider;

        private SelectionGroup _InclusionGroup;
        private SelectionGroup _ExclusionGroup;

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
            get
            {
                return _DBProvider;
            }
        }

        
        public Dictionary<ObjectName, Microsoft.SqlServer.Management.Smo.StoredProcedure> StoredProcedures
        {
            get
            {
                // The first read calls PopulateSPs; every later read returns the same dictionary.
                if(_StoredProcedures == null)
                {
                    this.PopulateSPs();

                }

                return _StoredProcedures;
            }
        }

        public Dictionary<ObjectName, Microsoft.SqlServer.Management.Smo.View> Views
        {
            get
            {
                if(_Views == null)
                {
                    this.PopulateViews();

                }

                return _Views;
            }
        }

        public Dictionary<ObjectName, Table> Tables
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

        public DatabaseObjects(DatabaseObjectsProvider dop)
        {
            InputValidator.ArgumentNullCheck(dop, "dop");
            _DBProvider = dop;
         
        }

        /// <summary>
        /// Builds its own provider from the connection string, then takes the same path as the
        /// provider constructor, including its null check.
        /// </summary>
        public DatabaseObjects(string connectionString)
            :
            this(new DatabaseObjectsProvider(connectionString, null))
        {
         
        }

        private void PopulateTables()
        {
            List<Table> tables = _DBProvider.GetUserTables();
            _Tables = new Dictionary<ObjectName, Table>();

            foreach (Table t in tables)
            {
                // Dictionary.Add throws ArgumentException when two tables produce keys that
                // compare equal.
                _Tables.Add(GetObjectName(t), t);
            }

        }

        private void PopulateViews()
        {
            List<Microsoft.SqlServer.Management.Smo.View> views = _DBProvider.GetUserViews();
            _Views = new Dictionary<ObjectName, Microsoft.SqlServer.Management.Smo.View>();

            foreach (Microsoft.SqlServer.Management.Smo.View t in views)
            {
                _Views.Add(GetObjectName(t), t);
            }

        }

        private void PopulateSPs()
        {
            List<StoredProcedure> tables = _DBProvider.GetUserStoredProcedures();
            _StoredProcedures = new Dictionary<ObjectName, StoredProcedure>();

            foreach (StoredProcedure t in tables)
            {
                // Procedure keys take the schema from the SMO Schema property, while GetObjectName
                // reads the Urn's Schema attribute.
                _StoredProcedures.Add(new ObjectName(null, null, t.Schema, t.Name, null, t.Urn.Type), t);
            }

        }

     
        /// <summary>
        /// The key holds the schema, the name and the Urn type, with the other ObjectName parts
        /// left null.
        /// </summary>
        public static ObjectName GetObjectName(ScriptNameObjectBase smoObject)
        {
            return new ObjectName(null, null, smoObject.Urn.GetAttribute("Schema"), smoObject.Name, null, smoObject.Urn.Type);
        }

        /// <summary>
        /// Compares names only. Collections of different sizes are unequal; otherwise copies of
        /// both are sorted by Name and compared pair by pair ignoring case, so [Orders, Customers]
        /// and [customers, orders] are equal. The input collections themselves are not reordered.
        /// </summary>
        public bool IsEqual<T>(IEnumerable<T> aList, IEnumerable<T> bList) where T : ScriptNameObjectBase
        {
            List<T> l1 = new List<T>(aList);
            List<T> l2 = new List<T>(bList);

            if (l1.Count != l2.Count)
            {
                return false;
            }

            l1.Sort(delegate(T x, T y)
            {
                return x.Name.CompareTo(y.Name);
            });

            l2.Sort(delegate(T x, T y)
            {
                return x.Name.CompareTo(y.Name);
            });

            for (int i = 0; i < l1.Count; i++)
            {
                T o = l1[i];
                if (o.Name.Equals(l2[i].Name, StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }
            }

            return true;

        }
     
    }
}
