/*
 * Models processing requests: named values, each tagged with a target and a request type, plus
 * helpers for the text of extended properties whose names start with "Oxy_" and whose values may
 * carry extra parts after '~' or '|'. The static helpers parse type and target names, strip the
 * prefix from a property name, cut a value at '~', and split a persistent-storage value into three
 * parts. SelectProcessingRequest takes its preferred method name from the part after the first '~'
 * of its original value, and the extension methods pick values by type and turn search requests
 * into SearchInfo objects.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	[Serializable]
	public class ProcessingRequest : Modelling.Attribute
	{
		#region Enums

		public enum Targets
		{
			Unknown,
			Table,
			Column,
			View,
			StoredProcedure,
			Database,
			ByTable,
			ByField,
			PassiveCode,
			TableUsageCode
		}

		public enum Types
		{
			Unknown,
			Insert,
			Select,
			Update,
			Delete,
			ResolveManyToMany,
			RefTypeMarker,
			EntityName,
			Cacheable,
			FieldName,
			UpdateablePrimaryKey,
			QueryInfo,
			IsNameField,
			IsIDField,
			Search,
			PersistentStorage,
			Inheritance,
			CrudConstraint,
			InsteadOfInsert,
			InsteadOfSelect,
			InsteadOfUpdate,
			InsteadOfDelete,
			CustomQuery,
			ManyToManyResolution,
			QueryDescriptors
		}

		#endregion

		#region Fields

		private Targets _Target;
		private Types _Type;
		private string _OriginalValue;

		#endregion //Fields

		#region Constructors

		public ProcessingRequest()
		{
		}

		public ProcessingRequest(string name, string value, string originalValue, Targets target, Types type)
			: base(name, value)
		{
			_Target = target;
			_Type = type;
			_OriginalValue = originalValue;
		}

		#endregion //Constructors

		#region Properties

		#region Public Properties

		[XmlAttribute]
		public string OriginalValue
		{
			get { return _OriginalValue; }
			set { _OriginalValue = value; }
		}

		[XmlAttribute]
		public Types Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		[XmlAttribute]
		public Targets Target
		{
			get { return _Target; }
			set { _Target = value; }
		}

		#endregion //Public Properties

		#region Private Properties

		#endregion //Private Properties

		#endregion //Properties

		#region Methods

		#region Private Methods

		#endregion //Private Methods

		#region Public Methods

		#region Statics

		/// <summary>
		/// Parses ignoring case; null, an unknown name or any other parse failure gives Unknown
		/// instead of an exception. A numeric string also parses, so "3" gives Update.
		/// </summary>
		public static Types ParseType(string type)
		{
			Types dbType = Types.Unknown;

			try
			{
				dbType = (Types)Enum.Parse(dbType.GetType(), type, true);
			}
			catch
			{
				dbType = Types.Unknown;
			}

			return dbType;
		}

		public static Targets ParseTarget(string target)
		{
			Targets dbType = Targets.Unknown;

			try
			{
				dbType = (Targets)Enum.Parse(dbType.GetType(), target, true);
			}
			catch
			{
				dbType = Targets.Unknown;
			}

			return dbType;
		}

		/// <summary>
		/// Only the part before the first '_' names the type: "search_Customers" gives Search, and
		/// an unmatched first part gives Unknown. Null or empty input throws.
		/// </summary>
		public static Types GetType(string ExtendedPropertyName)
		{
			if (string.IsNullOrEmpty(ExtendedPropertyName))
				throw new ArgumentException("ExtendedPropertyName");

			var tokens = ExtendedPropertyName.Split('_');

			return ParseType(tokens[0]);
		}

		/// <summary>
		/// Returns the Value of the first request of the given type in list order, or null when the
		/// list is null or holds none.
		/// </summary>
		public static string GetValue(List<ProcessingRequest> processingRequests, Types type)
		{
			string val = null;
			if (processingRequests != null)
			{
				foreach (var pr in processingRequests)
				{
					if (pr.Type == type)
					{
						val = pr.Value;
						break;
					}
				}
			}

			return val;
		}

		/// <summary>
		/// Keeps only the text before the first '~': "Orders~GetActive" gives "Orders"; null and
		/// text without '~' come back unchanged.
		/// </summary>
		public static string GetExtendedPropertyValueAsString(string val)
		{
			if (val != null && val.IndexOf(ProcessingRequest.TERMINAL_CHAR_PROCESSING_REQUEST) != -1)
				val = val.Split(ProcessingRequest.TERMINAL_CHAR_PROCESSING_REQUEST)[0];

			return val;
		}

		/// <summary>
		/// Gives the name without its "Oxy_" prefix, e.g. "Oxy_EntityName" gives "EntityName";
		/// null, empty or unprefixed names give null.
		/// </summary>
		public static string ProcessExtendedPropertyName(string extendedPropertyName)
		{
			string erType;

			if (!string.IsNullOrEmpty(extendedPropertyName))
			{
				if(extendedPropertyName.StartsWith(EXTENDED_PROPERTY_PREFIX))
				{
					erType = extendedPropertyName.Replace(EXTENDED_PROPERTY_PREFIX, string.Empty);
				}
				else
				{
					erType = null;
				}
			}
			else
			{
				erType = null;
			}
			return erType;
		}

		#endregion //Statics

		#endregion //Public Methods

		#endregion //Methods

		/// <summary>
		/// Extended Property prefix (as a convention)
		/// </summary>
		public const string EXTENDED_PROPERTY_PREFIX = "Oxy_";
		/// <summary>
		/// Terminal character of a processing instruction
		/// </summary>
		public const char TERMINAL_CHAR_PROCESSING_REQUEST = '~';

		/// <summary>
		/// Expects exactly three '|'-separated parts, returned in order as insertable, updateable
		/// and deleteable: "A|B|C" gives "A", "B", "C" and true. Empty input gives false and three
		/// nulls with no message; any other part count adds an Error to activityMessages and also
		/// gives false and nulls.
		/// </summary>
		public static bool GetPersistentStorageProcessingRequest(string processingRequest, ActivityMessages<string> activityMessages, out string insertable, out string updateable, out string deleteable)
		{
			bool value = false;

			if (string.IsNullOrEmpty(processingRequest))
			{
				insertable = null;
				updateable = null;
				deleteable = null;
			}
			else
			{
				string[] values = processingRequest.Split('|');
				if (values.Length != 3)
				{
					activityMessages.AddMessage(ActivityMessageTypes.Error, "The PersistentStorage ProcessingRequest is invalid", 0, "The count of the values was unexpected", processingRequest);
					insertable = null;
					updateable = null;
					deleteable = null;
				}
				else
				{
					insertable = values[0];
					updateable = values[1];
					deleteable = values[2];
					value = true;
				}

			}

			return value;
		}
	}

	public class SelectProcessingRequest : ProcessingRequest
	{
		#region Fields

		private string _PreferredMethodName;

		#endregion //Fields

		#region Properties

		#region Public Properties

		/// <summary>
		/// Not serialized; worked out from OriginalValue on first read and kept only when
		/// non-empty, so while there is no preferred name it is worked out again on every read.
		/// </summary>
		[XmlIgnore]
		public string PreferredMethodName
		{
			get
			{
				if (string.IsNullOrEmpty(_PreferredMethodName))
					_PreferredMethodName = GetPreferredMethodName(OriginalValue);

				return _PreferredMethodName;
			}
		}

		/// <summary>
		/// Takes the token after the first '~': "Select~GetActive" gives "GetActive", "a~b~c" gives
		/// "b", and text without '~' gives null.
		/// </summary>
		public static string GetPreferredMethodName(string originalValue)
		{
			string preferredMethodName = null;

			if (!string.IsNullOrEmpty(originalValue))
			{
				string[] tokens = originalValue.Split('~');
				if (tokens.Length > 1)
				{
					preferredMethodName = tokens[1]; //Have a preferred method name
				}
			}

			return preferredMethodName;
		}

		#endregion //Public Properties

		#endregion //Properties

		#region Constructors

		public SelectProcessingRequest()
		{
		}

		public SelectProcessingRequest(string name, string value, string originalValue, Targets target, Types type)
			: base(name, value, originalValue, target, type)
		{
		}

		#endregion //Constructors
	}

	public static class ProcessingRequestExtensions
	{
		/// <summary>
		/// Obtains the Database Field name after invocation of a method like ProcessDbFieldNameExtendedProperty to ER and returns the value
		/// </summary>
		/// <param name="processingRequests"></param>
		/// <returns></returns>
		public static string DeriveFieldName(this List<ProcessingRequest> processingRequests)
		{
			return ProcessingRequest.GetValue(processingRequests, ProcessingRequest.Types.FieldName);
		}

		/// <summary>
		/// Like DeriveFieldName, gives the first EntityName value, or null when the list is null or
		/// has none.
		/// </summary>
		public static string DeriveEntityName(this List<ProcessingRequest> processingRequests)
		{
			return ProcessingRequest.GetValue(processingRequests, ProcessingRequest.Types.EntityName);
		}

		/// <summary>
		/// Gets a new Collection of SearchInfo based on the passed in Collection of ProcessingInstructions
		/// </summary>
		/// <param name="searchProcessingInstructions"></param>
		/// <returns></returns>
		public static List<SearchInfo> GetSearchProcessingRequests(this List<ProcessingRequest> searchProcessingInstructions)
		{
			List<SearchInfo> searchInfos = null;
			// A null or empty input gives null, not an empty list.
			if (searchProcessingInstructions != null && searchProcessingInstructions.Count > 0)
				searchInfos = new List<SearchInfo>(searchProcessingInstructions.Count);
			else
				searchInfos = null;

			if (searchInfos == null)
				return searchInfos;

			int count = 0;
			foreach (var pr in searchProcessingInstructions)
			{
				var value = pr.Value;

				if (!string.IsNullOrEmpty(value))
				{
					/* Indexes
				   * 0 = operation
				   * 1 = name
				   * 2 = targetFieldsCSV
				   * 3 = description
				   */
					var tokens = value.Split('|');

					if (tokens.Length > 0)
					{
						string[] targetFields = null;
						var searchAlgorithm = SearchAlgorithms.None;
						string name = null;
						string description = null;

						// Tokens past index 3 are ignored, and an empty token leaves its field
						// unset.
						for (int i = 0; i < tokens.Length; i++)
						{
							var token = tokens[i];
							if (!string.IsNullOrEmpty(token))
							{
								switch (i)
								{
									case 0:
										try
										{ // Add selectInfoState.Operation TO STRUCTURE
											// Unlike ParseType this parse is case-sensitive; an
											// unknown name leaves the algorithm None, and the
											// request is then dropped.
											searchAlgorithm = (SearchAlgorithms)Enum.Parse(typeof(SearchAlgorithms), token);
										}
										catch
										{
										}
										break;
									case 1:
										name = token;
										break;
									case 2: // Add Target Fields TO STRUCTURE
										// Empty entries are dropped, so "A,,B" gives A and B.
										targetFields = token.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
										break;
									case 3: // Add Search params TO STRUCTURE  
										description = token;
										break;
								}
							}
						}

						//Found a good Search
						if (searchAlgorithm != SearchAlgorithms.None)
						{
							// E.g. the value "Union|ByName|FirstName,LastName|Find people" gives a
							// Union search over FirstName and LastName named "ByName"; the
							// request's Name becomes the SearchInfo Id.
							var selInfo = new SearchInfo(searchAlgorithm, targetFields);
							selInfo.Name = name;
							selInfo.Description = description;
							selInfo.Id = pr.Name;
							searchInfos.Add(selInfo);

							count++;
						}
					}
				}
			}

			// Empty but not null when no request had a usable algorithm.
			return searchInfos;
		}
	}
}
