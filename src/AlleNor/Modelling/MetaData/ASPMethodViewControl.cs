using System.Collections.Generic;

using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// The content (asp:Content) of a page for one business method: a user control holding the
	/// method's view, an ASPSearchView for the class's primary search and an ASPMethodView for any
	/// other method. Invalid (IsValid false) when there is no method or its view is invalid.
	/// </summary>
	public class ASPMethodViewControl : ASPControl
	{
		private const string NAME_ALLENOR_UI_METHODVIEWBASE = "AlleNor.UI.MethodViewBase";

		private string _MarkUpElementName = "asp:Content";
		private bool _IsValid;

		public override string MarkUpElementName
		{
			get { return _MarkUpElementName; }
			set { _MarkUpElementName = value; }
		}

		public string ContentPlaceHolderID
		{
			get { return GetAttributeValue("ContentPlaceHolderID"); }
			set { SetAttributeValue("ContentPlaceHolderID", value); }
		}

		public new bool IsValid
		{
			get { return _IsValid; }
			set { _IsValid = value; }
		}

		/// <summary>
		/// classHierarchy is the class followed by its base classes; a method one of the base
		/// classes already has gets no view here.
		/// </summary>
		public ASPMethodViewControl(List<RuntimeClass> classHierarchy, RuntimeClass bizClass, bool isPagingEnabled, MethodSignature method, EntityModel em, int instanceNumber, bool addfloatinDivScript)
		{
			MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.None);
			ActivityMessages = new ActivityMessages<string>(bizClass.Name);
			ID = bizClass.Name + "Content";
			ContentPlaceHolderID = "MainContent";
			runat = "server";

			if (method == null || MethodSignature.HideBaseOperation(method, classHierarchy))
			{
				_IsValid = false;
				return;
			}

			ASPRenderModes renderMode = (ASPRenderModes)GenerationManager.ActiveManager.Context["387ACEDCBEF74863A387D46BD639F10D"];
			bool keepCodeInAscx = (bool)GenerationManager.ActiveManager.Context["029510163510482a968E093D01440531"];
			string ns = ASPUserControlBridge.GetUINamespace();

			ASPUserControlBridge userControl = new ASPUserControlBridge(SiteNode.GetUIGroupName(bizClass.GroupName), ns,
				bizClass.ShortName, InformationDisplayTypes.SearchResult, method.Name, this, instanceNumber, renderMode,
				NAME_ALLENOR_UI_METHODVIEWBASE, !keepCodeInAscx, null, false);

			ASPMethodView view;
			if (Flags.Is(method.UsageType, ModelUsageTypes.PrimarySearch))
				view = new ASPSearchView(userControl, bizClass, em, isPagingEnabled, method.Name, method, instanceNumber, ns, NAME_ALLENOR_UI_METHODVIEWBASE);
			else
				view = new ASPMethodView(userControl, bizClass, em, isPagingEnabled, method.Name, method, instanceNumber, ns, NAME_ALLENOR_UI_METHODVIEWBASE, InputControlTypes.Standard);

			_IsValid = view.IsValid;
			if (_IsValid)
			{
				userControl.Children.Add(view);
				userControl.BaseClassWriteParameters = view.BaseClassWriteParameters;

				HTMLDiv container = new HTMLDiv("FloatingContent", null, "FloatingContent");
				container.Children.Add(new TEXTNewLine());
				container.Children.Add(userControl);
				container.Children.Add(new TEXTNewLine());
				Children.Add(container);
				if (addfloatinDivScript)
					Children.Add(new TEXTLiteral(MarkupResources.ExecFloatingDivScript));
			}
			else
			{
				ActivityMessages.AddWarning(string.Format("The view of method {0} will not be created", method.Name), "The method view is invalid");
			}
		}
	}
}
