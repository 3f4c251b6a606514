/*
 * Turns an exception chain into text, one message per line from the outermost exception inward.
 * The text goes either to a given writer or into a new StringBuilder, and can be followed by a
 * heading and extra lines.
 */
using System;
using System.IO;
using System.Text;

namespace AlleNor.Diagnostics
{
	public static class ExceptionWriter
	{
		public static void Write(TextWriter tw, Exception exception)
		{
			while (exception != null)
			{
				tw.WriteLine(exception.Message);
				exception = exception.InnerException;
			}
		}

		public static StringBuilder GetMessages(Exception XC)
		{
			StringBuilder sb = new StringBuilder(100);
			using (StringWriter sw = new StringWriter(sb))
			{
				Write(sw, XC);
			}
			return sb;
		}

		public static StringBuilder GetMessages(Exception XC, params string[] additionalMessages)
		{
			StringBuilder sb = GetMessages(XC);
			// A null or empty list adds nothing, not even the heading.
			if (additionalMessages != null && additionalMessages.Length > 0)
			{
				sb.AppendLine();
				sb.AppendLine("Additional messages: ");
				foreach (string message in additionalMessages)
				{
					sb.AppendLine(message);
				}
			}
			return sb;
		}
	}
}
