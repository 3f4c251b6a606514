using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AlleNor.Collections;

namespace AlleNor.TextMerge.MSILLanguages
{
	/// <summary>
	/// Finds the method declarations of C# source text (a whole file, a class, or just members)
	/// and merges methods of a newer version of a text into an older one. Comments, strings and
	/// method bodies are skipped; constructors, operators, delegates and properties are not
	/// methods here.
	/// </summary>
	public class ClassParser
	{
		private static readonly HashSet<string> _Modifiers = new HashSet<string>(StringComparer.Ordinal)
		{
			"public", "private", "protected", "internal", "static", "virtual", "override", "abstract",
			"sealed", "new", "extern", "unsafe", "async", "partial", "readonly"
		};
		private static readonly HashSet<string> _NotMethods = new HashSet<string>(StringComparer.Ordinal)
		{
			"delegate", "event", "operator", "implicit", "explicit"
		};
		private static readonly Regex _ContainerKeyword = new Regex(@"\b(class|struct|interface|record|namespace)\b");
		private static readonly Regex _AttributeSection = new Regex(@"\[[^\]]*\]");

		private string _EndMarker;

		/// <summary>
		/// One group per method, named after it: Items[0] is the method name, followed (when
		/// includeParameters) by one "type|name" item per parameter, the type keeping modifiers such
		/// as out or ref; Value is the return type text (when includeReturnType).
		/// </summary>
		public NamedGroups<string> GetMethodSignatures(string text, bool includeReturnType, bool includeParameters)
		{
			NamedGroups<string> groups = new NamedGroups<string>();
			foreach (MethodDeclaration method in FindMethods(text))
			{
				NamedGroup<string> group = new NamedGroup<string>(method.Name);
				group.Items.Add(method.Name);
				if (includeReturnType)
				{
					group.Value = method.ReturnType;
				}
				if (includeParameters)
				{
					group.Items.AddRange(method.Parameters);
				}
				groups.Add(group);
			}
			return groups;
		}

