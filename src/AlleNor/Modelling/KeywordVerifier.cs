using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// The language's keywords, each with the reason it matters when used as a name (an
	/// attribute's Name is the keyword, its Value a KeywordReasons name). Read from the Keywords
	/// resource, whose keywords are all IllegalasIdentifier.
	/// </summary>
	[Serializable]
	[XmlRoot]
	public class KeywordVerifier
	{
		private Dictionary<string, KeywordReasons> _Reasons;

		[XmlElement("Keyword")]
		public List<Attribute> Keywords { get; set; }

		/// <summary>
		/// Keywords match case-sensitively, as in C#; any other word is NotKeyword.
		/// </summary>
		public KeywordReasons Check(string word)
		{
			if (_Reasons == null)
			{
				_Reasons = new Dictionary<string, KeywordReasons>(StringComparer.Ordinal);
				foreach (Attribute keyword in Keywords)
					_Reasons[keyword.Name] = (KeywordReasons)Enum.Parse(typeof(KeywordReasons), keyword.Value);
			}
			KeywordReasons reason;
			return _Reasons.TryGetValue(word, out reason) ? reason : KeywordReasons.NotKeyword;
		}
	}
}
