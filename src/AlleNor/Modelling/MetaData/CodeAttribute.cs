/*
 * Represents a C# attribute as markup. It is written either through the base markup writer, with
 * parentheses around its arguments, or, when the text starts with '[', verbatim with placeholder
 * keys replaced by assigned metadata values. Static helpers convert between attribute strings and
 * instances, mapping both Serializable and Serializable() to one shared instance.
 * ProcessForTemplates returns lists in which only placeholder-bearing attributes are copied and
 * filled from an Attribute's metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AlleNor.Diagnostics;

namespace AlleNor.Modelling.MetaData
{
	public class CodeAttribute : MarkUp
	{
		/// <summary>
		/// Shared instance that Convert returns for every accepted Serializable spelling, so one
		/// list may hold it several times.
		/// </summary>
		private static CodeAttribute _Serializable = new CodeAttribute("Serializable");
		private string _AttributeName = null;
		private bool _IsVerbatim = false;
		public bool ContainsPlaceHolders
		{
			get { return _ContainsPlaceHolders; }
			set { _ContainsPlaceHolders = value; }
		}
		private bool _ContainsPlaceHolders = false;

		/// <summary>
		/// Verbatim text has each key in AssignedMetaDataList replaced by its value, one pair after
		/// another in list order.
		/// </summary>
		public override void WriteText(TextWriter output)
		{
			if (_IsVerbatim)
			{
				StringBuilder strb = new StringBuilder(_AttributeName.Length * 2);
				strb.Append(_AttributeName);
				foreach (KeyValuePair < string, string > placeHolderValue in AssignedMetaDataList)
				{
					strb.Replace(placeHolderValue.Key, placeHolderValue.Value);
				}
				output.Write(strb.ToString());
			}
			else
				base.WriteText(output);
		}
		public override string IdentityAttributeName
		{
			get
			{
				return null;
			}
		}
		public override string MarkUpElementName { get { return _AttributeName; } set { _AttributeName = value; } }


		/// <summary>
		/// Verbatim attributes are written as their own text, so no parentheses are added around
		/// arguments.
		/// </summary>
		protected override void WritePreAttributes(TextWriter output)
		{
			if(!_IsVerbatim)
				output.Write('(');
		}
		protected override void  WritePostAttributes(TextWriter output)
		{
			if(!_IsVerbatim)
				output.Write(')');
		}
		/// <summary>
		/// Sets the delimiters the base writer uses: '[' to open, ']' to end and ", " between
		/// arguments.
		/// </summary>
		private CodeAttribute()
		{
			MarkUpEmptyElementEndString = "]";
			MarkUpStartChar = '[';
			AttributeSeparator = ", ";
		}

		public CodeAttribute(string attributeName)
			: this()
		{
			InputValidator.ArgumentNullOrEmptyCheck(attributeName);
			_AttributeName = attributeName.Trim();
			CheckForVerbatim();
		}

		/// <summary>
		/// Text beginning with '[' is treated as a complete verbatim attribute that may contain
		/// placeholders.
		/// </summary>
		private void CheckForVerbatim()
		{
			if (_AttributeName[0] == '[')
			{
				_IsVerbatim = true;
				_ContainsPlaceHolders = true;
			}
		}

		public MarkUpAttribute AddParameter(string name, string value, bool useQuotes)
		{
			MarkUpAttribute ma = new MarkUpAttribute(name, value);
			ma.UseQuotes = useQuotes;
			InlineAttributes.Add(ma);
			return ma;
		}
		public MarkUpAttribute AddParameterWithVerbatimValue(string name, string value)
		{
			StringBuilder strbVerbatimValue = QuoteVerbatim (value);
			MarkUpAttribute ma = new MarkUpAttribute(name, strbVerbatimValue.ToString(), false);
			InlineAttributes.Add(ma);
			return ma;
		}

		public static CodeAttribute Serializable { get { return _Serializable; } }

		/// <summary>
		/// Exact, case-sensitive match against the stored trimmed name; arguments are not parsed.
		/// </summary>
		public static bool IsInList(List<CodeAttribute> attrs, string candidateAttr)
		{
			bool attributeExists = false;
			foreach (CodeAttribute ca in attrs)
			{
				if (ca._AttributeName.Equals(candidateAttr, StringComparison.Ordinal))
				{
					attributeExists = true;
					break;
				}
			}
			return attributeExists;
		}

		/// <summary>
		/// Accepts exactly Serializable or Serializable(). "Serializable()" has 14 characters, the
		/// name's 12 plus 2, starts with the name and ends with "()".
		/// </summary>
		public static bool IsSerializeableAttribute(string candidateAttribute)
		{
			bool isSerializable = false;
			isSerializable = Serializable._AttributeName.Equals(candidateAttribute, StringComparison.Ordinal);
			if (!isSerializable)
			{
				if (Serializable._AttributeName.Length + 2 == candidateAttribute.Length
					&& candidateAttribute.StartsWith(Serializable._AttributeName, StringComparison.Ordinal)
					&& candidateAttribute.EndsWith("()", StringComparison.Ordinal))
				{
					isSerializable = true;
				}
			}
			return isSerializable;
		}
		/// <summary>
		/// Appends one line per attribute to destination, each prefixed by spacing; a null
		/// destination or list writes nothing.
		/// </summary>
		public static void WriteCodeAttributes(StringBuilder destination, IEnumerable<CodeAttribute> codeAttributes, string spacing)
		{
			if (destination != null && codeAttributes != null)
			{
				using (StringWriter output = new StringWriter(destination))
				{
					foreach (CodeAttribute codeAttribute in codeAttributes)
					{
						output.Write(spacing);
						codeAttribute.WriteText(output);
						output.WriteLine();
					}
				}
			}
		}
		public static List<CodeAttribute> Convert(IEnumerable<string> attributes)
		{
			InputValidator.ArgumentNullCheck(attributes, "attributes");
			List < CodeAttribute > cattribs = new List<CodeAttribute>(5);
			string originalAttrName;
			foreach(string att in attributes)
			{
				originalAttrName = att.Trim();
				if (IsSerializeableAttribute(originalAttrName))
				{
					cattribs.Add(Serializable);
				}
				else
					cattribs.Add(new CodeAttribute(originalAttrName));
			}
			return cattribs;
		}

		/// <summary>
		/// Null in gives null out; otherwise the list holds each attribute's written text, in
		/// order.
		/// </summary>
		public static List<string> Convert(IList<CodeAttribute> codeAtr)
		{
			List<string> sourceAttributes;
			if (codeAtr == null)
				sourceAttributes = null;
			else
			{
				sourceAttributes = new List<string>(codeAtr.Count);
			
				foreach (CodeAttribute prop in codeAtr)
				{
					StringBuilder strb = new StringBuilder();
					using (StringWriter strw = new StringWriter(strb))
					{
						prop.WriteText(strw);
					}
					sourceAttributes.Add(strb.ToString());
				}
			}
			return sourceAttributes;
		}

        /// <summary>
        /// MemberwiseClone is shallow: reference fields of the copy point to the same objects as
        /// the original's.
        /// </summary>
        internal static CodeAttribute CopyAttribute(CodeAttribute DefaultAttribute)
        {
            return (CodeAttribute)DefaultAttribute.MemberwiseClone();
        }

		internal static List<CodeAttribute> ProcessForTemplates(Attribute metaDataSource, params CodeAttribute[] codeAttributes)
		{
			return ProcessForTemplates(metaDataSource, (IList<CodeAttribute>)codeAttributes);
		}
        /// <summary>
        /// A null list gives null. Attributes without placeholders are passed through as the same
        /// instances; the others are cloned and given metaDataSource through ImportMetadata.
        /// </summary>
        internal static List<CodeAttribute> ProcessForTemplates(Attribute metaDataSource, IList<CodeAttribute> codeAttributes)
        {
            List<CodeAttribute> caList = null;
            if (codeAttributes != null)
            {
                caList = new List<CodeAttribute>(codeAttributes.Count);
                CodeAttribute ca;
                foreach (CodeAttribute rc in codeAttributes)
                {
					if (rc.ContainsPlaceHolders)
					{
						ca = CopyAttribute(rc);
						ca.ImportMetadata(metaDataSource);
						caList.Add(ca);
					}
					else
						caList.Add(rc);
                }
            }
            return caList;

        }
	}
}
