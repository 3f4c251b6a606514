/*
 * Base for descriptors written as triple-slash comment lines, each line starting with "/// " and
 * having no line ending. The constructor ties Exclude to the active generation manager's
 * class-comment setting. The static helpers turn descriptor lists into either one joined line of
 * raw text or indented multi-line comment text. The generic overloads first ask a provider for its
 * descriptors.
 */
namespace AlleNor.Modelling.MetaData {
    using System;
    using System.Collections.Generic;
	using System.IO;
	using System.Text;

    using AlleNor.Modelling.GenerationManagement;
    using AlleNor.Modelling.Generators;

	// ********************************************
	public abstract class CodeDescriptor : MetaDataDescriptor {
		// ==================================================
		public CodeDescriptor(string userComment, IEnumerable<string> typeComment, IEnumerable<string> instanceComment) : base(userComment, typeComment, instanceComment) {
			try{
				// Any exception here, such as no active manager, leaves the descriptor included.
				Exclude = !(GenerationManager.ActiveManager.WriteClassComments);
			}catch{
				Exclude = false;
			}
		}
		// --------------------------------------------------
		public override string LineStart {
			get {
				return @"/// ";
			}
		}
		// --------------------------------------------------
		public override string LineEnd {
			get {
				return String.Empty;
			}
		}
		// --------------------------------------------------
		public override string IdentityAttributeName {
			get { return null; }
		}
		// ==================================================
		public static System.Text.StringBuilder GetCombinedDescriptionFromComments(MethodSignature source, string joinString, CommentExpressionModes commentMode) {
			// The expression context is swapped for one in the requested comment mode while
			// descriptors are gathered, then restored, so the source keeps its earlier context
			// afterwards.
			CodeExpressionContext previousContext = source.ExpressionContext;
			source.ExpressionContext = new CodeExpressionContext(source.ExpressionContext, commentMode);

			System.Text.StringBuilder result = GetCombinedDescriptionFromComments<CommentSummaryElement>(source, joinString);
			source.ExpressionContext = previousContext;

			// For primary-key queries in WCF REST, REST custom or Web API modes, the instance "if
			// null" comment text is removed from the combined result.
			if (source.QueryType == DataCentricOperationTypes.PrimaryKeys) {
				if (commentMode == CommentExpressionModes.WCFRest || commentMode == CommentExpressionModes.WCFRestCustom || commentMode == CommentExpressionModes.WCFWebApi) {
					result.Replace(AlleNor.Modelling.Comments.Comment_Instance_IfNull, string.Empty);
				}
			}

			return result;
		}
		// --------------------------------------------------
		public static System.Text.StringBuilder GetCombinedDescriptionFromComments<T>(IMetaDataDescriptorProvider<T> source, string joinString) where T : MetaDataDescriptor {
			IList<MetaDataDescriptor> result;

			// A null source yields an empty builder rather than an exception.
			if (source != null){
				result = source.GetDescriptors();
			}else{
				result = null;
			}

			return GetCombinedDescriptionFromComments(result, joinString);
		}
		// --------------------------------------------------
		public static System.Text.StringBuilder GetCombinedDescriptionFromComments(IList<MetaDataDescriptor> comments, string joinString) {
			StringBuilder result = new StringBuilder();

			if (comments != null) {
				using(StringWriter output = new StringWriter(result)) {
					foreach (MetaDataDescriptor md in comments) {
						// Each descriptor is left in single-line mode after this call, which also
						// resets its child separator to a space.
						md.WriteMode = WriteModes.SingleLine;
						md.WriteContent(output, joinString);
					}
				}
			}

			return result;
		}
		// --------------------------------------------------
		public static System.Text.StringBuilder GetCommentText<T>(IMetaDataDescriptorProvider<T> source, string indentation) where T : MetaDataDescriptor {
			// Unlike the combined-description overload, this one needs a non-null source.
			IList<MetaDataDescriptor> comments = source.GetDescriptors();
			return GetCommentText(comments, indentation);
		}
		// --------------------------------------------------
		public static System.Text.StringBuilder GetCommentText(IList<MetaDataDescriptor> comments, string indentation) {
			StringBuilder result = new StringBuilder(100);
			StringWriter writer = new StringWriter(result);

			int commentCount = 0;
			// An empty list gives an empty builder; the list itself must not be null.
			if (comments.Count > 0) {
				MetaDataDescriptor desc = comments[0];

				if (!desc.Exclude) {
					WriteDescriptor(writer, desc, indentation);
					commentCount ++;
				}

				for (int i = 1; i < comments.Count; i++) {
					desc = comments[i];

					if (!desc.Exclude) {
						// A line break is written before each included descriptor after index 0,
						// so descriptors A and B give "A", newline, "B".
						writer.WriteLine();
						WriteDescriptor(writer, desc, indentation);
						commentCount ++;
					}
				}

				// The trailing newline is added only when at least one descriptor was written.
				if (commentCount > 0) {
					result.AppendLine();
				}
			}

			return result;
		}
		// --------------------------------------------------
		public static void WriteDescriptor(StringWriter sw, MetaDataDescriptor descriptor, string indentation) {
			if (!descriptor.Exclude) {
				// Null indentation becomes an empty string; setting Indentation also recomputes
				// the descriptor's child separator.
				if (string.IsNullOrEmpty(indentation)) {
					descriptor.Indentation = string.Empty;
				} else {
					descriptor.Indentation = indentation;
				}

				descriptor.WriteText(sw);
			}
		}
		// ==================================================
	}
	// ********************************************
}
