/*
 * Groups a class's method signatures by the entity they belong to and by the kind of data
 * operation they perform, and builds C# statement text that refers to a data provider for that
 * class. The constructor copies the definition from a RuntimeClass and calls Initialize.
 * Initialize sorts the signatures by source entity, creates one EntityMethods per entity with an
 * empty MethodGroup for each operation kind, and files each signature under its group.
 * ResolvedQuery signatures are held back and filed afterwards under the entity named as their
 * input query entity. GetMethods reads these groups and runs Initialize first while IsInitialized
 * is false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.DBMS.MetaData;
using System.Xml.Serialization;
using AlleNor.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Metadata for a generated data provider; the XmlInclude attributes let the XML serializer
    /// recognise RefTypeInfo, ClassRelationship and OneToManyFieldPair when it meets them in place
    /// of a declared type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(RefTypeInfo))]
    [XmlInclude(typeof(ClassRelationship))]
    [XmlInclude(typeof(OneToManyFieldPair))]
    public class DataProviderBase : RuntimeClass
    {
        /// <summary>
        /// Holds, for one entity name, the list of operation groups its method signatures are filed
        /// into; GetGroup and AddToMethodGroup look groups up by their operation kind.
        /// </summary>
        public class EntityMethods
        {
            private string _EntityName;
            private List<MethodGroup<DataCentricOperationTypes>> _MethodGroups;

            public List<MethodGroup<DataCentricOperationTypes>> MethodGroups
            {
                get { return _MethodGroups; }
                set { _MethodGroups = value; }
            }

            public string EntityName
            {
                get { return _EntityName; }
                set { _EntityName = value; }
            }

            public EntityMethods(string entityName)
            {
                // An empty name is rejected as well as a null one, so every instance has a name
                // usable as a dictionary key in Initialize.
                if (String.IsNullOrEmpty(entityName))
                    throw new ArgumentException("entityName");
                _EntityName = entityName;
                _MethodGroups = new List<MethodGroup<DataCentricOperationTypes>>();
            }

            public EntityMethods(string entityName, List<MethodGroup<DataCentricOperationTypes>> methodGroups)
                : this(entityName)
            {
                if (methodGroups == null)
                    throw new ArgumentNullException("methodGroups");
                // The supplied list replaces the empty one the chained constructor created and is
                // stored as given.
                _MethodGroups = methodGroups;
            }

            /// <summary>
            /// Linear search that returns the first group whose Group equals the requested kind, or
            /// null when none does; with groups built by InitializeEntityMethods, each kind appears
            /// once.
            /// </summary>
            internal MethodGroup<DataCentricOperationTypes> GetGroup(DataCentricOperationTypes dBStatementType)
            {
                MethodGroup<DataCentricOperationTypes> group = null;
                foreach (MethodGroup<DataCentricOperationTypes> methodGroup in _MethodGroups)
                {
                    if (methodGroup.Group == dBStatementType)
                    {
                        group = methodGroup;
                        break;
                    }
                }
                return group;
            }

            /// <summary>
            /// Concatenates the methods of the requested kind across all given entities, in their
            /// enumeration order; entities lacking that group add nothing, so the result can be
            /// empty but is never null.
            /// </summary>
            internal static List<MethodSignature> GetGroup(DataCentricOperationTypes dBStatementType, IEnumerable<EntityMethods> entityMethods)
            {
                List<MethodSignature> methodGroups = new List<MethodSignature>();
                MethodGroup<DataCentricOperationTypes> localGroup;
                foreach (EntityMethods eMs in entityMethods)
                {
                    localGroup = eMs.GetGroup(dBStatementType);
                    if (localGroup != null)
                        methodGroups.AddRange(localGroup.Methods);
                }
                return methodGroups;
            }

            internal void AddToMethodGroup(MethodSignature mSign)
            {
                // Ordinary additions refuse ResolvedQuery signatures: they are dropped here and
                // only accepted through the overload with allowResolvedQuery set, as Initialize
                // does when filing them under their input query entity.
                AddToMethodGroup(mSign, false);
            }

            internal void AddToMethodGroup(MethodSignature mSign, bool allowResolvedQuery)
            {
                if (!allowResolvedQuery && mSign.QueryType == DataCentricOperationTypes.ResolvedQuery)
                    return;
                if (mSign == null)
                    throw new ArgumentNullException("mSign");

                // A signature whose QueryType has no group in this entity raises
                // InvalidOperationException rather than creating a group, so every kind in use
                // must be among those InitializeEntityMethods creates.
                MethodGroup<DataCentricOperationTypes> mGroup = GetGroup(mSign.QueryType);
                if (mGroup == null)
                    throw new InvalidOperationException("Group not found. The method signature belongs to an unknown group");

                mGroup.Methods.Add(mSign);
            }
        }

        /// <summary>
        /// A list of method signatures that share one value of T, the operation kind.
        /// </summary>
        public class MethodGroup<T>
            where T : IComparable
        {
            private T _Group;
            private List<MethodSignature> _Methods;

            public T Group
            {
                get { return _Group; }
                set { _Group = value; }
            }

            public List<MethodSignature> Methods
            {
                get { return _Methods; }
                set { _Methods = value; }
            }

            /// <summary>
            /// Starts with an empty list; InitializeEntityMethods uses it to pre-create one group
            /// per operation kind.
            /// </summary>
            protected internal MethodGroup(T group)
            {
                _Group = group;
                _Methods = new List<MethodSignature>();
            }

            public MethodGroup(T group, IEnumerable<MethodSignature> methods)
            {
                if (methods == null)
                    throw new ArgumentNullException("methods");
                _Group = group;
                // Copies the sequence into a new list, so later changes to the caller's collection
                // do not affect the group.
                _Methods = new List<MethodSignature>(methods);
            }
        }

        #region Private members

        /// <summary>
        /// Cached text from GetCurrentDataProviderStatement, built on first use.
        /// </summary>
        private string _CurrentProviderStatement;
        /// <summary>
        /// Initialize sets this only when there was at least one signature to group; GetMethods
        /// re-runs Initialize while it is false.
        /// </summary>
        private bool _IsInitialized;
        private List<RefTypeInfo> _ReferenceTypes;
        /// <summary>
        /// Maps a source entity name to its grouped methods and is filled by Initialize; the
        /// XmlIgnore on its property keeps it out of the serialized form.
        /// </summary>
        private Dictionary<string, EntityMethods> _EntityMethodGroups;

        #endregion Private members

        #region Public properties

        public bool IsInitialized
        {
            get { return _IsInitialized; }
            set { _IsInitialized = value; }
        }

        [XmlIgnore]
        public Dictionary<string, EntityMethods> EntityMethodGroups
        {
            get { return _EntityMethodGroups; }
            set { _EntityMethodGroups = value; }
        }

        [XmlArray("ReferenceTypes"),
        XmlArrayItem("ReferenceType", typeof(RefTypeInfo))]
        public List<RefTypeInfo> ReferenceTypes
        {
            get { return _ReferenceTypes; }
            set { _ReferenceTypes = value; }
        }

        #endregion Public properties

        /// <summary>
        /// Constructor used for de-serialization purposes, do not use it in other scenarios
        /// </summary>
        public DataProviderBase()
        {

        }

        /// <summary>
        /// Takes over the members of rtc that this type exposes, then builds the entity groups at
        /// once; the dictionary has to exist before Initialize runs, because Initialize adds to it.
        /// </summary>
        public DataProviderBase(RuntimeClass rtc)
        {
            this.Description = rtc.Description;
            this.Fields = rtc.Fields;
            this.Id = rtc.Id;
            this.MethodSignatures = rtc.MethodSignatures;
            this.Name = rtc.Name;
            this.Namespace = rtc.Namespace;
            this.Value = rtc.Value;
            this.Type = rtc.Type;
            this.NamespaceStatements = rtc.NamespaceStatements;

            this.AccessibilityLevel = rtc.AccessibilityLevel;
            this.AttachCodeAttributesToInterface = rtc.AttachCodeAttributesToInterface;
            this.ChildRelationships = rtc.ChildRelationships;
            this.ClassAttributes = rtc.ClassAttributes;
            this.GroupName = rtc.GroupName;
            this.Intercepts = rtc.Intercepts;
            this.IsRef = rtc.IsRef;
            this.ParentRelationships = rtc.ParentRelationships;
            this.PrimaryKeyUpdateable = rtc.PrimaryKeyUpdateable;
            this.Properties = rtc.Properties;
            this.QueryDescriptors = rtc.QueryDescriptors;
            this.StructureType = rtc.StructureType;
            this.Type = rtc.Type;
            // 50 is only an initial capacity; the dictionary grows past it as needed.
            _EntityMethodGroups = new Dictionary<string, EntityMethods>(50);
            Initialize();
        }

        #region Protected methods

        protected internal void Initialize()
        {
            List<MethodSignature> resolvedQueryCollection = new List<MethodSignature>();
            if (MethodSignatures != null && MethodSignatures.Count > 0)
            {
                // Sorting in place by SourceEntityName, with ordinal comparison, puts all
                // signatures of one entity next to each other, so the loop only compares each name
                // with the previous one; for names Order, Customer, Order the order becomes
                // Customer, Order, Order, giving two EntityMethods and two dictionary entries.
                MethodSignatures.Sort(delegate(MethodSignature x, MethodSignature y)
                    {
                        return String.CompareOrdinal(x.SourceEntityName, y.SourceEntityName);
                    });
                string entityName = null;
                EntityMethods eMethods = null;

                for (int i = 0; i < MethodSignatures.Count; i++)
                {
                    MethodSignature mSign = MethodSignatures[i];
                    entityName = mSign.SourceEntityName;
                    // The first signature has no previous entity to compare with, so it always
                    // starts a new EntityMethods.
                    if (i > 0)
                    {
                        // Ordinal comparison matches the sort above, so a name that differs only
                        // in case starts a separate entity.
                        if (!eMethods.EntityName.Equals(entityName, StringComparison.Ordinal))
                        {
                            eMethods = InitializeEntityMethods(entityName);
                            _EntityMethodGroups.Add(entityName, eMethods);
                        }
                    }
                    else
                    {
                        eMethods = InitializeEntityMethods(entityName);
                        _EntityMethodGroups.Add(entityName, eMethods);
                    }
                    // ResolvedQuery signatures are skipped by this call, since allowResolvedQuery
                    // is false, and are gathered for the second pass instead.
                    eMethods.AddToMethodGroup(mSign);
                    /*Special case:
                     * The 'ResolvedQuery' method signature is added to it's input query entity
                     */
                    if (mSign.QueryType == DataCentricOperationTypes.ResolvedQuery)
                    {
                        resolvedQueryCollection.Add(mSign);
                    }
                }
                _IsInitialized = true;
            }

            TertiaryEntityRelationshipResolutionInfo ri;
            string entityKey;
            EntityMethods entityMethod;

            // Second pass, run after every entity exists: each ResolvedQuery signature goes into
            // the ResolvedQuery group of the entity named by its InputQueryEntity, not its own
            // source entity. Signatures without resolution info, or whose input entity has no
            // signatures of its own, stay out of every group.
            foreach (MethodSignature mSign in resolvedQueryCollection)
            {
                ri = mSign.RelationshipResolutionInfo;
                if (ri != null)
                {
                    entityKey = ri.InputQueryEntity;
                    if (_EntityMethodGroups.ContainsKey(entityKey))
                    {
                        entityMethod = _EntityMethodGroups[entityKey];
                        entityMethod.AddToMethodGroup(mSign, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored group list when both the entity and the kind are known, so changes to
        /// the result change that group; otherwise it returns a fresh empty list, never null.
        /// </summary>
        public List<MethodSignature> GetMethods(string entityName, DataCentricOperationTypes queryType)
        {
            if (!_IsInitialized)
                Initialize();
            List<MethodSignature> methods;
            if (_EntityMethodGroups.ContainsKey(entityName))
            {
                EntityMethods eMs = _EntityMethodGroups[entityName];
                MethodGroup<DataCentricOperationTypes> grp = eMs.GetGroup(queryType);
                if (grp != null)
                    methods = grp.Methods;
                else
                    methods = new List<MethodSignature>(0);
            }
            else
                methods = new List<MethodSignature>(0);
            return methods;
        }

        /// <summary>
        /// Creates one empty MethodGroup for each of 27 operation kinds, so AddToMethodGroup finds
        /// a group for any of them; the collection initializer adds them to the list the
        /// EntityMethods constructor created.
        /// </summary>
        private static EntityMethods InitializeEntityMethods(string entityName)
        {
            return new EntityMethods(entityName)
            {
                MethodGroups = {                                                                
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.Insert),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.PrimaryKeyUpdate),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ForeignKeyUpdate),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.None),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.OptimisticUpdate),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.Delete),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ForeignKeyDelete),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomSearchQuery),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomQuery),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.PrimaryKeys),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.PrimaryKeysBinaryColumn),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ForeignKeys),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomNonQueryWithRowCount),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomNonQueryWithRowsAffected),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ResolvedQuery),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomNonQuery),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ResolvedTertiaryQueryPagedBatched),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.Update),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.PrimaryKeyDelete),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.GetAll),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.EntityCount),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.CustomSearchQueryPaged),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ForeignKeysPaged),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.GetAllPaged),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ResolvedTertiaryQueryPaged),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.GetAllPagedBatched),
				              new MethodGroup<DataCentricOperationTypes>(DataCentricOperationTypes.ForeignKeysPagedBatched)}
            };
        }

         #endregion Protected methods

        #region Public methods

        /// <summary>
        /// For full name A.B and instance name p, this yields "A.B p = A.B.Current;".
        /// </summary>
        public StringBuilder GetAsDefaultDeclarationAndInitializationStatement(string instanceName)
        {
            StringBuilder sb = new StringBuilder(100);
            return sb.Append(GetAsFullName()).Append(' ').Append(instanceName).Append(" = ").Append(GetAsFullName()).Append(".Current;");
        }

        #endregion Public methods

        #region Utils

        internal string GetCurrentDataProviderStatement()
        {
            // Built once and then reused, so a later change to the full name does not show in the
            // returned text.
            if (String.IsNullOrEmpty(_CurrentProviderStatement))
            {
                // For a full name A.B this gives "AlleNor.Data.DataProvider<A.B>.Current".
                _CurrentProviderStatement = String.Format("{0}{1}", GetClosedDataProviderName(GetAsFullName()), ".Current");
            }
            return _CurrentProviderStatement;
        }

        private string GetClosedDataProviderName(StringBuilder actualProviderName)
        {
            return String.Format("AlleNor.Data.DataProvider<{0}>", actualProviderName);
        }

        public string GetCurrentDataProviderCacheStatement()
        {
            return "CachingProvider.Current.Cache";
        }

        /// <summary>
        /// For cachedTypeName Order, this gives CachingProvider.Current.Cache.ExpireTypes(new
        /// List&lt;string&gt;(new string[]{"Order"})); the name is placed between quotes exactly as
        /// given, with no escaping.
        /// </summary>
        public string GetTypeExpireCacheStatement(string cachedTypeName)
        {
            string s = GetCurrentDataProviderCacheStatement() + ".ExpireTypes(new List<string>(new string[]{\"" + cachedTypeName + "\"}));";
            return s;
        }

        #endregion Utils
    }
}
