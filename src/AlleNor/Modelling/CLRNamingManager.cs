using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling;
using AlleNor.Serialization;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Diagnostics;

namespace AlleNor.Modelling
{
	/// <summary>
	/// Contains convenience methods to help generate identifiers which are common in application's namespace.
	/// </summary>
	public static class CLRNamingManager
	{
		/// <summary>
		/// Postfix text to indicate colletion of something, for example UserList, PageList etc, to work with plural form of class
		/// </summary>
		public const string TEXT_PLURALFORM_POSTFIX = "List";

		/// <summary>
		/// 
		/// </summary>
		public const string TEXT_ILLEGAL_IDENTIFIER_PREFIX = "@";

		/// <summary>
		/// 
		/// </summary>
		static KeywordVerifier _KeywordVerifier;

		/// <summary>
		/// Read once in the static constructor and never replaced afterwards, so a setting swapped
		/// on the generation manager later is not picked up here.
		/// </summary>
		static readonly IdentifierNamingSetting _IdentifierNamingSetting;

		/// <summary>
		/// 
		/// </summary>
		public static IdentifierNamingSetting IdentifierNamingSetting
		{
			get
			{
				return _IdentifierNamingSetting;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		static char[] _IllegalCharacters = {'.',' ',
		'-', '(',')','!','#','$','%','^','&','*','+','=', ',','"',':',';'};

		/// <summary>
		/// 
		/// </summary>
		static char _ReplacementChar = '_';
		/// <summary>
		/// 
		/// </summary>
		static string _DigitPrefix = "Param";
		/// <summary>
		/// 
		/// </summary>
		static CLRNamingManager()
		{
			#region Load restrictive key words
			// The keyword table is loaded first; every call that passes through VerifyKeyWord
			// depends on it, so a missing table fails type initialization rather than letting
			// names go unchecked.
			String keywordData = Keywords.LanguageKeyWords;

			if (String.IsNullOrEmpty(keywordData))
			{
				Exceptions.ThrowInvalidOps("keywords data is missing");
			}

			// The verifier is rebuilt from the XML keyword data through the project's
			// XmlSerializer helper; the cast assumes that data describes a KeywordVerifier.
			_KeywordVerifier = (KeywordVerifier)XmlSerializer.Deserialize(keywordData, typeof(KeywordVerifier));
			#endregion 

			//initialize setting
			//get shared setting from generation manager if available otherwise, take the standard setting from identifier naming setting
			if (GenerationManager.ActiveManager != null)
			{
				// Whichever generation manager is active on first use of this class decides the
				// setting for the rest of the process.
				_IdentifierNamingSetting = GenerationManager.ActiveManager.IdentifierNamingSetting;
			}
			else
			{
				_IdentifierNamingSetting = IdentifierNamingSetting.GetStandardMicrosoftClassLibrarySetting();
			}
		}

		/// <summary>
		/// return true if the given identifier contains any character which is illegal in a C# identifier, such as a period
		/// </summary>
		/// <param name="candidateName"></param>
		public static bool IsMultiPartName(string candidateName)
		{
			// Set by any character in _IllegalCharacters, not only a period, so "Order-Id" and
			// "Unit Price" both count as multi-part.
			bool nameHasPeriod = false;

			foreach (char c in _IllegalCharacters)
			{
				foreach (char charOfCandidateString in candidateName)
				{
					if (c == charOfCandidateString)
					{
						nameHasPeriod = true;
						// This leaves only the inner loop; the outer loop goes on over the
						// remaining illegal characters, but the result is already true.
						break;
					}
				}
			}

			return nameHasPeriod;
		}

		/// <summary>
		/// only expand the word in singular form
		/// </summary>
		/// <param name="singleWord"></param>
		/// <returns></returns>
		public static string ExpandWordToSentenceByCapitalization(string singleWord, params char[] expander)
		{
			InputValidator.ArgumentNullOrEmptyCheck(singleWord, "singleWord");
			if (expander == null || expander.Length == 0)
			{
				expander = new char[] { ' ' };
			}

			// Room for about one separator per four characters, so "FirstName" (9 chars) starts
			// with capacity 11.
			List<char> chars = new List<char>(singleWord.Length + (singleWord.Length / 4));
			chars.AddRange(singleWord);

			// Walking backwards keeps the indexes of characters not yet visited valid while
			// separators are inserted after them.
			for (int i = singleWord.Length - 1; i >= 0; i--)
			{
				char charToConsider = singleWord[i];
				//if this character is upper and not the first character.
				if (Char.IsUpper(charToConsider) && i > 0)
				{
					//consider previois character
					Char prevChar = singleWord[i - 1];
					// A run of capitals gets no separator inside it: "CustomerID" gives "Customer
					// ID", not "Customer I D".
					if (!Char.IsUpper(prevChar))
					{
						// Inserting the expander characters from last to first at the same index
						// leaves them in their given order.
						for (int j = expander.Length - 1; j >= 0; j--)
						{
							char expanderChar = expander[j];
							chars.Insert(i, expanderChar);
						}
					}
				}
			}

			return new String(chars.ToArray());
		}

		/// <summary>
		/// this method will return a identifier based on WCF convention specified at 
		/// http://www.idesign.net/idesign/download/FridayCoffeeHO_1_0061_0096.pdf
		/// 
		/// Method parameters should always use and be referenced using parameter notation and should never include Hungarian notation or any other type notation. 
		/// 
		/// Parameter names should use the case convention that is appropriate for the language. 
		/// When working in Microsoft .NET, parameter names should be expressed in camel notation and should never be all caps. 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static string GetIdentifierAsParameter(string identifier)
		{
			//identifier should at least have 3 characters
			if (identifier.Length > 2)
			{
				// Names of three or more characters only have their first letter lowered
				// ("OrderId" gives "orderId"); shorter ones are lowered entirely ("ID" gives
				// "id").
				return VerifyKeyWord(ChangeFirstCharacterToLower(identifier.ToCharArray()));
			}
			else
			{
				// The result is checked against the keyword list, so "Int" gives "@int".
				return VerifyKeyWord(identifier.ToLower());
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static string GetIdentifierAsProperty(string identifier)
		{
			// Mutates only the fresh copy from ToCharArray; an empty identifier throws
			// IndexOutOfRangeException.
			return ChangeFirstCharacterToUpper(identifier.ToCharArray());
		}

		/// <summary>
		/// identifier which representes the name of a class.
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static string GetIdentifierAsClass(string identifier)
		{
			return ChangeFirstCharacterToUpper(identifier.ToCharArray());
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static string GetIdentifierAsPrivateField(string identifier)
		{
			return GetIdentifierAsCLRStandardPrivateField(identifier);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public static string GetPluralForm(string Name)
		{
			InputValidator.ArgumentNullOrEmptyCheck(Name, "Name");

			// Plural form is plain concatenation: "User" gives "UserList", and "Address" gives
			// "AddressList".
			return Name + CLRNamingManager.TEXT_PLURALFORM_POSTFIX;
		}

		/// <summary>
		/// this method is responsible for expanding word "List" in to " List"
		/// </summary>
		/// <param name="listName"></param>
		/// <returns></returns>
		public static string FormatListNameForDisplay(string listName)
		{
			InputValidator.ArgumentNullOrEmptyCheck(listName, "listName");
			//this search will be based on back-word searching so it is more efficient
			int index = listName.LastIndexOf(CLRNamingManager.TEXT_PLURALFORM_POSTFIX);
			//if index is greator than 0, it means its not first character, in other words the
			//word is not exactly CLRNamingManager.TEXT_PLURALFORM_POSTFIX but needed to be expand
			if (index > 0)
			{
				// Replace changes every "List" in the name, not just the one found at the end:
				// "ListItemList" gives "ListItem List" only because the leading match becomes "
				// List" too, yielding " ListItem List".
				listName = listName.Replace(CLRNamingManager.TEXT_PLURALFORM_POSTFIX, " List");
			}
			return listName;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static string PrefixNumericIdentifier(string identifier)
		{
			// Only the first character is checked; an empty string throws, and "3D" becomes
			// "Param3D".
			if (char.IsNumber(identifier[0]))
			{
				string newIdentifier = CLRNamingManager._DigitPrefix + identifier;
				identifier = newIdentifier;
			}
			return identifier;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="candidateName"></param>
		/// <returns></returns>
		public static string GetSafeIdentifier(string candidateName)
		{
			//turn into a safe identifier name
			string safeName = candidateName;
			// Names that pass this check come back unchanged, including any keyword; keyword
			// escaping happens only in GetIdentifierAsParameter.
			if (IsIllegalName(candidateName))
			{
				safeName = ReplaceIllegalCharactersInName(candidateName);
			}
			return safeName;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static bool IsIllegalName(string identifier)
		{
			bool cFinishedValidation = false;
			bool returnValue = false;
			// A leading digit settles the result without scanning for illegal characters.
			if (char.IsNumber(identifier[0]))
			{
				cFinishedValidation = true;
				returnValue = true;
			}

			//check if it is a multi-part identifier, which is illegal in clr
			if (cFinishedValidation == false)
			{
				return IsMultiPartName(identifier);
			}
		return returnValue;			
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="candidateName"></param>
		/// <returns></returns>
		public static string ReplaceIllegalCharactersInName(string candidateName)
		{
			char[] pchars = null;
			int padl = 0;
			int len = candidateName.Length;
			// A leading digit also gets the "Param" prefix, so "1st.Name" becomes "Param1st_Name".
			if (char.IsNumber(candidateName[0]))
			{
				padl = CLRNamingManager._DigitPrefix.Length;
				pchars = new char[len + padl];
				//copy the digit prefix into the new chars
				Array.Copy(CLRNamingManager._DigitPrefix.ToCharArray(), pchars, padl);
			}
			else
			{
				pchars = new char[len];
			}
			//copy chars from old string to new string
			Array.Copy(candidateName.ToCharArray(), 0, pchars, padl, len);

			for (int i = 0; i < pchars.Length; i++)
			{
				char cChar = pchars[i];
				foreach (char c in _IllegalCharacters)
				{
					if (cChar == c)
					{
						// Every illegal character becomes '_' and the length is kept, so "a.b" and
						// "a-b" both map to "a_b".
						pchars[i] = _ReplacementChar;
					}	
				}
			}
			return new String(pchars);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		static StringBuilder ChangeFirstCharacterToLower(string text)
		{
			InputValidator.ArgumentNullOrEmptyCheck(text, "text");
			char[] chars = text.ToCharArray();
			chars[0] = char.ToLower(chars[0]);
			// The capacity equals the text length, so the builder holds the whole name without
			// growing.
			return new StringBuilder(chars.Length).Append(chars);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="chars"></param>
		/// <returns></returns>
		static String ChangeFirstCharacterToLower(char[] chars)
		{
			chars[0] = char.ToLower(chars[0]);
			return new String(chars);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="chars"></param>
		/// <returns></returns>
		static String ChangeFirstCharacterToUpper(char[] chars)
		{
			chars[0] = char.ToUpper(chars[0]);
			return new String(chars);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"></param>
		/// <param name="padLeft"></param>
		/// <param name="padRight"></param>
		static char[] CopyString(string value, int padLeft, int padRight)
		{
			// Slots covered by padLeft and padRight stay '\0'; the caller is expected to fill
			// them.
			char[] chars = new char[value.Length + padLeft + padRight];

			//copy value
			int j = padLeft;
			for (int i = 0; i < value.Length; i++)
			{
				chars[j] = value[i];
				j++;
			}
			return chars;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string VerifyKeyWord(string value)
		{
			KeywordReasons reason = _KeywordVerifier.Check(value);
			if (reason == KeywordReasons.IllegalasIdentifier)
			{
				// Escaped with "@" so a keyword such as "class" is still a valid C# parameter name
				// "@class".
				value = LegalizeKeyword(value);
			}
			return value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string LegalizeKeyword(string value)
		{
			return TEXT_ILLEGAL_IDENTIFIER_PREFIX + value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		private static string GetIdentifierAsCLRStandardPrivateField(string identifier)
		{
			// One slot is reserved in front and then set to '_', so "name" gives "_Name".
			char[] chars = CopyString(ChangeFirstCharacterToUpper(identifier.ToCharArray()), 1, 0);
			chars[0] = '_';
			return new String(chars);
		}
	}
}