		/// <summary>
		/// The text of the methods declared in newText between startMarker and endMarker (the
		/// whole text when a marker is missing) whose name and parameter types match no method of
		/// oldText, one after the other; empty when there are none. The end marker is kept for
		/// MergeText.
		/// </summary>
		public string GetNewMethods(string oldText, string newText, string startMarker, string endMarker)
		{
			_EndMarker = endMarker;

			HashSet<string> existing = new HashSet<string>(FindMethods(oldText).Select(p => p.Key), StringComparer.Ordinal);
			int regionStart = string.IsNullOrEmpty(startMarker) ? -1 : newText.IndexOf(startMarker, StringComparison.Ordinal);
			int regionEnd = string.IsNullOrEmpty(endMarker) ? -1 : newText.LastIndexOf(endMarker, StringComparison.Ordinal);
			if (regionStart < 0 || regionEnd < regionStart)
			{
				regionStart = 0;
				regionEnd = newText.Length;
			}

			StringBuilder result = new StringBuilder();
			foreach (MethodDeclaration method in FindMethods(newText))
			{
				if (method.NamePosition > regionStart && method.NamePosition < regionEnd && !existing.Contains(method.Key))
				{
					result.Append(newText, method.Start, method.End - method.Start).AppendLine();
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// oldText with methods inserted on their own lines before the end marker GetNewMethods was
		/// given, or, when oldText lacks it, before the closing brace of its first type (at the end
		/// when there is no type).
		/// </summary>
		public string MergeText(string oldText, string methods)
		{
			if (string.IsNullOrEmpty(methods))
			{
				return oldText;
			}
			if (!methods.EndsWith("\n", StringComparison.Ordinal))
			{
				methods += Environment.NewLine;
			}

			int position = string.IsNullOrEmpty(_EndMarker) ? -1 : oldText.LastIndexOf(_EndMarker, StringComparison.Ordinal);
			if (position < 0)
			{
				position = FindFirstTypeEnd(Mask(oldText));
			}
			if (position < 0)
			{
				return oldText + Environment.NewLine + methods;
			}
			position = GetLineStart(oldText, position);
			if (position > 0 && oldText[position - 1] != '\n')
			{
				methods = Environment.NewLine + methods;
			}
			return oldText.Insert(position, methods);
		}

		/// <summary>text from start to endInclusive, both included.</summary>
		public static string GetAllInclusiveSubString(string text, int start, int endInclusive)
		{
			return text.Substring(start, endInclusive - start + 1);
		}

		#region parsing
		private sealed class MethodDeclaration
		{
			public string Name;
			public string ReturnType;
			public List<string> Parameters;
			public string Key;
			public int NamePosition;
			public int Start;
			public int End;
		}

		private static List<MethodDeclaration> FindMethods(string text)
		{
			List<MethodDeclaration> result = new List<MethodDeclaration>();
			if (string.IsNullOrEmpty(text))
			{
				return result;
			}
			string code = Mask(text);
			// true for the body of a type or namespace, whose members are declarations
			Stack<bool> blocks = new Stack<bool>();
			int declarationStart = 0;
			int bracketDepth = 0;

			for (int i = 0; i < code.Length; i++)
			{
				bool atMemberLevel = blocks.Count == 0 || blocks.Peek();
				switch (code[i])
				{
					case '{':
						blocks.Push(_ContainerKeyword.IsMatch(_AttributeSection.Replace(code.Substring(declarationStart, i - declarationStart), " ")));
						declarationStart = i + 1;
						break;
					case '}':
						if (blocks.Count > 0)
						{
							blocks.Pop();
						}
						declarationStart = i + 1;
						break;
					case ';':
						declarationStart = i + 1;
						break;
					case '[':
						bracketDepth++;
						break;
					case ']':
						bracketDepth--;
						break;
					case '(':
						if (atMemberLevel && bracketDepth == 0)
						{
							int close = FindClosing(code, i, '(', ')');
							if (close < 0)
							{
								return result;
							}
							MethodDeclaration method = ReadMethod(text, code, declarationStart, i, close);
							if (method != null)
							{
								result.Add(method);
								declarationStart = method.End;
								i = method.End - 1;
							}
							else
							{
								i = close;
							}
						}
						break;
				}
			}
			return result;
		}

		private static MethodDeclaration ReadMethod(string text, string code, int declarationStart, int open, int close)
		{
			string header = _AttributeSection.Replace(code.Substring(declarationStart, open - declarationStart), " ");
			if (header.IndexOfAny(new[] { '=', ')', '(' }) >= 0)
			{
				return null;
			}
			List<string> words = SplitWords(header);
			if (words.Any(p => _NotMethods.Contains(p)))
			{
				return null;
			}
			words.RemoveAll(p => _Modifiers.Contains(p));
			if (words.Count != 2)
			{
				return null;
			}

			int end = FindDeclarationEnd(code, close + 1);
			if (end < 0)
			{
				return null;
			}

			MethodDeclaration method = new MethodDeclaration();
			method.ReturnType = words[0];
			method.Name = words[1];
			method.NamePosition = open;
			method.Parameters = new List<string>();
			List<string> types = new List<string>();
			foreach (string parameter in SplitTopLevel(code.Substring(open + 1, close - open - 1), ','))
			{
				string declaration = _AttributeSection.Replace(parameter, " ");
				int equals = declaration.IndexOf('=');
				if (equals >= 0)
				{
					declaration = declaration.Substring(0, equals);
				}
				List<string> parts = SplitWords(declaration);
				if (parts.Count < 2)
				{
					continue;
				}
				string type = string.Join(" ", parts.Take(parts.Count - 1));
				method.Parameters.Add(type + "|" + parts[parts.Count - 1]);
				types.Add(Regex.Replace(type, @"\s", string.Empty));
			}
			method.Key = method.Name + "(" + string.Join(",", types) + ")";

			int first = declarationStart;
			while (first < open && char.IsWhiteSpace(code[first]))
			{
				first++;
			}
			method.Start = GetLineStart(text, first);
			method.End = end;
			return method;
		}

		/// <summary>
		/// The position after the body's closing brace, or after the ';' ending a body-less or
		/// expression-bodied declaration; -1 when neither follows.
		/// </summary>
		private static int FindDeclarationEnd(string code, int position)
		{
			int depth = 0;
			for (int i = position; i < code.Length; i++)
			{
				char c = code[i];
				if (c == '(' || c == '[')
				{
					depth++;
				}
				else if (c == ')' || c == ']')
				{
					depth--;
				}
				else if (depth == 0 && c == ';')
				{
					return i + 1;
				}
				else if (depth == 0 && c == '{')
				{
					int close = FindClosing(code, i, '{', '}');
					return close < 0 ? -1 : close + 1;
				}
				else if (depth == 0 && c == '}')
				{
					return -1;
				}
			}
			return -1;
		}

		private static int FindFirstTypeEnd(string code)
		{
			int declarationStart = 0;
			for (int i = 0; i < code.Length; i++)
			{
				char c = code[i];
				if (c == '{')
				{
					string header = code.Substring(declarationStart, i - declarationStart);
					Match keyword = _ContainerKeyword.Match(header);
					if (keyword.Success && keyword.Value != "namespace")
					{
						return FindClosing(code, i, '{', '}');
					}
					declarationStart = i + 1;
				}
				else if (c == '}' || c == ';')
				{
					declarationStart = i + 1;
				}
			}
			return -1;
		}

		private static int FindClosing(string code, int open, char openChar, char closeChar)
		{
			int depth = 0;
			for (int i = open; i < code.Length; i++)
			{
				if (code[i] == openChar)
				{
					depth++;
				}
				else if (code[i] == closeChar && --depth == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>Splits on separator where not inside &lt;&gt;, () or [].</summary>
		private static List<string> SplitTopLevel(string text, char separator)
		{
			List<string> parts = new List<string>();
			int depth = 0;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '<' || c == '(' || c == '[')
				{
					depth++;
				}
				else if (c == '>' || c == ')' || c == ']')
				{
					depth--;
				}
				else if (c == separator && depth == 0)
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}

		/// <summary>The whitespace-separated words, a generic type with spaces in it counting as one.</summary>
		private static List<string> SplitWords(string text)
		{
			List<string> words = new List<string>();
			foreach (string part in SplitTopLevel(Regex.Replace(text.Trim(), @"\s+", " "), ' '))
			{
				if (part.Length > 0)
				{
					words.Add(part);
				}
			}
			return words;
		}

		private static int GetLineStart(string text, int position)
		{
			int newLine = position == 0 ? -1 : text.LastIndexOf('\n', position - 1);
			int lineStart = newLine + 1;
			for (int i = lineStart; i < position; i++)
			{
				if (!char.IsWhiteSpace(text[i]))
				{
					return position;
				}
			}
			return lineStart;
		}

		/// <summary>
		/// The text with comments and string and character literals blanked out (line breaks
		/// kept), so positions stay the same.
		/// </summary>
		private static string Mask(string text)
		{
			char[] code = text.ToCharArray();
			int i = 0;
			while (i < code.Length)
			{
				char c = code[i];
				char next = i + 1 < code.Length ? code[i + 1] : '\0';
				int end;
				if (c == '/' && next == '/')
				{
					end = text.IndexOf('\n', i);
					end = end < 0 ? code.Length : end;
				}
				else if (c == '/' && next == '*')
				{
					end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
					end = end < 0 ? code.Length : end + 2;
				}
				else if (c == '"' || (c == '@' && next == '"') || c == '\'')
				{
					end = FindLiteralEnd(text, i);
				}
				else
				{
					i++;
					continue;
				}
				for (int k = i; k < end; k++)
				{
					if (code[k] != '\n' && code[k] != '\r')
					{
						code[k] = ' ';
					}
				}
				i = end;
			}
			return new string(code);
		}

		private static int FindLiteralEnd(string text, int start)
		{
			bool verbatim = text[start] == '@';
			char quote = verbatim ? '"' : text[start];
			int i = verbatim ? start + 2 : start + 1;
			while (i < text.Length)
			{
				char c = text[i];
				if (verbatim && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
				{
					i += 2;
				}
				else if (!verbatim && c == '\\')
				{
					i += 2;
				}
				else if (c == quote || (!verbatim && c == '\n'))
				{
					return i + 1;
				}
				else
				{
					i++;
				}
			}
			return text.Length;
		}
		#endregion
	}
}
