using System;
using System.Xml.Serialization;
using System.IO;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A named value serialized as XML attributes; the base for columns and parameters, which reuse
	/// Name as their data source name.
	/// </summary>
	[Serializable]
	public class Attribute : ITextSource
	{
		#region Variables

		string _Name;
		string _Id;
		string _Description;
		string _Value;

		#endregion

		#region Properties

		[XmlAttribute]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		[XmlAttribute]
		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		[XmlAttribute]
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		[XmlAttribute]
		public string Id
		{
			get { return _Id; }
			set { _Id = value; }
		}

		#endregion

		#region Constructors

		public Attribute() { }

		public Attribute(string name, string value)
		{
			_Name = name;
			_Value = value;
		}

		public Attribute(WellKnownAttributes wka, string value)
			: this(wka.ToString(), value)
		{
		}

		#endregion

		#region ITextSource Members

		public virtual string GetText()
		{
			// Text output falls back to ToString, so unless a subclass overrides this, the written
			// text is the type name rather than the name or value.
			return ToString();
		}

		/// <summary>
		/// Writes exactly what GetText returns; a null output is rejected before anything is
		/// written.
		/// </summary>
		public virtual void WriteText(TextWriter output)
		{
			if (output == null)
				throw new ArgumentNullException(nameof(output));

			output.Write(GetText());
		}

		#endregion
	}
}
