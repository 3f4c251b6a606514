using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// A markup file of its own, a page or a user control: its directive, then its content. While
	/// it is written it is the active container, and the controls written inside it register
	/// themselves with it; IncludeChildControlsRegistrationMarkUp then puts their Register
	/// directives at the placeholder written after the directive. Containers written inside
	/// another one (a user control written while its page is written) are active until they are
	/// done, then the outer one is active again.
	/// </summary>
	public abstract class ExternalControlContainer : GenericDirective
	{
		private static readonly Stack<ExternalControlContainer> _ActiveContainers = new Stack<ExternalControlContainer>();

		private readonly List<ASPRegister> _Registrations = new List<ASPRegister>();
		private readonly bool _AssignCodeToCodeFile;

		/// <summary>
		/// assignCodeToCodeFile: the code file is named by CodeFile (web site) rather than
		/// CodeBehind (web application project).
		/// </summary>
		protected ExternalControlContainer(string directiveName, bool assignCodeToCodeFile)
			: base(directiveName)
		{
			_AssignCodeToCodeFile = assignCodeToCodeFile;
			PostStartTagList = new List<MarkUp>();
			PostStartTagList.Add(new TEXTNewLine());
			PostStartTagList.Add(new TEXTLiteral(ASPRegister.PLACEHOLDER_REGISTER_CONTROLS));
		}

		public string AssignedCode
		{
			get { return GetAttributeValue(_AssignCodeToCodeFile ? "CodeFile" : "CodeBehind"); }
			set { SetAttributeValue(_AssignCodeToCodeFile ? "CodeFile" : "CodeBehind", value); }
		}

		public string CodeFileBaseClass
		{
			get { return GetAttributeValue("CodeFileBaseClass"); }
			set { SetAttributeValue("CodeFileBaseClass", value); }
		}

		/// <summary>
		/// Registers the control with the container being written; a control registered twice, or
		/// when no container is being written, is left out.
		/// </summary>
		public static void RegisterControlToActiveContainer(ASPRegister register)
		{
			if (register != null && _ActiveContainers.Count > 0)
			{
				List<ASPRegister> registrations = _ActiveContainers.Peek()._Registrations;
				if (!register.IsContained(registrations))
					registrations.Add(register);
			}
		}

		internal static void RegisterControlToActiveContainer(TemplateProcessor.RegistrationInfo registrationInfo)
		{
			RegisterControlToActiveContainer(registrationInfo.GetRegistrationMarkup());
		}

		public override void WriteText(TextWriter output)
		{
			_ActiveContainers.Push(this);
			try
			{
				base.WriteText(output);
			}
			finally
			{
				_ActiveContainers.Pop();
			}
		}

		/// <summary>
		/// Replaces the registration placeholder in the text this container wrote with one Register
		/// directive per line for the controls registered while it was written. A null text is left
		/// alone.
		/// </summary>
		public void IncludeChildControlsRegistrationMarkUp(StringBuilder writtenText)
		{
			if (writtenText == null)
				return;
			StringBuilder registrations = new StringBuilder();
			foreach (ASPRegister register in _Registrations)
			{
				if (registrations.Length > 0)
					registrations.AppendLine();
				registrations.Append(register.ToStringBuilder());
			}
			writtenText.Replace(ASPRegister.PLACEHOLDER_REGISTER_CONTROLS, registrations.ToString());
		}
	}
}
