/*
 * Builds, entirely inside the constructor, the markup tree for an ASP.NET content element that
 * shows one entity as either a details view or a forms view. The constructor picks the entity's
 * primary-model class and builds server-side C# text from resource templates by replacing
 * placeholder markers with statements from the helper methods. It then wraps the view control, its
 * object data source and, for forms, an export control in a user-control bridge. The collected
 * script goes either into a runat=server script block or, when code is not kept in the ascx, to
 * the user control as base-class write parameters. IsValid and ActivityMessages report the
 * outcome.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;

namespace AlleNor.Modelling.MetaData
{
    public class ASPContentControl:ASPControl
    {
        /// <summary>
        /// Each marker must match the text inside the MarkupResources templates exactly;
        /// StringBuilder.Replace leaves the template unchanged when the marker is absent.
        /// </summary>
        private const string TEXT_PLACEHOLDER_BINARYASSIGNSTATEMENTS = "/-*binaryAssignStatements*-/";
        private const string TEXT_PLACEHOLDER_CASEFORNULLABLES =       "/-*CaseForNullables*-/";
        private const string TEXT_PLACEHOLDER_ENTITYFULLNAME =         "/*-FullEntityName-*/";
        private const string TEXT_PLACEHOLDER_ASSIGN_DEFAULTS =        "/-*AssignDefaultValuesForNulls*-/"; 

        /// <summary>
        /// Starts true and is always overwritten by the constructor: false when no primary-model
        /// class exists, otherwise set from the property count and, for forms views, from the
        /// data-source method flags.
        /// </summary>
        private bool _IsValid = true;
        private bool _UseWebAppProj;
        private string _MarkUpElementName = "asp:Content";
        private EntityModel _EntityModel;
        /// <summary>
        /// Read from the generation context; when true, the generated script is written as a
        /// literal into a server script block instead of being passed to the user control's
        /// base-class writer.
        /// </summary>
        private bool _KeepCodeInAscx;
        
        private RuntimeStatements _ASPGenerator;
        /// <summary>
        /// Passed to the user-control bridge as the base class and formatted as " :
        /// AlleNor.UI.FormBase " for the base-class write parameters.
        /// </summary>
        private string NAME_ALLENOR_UI_FORMBASE = "AlleNor.UI.FormBase";
        private string NAME_ALLENOR_UI_DETAILSVIEWBASE = "AlleNor.UI.DetailsViewBase";

        /// <summary>
        /// Kept as a markup attribute rather than a field, so it is emitted with the element's
        /// other attributes.
        /// </summary>
        public string ContentPlaceHolderID
        {
            get { return GetAttributeValue("ContentPlaceHolderID"); }
            set { SetAttributeValue("ContentPlaceHolderID", value); }
        }
        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        public bool IsValid
        {
            get { return _IsValid; }
            set { _IsValid = value; }
        }

        /// <summary>
        /// The object is only usable after this returns; IsPagingEnabled reaches the form view,
        /// addfloatinDivScript adds a trailing script literal, and codeLocation reaches the
        /// base-class write parameters.
        /// </summary>
        public ASPContentControl(Entity entity, ASPViewTypes viewType, EntityModel em, bool IsPagingEnabled, bool addfloatinDivScript, string codeLocation)
        {
            // The markup context's display type is reset to None before any child controls are
            // created.
            MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.None);
            _EntityModel = em;
            PostStartTagList = new List<MarkUp>(4);
            
                                    
            ActivityMessages = new ActivityMessages<string>(entity.Name);
            
            ID = entity.Name + "Content";
            ContentPlaceHolderID = "MainContent";
            runat = "server";
            // These context entries are cast directly, so a null or differently typed entry makes
            // the cast or unboxing throw.
            ASPRenderModes renderMode = (ASPRenderModes)GenerationManager.ActiveManager.Context["387ACEDCBEF74863A387D46BD639F10D"];
             _ASPGenerator = (RuntimeStatements)GenerationManager.ActiveManager.Context[KnownGenerators.ASPContentPageGenerator.ToString()];
            _UseWebAppProj = ASPUserControlBridge.Config.GenerateAspNetAsWebAppProject;
            _KeepCodeInAscx = (bool) GenerationManager.ActiveManager.Context["029510163510482a968E093D01440531"];
            
            RuntimeClass bizClass = null;                               
            // Only the first class of type PrimaryModel is used; when none exists, nothing is
            // built and IsValid ends up false.
            foreach (RuntimeClass rc in entity.Classes)
            {
                if (rc.Type != ClassTypes.PrimaryModel) continue;
                bizClass = rc;
                break;
            }

            if (bizClass != null)
            {
                // The placeholder holds any server script block, but it becomes a child of this
                // element only in StandAlone render mode; in other modes script blocks are still
                // added to it.
                MarkUpPlaceHolder markUpPlaceHolder = new MarkUpPlaceHolder(null);
                if (renderMode == ASPRenderModes.StandAlone)
                {
                    Children.Add(markUpPlaceHolder);
                }

                ASPScript scrCodeBehind = null;

                // Title, hidden entity-name input, view control and validation summary are all
                // placed inside this container further down.
                HTMLDiv origContainer = new HTMLDiv("FloatingContent", null, "FloatingContent");
                Children.Add(origContainer);
                
                MarkUp viewControl = null;
                ASPUserControlBridge userControl = null;

                bool hasScriptTags = false;

                // Collects script text in a fixed order: upload retrieval (forms only),
                // nullability checks (when any nullable input exists), then the export method
                // (forms only). A forms view with a byte[] property and a nullable int property
                // gets all three parts.
                StringBuilder scriptFragment = new StringBuilder();

                if (viewType == ASPViewTypes.FormsView)
                {
                    // The upload template is appended even when the class has no byte-array
                    // properties; the marker is then replaced with an empty string.
                    StringBuilder uploadCtrlStatements = GetUpLoadCtrlRetrieveStatements(bizClass);
                    scriptFragment.Append(MarkupResources.FileUploadRetrieval);
                    scriptFragment.Replace(TEXT_PLACEHOLDER_BINARYASSIGNSTATEMENTS, uploadCtrlStatements.ToString());
                }

                if (viewType == ASPViewTypes.DetailsView || viewType == ASPViewTypes.FormsView)
                {
                    // Both statement sets are always computed, but the default assignments are
                    // used only when the case statements are non-empty.
                    string nullCheckStatement_case = GetCaseStatementsForNullableTypeInputs(bizClass).ToString();
                    string nullCheckStatement_DefaultAssignment = GetDefaultAssignmentStatementsForNullableTypeInputs(bizClass).ToString();

                    // Only the nullable case statements decide whether a server script block is
                    // created here; when code is kept in the ascx, a block for the remaining upload
                    // and export text is created further down.
                    hasScriptTags = (!string.IsNullOrEmpty(nullCheckStatement_case));
                    if (hasScriptTags)
                    {
                        // This block is created only when nullable case statements exist;
                        // hasScriptTags records that and is passed on to the view controls.
                        scrCodeBehind = new ASPScript(null);
                        scrCodeBehind.type = "text/C#";
                        scrCodeBehind.runat = "server";                        
                        // The forms and details views use different nullability templates; all
                        // three markers are then filled in the appended text.
                        scriptFragment.Append(viewType == ASPViewTypes.FormsView
                        ? MarkupResources.NullabilityCheckForViewControls_FView
                        : MarkupResources.NullabilityCheckForViewControls_DView);
                        scriptFragment.Replace(TEXT_PLACEHOLDER_CASEFORNULLABLES, nullCheckStatement_case);
                        scriptFragment.Replace(TEXT_PLACEHOLDER_ENTITYFULLNAME, bizClass.GetFullName());
                        scriptFragment.Replace(TEXT_PLACEHOLDER_ASSIGN_DEFAULTS, nullCheckStatement_DefaultAssignment);
                        markUpPlaceHolder.Children.Add(scrCodeBehind);
                    }
                }

                if (viewType == ASPViewTypes.FormsView)
                {
                    scriptFragment.AppendLine().AppendLine(
                        MarkupResources.MethodTemplate_ExportDataBasedOnResultSetInfo.Replace(
                            TEXT_PLACEHOLDER_ENTITYFULLNAME, bizClass.GetFullName()));
                }

                // Covers a forms view with no nullable inputs, where upload and export text exist
                // but no block was created above; a details view without nullable inputs has an
                // empty fragment and gets no block.
                if (_KeepCodeInAscx && scrCodeBehind == null && scriptFragment.Length > 0)
                {
                    scrCodeBehind = new ASPScript(null);
                    scrCodeBehind.type = "text/C#";
                    scrCodeBehind.runat = "server";
                    markUpPlaceHolder.Children.Add(scrCodeBehind);
                }
                
                string ns = ASPUserControlBridge.GetUINamespace();
                StringBuilder sb = new StringBuilder(50);
                List<ControlDeclarationInfo> ctrlsToBeDeclared = new List<ControlDeclarationInfo>();
                //Returns True if the entity has any properties
                _IsValid = bizClass.Properties.Count > 0;

                // A single-slot array that holds the script block only when code is kept in the
                // ascx, otherwise null; both user-control constructors receive it.
                MarkUp[] markUps = new MarkUp[1];
                string baseclassname = null;
                if (_KeepCodeInAscx)
                {
                    markUps[0] = scrCodeBehind;
                }
                if (_IsValid)
                {
                    string uiGroupName = SiteNode.GetUIGroupName(entity.GroupName);

                    switch (viewType)
                    {
                        case ASPViewTypes.DetailsView:
                            baseclassname = string.Format(" : {0} ",NAME_ALLENOR_UI_DETAILSVIEWBASE);
                            // The details view's own data source is used with paging turned off.
                            ASPDetailsView detailsView = new ASPDetailsView(em, bizClass, hasScriptTags);                            
                            ASPObjectDataSource detailsViewDataSource = detailsView.GetObjectDataSource();
                            detailsViewDataSource.EnablePaging = "false";
                            userControl = new ASPUserControlBridge(uiGroupName, ns,
                                                                                          bizClass.ShortName,
                                                                                          InformationDisplayTypes.
                                                                                              DetailsView,
                                                                                          bizClass.Name, this,
                                                                                          0, renderMode, NAME_ALLENOR_UI_DETAILSVIEWBASE, hasScriptTags, null, false,markUps);
                            userControl.Children.Add(new TEXTNewLine());
                            userControl.Children.Add(detailsView);
                            userControl.Children.Add(detailsViewDataSource);
                            viewControl = userControl;

                            ctrlsToBeDeclared.Add(new ControlDeclarationInfo(detailsView));
                            ctrlsToBeDeclared.Add(new ControlDeclarationInfo(detailsViewDataSource));
                            break;
                        
                        case ASPViewTypes.FormsView:
                            baseclassname = string.Format(" : {0} ",NAME_ALLENOR_UI_FORMBASE);
                            bool PrimaryModelSelectMethodNotDefined, PrimaryModelInsertMethodNotDefined, PrimaryModelUpdateMethodNotDefined, PrimaryModelDeleteMethodNotDefined;
                            // Create reports through the four out flags which of the select,
                            // insert, update and delete methods it did not find on the class.
                            ASPObjectDataSource formsViewDataSource = ASPObjectDataSource.Create(em, bizClass,
                                                                                                  false,
                                                                                                  out PrimaryModelSelectMethodNotDefined,
                                                                                                  out PrimaryModelInsertMethodNotDefined,
                                                                                                  out PrimaryModelUpdateMethodNotDefined,
                                                                                                  out PrimaryModelDeleteMethodNotDefined);

                            formsViewDataSource.EnablePaging = "true";
                            // _IsValid becomes true only when at least one flag is true; with all
                            // four false the case breaks with viewControl null, so the later
                            // assembly is skipped and IsValid reports false.
                            _IsValid = (PrimaryModelSelectMethodNotDefined || PrimaryModelInsertMethodNotDefined ||
                                     PrimaryModelUpdateMethodNotDefined || PrimaryModelDeleteMethodNotDefined);
                            if (!_IsValid) break;

                            ASPFormView formsView = new ASPFormView(bizClass,
                                                                    PrimaryModelSelectMethodNotDefined,
                                                                    PrimaryModelInsertMethodNotDefined,
                                                                    PrimaryModelUpdateMethodNotDefined,
                                                                    PrimaryModelDeleteMethodNotDefined, em, IsPagingEnabled, hasScriptTags);
                            // Unlike the details view, this call always passes true in the
                            // hasScriptTags position.
                            userControl = new ASPUserControlBridge(uiGroupName, ns,
                                                                                          bizClass.ShortName,
                                                                                          InformationDisplayTypes.
                                                                                              FormsView,
                                                                                          bizClass.Name, this,
                                                                                          0, renderMode, NAME_ALLENOR_UI_FORMBASE, true, null, false,markUps);
                                                        
                            // The export control is built from the form view's active fields and
                            // ID and the user control's tag name, and is placed above the form
                            // view.
                            DataExportHtmlControl exprtHtmlCtrl = new DataExportHtmlControl(bizClass.Name, formsView.ActiveFields, userControl.TagName, false, formsView.ID);
                            userControl.Children.Add(new TEXTNewLine());
                            userControl.Children.Add(exprtHtmlCtrl);
                            userControl.Children.Add(new TEXTNewLine());

                            
                            userControl.Children.Add(formsView);
                            userControl.Children.Add(new TEXTNewLine());
                            userControl.Children.Add(formsViewDataSource);
                            viewControl = userControl;
                            
                            // Messages gathered by the user control are copied into this element's
                            // own list.
                            ActivityMessages.AddRange(viewControl.ActivityMessages);
                            // Arguments bind by position to hasDeleteMethod, hasInsertMethod,
                            // hasSelectMethod and hasUpdateMethod, so they receive the insert,
                            // update, delete and select flags in that order; each warning fires
                            // when its parameter is false.
                            WriteMissingMethodWarnings(InformationDisplayTypes.FormsView,
PrimaryModelInsertMethodNotDefined,
PrimaryModelUpdateMethodNotDefined, PrimaryModelDeleteMethodNotDefined, PrimaryModelSelectMethodNotDefined);
                            ctrlsToBeDeclared.Add(new ControlDeclarationInfo(formsView));
                            ctrlsToBeDeclared.Add(new ControlDeclarationInfo(formsViewDataSource));
                            break;
                        default:
                            // Only DetailsView and FormsView are supported; any other value throws
                            // here.
                            throw new System.InvalidOperationException(string.Format("Please specify a valid view. The Current view is {0}",viewType));
                    }
                }
                else
                {
                    ActivityMessages.AddWarning(string.Format("The {0} Information View will not be created", viewType), "The class has no properties");
                }


                // Both checks are needed because a forms view can break out of the switch with
                // viewControl still null.
                if (_IsValid && viewControl != null)
                {
                    if(scriptFragment != null && scriptFragment.Length > 0)
                    {
                        if (_KeepCodeInAscx)
                        {
                            scrCodeBehind.Children.Add(new TEXTLiteral(scriptFragment.ToString()));
                        }
                        else
                        {
                            // The fragment and the controls to declare are handed to the user
                            // control, with -1 in its integer slot; any script block already added
                            // to the placeholder stays there.
                            userControl.BaseClassWriteParameters = new UserControlBaseClassParameters(GetDisplayType(viewType), entity.Name, bizClass.Name, ns, scriptFragment, -1, ctrlsToBeDeclared, baseclassname, codeLocation);
                            scrCodeBehind = null;
                        }                                                
                    }
                    
                    HTMLDiv div = new HTMLDiv(null, null, "TitleContainer");
                    // The label ID is the class name plus "TitleLabel", and the class description
                    // is passed with the expanded class name.
                    ASPLabel lblTitle = new ASPLabel(bizClass.Name, bizClass.Name + "TitleLabel", CLRNamingManager.ExpandWordToSentenceByCapitalization(bizClass.Name), bizClass.Description, "LabelEntityTitle");
                    div.Children.Add(lblTitle);

                    origContainer.Children.Add(new TEXTNewLine());
                    origContainer.Children.Add(new TEXTNewLine()); 
                    // The hidden input carries the entity's class name; sb is cleared right after
                    // so the builder can be reused empty.
                    origContainer.Children.Add(new TEXTLiteral(sb.Append("<input id=\"_ActiveEntityName\" type=\"hidden\" value=\"").Append(bizClass.Name).Append("\" />").ToString()));
                    sb.Length = 0;

                    origContainer.Children.Add(new TEXTNewLine());
                    origContainer.Children.Add(div);
                    origContainer.Children.Add(new TEXTNewLine());                    
                    // Container order is: two new lines, hidden input, title div, view control,
                    // validation summary.
                    origContainer.Children.Add(viewControl);
                    origContainer.Children.Add(new TEXTNewLine());
                    origContainer.Children.Add(new ASPValidationSummary(bizClass.Name));

                    if (addfloatinDivScript)
                    {
                        // Added to this element directly, after the container, not inside it.
                        Children.Add(new TEXTLiteral(MarkupResources.ExecFloatingDivScript));
                    }
                }
            }
            else
            {
                _IsValid = false;
            }
        }
       
        /// <summary>
        /// Logs one warning per false parameter, each naming the display type and the operation
        /// (Delete, Create, Read, Update).
        /// </summary>
        void WriteMissingMethodWarnings(InformationDisplayTypes informationDisplayTypes, bool hasDeleteMethod, bool hasInsertMethod, bool hasSelectMethod, bool hasUpdateMethod)
        {
            if (!hasDeleteMethod)
            {
                ActivityMessages.AddWarning(string.Format("The {0} Information View may not have {1} functionality", informationDisplayTypes,
                                          "Delete"), "No suitable Delete method found");
            }
            if (!hasInsertMethod)
            {
                ActivityMessages.AddWarning(string.Format("The {0} Information View may not have {1} functionality", informationDisplayTypes,
                                          "Create"), "No suitable Create method found");
            }
            if (!hasSelectMethod)
            {
                ActivityMessages.AddWarning(string.Format("The {0} Information View may not have {1} functionality", informationDisplayTypes,
                                    "Read"), "No suitable Read method found");
            }
            if (!hasUpdateMethod)
            {
                ActivityMessages.AddWarning(string.Format("The {0} Information View may not have {1} functionality", informationDisplayTypes,
                                  "Update"), "No suitable Update method found");
            }
        }

        /// <summary>
        /// Maps the two supported view types; for any other value ThrowInvalidOps is called, and if
        /// it returns, None is the result.
        /// </summary>
        InformationDisplayTypes GetDisplayType(ASPViewTypes viewType)
        {
            var retVal = InformationDisplayTypes.None;            
            switch (viewType)
            {
                case ASPViewTypes.DetailsView:
                    retVal = InformationDisplayTypes.DetailsView;
                    break;               
                case ASPViewTypes.FormsView:
                    retVal = InformationDisplayTypes.FormsView;
                    break;
                default:
                    Exceptions.ThrowInvalidOps(string.Format("No display type has been assigned for the specified ASPViewTypes. ASPViewTypes={0}", viewType));
                    break;
            }
            return retVal;                    
        }

        /// <summary>
        /// Wraps the Comment_ASPNET_Missing_Functions text, formatted with the function name, in a
        /// new div.
        /// </summary>
        private static MarkUp MissingFunctionMarkup(string functionName) 
        {
            var m = new HTMLDiv();
            m.Children.Add(new TEXTLiteral(string.Format(Comments.Comment_ASPNET_Missing_Functions, functionName)));
            return m;
        }

        /// <summary>
        /// For each property whose encapsulated field is a nullable DateTime, emits a new line, 15
        /// spaces and an assignment; a property BirthDate yields "rowView.BirthDate =
        /// rowView.BirthDate.GetValueOrDefault();". With no such property the builder stays empty.
        /// </summary>
        private StringBuilder GetDefaultAssignmentStatementsForNullableTypeInputs(RuntimeClass bizClass)
        {
            StringBuilder statements = new StringBuilder(200);

            List<ClassProperty> codeGenParseFields;
            List<ClassProperty> properties = bizClass.GetAllProperties(_EntityModel, out codeGenParseFields);
            
            ClassField codeGenField;
            foreach (ClassProperty property in properties)
            {
                codeGenField = property.EncapsulatedField;
                if (codeGenField != null && MetaType.IsDateTime(codeGenField.TypeName) && codeGenField.IsNullable)
                {
                    statements.AppendLine();
                    statements.Append("               ").Append("rowView.").Append(property.Name).Append(" = rowView.").Append(property.Name).Append(".GetValueOrDefault();");
                }
            }

            return statements;
        }

        /// <summary>
        /// Emits one line per byte-array field, keyed by the field name and reading the upload
        /// control whose ID comes from ASPFileUpload.CreateId; a field Photo yields
        /// formValues["Photo"] = GetBytesFromUploadControl(&lt;CreateId("Photo")&gt;,
        /// DefaultFormView);. Properties without an encapsulated field are skipped.
        /// </summary>
        public StringBuilder GetUpLoadCtrlRetrieveStatements(RuntimeClass bizClass)
        {
            StringBuilder statements = new StringBuilder();

            List<ClassProperty> codeGenParseFields;
            List<ClassProperty> properties = bizClass.GetAllProperties(_EntityModel, out codeGenParseFields);
            int count = properties.Count;
            ClassField codeGenField;
            for (int i = 0; i < count; i++)
            {
                codeGenField = properties[i].EncapsulatedField;
                if (codeGenField != null && MetaType.IsByteArray(codeGenField.TypeName))
                {
                    statements.AppendFormat("{0}formValues[\"{1}\"] = GetBytesFromUploadControl(\"{2}\", DefaultFormView);", "            ", codeGenField.Name, ASPFileUpload.CreateId(codeGenField.Name)).AppendLine();
                }
            }
            return statements;
        }

        /// <summary>
        /// Emits a switch case for each nullable primitive field that is not an entity collection;
        /// for a field Age the case sets formValues[key] to null when it is null or "" and then
        /// breaks.
        /// </summary>
        public StringBuilder GetCaseStatementsForNullableTypeInputs(RuntimeClass bizClass)
        {
            StringBuilder statements = new StringBuilder(100);
            statements.AppendLine();

            List<ClassProperty> codeGenParseFields;
            List<ClassProperty> properties = bizClass.GetAllProperties(_EntityModel, out codeGenParseFields);
            int count = properties.Count;
            int nullableCount = 0;
            for (int i = 0; i < count; i++)
            {
                ClassField codeGenField = properties[i].EncapsulatedField;
                if (codeGenField != null && !codeGenField.IsEntityCollection && codeGenField.IsNullable && MetaType.IsPrimitiveValueType(codeGenField.TypeName))
                {
                    nullableCount++;
                    statements.Append("                  ").Append("case ").Append('"').Append(codeGenField.Name).AppendLine("\":");

                    // DateTime fields also treat a value equal to a default-constructed instance
                    // of their type name as empty.
                    if (MetaType.IsDateTime(codeGenField.TypeName))
                    {
                        statements.Append("                     ").Append("if (formValues[key]==null || formValues[key].Equals(\"\") || formValues[key].Equals(new ").Append(codeGenField.TypeName).AppendLine("()))");
                    }
                    else
                    {
                        statements.Append("                     ").AppendLine("if (formValues[key]==null || formValues[key].Equals(\"\"))");
                    }
                    statements.Append("                        ").AppendLine("formValues[key] = null;").Append("                     ").AppendLine("break;");
                }
            }

            if (nullableCount == 0)
            {
                // Dropping the leading newline as well makes the result an empty string when no
                // property qualifies; the constructor treats an empty string as "no nullable
                // inputs" and then adds no nullability checks.
                statements.Length = 0;
            }

            return statements;
        }

        /// <summary>
        /// Adds nothing to the base writer; output comes from the children built in the
        /// constructor.
        /// </summary>
        public override void WriteText(TextWriter output)
        {
            base.WriteText(output);            
        }
    }
}
