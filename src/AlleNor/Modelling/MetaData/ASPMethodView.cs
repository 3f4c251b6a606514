/*
 * Builds the markup tree of a user control that runs one business method. It has an input section
 * with a control for each input parameter, submit and clear buttons, and a results section of
 * grids plus a hidden results textbox. The constructor copies config and generation-context
 * settings and then calls Initialize. Initialize groups the parameters, builds the controls, and
 * calls the virtual GetIntroSection and AddOutputDisplayControls, which ASPSearchView overrides.
 * It then either embeds the generated code as a server script or stores base-class write
 * parameters for separate output. Children are appended in a fixed order: script, intro, inputs,
 * buttons, results.
 */
using System;
using System.Collections.Generic;
using AlleNor.Data;
using AlleNor.Diagnostics;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.TypeMapping;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData {
#region ASPMethodView
public class ASPMethodView : MarkUpPlaceHolder {

    EntityModel _EntityModel;
    bool _IsPagingEnabled;
    RuntimeClass _BusinessClass;
    MethodSignature _Method;
    int _InstanceNumber;
    string _UINamespace;
    bool _IsInputControlsSectionEnabled;
    UIControlsGenerationModes _UIControlGenerationMode;
    /// <summary>
    /// When true, the generated code goes into a script block in the markup; otherwise it goes into
    /// _BaseClassWriteParameters.
    /// </summary>
    bool _KeepCodeInAscx;
    string _ControlBaseClass;
    bool _UseWebProj;
    /// <summary>
    /// Set only in Initialize, on the non-script path when IsValid holds; otherwise it stays null.
    /// </summary>
    UserControlBaseClassParameters _BaseClassWriteParameters;
    InputControlTypes _InputControlType;
    List<ClassField> _ActiveFields;

    public string runat {
      set { SetAttributeValue("runat", value); }
      get { return GetAttributeValue("runat"); }
    }

    /// <summary>
    /// After Initialize this holds whatever AddOutputDisplayControls reported. That is null in the
    /// base version when the return type does not resolve to a model collection class.
    /// </summary>
    public List<ClassField> ActiveFields { get { return _ActiveFields; } }
    
    /// <summary>
    /// Initialize reads this only after the output controls are built. Only changes made before
    /// that point, such as in an AddOutputDisplayControls override, affect the generated children.
    /// </summary>
    bool _IsValid = true;

    internal UserControlBaseClassParameters BaseClassWriteParameters { get { return _BaseClassWriteParameters; } }

    public EntityModel EntityModel { get { return _EntityModel; } }

    public bool IsInputControlsSectionEnabled {
      set { _IsInputControlsSectionEnabled = value; }
      get { return _IsInputControlsSectionEnabled; }
    }

    public MethodSignature Method {
      set { _Method = value; }
      get { return _Method; }
    }

    public bool IsPagingEnabled {
      set { _IsPagingEnabled = value; }
      get { return _IsPagingEnabled; }
    }

    public UIControlsGenerationModes UIControlGenerationMode {
      set { _UIControlGenerationMode = value; }
      get { return _UIControlGenerationMode; }
    }

    /// <summary>
    /// Virtual and read during Initialize, which runs inside this constructor, so an override is
    /// already in effect for derived views.
    /// </summary>
    public virtual bool UseCustomPaging { get { return (_IsPagingEnabled && _Method.QueryType == DataCentricOperationTypes.ResolvedTertiaryQueryPaged); } }

    public bool IsValid {
      set { _IsValid = value; }
      get { return _IsValid; }
    }

    public RuntimeClass BusinessClass {
      set { _BusinessClass = value; }
      get { return _BusinessClass; }
    }

    /// <summary>
    /// These are IDs of members a base class already declares. On the non-script path,
    /// RemoveControlsAlreadyDeclaredInBaseClass drops declarations whose identity matches one of
    /// them.
    /// </summary>
    string[] _BaseClassControlDeclarationList = new string[] {
      "txtResults",
      "btnSubmit",
      "btnClear",
      "PnlError",
      "txtErrors",
      "btnFirstPage",
      "btnPreviousPage",
      "btnNextPage",
      "btnLastPage",
      "btnAdvPaging",
      "txtStartRowNumber",
      "CustomPagingPanel",
      "ResultsGridView",
      "ddlPageNr",
      "ddlPageSize",
      "txtPageSize"
    };


    /// <summary>
    /// parent must be non-null because its ActivityMessages are read. All fields are assigned
    /// before Initialize because it reads them.
    /// </summary>
    public ASPMethodView (MarkUp parent, RuntimeClass bizClass, EntityModel em, bool isPagingEnabled, 
      string controlId, MethodSignature method, int instanceNumber, string uiNamespace, string controlBaseClass, 
      InputControlTypes inputControlType) : base(controlId){
      _InputControlType = inputControlType;
      this.ActivityMessages = parent.ActivityMessages;
      _IsInputControlsSectionEnabled = ASPUserControlBridge.Config.IsInputControlSectionEnabled;
      _UIControlGenerationMode = ASPUserControlBridge.Config.UIControlsGenerationMode;
      // IntroductionDisabled forces the input section on whatever the config says. In Initialize's
      // switch this mode falls into the default, collapsible branch.
      if (_UIControlGenerationMode == UIControlsGenerationModes.IntroductionDisabled) {
	_IsInputControlsSectionEnabled = true;
      }
      this.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
      _EntityModel = em;
      this.runat = "server";
      _IsPagingEnabled = isPagingEnabled;
      _BusinessClass = bizClass;
      _Method = method;
      _InstanceNumber = instanceNumber;
      _UINamespace = uiNamespace;
      // Both flags are unboxed from the active generation context by key, so the cast fails if the
      // stored value is not a bool.
      _KeepCodeInAscx = (bool) GenerationManager.ActiveManager.Context["029510163510482a968E093D01440531"];
      _UseWebProj = (bool) GenerationManager.ActiveManager.Context["589CB2ED55CA46ca90415B7B576D676A"];
      _ControlBaseClass = controlBaseClass;
      // Starts empty so ActiveFields is not null before Initialize replaces it.
      _ActiveFields = new List<ClassField>();
      Initialize();
    }

    void Initialize() {


      // With no method, nothing is added and the view renders empty.
      if (_Method != null) {

        MarkUp intro = null;
        HTMLCollapsibleDIV inputControlSectionComponent;
        HTMLDiv inputControlSectionContainer; //holds all controls that make up the input section.
        MarkUp inputControlSectionComponentInitiator; //an HTMLCollapse control or the HTMLDiv sent as an input control container.
               

        List<ClassField> cmInputParms = _Method.InputParameters;
        // UnCollapsible uses a plain div with no intro. Every other mode takes the intro from
        // GetIntroSection and a collapsible div: controls go into its Container, while the
        // collapsible itself is what gets added to Children.
        switch (_UIControlGenerationMode) {

          case UIControlsGenerationModes.UnCollapsible:
            inputControlSectionContainer = new HTMLDiv("methodInputs", null, null);
            inputControlSectionComponentInitiator = inputControlSectionContainer;
            break;

          case UIControlsGenerationModes.Collapsible :
          default:

            intro = GetIntroSection();
            inputControlSectionComponent = new HTMLCollapsibleDIV("methodInputs", "inputs", "Inputs");
            inputControlSectionContainer = inputControlSectionComponent.Container;
            inputControlSectionComponentInitiator = inputControlSectionComponent;
            break;
        }
	    

	      //verify whether the method has a primary key as a parameter.
	      string primaryPKField = null;
	      RuntimeClass.DerivePrimaryKeys(cmInputParms, ref primaryPKField);

	      int primaryKeyParms = 0;

	      // Parameters are grouped by name, so a range pair shares one list. For example, two
	      // OrderDate parameters (start and end) give one key "OrderDate" holding two entries.
	      Dictionary<string, List<FieldAndControl>> fieldsAndControlsDict = new Dictionary<string, List<FieldAndControl>>();

	      //the list of fields for these search columns act as instructions regarding what columns should be rendered.
        foreach (ClassField cf in cmInputParms) {

          // Null parameters, BizEntityCollection parameters, entity collections and outputs get no
          // input control.
          if (cf != null && cf.InstanceClassification != InstanceClassifications.BizEntityCollection) {

            if (cf.InPrimaryKey) primaryKeyParms++;
            if (!cf.IsEntityCollection && !cf.IsOutput) {
		          string fieldName=cf.Name;
              List<FieldAndControl> fieldInstances; 
              if (fieldsAndControlsDict.ContainsKey(fieldName))
                fieldInstances=fieldsAndControlsDict[fieldName];
              else {
                fieldInstances = new List<FieldAndControl>(2);
                fieldsAndControlsDict.Add(fieldName, fieldInstances);
              }
              fieldInstances.Add(new FieldAndControl(cf, null));
            }
          }
        }

	      MarkUp container;
	      // Each group gets its own div whose id is the field name, with a shared CSS class.
	      foreach (KeyValuePair<string, List<FieldAndControl>> kvp in fieldsAndControlsDict) {
		      List<FieldAndControl> fieldInstances = kvp.Value;
		      string containerId = kvp.Key;
          container = new HTMLDiv();
          ((HTMLDiv)container).id = containerId;
          ((HTMLDiv)container).Class = "MethodViewInputControlsContainer";


        // More than one instance of a name is rendered as a range.
        if (fieldInstances.Count > 1) {
          
          HTMLCollapsibleDIV collapsibleContainer = null; 
          // Only the first instance's TypeName is checked, against the exact string "DateTime".
          if (fieldInstances[0].Field.TypeName == "DateTime") {            
            collapsibleContainer = new HTMLCollapsibleDIV(containerId + "Range", containerId + "Range", containerId +" Range: ") ;
            container = collapsibleContainer.Container;
            for (int j = 0; j < fieldInstances.Count; j++) {
              HTMLDiv innerContainer = new HTMLDiv();
              innerContainer.Class = "MethodViewInputControl" ;
              FieldAndControl fnc = fieldInstances[j];
              // RangeRole Start gets the "Start date:" label; any other role gets " End date:".
              // Each control sits in its own inline div.
              fnc.Control = (ASPInputWebControl) ASPChildTemplate.AddControlsToEditTemplate(innerContainer, fnc.Field, false, true, true, ((fnc.Field.RangeRole==RangeRoles.Start) ? "Start date:" : " End date:"), "InlineDiv", _BusinessClass, null, false);
              container.Children.Add(innerContainer);
              ASPInputWebControl.SetAttributesForControlType(fnc.Control, _InputControlType);
            }
            // The outer collapsible, not its inner Container, is what gets added to the input
            // section.
            container = collapsibleContainer;
          }
          else {   //this is an ordinary numeric range
            // A numeric range gets a "<name> range: " label span, and both controls go straight
            // into the group div.
            HTMLGenericElement startSpan = new HTMLGenericElement("span");
            startSpan.Children.Add(new TEXTLiteral(containerId + " range: "));
            container.Children.Add(startSpan);
            foreach (FieldAndControl fnc in fieldInstances) {
              fnc.Control = (ASPInputWebControl) ASPChildTemplate.AddControlsToEditTemplate(container, fnc.Field, false, true, true,((fnc.Field.RangeRole==RangeRoles.Start) ? " Start value: " : " End value: "), null, _BusinessClass, null, false);
              ASPInputWebControl.SetAttributesForControlType(fnc.Control, _InputControlType);
            }
          }
        }
        else {
          // The helper returns either the input control or an HTMLToggledVisibilityDIVs. In the
          // second case the first child of its first container is taken as the control, and the
          // cast throws if it is neither.
          MarkUp mu = ASPChildTemplate.AddControlsToEditTemplate(container, fieldInstances[0].Field, false, true, true, null, null, _BusinessClass, null, false);
          if (mu is ASPInputWebControl)
            fieldInstances[0].Control = (ASPInputWebControl) mu;
          else
			fieldInstances[0].Control = (ASPInputWebControl) ((HTMLToggledVisibilityDIVs) mu).FirstContainer.Children[0];
		  ASPInputWebControl.SetAttributesForControlType(fieldInstances[0].Control, _InputControlType);
		}
        // With the section disabled, controls are still built and recorded in
        // fieldsAndControlsDict for code generation and declarations, but they are left out of the
        // markup.
        if (_IsInputControlsSectionEnabled) 
		  inputControlSectionContainer.Children.Add(container);
	    }        
      
        // Flattens every group's controls so each one gets a member declaration.
        List<MarkUp> inputControlsProper = new List<MarkUp>();
        foreach (KeyValuePair<string, List<FieldAndControl>> kvp in fieldsAndControlsDict) {
          List<FieldAndControl> fieldInstances = kvp.Value;
          if (fieldInstances != null)
            inputControlsProper.AddRange(fieldInstances.ConvertAll<MarkUp>(p => p.Control));
        }


        //submit control container
        if (inputControlSectionContainer.Children.Count == 0) 
          inputControlSectionComponentInitiator = null;

        // The buttons' IDs, btnSubmit and btnClear, also appear in
        // _BaseClassControlDeclarationList.
        HTMLDiv submitDiv = new HTMLDiv();
	    ((HTMLDiv)submitDiv).id= "action";

        ASPButton submit = new ASPButton(_BusinessClass.Name,"btnSubmit","submit");
        ASPButton clear = new ASPButton(_BusinessClass.Name,"btnClear","clear");

        ((ASPButton) submit).OnClick = "btnSubmit_Click";
        ((ASPButton) clear).OnClick = "btnClear_Click";

        submitDiv.Children.Add(submit);
        submitDiv.Children.Add(clear);
	
	  
        // create the results control container which will hold all of the results holders
		  
        List<string> allGridColumnNames;
        MarkUp result;
        ASPTextBox resultsTextbox;
        List<ControlDeclarationInfo> controlsToDeclare;
        List<ClassField> activeFields;
		// result is the results container. resultsTextbox may be null, as in ASPSearchView.
		AddOutputDisplayControls(out allGridColumnNames, out result, out resultsTextbox, out controlsToDeclare, out activeFields);
		  _ActiveFields = activeFields;
	
		List<ControlDeclarationInfo> allControlsToDeclare = new List<ControlDeclarationInfo>();
        allControlsToDeclare.AddRange(controlsToDeclare);
		allControlsToDeclare.AddRange(submitDiv.Children.ConvertAll<ControlDeclarationInfo>(p=> new ControlDeclarationInfo(p)));
		allControlsToDeclare.AddRange(inputControlsProper.ConvertAll<ControlDeclarationInfo>(p=> new ControlDeclarationInfo(p)));
		// The error panel and error textbox are always listed. On the non-script path they are
		// dropped if their identity matches the base-class list.
		allControlsToDeclare.Add(new ControlDeclarationInfo( new ASPPanel(null, null, "PnlError")));
		allControlsToDeclare.Add(new ControlDeclarationInfo(new ASPTextBox("Errors"))); 
		// When invalid, no children are added and _BaseClassWriteParameters stays null.
		if (IsValid) {
        
          TEXTLiteral searchResultsErrorsPanelInitializer = new TEXTLiteral(MarkupResources.SearchErrorHandlingPanel);
          switch(_UIControlGenerationMode){
            
            case UIControlsGenerationModes.UnCollapsible:
              result.Children.Add(searchResultsErrorsPanelInitializer);
              break;
            
            default: 
            case  UIControlsGenerationModes.Collapsible:
              HTMLCollapsibleDIV collapsibleResultContainer = new HTMLCollapsibleDIV("results", "results", "Results");
              // The child references are copied into the collapsible and result is replaced. The
              // original div, with its id and ResultsSection class, is therefore not emitted. The
              // error panel literal comes last.
              collapsibleResultContainer.Container.Children.AddRange(result.Children);
              collapsibleResultContainer.Container.Children.Add(searchResultsErrorsPanelInitializer);
              result = collapsibleResultContainer;
              break;
            }

          
		  #region string resultGridId,string helperRoutineName
		  // Taken from the results textbox ID; null when there is no textbox.
		  string resultGridId = (resultsTextbox!=null)?resultsTextbox.ID:null;
          // For example, method "FindOrders" gives "FindOrdersHelper", which is passed for both
          // helper-name arguments.
          string helperRoutineName = _Method.Name + "Helper";
          #endregion

          #region Generate the markup snippet that captures the parameters provided by the user in the view.
          UserInputCodeCreator cspcc = new UserInputCodeCreator(InformationDisplayTypes.SearchResult, _Method, 
              (allGridColumnNames == null)?null:allGridColumnNames.ToArray(),
              resultGridId, fieldsAndControlsDict, _BusinessClass, null,
              _IsPagingEnabled, UseCustomPaging, null, helperRoutineName, helperRoutineName);
          // Extraction statements are included only when the input controls are actually in the
          // markup.
          cspcc.IncludeUIInputExtractionStatements = _IsInputControlsSectionEnabled;
          #endregion




          ASPScript modelCodeScriptSnippet;

		  if (_KeepCodeInAscx) {
            // The generated code module becomes a server-side script block typed text/C#.
            modelCodeScriptSnippet = new ASPScript(cspcc.GetCodeModule().ToString());
            modelCodeScriptSnippet.type="text/C#";
            modelCodeScriptSnippet.runat="server";

          }
		  else {
			  string usercontrolInheritDirective = null;
			  if (!string.IsNullOrEmpty(_ControlBaseClass)) {
				  // For example, base class "MyBase" gives the directive " :MyBase"; with none,
				  // the directive stays null.
				  usercontrolInheritDirective = String.Format(" :{0}", _ControlBaseClass);
			  }
   			  // Runs first, so the write parameters receive a declaration list without IDs the
   			  // base class already declares.
   			  RemoveControlsAlreadyDeclaredInBaseClass(allControlsToDeclare);
			  _BaseClassWriteParameters = cspcc.CreateBaseClassWriteParameters(_BusinessClass.ShortName, _Method.Name, _UINamespace, _InstanceNumber, allControlsToDeclare, usercontrolInheritDirective);
			  modelCodeScriptSnippet = null;
          }

          if (modelCodeScriptSnippet!=null) {
            Children.Add(modelCodeScriptSnippet);
            Children.Add(new TEXTNewLine());
          }

          if (intro != null) {
            Children.Add(intro);
		    Children.Add(new HTMLBreak());
            Children.Add(new TEXTNewLine());
          }

          // This is null when no group was placed in the input section, so an empty section is
          // left out.
          if (inputControlSectionComponentInitiator != null) {
            Children.Add(inputControlSectionComponentInitiator);
            Children.Add(new TEXTNewLine());
          }
	      // The submit and clear buttons appear only with the input section.
	      if (_IsInputControlsSectionEnabled) { 
            Children.Add(submitDiv);
		    Children.Add(new HTMLBreak());
            Children.Add(new TEXTNewLine());
	    }
          Children.Add(result);

		}

      }
    }

    /// <summary>
    /// The base view has no intro; ASPSearchView overrides this.
    /// </summary>
    internal virtual MarkUp GetIntroSection() { return null; }

    /// <summary>
    /// Builds one grid for the primary result and one for each subtype that resolves to a model
    /// class. It returns the first grid, or null.
    /// </summary>
    internal virtual ASPGridView AddOutputDisplayControls (out List<string> resultGridNames, out MarkUp resultsContainer, out ASPTextBox resultsTextbox, out List<ControlDeclarationInfo> controlsToDeclare, out List<ClassField>activeFields) {

      activeFields = null;
      List<string> outputGridCaptions = null;

      resultsContainer = new HTMLDiv("results", null, "ResultsSection");

      List<ASPGridView> grdList;

      ReturnType rt = _Method.ReturnType;
      resultGridNames = new List<string>(5); // the container must hold the names of all the grids that are being displayed for the result
      // so that the user may dynamically alter the number of records displayed per page.
      outputGridCaptions = new List<string>(5); 
      grdList = new List<ASPGridView>(5);

      outputGridCaptions = new List<string>(5);
      RuntimeClass resultType = null;
      // Only collection return types are looked up, by their item type, in the primary model.
      if (rt.IsCollection)
        resultType = _EntityModel.FindClass(rt.ItemTypeName, rt.ItemNamespace, ClassTypes.PrimaryModel);

      ASPGridView grd;
      //we first create a grid for the primary result of the operation.
      if (resultType != null) {        
        
		      //we must filter all the non-collection biz properties because we are not interested in displaying them in a results grid.
        List<ClassProperty> additonalClasses;
        List<ClassProperty> allClassProperties = resultType.GetAllProperties(_EntityModel, out additonalClasses);
        // Collection-typed properties are dropped, so the grid shows only scalar columns.
        List<ClassProperty> cmNonBizProps = allClassProperties.FindAll(
          delegate(ClassProperty cp) {
		          return !cp.ReturnType.IsCollection;
		      });


		  List<ClassField> resultFields = ClassProperty.GetEncapsulatedFields(cmNonBizProps);
          activeFields = resultFields; 
          grd = new ASPGridView(ASPGridView.DeriveID("grid"), base.DisplayType, resultType.Name, "grid", false, null, resultFields, resultType, true, "The operation yielded no results.", null);
          outputGridCaptions.Add(String.Format("Result 1, {0} list", resultType.Name));
        } else {
    		// If no model class is found, a plain grid is built, named after the return type or
    		// "Result" when the name is empty.
    		string resultName = (String.IsNullOrEmpty(rt.Name))? "Result":rt.Name;
          grd = new ASPGridView(ASPGridView.DeriveID("grid"), resultName, "The operation yielded no results.");
          outputGridCaptions.Add(String.Format("Result 1, {0} list", resultName));
        }

        grdList.Add(grd);
        resultGridNames.Add(grd.ID);
          
        // generate the grid views for the subtypes
        if (rt.SubTypes != null && rt.SubTypes.Count > 0) {
          // offset counts every subtype, including ones that do not resolve. For subtypes A, X
          // (unknown), B, this gives gridA0 with caption "Result 2, A list" and gridB2 with
          // caption "Result 4, B list". Captions and grids are appended together, so their indices
          // match.
          int offset = 0; 
          List<RuntimeClass> subTypes = new List<RuntimeClass>(rt.SubTypes.Count);
          foreach (MetaType mt in rt.SubTypes) {

            RuntimeClass subType = _EntityModel.FindClass(mt.ItemTypeName, mt.ItemNamespace,ClassTypes.PrimaryModel);
            if (subType == null) {
              offset++;
              continue;
            }

            subTypes.Add(subType);

            //the grid id for the additional queries
            string gridId = "grid" + subType.Name + offset.ToString() ;

	        string caption = String.Format("Result {0}, {1} list", offset+2,subType.Name);
            outputGridCaptions.Add(caption);
            //we must filter all the non-collection biz properties because we are not interested in displaying them in a results grid.
            List<ClassProperty> additonalClasses;
            List<ClassProperty> cmAllProps = subType.GetAllProperties(_EntityModel, out additonalClasses);   
            List<ClassProperty> cmNonBizProps = cmAllProps.FindAll(
                  delegate(ClassProperty cp) {
                    return !cp.ReturnType.IsCollection;
                  }
            );

			List<ClassField> resultFields = ClassProperty.GetEncapsulatedFields(cmNonBizProps);
			

            grd = new ASPGridView(ASPGridView.DeriveID(gridId), base.DisplayType, subType.Name, gridId,
                false, null,resultFields, subType, true,"The operation yielded no results.",null);

            grdList.Add(grd);
            resultGridNames.Add(grd.ID);

            offset++;
          }
        }      
            
      // Every grid starts with built-in paging and the shared page-change handler.
      foreach (ASPGridView g in grdList) {
        g.AllowPaging=("true");
        g.OnPageIndexChanging=("ResultsGridView_PageIndexChanging");
      }

      //Construct the textbox used for storing the results
	  resultsTextbox = new ASPTextBox("Results", true);
      ASPTextBox.SetMultiLine(resultsTextbox);
      resultsTextbox.Visible = "false";

	  controlsToDeclare = new List<ControlDeclarationInfo>();
      controlsToDeclare.Add(new ControlDeclarationInfo(resultsTextbox));


      //lets build the resulting markup for the results (except textbox)
      //The paging markup is also added as needed
      
      if (grdList != null) {
        // With custom paging, the paging controls are declared, and the first grid loses its
        // built-in paging and handler. The paging markup literal is appended after the grids.
        if (UseCustomPaging) {
            
          controlsToDeclare.AddRange(GetCustomPagingMarkUpControls());
          // ADD RESULT PAGING        
          grdList[0].AllowPaging = "false";  
          grdList[0].OnPageIndexChanging = null;
        }

        if (grdList != null) controlsToDeclare.AddRange(grdList.ConvertAll<ControlDeclarationInfo>(p=>new ControlDeclarationInfo(p)));

        // Several grids are each wrapped in a collapsible with id "<gridId>Container" and the
        // caption at the same index. A single grid is added directly.
        if (grdList.Count > 1) {
          for (int j = 0; j < grdList.Count; j++) {
            ASPGridView g1 = grdList[j];
            string grdContainerId = g1.ID + "Container";
            HTMLCollapsibleDIV containerDiv = new HTMLCollapsibleDIV(grdContainerId, grdContainerId, outputGridCaptions[j]);
            containerDiv.CascadeIndentation = true;
            containerDiv.Container.Children.Add(g1);
            resultsContainer.Children.Add(containerDiv);
          }
        }
        else if (grdList.Count == 1) {
          resultsContainer.Children.Add(grdList[0]);
        } else {
          grdList = null;
        }


        if (UseCustomPaging)
          resultsContainer.Children.Add(new TEXTLiteral(MarkupResources.SearchViewPagingMarkUp));
      }



      resultsContainer.Children.Add(resultsTextbox);

      return (grdList != null && grdList.Count>0)?grdList[0]:null;
    }

    /// <summary>
    /// These controls are only wrapped for declaration and never added to Children; the visible
    /// paging markup is the SearchViewPagingMarkUp literal. All nine IDs appear in
    /// _BaseClassControlDeclarationList.
    /// </summary>
    internal List<ControlDeclarationInfo> GetCustomPagingMarkUpControls() {

      return new List<ControlDeclarationInfo>(10){
                    new ControlDeclarationInfo (new HTMLDiv(){id="CustomPagingPanel"}), 
                    new ControlDeclarationInfo (new ASPButton("FirstPage"){ID="btnFirstPage"}),
                    new ControlDeclarationInfo (new ASPButton("PreviousPage"){ID="btnPreviousPage"}),
                    new ControlDeclarationInfo (new ASPButton("NextPage"){ID="btnNextPage"}),
                    new ControlDeclarationInfo (new ASPButton("LastPage"){ID="btnLastPage"}),
                    new ControlDeclarationInfo (new ASPButton("AdvPaging"){ID="btnAdvPaging"}),
                    new ControlDeclarationInfo (new ASPTextBox("StartRowNumber"){ID="txtStartRowNumber"}),
                    new ControlDeclarationInfo (new ASPDropDownList("PageNr","ddlPageNr", false, null, null, null){ID="ddlPageNr"}),
                    new ControlDeclarationInfo (new ASPTextBox("PageSize"){ID="txtPageSize"})
              
                  };
    } 

    /// <summary>
    /// Iterates backwards so RemoveAt does not shift entries not yet visited. Null entries and
    /// entries with no control are removed too. Matching is case-sensitive and ordinal.
    /// </summary>
    void RemoveControlsAlreadyDeclaredInBaseClass(List<ControlDeclarationInfo> controlsToDeclare) {
    
      List<string> baseClassControlIDList = new List<string>(_BaseClassControlDeclarationList);
      for (int j = controlsToDeclare.Count-1; j >= 0; j--) {
      
		ControlDeclarationInfo cdi = controlsToDeclare[j];
		if (cdi == null || cdi.Control == null || baseClassControlIDList.Find(delegate(string p) { return String.Equals(p, cdi.Control.DeclarativeIdentity, StringComparison.Ordinal); }) != null) {
		  controlsToDeclare.RemoveAt(j);    
		}
      }
    }

	/// <summary>
	/// For example, "FindOrders" gives "FindOrdersSortInput". ASPSearchView uses this name for its
	/// hidden sort field and its grid.
	/// </summary>
	public static string GetSortInputName(string methodName) { return String.Format("{0}SortInput", methodName); }


} // ends public class ASPMethodView : MarkUpPlaceHolder
#endregion






} // ends namespace AlleNor.Modelling.MetaData
