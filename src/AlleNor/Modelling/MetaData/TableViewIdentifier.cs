using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
	public class TableViewIdentifier
	{
		/// <summary>
		/// The master constructor for the <see cref="TableViewIdentifier"/> class.
		/// </summary>
		public TableViewIdentifier()
		{
		}

		/// <summary>
		/// The master constructor for the <see cref="TableViewIdentifier"/> class.
		/// </summary>
		public TableViewIdentifier(string name, string schema)
		{
            ExceptionGateway.CheckIsNullOrEmpty(name, "name");
			ExceptionGateway.CheckIsNullOrEmpty(schema, "schema");

			_Schema = schema;
			_Name = name;
		}

		private string _Name;
		private string _Schema;

		[XmlAttribute]
		public string Schema
		{
			get{return _Schema;}
			set{_Schema = value;}
		}

		[XmlAttribute]
		public string Name
		{
			get{return _Name;}
			set{_Name = value;}
		}
	}
}
