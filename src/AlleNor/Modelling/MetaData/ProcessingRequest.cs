/*
 * Describes a processing instruction: a name and a value, a target kind (table or column) and a
 * request type, all serialized as XML attributes. Static helpers convert text into the two enums
 * and find the value of the first request of a given type in a list.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    [Serializable]
    public class ProcessingRequest : Attribute
	{
		public enum Targets
		{
			Unknown,
			Table,
			Column,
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
		}

		private Targets _Target;
		private Types _Type;

		[XmlAttribute]
		public Types Type
		{
			get{return _Type;}
			set{_Type = value;}
		}

		[XmlAttribute]
		public Targets Target
		{
			get{return _Target;}
			set{_Target = value;}
		}


		/// <summary>
		/// The Default Constructor for the <see cref="ProcessingRequest"/> class.
		/// </summary>
		public ProcessingRequest()
		{
		}

		/// <summary>
		/// The Master Constructor for the <see cref="ProcessingRequest"/> class.
		/// </summary>
		public ProcessingRequest(string name, string value, Targets target, Types type) 
			: base(name, value)
		{
			_Target = target;
			_Type = type;
		}

		/// <summary>
		/// Parsing ignores case. Any failure, including null or unknown text, becomes Unknown.
		/// Enum.Parse also accepts numeric text, so "3" yields Update.
		/// </summary>
		public static Types ParseType(string type)
		{
			Types targetTypes = Types.Unknown;

			try
			{
				targetTypes = (Types)Enum.Parse(targetTypes.GetType(), type, true);
			}
			catch
			{
				targetTypes = Types.Unknown;
			}
			return targetTypes;
		}

		public static Targets ParseTarget(string target)
		{
			Targets TargetTypes = Targets.Unknown;
			try
			{
				TargetTypes = (Targets)Enum.Parse(TargetTypes.GetType(), target, true);
			}
			catch
			{
				TargetTypes = Targets.Unknown;
			}
			return TargetTypes;
		}

		/// <summary>
		/// Only the text before the first underscore is parsed, so "Cacheable_Orders" gives
		/// Cacheable. Null or empty input throws rather than returning Unknown.
		/// </summary>
		internal static Types GetType(string ExtendedPropertyName)
		{
			if (string.IsNullOrEmpty(ExtendedPropertyName))
			{
				throw new ArgumentException("ExtendedPropertyName");
			}

			string[] split = ExtendedPropertyName.Split(new char[]{'_'});
			return ParseType(split[0]);
		}



		/// <summary>
		/// Returns the Value of the first request whose Type matches, or null when none matches.
		/// </summary>
		internal static string GetValue(List<ProcessingRequest> processingRequests, Types type)
		{
			string value = null;
			foreach(ProcessingRequest processingRequest in processingRequests)
			{
				if(processingRequest.Type == type)
				{
					value = processingRequest.Value;
					break;
				}
			}
			return value;
		}
	}
}
