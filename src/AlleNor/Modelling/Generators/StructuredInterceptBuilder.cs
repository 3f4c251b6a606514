using System;
using System.Text;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
	/// <summary>
	/// Builds intercept code for stucture-based runtime objects for both partial and abstract class targets. It utilizes the IStructuredInterceptor
	/// interface to execute custom intercept code via marker codeblocks
	/// </summary>
	public abstract class StructuredInterceptBuilder : IStructuredInterceptBuilder
	{
		public const string TEXT_PLACEHOLDER_START_INTERCEPT = "//Start00Inter";
        public const string TEXT_PLACEHOLDER_END_INTERCEPT = "//End00Inter";

		public abstract StringBuilder PreStatment
		{
			get;
		}

		public abstract StringBuilder PostStatment
		{
			get;
		}

		public abstract void WriteStart();

        public abstract void WriteEnd(RuntimeClass parentClass, MethodSignature primaryMethod, string methodIndent, StringBuilder mainMethodBody, string returnVariableName);

		/// <summary>
		/// Strips the start and end marker comments from intercept text, then normalizes newlines;
		/// the builder is modified in place and also returned.
		/// </summary>
		public static StringBuilder NormalizeInterceptText(StringBuilder interceptContent)
		{
			// Markers must be removed before newline adjustment so the blank lines they leave
			// behind are collapsed too.
			interceptContent
				.Replace(TEXT_PLACEHOLDER_END_INTERCEPT, string.Empty)
				.Replace(TEXT_PLACEHOLDER_START_INTERCEPT, string.Empty);
            BaseClassCreator.AdjustNewlines(interceptContent, 3, 2);
            return interceptContent;
        }


	}
}
