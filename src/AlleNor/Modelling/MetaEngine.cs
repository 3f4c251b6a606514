/*
 * Holds an entity model together with the database settings that generated code needs, such as the
 * statement parameter prefix, identifier quote characters, multi-statement support and the
 * operations that need a ref cursor. Init gets the model from the constructor argument, from XML
 * or as a new stamped model. It then loads constants through the derived class and copies the
 * settings out of the model's attributes into fields. SetWellKnownAttributesFromDbProvider
 * overwrites those fields from a live provider and writes them back into the model, so a later
 * Init on the saved model restores them. Entities are found or created by name with a
 * length-limited unique short name. Per-engine generator attributes are read and written through
 * GenerationManager.ActiveManager, keyed by EngineName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Xsl;

using AlleNor.Modelling.MetaData;
using AlleNor.Diagnostics;
using AlleNor.Data;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.Serialization;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling
{
    /// <summary>
    /// AlleNor Metaengine implementation
    /// </summary>
    public abstract class MetaEngine
    {
        #region private members
        public const string NAME_DEFAULT_DBFUNCTIONS = "DbFunctions";
        private string _ParameterPrefix;
        private string _DbIdentifierQuoteOpenChar;
        private string _DbIdentifierQuoteCloseChar;
        /// <summary>
        /// Set in Init from the MAXLENGTH_ENTITY_SHORTNAME constant and read by DeriveShortName as
        /// the cut-off length.
        /// </summary>
        private int _ShortEntityNameMaxLength;
        /// <summary>
        /// Init creates a new manager each time it runs, so rerunning Initialize forgets every
        /// short name registered before.
        /// </summary>
        private MemberSignatureManager _ShortEntityNameManager;
        private EntityModel _EntityModel;
        private DynamicConstantsProvider _ConstantsProvider;
        private bool _IsValid;
        private bool _DbmsSupportsMultipleStatementsPerCall;
        /// <summary>
        /// After SetWellKnownAttributesFromDbProvider this is the same list object as the model's
        /// OperationsThatRequireRefCursor, so a change through either reference shows in both.
        /// </summary>
        private List<DataCentricOperationTypes> _OperationsThatRequireRefCursor;
        private string _CurrentAssemblyVersion;
        #endregion /*private members*/

        #region public properties
        /// <summary>
        /// Its ToString value is the key under which GetAttribute and SetAttribute store this
        /// engine's generator attributes.
        /// </summary>
        public abstract KnownGenerators EngineName
        {
            get;
        }

        /// <summary>
        /// Computed lazily from the executing assembly. It is not read from the model's
        /// EngineVersion attribute, so for a model loaded from XML the two can differ.
        /// </summary>
        public string CurrentAssemblyVersion
        {
            get
            {
                if (_CurrentAssemblyVersion == null)
                {
                    _CurrentAssemblyVersion = GetCurrentAssemblyVersion();
                }
                return _CurrentAssemblyVersion;
            }
        }

        /// <summary>
        /// Returns the live list. Init copies the model's reference as is, and only
        /// SetWellKnownAttributesFromDbProvider replaces a null with an empty list.
        /// </summary>
        public List<DataCentricOperationTypes> OperationsThatRequireRefCursor
        { get { return _OperationsThatRequireRefCursor; } }

        public bool DbmsSupportsMultipleStatementsPerCall
        {
            get { return _DbmsSupportsMultipleStatementsPerCall; }
        }

        /// <summary>
        /// The setter changes only this field, not the model attribute, so serializing the model
        /// keeps the old value.
        /// </summary>
        public string DbIdentifierQuoteOpenChar
        {
            get { return _DbIdentifierQuoteOpenChar; }
            set { _DbIdentifierQuoteOpenChar = value; }
        }
        public string DbIdentifierQuoteCloseChar
        {
            get { return _DbIdentifierQuoteCloseChar; }
            set { _DbIdentifierQuoteCloseChar = value; }
        }
        /// <summary>
        /// There is no setter. The value comes from the model attribute in Init or from the
        /// provider in SetWellKnownAttributesFromDbProvider.
        /// </summary>
        public string ParameterPrefix
        {
            get { return _ParameterPrefix; }
        }
        public bool IsValid
        {
            get { return _IsValid; }
            set { _IsValid = value; }
        }

        public DynamicConstantsProvider ConstantsProvider
        {
            get { return _ConstantsProvider; }
        }

        /// <summary>
        /// Assigning a new model does not refresh the prefix, quote and cursor fields read from the
        /// old one. Initialize does that.
        /// </summary>
        public EntityModel EntityModel
        {
            get { return _EntityModel; }
            set { _EntityModel = value; }
        }

        /// <summary>
        /// Init calls this during the base constructor, so an override runs before the derived
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        protected abstract DynamicConstantsProvider LoadConstants();

        #endregion /*public properties*/

        #region ctor(s)
        /// <summary>
        /// A non-null entityModel wins over xmldata, and the xmldata is then ignored.
        /// </summary>
        protected MetaEngine(string xmldata, EntityModel entityModel)
        {
            Init(xmldata, entityModel);
        }
        #endregion /*ctor(s)*/

        #region public methods
        /// <summary>
        /// Parameters stored in the model win. A null or empty list falls back to defaults built
        /// from ParameterPrefix, so the prefix must already be set for those to be right.
        /// </summary>
        public List<DBParameter> GetPagingDbParameters()
        {
            List<DBParameter> dbParameters = _EntityModel.PagingDbParameters;
            if (dbParameters == null || dbParameters.Count == 0)
                dbParameters = DataPaging.GetPagingDBParameters(ParameterPrefix);
            return dbParameters;
        }

        public List<DBParameter> GetDirectPagingDbParameters()
        {
            List<DBParameter> dbParameters = _EntityModel.DirectPagingDbParameters;
            if (dbParameters == null || dbParameters.Count == 0)
                dbParameters = DataPaging.GetDirectPagingParameters(ParameterPrefix);
            return dbParameters;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// The model has to be assigned first, because every attribute read below goes through
        /// _EntityModel.
        /// </summary>
        private void Init(string xmldata, EntityModel entityModel)
        {
            if (entityModel == null)
            {
                if (!String.IsNullOrEmpty(xmldata))
                {
                    _EntityModel = (EntityModel)XmlSerializer.Deserialize(xmldata, typeof(EntityModel));
                }
                else
                {
                    _EntityModel = new EntityModel();
                    // Only a brand-new model is stamped with the engine version. A deserialized or
                    // passed-in model keeps whatever EngineVersion it already carries.
                    _CurrentAssemblyVersion = GetCurrentAssemblyVersion();
                    _EntityModel.SetAttributeValue(WellKnownAttributes.EngineVersion, _CurrentAssemblyVersion);
                }
            }
            else
            {
                _EntityModel = entityModel;

            }
            _ConstantsProvider = LoadConstants();
            _ShortEntityNameManager = new MemberSignatureManager();
            try
            {
                // Any missing or invalid constant falls back to 44 characters.
                _ShortEntityNameMaxLength = int.Parse(ConstantsProvider["MAXLENGTH_ENTITY_SHORTNAME"]);
            }
            catch
            {
                _ShortEntityNameMaxLength = 44;
            }

            // Defaults to true when the model attribute is absent or not a valid bool.
            if (!bool.TryParse(_EntityModel.GetAttributeValue(WellKnownAttributes.DbmsSupportsMultipleStatementsPerCall), out _DbmsSupportsMultipleStatementsPerCall))
                _DbmsSupportsMultipleStatementsPerCall = true;
            // These read back the attributes written by SetWellKnownAttributesFromDbProvider,
            // which is how a saved model keeps its provider settings.
            _ParameterPrefix = _EntityModel.GetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix);
            _DbIdentifierQuoteCloseChar = _EntityModel.GetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose);
            _DbIdentifierQuoteOpenChar = _EntityModel.GetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen);
            _OperationsThatRequireRefCursor = _EntityModel.OperationsThatRequireRefCursor;
        }

        /// <summary>
        /// Lets a derived class rerun the whole setup. That replaces the model, reloads the
        /// constants and resets the short-name manager.
        /// </summary>
        protected void Initialize(string xmldata, EntityModel entityModel)
        {
            Init(xmldata, entityModel);
        }

        /// <summary>
        /// For example, with the limit at 44, a 50-character name is cut to its first 44 characters
        /// and then made unique, while a 44-character name is returned unchanged.
        /// </summary>
        private string DeriveShortName(string fullName)
        {
            string shortName = fullName;
            // Names longer than the limit are cut to it and made unique by a number. Shorter names
            // are registered so a generated short name cannot collide with them.
            if (fullName.Length > _ShortEntityNameMaxLength)
                shortName = _ShortEntityNameManager.GetUniqueSignature(fullName.Substring(0, _ShortEntityNameMaxLength)).ToString();
            else
                _ShortEntityNameManager.SetExistingName(fullName);
            return shortName;
        }

        /// <summary>
        /// Reads the value stored for this engine's name under key in the active generation
        /// manager.
        /// </summary>
        private object GetAttribute(string key)
        {
            return GenerationManager.ActiveManager.GetGeneratorAttribute(EngineName.ToString(), key);
        }

        public static string GetCurrentAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// A null provider leaves everything unchanged. Each setting is written both to its field
        /// and to the model, while the server and database names go only to the model.
        /// </summary>
        protected void SetWellKnownAttributesFromDbProvider(IDatabaseObjectsProvider dbProvider)
        {
            if (dbProvider != null)
            {
                _OperationsThatRequireRefCursor = GetStatementTypesThatRequireCursor(dbProvider);
                if (_OperationsThatRequireRefCursor == null)
                    _OperationsThatRequireRefCursor = new List<DataCentricOperationTypes>(0);

                _EntityModel.OperationsThatRequireRefCursor = _OperationsThatRequireRefCursor;
                _ParameterPrefix = dbProvider.DbStatementParameterPrefix;
                // Each quote character is stored as a one-character string.
                _DbIdentifierQuoteCloseChar = new string(dbProvider.IdentifierQuoteClose, 1);
                _DbIdentifierQuoteOpenChar = new string(dbProvider.IdentifierQuoteOpen, 1);
                _DbmsSupportsMultipleStatementsPerCall = dbProvider.DbmsSupportsMultipleStatementsPerCall;

                _EntityModel.SetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix, _ParameterPrefix);
                _EntityModel.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose, _DbIdentifierQuoteCloseChar);
                _EntityModel.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen, _DbIdentifierQuoteOpenChar);
                _EntityModel.SetAttributeValue(WellKnownAttributes.DbmsSupportsMultipleStatementsPerCall, _DbmsSupportsMultipleStatementsPerCall.ToString());
                _EntityModel.SetAttributeValue(WellKnownAttributes.TargetServerName, dbProvider.ActiveServerName);
                _EntityModel.SetAttributeValue(WellKnownAttributes.TargetDatabaseName, dbProvider.ActiveDBName);
            }
        }

        private List<DataCentricOperationTypes> GetStatementTypesThatRequireCursor(IDatabaseObjectsProvider dbProvider)
        {
            return dbProvider.GetStatementTypesThatRequireCursor();
        }

        /// <summary>
        /// Looks the entity up by an ordinal name match. When nothing matches, a new entity is
        /// created with a derived short name and added to the model. The name is validated only on
        /// that path.
        /// </summary>
        public virtual Entity GetEntity(string name)
        {
            Entity entity = null;
            foreach (Entity ent in _EntityModel.Entities)
            {
                if (ent.Name.Equals(name, StringComparison.Ordinal))
                {
                    entity = ent;
                    break;
                }
            }
            if (entity == null)
            {
                InputValidator.ArgumentNullOrEmptyCheck(name, "name");
                entity = new Entity(name);
                entity.ShortName = DeriveShortName(entity.Name);
                _EntityModel.Entities.Add(entity);
            }
            return entity;
        }
        #endregion /*private methods*/

        #region utility methods
        /// <summary>
        /// Returns false with default(T) when the attribute is absent or is not of type T. The cast
        /// does not convert, so for example a string "5" fails for int.
        /// </summary>
        public bool GetAttribute<T>(string key, out T value)
        {
            bool retVal = false;
            object attribValue = GetAttribute(key);
            if (attribValue == null)
                value = default(T);
            else
            {
                try
                {
                    // Unboxing needs the exact type, so a boxed int read as long also fails and
                    // lands in the catch.
                    value = (T)attribValue;
                    retVal = true;
                }
                catch
                {
                    retVal = false;
                    value = default(T);
                }
            }
            return retVal;
        }

        /// <summary>
        /// The attribute is read as a string, so a value stored under any other type gives
        /// defaultValue and false. Enum.Parse also accepts numeric text, so "2" parses to the value
        /// 2 even if no member has that value.
        /// </summary>
        public bool GetEnumAttribute<T>(string key, out T value, T defaultValue)
            where T : struct
        {
            bool retVal;
            string attribValue;
            this.GetAttribute<string>(key, out attribValue);
            if (string.IsNullOrEmpty(attribValue))
            {
                value = defaultValue;
                retVal = false;
            }
            else
            {
                try
                {
                    // Parsing is case-sensitive. An unknown name gives defaultValue and false.
                    value = (T)Enum.Parse(defaultValue.GetType(), attribValue);
                    retVal = true;
                }
                catch
                {
                    value = defaultValue;
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Stores under EngineName.ToString(), the same key GetAttribute reads, so a value set here
        /// is visible to GetAttribute and GetEnumAttribute of this engine.
        /// </summary>
        public void SetAttribute(string key, object value)
        {
            GenerationManager.ActiveManager.SetGeneratorAttribute(EngineName.ToString(), key, value);
        }

        public static int GetVersionNeutralMaxLength(DataColumn column)
        {
            // For example, an Object column with MaxLength 16 gives -1, and a text column with
            // MaxLength 16 keeps 16.
            int retVal = column.MaxLength;
            // A max length of 16 on Object, Binary or LongText columns is reported as -1. Any
            // other type, or an unparseable type name, keeps the value.
            if (retVal == 16)
            {
                try
                {
                    CommonDbTypes col = (CommonDbTypes)Enum.Parse(typeof(CommonDbTypes), column.DataType);
                    switch (col)
                    {
                        case CommonDbTypes.Object:
                        case CommonDbTypes.Binary:
                        case CommonDbTypes.LongText:
                            retVal = -1; break;
                    }
                }
                catch
                {
                    retVal = column.MaxLength;
                }
            }
            return retVal;
        }
        #endregion /*utility methods*/

        #region Overrides
        /// <summary>
        /// Serializes the whole entity model to UTF-8 XML on every call, and any serialization
        /// error reaches the caller.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            try
            {
                // Rethrowing with "throw e" resets the exception's stack trace.
                result = XmlSerializer.SerializeToUTF8(_EntityModel);

            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        #endregion/*Overrides*/
    }
}
