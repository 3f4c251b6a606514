/*
 * Holds a raw text fragment inside a markup tree and writes it out exactly as stored, with no
 * element tag around it, so callers can insert prebuilt markup such as command fields or messages.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using AlleNor.Modelling;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// 
	/// </summary>
	public class TEXTLiteral : MarkUp
	{
		private string _Text;
		/// <summary>
		/// 
		/// </summary>
		[XmlText]
		public string Text
		{
			get
			{
				return _Text;
			}
			set
			{
				_Text = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public override string IdentityAttributeName
		{
			get { return null; }
		}

		/// <summary>
		/// 
		/// </summary>
		public TEXTLiteral()
		{
			// The text-taking constructor chains to this one, so both flags are off for every
			// literal.
			IsTemplateable = false;
			AllowingFormatting = false;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		public TEXTLiteral(string text): this()
		{
			this._Text = text;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="output"></param>
		public override void WriteText(TextWriter output)
		{
			// Null or empty text writes nothing at all.
			if (String.IsNullOrEmpty(_Text) == false)
			{
				output.Write(_Text);
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public override string MarkUpElementName
		{
			get
			{
				return null;
			}
			// The setter discards any value, so the element name always stays null.
			set { }
		}
	}
}
