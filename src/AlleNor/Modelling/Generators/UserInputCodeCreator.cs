/*
 * Generates C# source text for the code-behind base class of an ASP.NET user control that reads
 * user input, calls a search method on a business class and shows the result in grids or a
 * textbox. The constructor builds two signatures from the search method: one whose filter inputs
 * come from public properties of "this", and a modified one whose selector inputs are also renamed
 * with a "Param" suffix. GetProperties, GetSubmitMethod, GetClearMethod and
 * GetOperationNameProperty emit class members from those signatures and from the field/control
 * property groups, and GetCodeModule joins them in that order. CreateBaseClassWriteParameters
 * packages that text with a target folder, and the static WriteCodeBehindCode puts a body into the
 * code-behind template and writes it to a file. Most generated statements come from template
 * fragments whose "/-...-/" placeholders are replaced with names and types.
 */
using System;
using System.Collections.Generic;
using System.Text;

using AlleNor;
using AlleNor.Modelling.MetaData;
using AlleNor.Text;
using AlleNor.Diagnostics;
using AlleNor.DBMS.SqlServer;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.GenerationManagement;
namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Configured through the base constructor as a public partial class in the target class's
    /// namespace. GetClass adds the submit, clear and OperationName members after whatever the base
    /// class produces.
    /// </summary>
    internal class UserInputCodeCreator : BaseClassCreator
    {
        /// <summary>
        /// Name of the local variable in the generated OnSubmit that collects the result and is
        /// returned at the end of that method.
        /// </summary>
        public const string NAME_METHOD_RETURNVALUE = "methodReturnVal";
        /// <summary>
        /// When false, GetSubmitMethod emits no control-reading statements and GetClearMethod
        /// returns an empty builder.
        /// </summary>
        public bool IncludeUIInputExtractionStatements { get { return _IncludeUIInputExtractionStatements; } set { _IncludeUIInputExtractionStatements = value; } }
        /// <summary>
        /// Overwritten in the constructor from a generation-context entry, so the field initializer
        /// only applies before construction finishes.
        /// </summary>
        public bool UseWebAppProj { get { return _UseWebAppProj; } set { _UseWebAppProj = value; } }
        /// <summary>
        /// Markers inside template fragments. A Start/End pair holds the lower and upper bound of a
        /// range input, and a single-value input uses only the Start names.
        /// </summary>
        public const string PLACEHOLDER_STARTCONTROL = "/-StartControl-/";
        public const string PLACEHOLDER_ENDCONTROL = "/-EndControl-/";
        public const string PLACEHOLDER_SAFE_MAXVALUE = "/-SafeMaxValue-/";
        public const string PLACEHOLDER_SAFE_MINVALUE = "/-SafeMinValue-/";
        public const string PLACEHOLDER_FIELDTYPE = "/-FieldType-/";
        public const string PLACEHOLDER_STARTFIELDNAME = "/-StartFieldName-/";
        public const string PLACEHOLDER_ENDFIELDNAME = "/-EndFieldName-/";
        public const string PLACEHOLDER_STARTCONTROLVALUESTATEMENT = "/-StartControlValueStatment-/";
        public const string PLACEHOLDER_ENDCONTROLVALUESTATEMENT = "/-EndControlValueStatment-/";
        /// <summary>
        /// In the error-block fragment, replaced with the call, binding and output statements that
        /// AppendDataBindStatement builds.
        /// </summary>
        public const string PLACEHOLDER_GETANDBINDDATASTATMENTS = "/-GetAndBindDataStatments-/";
        public const string PLACEHOLDER_STARTFIELD_DEFAULTVALUE = "/-StartFieldDefaultValue-/";
        /// <summary>
        /// Replaced with one "Visible = false" or "Visible = true" line per result grid, or with
        /// nothing when the search method returns void.
        /// </summary>
        public const string PLACEHOLDER_SWITCH_GRID_VISIBILITY_OFF = "/-SwitchGridVisibility-/";
        public const string PLACEHOLDER_SWITCH_GRID_VISIBILITY_ON = "/-SwitchGridVisibilityOn-/";
        /// <summary>
        /// Replaced with the Validate parameter list that GetMethodCallParts produces.
        /// </summary>
        public const string PLACEHOLDER_PARAMETERLIST = "/-ParameterList-/";
        /// <summary>
        /// Marks where WriteCodeBehindCode inserts the generated body in the code-behind template.
        /// </summary>
        public const string PLACEHOLDER_CODE_BEHIND_BODY = "/-Body-/";
        InformationDisplayTypes _DisplayType;
        /// <summary>
        /// Grid 0 receives the main result. Grid i receives additional result set i-1 when the
        /// return type has subtypes.
        /// </summary>
        string[] _ResultGridNames;
        /// <summary>
        /// Copy of the search method whose non-output filter inputs are read from properties of
        /// "this". Names are left as they are.
        /// </summary>
        MethodSignature _SearchMethod;
        /// <summary>
        /// Key is a binder key. The value holds one field/control pair for a single input or two
        /// pairs for a start/end range, and only the first two are used.
        /// </summary>
        Dictionary<string, List<FieldAndControl>> _PropertyGroups;
        string _ResultTextboxName;
        RuntimeClass _TargetClass;

        /// <summary>
        /// Copy of the search method used for the generated call. Its non-output selectors and
        /// filters read from "this", and its selectors get the "Param" suffix.
        /// </summary>
        MethodSignature _ModifiedMethod;
        /// <summary>
        /// Supplies the operation-executed event delegates and the code folder for generated files.
        /// </summary>
        ASPContentPageGenerator _ASPGenerator;
        bool _UseWebAppProj = false;

        /// <summary>
        /// When true, the generated code sets ItemCount from totalCount, and post-search statements
        /// are added if there are result grids.
        /// </summary>
        bool _UseCustomPaging;
        bool _GeneratePaging;
        bool _IncludeUIInputExtractionStatements;
        /// <summary>
        /// For example, a field named "CustomerId" becomes "CustomerIdParam".
        /// </summary>
        private static string RenameFieldAsControlParameter(ClassField param)
        {
            return param.Name + "Param";
        }
        public UserInputCodeCreator(InformationDisplayTypes displayType, MethodSignature searchMethod, string[] resultGridNames,
        string resultTextboxName, Dictionary<string, List<FieldAndControl>> propertyGroups, RuntimeClass targetClass,
        List<ClassField> fieldDefinitions, bool generatePaging, bool useCustomPaging,
         IPersistanceAttributesProvider<EntityModel> parentGenerator, string className, string shortName)
            : base(targetClass.Namespace, className, "public", fieldDefinitions, false, ClassTypes.PrimaryModel, StructureTypes.PartialClass, null,
            parentGenerator, shortName)
        {
            // Only these two arguments are checked here. A null targetClass fails earlier, inside
            // the base constructor argument list.
            InputValidator.ArgumentNullCheck(searchMethod, "searchMethod");
            InputValidator.ArgumentNullCheck(propertyGroups, "propertyGroups");

            // A parent generator that is an ASPContentPageGenerator is used directly. Otherwise
            // the generator is taken from the active manager's context under the enum name. A null
            // entry casts to null and then fails at the first member access below.
            if (parentGenerator != null && parentGenerator is ASPContentPageGenerator)
            {
                _ASPGenerator = (ASPContentPageGenerator)parentGenerator;
            }
            else
            {
                _ASPGenerator = (ASPContentPageGenerator)GenerationManager.ActiveManager.Context[KnownGenerators.ASPContentPageGenerator.ToString()];
            }
            _DisplayType = displayType;

            // Unboxing cast: it throws if the context entry is missing or is not a bool.
            _UseWebAppProj = (bool)GenerationManager.ActiveManager.Context["589CB2ED55CA46ca90415B7B576D676A"];

            // Copied from the ASP generator so generated calls raise operation-executed events the
            // same way its other pages do.
            FireOnOperationExecutedEvent = _ASPGenerator.FireOnOperationExecutedEvent;
            AddOperationExecutedEventDefinition = _ASPGenerator.AddOperationExecutedEventDefinition;

            // Both signatures start from the same search method. The two loops below then change
            // their input parameters in different ways.
            _SearchMethod = new MethodSignature(searchMethod, searchMethod.Name);
            _ModifiedMethod = new MethodSignature(searchMethod, searchMethod.Name);

            // Output parameters and non-filter inputs keep their original input type.
            for (int i = 0; i < _SearchMethod.InputParameters.Count; i++)
            {
                ClassField cf = _SearchMethod.InputParameters[i];
                if (!cf.IsOutput && cf.InstanceClassification == InstanceClassifications.Filter)
                {
                    cf.ParameterOverride = MethodSignature.ParameterInputTypes.PublicProperty;
                    cf.ContainingInstanceName = "this";
                }
            }

            //modify public method to use controls as members.
            for (int i = 0; i < _ModifiedMethod.InputParameters.Count; i++)
            {
                // Output parameters stay method parameters, so their values can be read back after
                // the call.
                ClassField cf = _ModifiedMethod.InputParameters[i];
                if (!cf.IsOutput)
                {
                    // Selectors are renamed, so the call reads "<name>Param" properties. The
                    // GetFieldAssignmentStatement step in GetSubmitMethod works with both versions
                    // of these names.
                    if (cf.InstanceClassification == InstanceClassifications.Selector)
                    {
                        cf.ParameterOverride = MethodSignature.ParameterInputTypes.PublicProperty;
                        cf.ContainingInstanceName = "this";
                        cf.Name = RenameFieldAsControlParameter(cf);
                    }
                    else if (cf.InstanceClassification == InstanceClassifications.Filter)
                    {
                        cf.ParameterOverride = MethodSignature.ParameterInputTypes.PublicProperty;
                        cf.ContainingInstanceName = "this";
                    }
                }
            }

            _TargetClass = targetClass;
            _ResultGridNames = resultGridNames;
            _GeneratePaging = generatePaging;
            _PropertyGroups = propertyGroups;
            _UseCustomPaging = useCustomPaging;
            _ResultTextboxName = resultTextboxName;
        }

        public override StringBuilder GetClass(ref RuntimeClass rClass)
        {
            // Order of members: base content, then OnSubmit, then ClearControlValues (possibly
            // empty), then OperationName.
            StringBuilder classContent = base.GetClass(ref rClass);
            AppendClassMember(GetSubmitMethod(), classContent);
            classContent.AppendLine();
            AppendClassMember(GetClearMethod(), classContent);
            classContent.AppendLine();
            AppendClassMember(GetOperationNameProperty(), classContent);

            return classContent;
        }

        private StringBuilder GetOperationName()
        {
            // The operation name is the search method's own name, unchanged by the renaming in the
            // constructor.
            return new StringBuilder(_SearchMethod.Name);
        }

        public StringBuilder GetSubmitMethod()
        {
            MethodSignature oapplyFilterMethod = new MethodSignature(new ReturnType(MetaType.GetObject()), "OnSubmit", null, DataCentricOperationTypes.None, ModelUsageTypes.Unknown);
            // The generated method is an override of OnSubmit returning object. The container is
            // filled through MethodBodyWriter and finished by NormalizeContent.
            StringBuilder methodContainer = GetMethodContainer("OnSubmit", "override object", null, false);
            if (_IncludeUIInputExtractionStatements == true)
            {
                foreach (KeyValuePair<string, List<FieldAndControl>> kvp in _PropertyGroups)
                {
                    string binderKey = kvp.Key;
                    List<FieldAndControl> fieldAndControls = kvp.Value;

                    // Every group needs at least one pair. An empty list throws
                    // ArgumentOutOfRangeException at this index.
                    ClassField filterField1 = fieldAndControls[0].Field;
                    ASPInputWebControl control1 = fieldAndControls[0].Control;

                    if (fieldAndControls.Count > 1)
                    {
                        ClassField filterField2 = fieldAndControls[1].Field;
                        ASPInputWebControl control2 = fieldAndControls[1].Control;

                        // The type comes from the first field only. For example, a nullable field
                        // of type "DateTime" produces "DateTime?" for both bounds.
                        StringBuilder sb = GetValueTypeRangeStatement(filterField1.IsNullable, filterField1.TypeName, filterField1.NameAsParam, filterField2.NameAsParam, control1.ID, control2.ID);

                        // The leading newline separates each group's block, and PadLines indents
                        // every line to method-statement depth.
                        sb.Insert(0, Environment.NewLine);
                        MethodBodyWriter(sb.PadLines(SPACING_METHODSTATEMENT), methodContainer);
                    }
                    else
                    {
                        StringBuilder sb = GetValueTypeStatement(filterField1.IsNullable, filterField1.TypeName, filterField1.NameAsParam, control1.ID);
                        sb.Insert(0, Environment.NewLine);
                        MethodBodyWriter(sb.PadLines(SPACING_METHODSTATEMENT), methodContainer);
                    }
                }

                // Runs only after at least one group has been read. Both FindAll calls keep the
                // declaration order of parameters taken from the same search method, so the two
                // selector lists line up position by position.
                if (_PropertyGroups.Count > 0)
                {
                    StringBuilder methodDescription = BaseClassCreator.GetFieldAssignmentStatement(_SearchMethod.InputParameters.FindAll(cf => ((cf.InstanceClassification == InstanceClassifications.Selector) && !cf.IsOutput)),
                                                                _ModifiedMethod.InputParameters.FindAll(cf => ((cf.InstanceClassification == InstanceClassifications.Selector) && !cf.IsOutput)),
                        "this", null, MethodSignature.ParameterInputTypes.PublicProperty, MethodSignature.ParameterInputTypes.Parameter, SPACING_METHODSTATEMENT);
                    MethodBodyWriter(methodDescription, methodContainer);
                }
            }
            // Declared before the data-binding block so that block can assign it, and before the
            // final return statement.
            string methodReturnValueName = NAME_METHOD_RETURNVALUE;
            MethodBodyWriter(new StringBuilder(SPACING_METHODSTATEMENT).Append(string.Format("object {0} = null;", methodReturnValueName)), methodContainer);

            AppendDataBindStatement(methodContainer, methodReturnValueName);

            // AppendPostDataStatments adds nothing when there are no result grids.
            if (_UseCustomPaging)
            {
                AppendPostDataStatments(methodContainer);
            }


            MethodBodyWriter(new StringBuilder(SPACING_METHODSTATEMENT).Append(string.Format("return {0};", methodReturnValueName)), methodContainer);
            return NormalizeContent(methodContainer);
        }

        private void AppendPostDataStatments(StringBuilder methodContainer)
        {
            // A null or empty grid array means there is nothing to refresh after the search.
            if (_ResultGridNames != null && _ResultGridNames.Length > 0)
            {
                MethodBodyWriter(new StringBuilder(SearchAndCustomMethodsTemplates.CODE_FRAG_SEARCHVIEW_POST_SEARCH_STATEMENTS), methodContainer);
            }
        }
        public StringBuilder GetOperationNameProperty()
        {
            // Emits a protected string property whose value is the quoted operation name. For
            // example, a search method "FindOrders" gives the literal "\"FindOrders\"".
            StringBuilder methodContainer =
            new ClassProperty(new ReturnType(MetaType.GetString()), "OperationName",
                         string.Format("\"{0}\"", GetOperationName()), KEYWORD_PROTECTED, true, false) { IsRedefinition = true, Description = "returns the name of the data retrieval operation." }.CreateText();
            return methodContainer;
        }

        public StringBuilder GetClearMethod()
        {
            // The empty builder makes GetClass and GetCodeModule add no clear method when input
            // extraction is off.
            if (_IncludeUIInputExtractionStatements == true)
            {
                MethodSignature customQueryMethod = new MethodSignature(ReturnType.GetVoidReturnType(), "ClearControlValues", new List<ClassField>(0),
                                                                        DataCentricOperationTypes.None, ModelUsageTypes.Unknown);
                StringBuilder methodContainer = GetMethodContainer("ClearControlValues", "override void", null, false);

                foreach (KeyValuePair<string, List<FieldAndControl>> kvp in _PropertyGroups)
                {
                    string binderKey = kvp.Key;
                    List<FieldAndControl> fieldAndControls = kvp.Value;
                    ASPInputWebControl control1 = fieldAndControls[0].Control;

                    // Each control supplies its own reset statement. An empty result means that
                    // control has nothing to reset, so no line is written. The semicolon is added
                    // here.
                    StringBuilder c1ControlString = control1.GetUserReinitializationStatement();
                    if (c1ControlString.Length > 0)
                    {
                        AppendMethodLine(c1ControlString.Append(';'), methodContainer, SPACING_METHODSTATEMENT);
                    }

                    if (fieldAndControls.Count > 1)
                    {
                        ASPInputWebControl control2 = fieldAndControls[1].Control;

                        StringBuilder c2ControlString = control2.GetUserReinitializationStatement();

                        if (c2ControlString.Length > 0)
                        {
                            AppendMethodLine(c2ControlString.Append(';'), methodContainer, SPACING_METHODSTATEMENT);
                        }
                    }
                }

                // Emitted whenever extraction is on, whatever the value of _UseCustomPaging.
                AppendMethodLine(new StringBuilder("CustomPagingPanel.Visible = false;"), methodContainer, SPACING_METHODSTATEMENT);
                return NormalizeContent(methodContainer);
            }
            else
            {
                return new StringBuilder(0);
            }
        }

        /// <summary>
        /// Collects the call, binding and output statements in "line". It then places them in the
        /// error-block fragment together with the grid visibility switches, and writes the result
        /// into the method.
        /// </summary>
        private void AppendDataBindStatement(StringBuilder methodContainer, string methodReturnValueName)
        {
            string ResultTextboxName = _ResultTextboxName;
            string[] ResultGridNames = _ResultGridNames;
            StringBuilder ResultGridNamesVisible1 = new StringBuilder();
            StringBuilder ResultGridNamesVisible2 = new StringBuilder();
            RuntimeClass bizClass = _TargetClass;
            StringBuilder line = new StringBuilder(100);

            // Out parameters are declared in the generated code before the call and given their
            // type's default value, so they are assigned before use.
            List<ClassField> outParams = _SearchMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.OutParametersNoKeyWord);

            foreach (ClassField outParam in outParams)
            {
                AppendMethodLine(outParam.
                                    GetDeclaration().
                                    Append(" = ").
                                    Append(MetaType.GetDefaultAsString(outParam.TypeName)).
                                    AppendLine(";"),
                                    methodContainer, SPACING_METHODSTATEMENT);
            }

            ReturnType rt = _SearchMethod.ReturnType;
            bool rtISValueType = false;
            StringBuilder methodCallName = new StringBuilder(100);

            StringBuilder methodCallStatement;
            string validateCallParamList;
            string outParamList;

            // The parts come from the modified signature, so the call reads renamed selector
            // properties and filter properties of "this".
            GetMethodCallParts(_ModifiedMethod, out methodCallStatement, out outParamList, out validateCallParamList);

            // For example, namespace "N", class "C" and method "Find" give "N.C.Find". The builder
            // is then cleared and reused as scratch text by the Write* helpers.
            string fullMethodName = methodCallName.Append(bizClass.Namespace).Append(CHAR_DOT).Append(bizClass.Name).Append(CHAR_DOT).Append(_ModifiedMethod.Name).ToString();
            methodCallName.Length = 0;

            // A void return is written as a plain call. A return type with subtypes goes through
            // the multi-result-set path, and any other return type through the single-collection
            // path.
            if (rt.IsVoid)
            {
                WriteSingleResult(ResultTextboxName, bizClass, line, rt, methodCallStatement, methodCallName, validateCallParamList, outParamList, fullMethodName, methodReturnValueName);
            }
            else
            {
                if (rt.SubTypes != null && rt.SubTypes.Count > 0)
                {
                    WriteMultiCollectionResult(ResultGridNames, bizClass, line, methodCallStatement, methodCallName, validateCallParamList, outParamList, fullMethodName, methodReturnValueName);
                }
                else
                {
                    WriteSingleCollectionResult(rt.IsCollection, ResultGridNames, bizClass, line, methodCallStatement, methodCallName, validateCallParamList, outParamList, fullMethodName, methodReturnValueName);
                }

                ResultGridNamesVisible1.AppendLine();
                ResultGridNamesVisible2.AppendLine();


                // In the non-void path ResultGridNames must be non-null. For grids {"g1","g2"},
                // the ON text is "g1.Visible = true;" and "g2.Visible = true;", each on its own
                // line.
                for (int i = 0; i < ResultGridNames.Length; i++)
                {
                    string gridName = ResultGridNames[i];
                    ResultGridNamesVisible1.Append(SPACING_SUBMETHODSTATEMENT).
                                            Append(gridName).
                                            Append(".Visible = true;").AppendLine();

                    ResultGridNamesVisible2.Append(SPACING_SUBMETHODSTATEMENT).
                                            Append(gridName).
                                            Append(".Visible = false;").AppendLine();
                }
            }

            // Needs at least one out parameter and a textbox. The generated code writes the
            // textbox's existing text, then each out value on its own line, back into the textbox.
            if (outParams.Count > 0 && !string.IsNullOrEmpty(ResultTextboxName))
            {
                rtISValueType = true;
                line.AppendLine();
                line.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("System.Text.StringBuilder outputText = new System.Text.StringBuilder();").AppendLine();
                line.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("outputText.AppendLine();").AppendLine();
                if (rtISValueType)
                {
                    line.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("outputText.Append({0}.Text).AppendLine();", ResultTextboxName).AppendLine();
                }
                foreach (ClassField outParam in outParams)
                {
                    line.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("outputText.Append({0}).AppendLine();", outParam.NameAsParam).AppendLine();
                }
                line.Append(SPACING_SUBMETHODSTATEMENT).Append(ResultTextboxName).Append(CHAR_DOT).AppendFormat("Text = outputText.ToString();").AppendLine();
            }

            if (rtISValueType && !string.IsNullOrEmpty(ResultTextboxName))
            {
                line.Append(SPACING_SUBMETHODSTATEMENT).Append(ResultTextboxName).AppendLine(".Visible = true;");
            }

            // The error-block fragment wraps the generated statements. Its parameter list is the
            // same one used in the Validate calls.
            StringBuilder templet = new StringBuilder(100).
            Append(SearchAndCustomMethodsTemplates.CODE_FRAG_CUSTOMQUERY_GETDATA_ERRORBLOCK).
            Replace(PLACEHOLDER_GETANDBINDDATASTATMENTS, line.ToString()).
            Replace(PLACEHOLDER_PARAMETERLIST, validateCallParamList);

            // A void result binds no grid, so both visibility placeholders are removed.
            if (rt.IsVoid)
            {
                templet.Replace(PLACEHOLDER_SWITCH_GRID_VISIBILITY_OFF, string.Empty).
                    Replace(PLACEHOLDER_SWITCH_GRID_VISIBILITY_ON, string.Empty);
            }
            else
            {
                templet.Replace(PLACEHOLDER_SWITCH_GRID_VISIBILITY_OFF, ResultGridNamesVisible2.ToString()).
                       Replace(PLACEHOLDER_SWITCH_GRID_VISIBILITY_ON, ResultGridNamesVisible1.ToString());

            }

            MethodBodyWriter(templet, methodContainer);

        }

        /// <summary>
        /// For a void method the call is a bare statement and retVal stays null.
        /// WrapWithValidateMethod therefore emits Validate without an out argument and appends the
        /// wrapped call to "line".
        /// </summary>
        private void WriteSingleResult(string textBoxName, RuntimeClass bizClass, StringBuilder line, ReturnType rt, StringBuilder methodCallStatement, StringBuilder textBuilder, string validateCallParamList, string outParamList, string fullMethodName, string methodReturnValueName)
        {
            StringBuilder lineSb = new StringBuilder(100);
            string retVal;
            if (rt.IsVoid)
            {
                retVal = null;
                lineSb.Append(SPACING_SUBMETHODSTATEMENT)
                    .Append(bizClass.Namespace).Append(CHAR_DOT).Append(bizClass.Name).Append(CHAR_DOT).Append(methodCallStatement).Append(";");
            }
            else
            {
                retVal = "returnValue";
                line.Append(SPACING_SUBMETHODSTATEMENT).Append("object ").Append(retVal).AppendLine(";");
                lineSb.Append(SPACING_SUBMETHODSTATEMENT).Append(retVal).Append(" = ").
                                          Append(bizClass.Namespace).Append(CHAR_DOT).Append(bizClass.Name).Append(CHAR_DOT).Append(methodCallStatement).AppendLine(";");

                WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT, lineSb, outParamList, retVal, fullMethodName, false, FireOnOperationExecutedEvent);

                lineSb.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("if({0} != null)", retVal).AppendLine();
                lineSb.Append(SPACING_SUB_SUBMETHODSTATEMENT).Append(textBoxName).AppendFormat(".Text = {0}.ToString();", retVal);
            }

            // Puts the call inside an if on Validate and appends it to "line". textBuilder is left
            // empty afterwards.
            WrapWithValidateMethod(lineSb, retVal, validateCallParamList, textBuilder, line);
            lineSb.AppendLine().AppendFormat("{0}{1} = {2};", SPACING_SUBMETHODSTATEMENT, methodReturnValueName, retVal).AppendLine();

        }

        /// <summary>
        /// Declares "returnValue" as object, assigns it only when Validate succeeds, raises the
        /// operation-executed event, then binds the value to the first grid.
        /// </summary>
        private void WriteSingleCollectionResult(bool isCollection, string[] gridName, RuntimeClass bizClass, StringBuilder methodBody, StringBuilder methodCallStatement, StringBuilder textBuilder, string validateCallParamList, string outParamList, string fullMethodName, string methodReturnValueName)
        {

            string retVal;
            retVal = "returnValue";
            methodBody.Append(SPACING_SUBMETHODSTATEMENT).AppendFormat("object {0} = null;", retVal).AppendLine();

            // The parameter list follows retVal with no separator, so a non-empty list must carry
            // its own leading separator.
            CodeCreator.StartIF(SPACING_SUBMETHODSTATEMENT,
                textBuilder.AppendFormat("Validate(this, out {0}{1})", retVal, validateCallParamList).ToString()
                        , methodBody);

            methodBody.AppendLine();
            // Clears the caller's scratch builder so the next user receives it empty.
            textBuilder.Length = 0;

            methodBody.Append(SPACING_SUB_SUBMETHODSTATEMENT).Append(retVal).Append(" = ").
                Append(bizClass.Namespace).Append(CHAR_DOT).Append(bizClass.Name).Append(CHAR_DOT).Append(methodCallStatement).AppendLine(";");

            // The generated code refers to a variable named totalCount, which this method does not
            // declare.
            if (_UseCustomPaging)
            {
                methodBody.Append(SPACING_SUB_SUBMETHODSTATEMENT).AppendLine("ItemCount = totalCount;");
            }

            WriteOnOperationExecutedMethod(SPACING_SUB_SUBMETHODSTATEMENT, methodBody, outParamList, retVal, fullMethodName, false, FireOnOperationExecutedEvent);

            CodeCreator.EndIF(SPACING_SUBMETHODSTATEMENT, methodBody);
            methodBody.AppendLine();

            methodBody.AppendLine().AppendFormat("{0}{1} = {2};", SPACING_SUBMETHODSTATEMENT, methodReturnValueName, retVal).AppendLine();

            // A single object is wrapped in a one-element array so the grid can bind it, and null
            // stays null. For example: "(returnValue==null ? null : new object[] { returnValue
            // })".
            string dataSource = isCollection ? retVal : new StringBuilder("(").Append(retVal).Append("==null ? null : new object[] { ").
                                                                          Append(retVal).Append(" })").ToString();

            // Only the first grid is bound on this path. Any further grid names only get
            // visibility lines.
            methodBody.Append(SPACING_SUBMETHODSTATEMENT).Append(gridName[0]).Append(".DataSource = ").
            Append(dataSource).AppendLine(";");

            methodBody.Append(SPACING_SUBMETHODSTATEMENT).Append(gridName[0]).Append(CHAR_DOT).AppendLine("DataBind();");
        }

        /// <summary>
        /// Declares the typed return value, calls the method when Validate succeeds, binds the main
        /// result to grid 0, then binds each additional result set to the next grid.
        /// </summary>
        private void WriteMultiCollectionResult(string[] GridName, RuntimeClass bizClass, StringBuilder line, StringBuilder methodCallStatement, StringBuilder textBuilder, string validateCallParamList, string outParamList, string fullMethodName, string methodReturnValueName)
        {
            string retVal = "returnVal";
            ReturnType rt = _SearchMethod.ReturnType;
            // The declaration uses the search method's own return type rather than object, so
            // AdditionalResultsets can be read from it.
            line.Append(SPACING_SUBMETHODSTATEMENT).Append(rt.GetDeclaration(retVal, true, true, null)).AppendLine(";");

            CodeCreator.StartIF(SPACING_SUBMETHODSTATEMENT,
                textBuilder.AppendFormat("Validate(this, out {0}{1})", retVal, validateCallParamList).ToString()
                        , line);

            line.AppendLine();
            textBuilder.Length = 0;
            line.AppendFormat("{0}{1} = {2}.{3}.{4};",
                    SPACING_SUB_SUBMETHODSTATEMENT, retVal, bizClass.Namespace, bizClass.Name, methodCallStatement).AppendLine();
            WriteOnOperationExecutedMethod(SPACING_SUB_SUBMETHODSTATEMENT, line, outParamList, retVal, fullMethodName, false, FireOnOperationExecutedEvent);

            CodeCreator.EndIF(SPACING_SUBMETHODSTATEMENT, line);
            line.AppendLine().AppendFormat("{0}{1}={2};", SPACING_SUBMETHODSTATEMENT, methodReturnValueName, retVal).AppendLine();

            line.AppendFormat("{0}{1}.DataSource = {2};", SPACING_SUBMETHODSTATEMENT, GridName[0], retVal).AppendLine();
            line.Append(SPACING_SUBMETHODSTATEMENT).Append(GridName[0]).AppendLine(".DataBind();");
            int i = 1;

            // GridName needs at least SubTypes.Count + 1 entries, or an IndexOutOfRangeException
            // is thrown. With two subtypes, grid 1 gets AdditionalResultsets[0] and grid 2 gets
            // AdditionalResultsets[1].
            foreach (MetaType subItem in rt.SubTypes)
            {
                line.Append(SPACING_SUBMETHODSTATEMENT).Append(GridName[i]).AppendFormat(".DataSource = {0}.AdditionalResultsets[{1}];", retVal, i - 1).AppendLine();
                line.Append(SPACING_SUBMETHODSTATEMENT).Append(GridName[i]).AppendLine(".DataBind();");
                i++;
            }

        }


        /// <summary>
        /// Builds "Validate(this, out x&lt;params&gt;)", or "Validate(this&lt;params&gt;)" when the
        /// return value name is empty. It indents codeToWrap one extra tab and appends it to target
        /// inside that if block.
        /// </summary>
        private void WrapWithValidateMethod(StringBuilder codeToWrap, string returnValueName, string callParamList, StringBuilder textBuilder, StringBuilder target)
        {
            string str = !(string.IsNullOrEmpty(returnValueName)) ? ", out " : null;

            CodeCreator.StartIF(SPACING_SUBMETHODSTATEMENT,
                textBuilder.Append("Validate(this").Append(str).Append(returnValueName).Append(callParamList).Append(")").ToString(),
                        target);

            textBuilder.Length = 0;
            codeToWrap.Insert(0, Environment.NewLine);

            // PadLines returns a builder that is assigned to the local parameter. The caller's
            // builder is changed only by the Insert above.
            codeToWrap = codeToWrap.PadLines(SPACING_TAB);

            target.Append(codeToWrap);
            CodeCreator.EndIF(SPACING_SUBMETHODSTATEMENT, target);
            target.AppendLine();

        }





        /// <summary>
        /// Fills the range fragment with one type, the start and end field names, and the start and
        /// end control IDs. A nullable field adds "?" to the type.
        /// </summary>
        private StringBuilder GetValueTypeRangeStatement(bool isNullable, string fieldType, string startFieldName, string endFieldName, string startControl, string endControl)
        {
            if (isNullable)
            {
                fieldType = fieldType + "?";
            }

            StringBuilder methodBody = new StringBuilder(SearchAndCustomMethodsTemplates.CODE_FRAG_RANGE_ASSIGNMENT);
            methodBody.Replace(PLACEHOLDER_FIELDTYPE, fieldType).
                       Replace(PLACEHOLDER_STARTFIELDNAME, startFieldName).
                       Replace(PLACEHOLDER_ENDFIELDNAME, endFieldName).
                       Replace(PLACEHOLDER_STARTCONTROL, startControl).
                       Replace(PLACEHOLDER_ENDCONTROL, endControl);

            return methodBody;
        }
        /// <summary>
        /// String is checked first (case-insensitively), then Byte[], then nullable. So string and
        /// byte-array fields use their own fragments whatever the value of isNullable.
        /// </summary>
        private StringBuilder GetValueTypeStatement(bool isNullable, string fieldType, string fieldName, string controlName)
        {
            string blockStatementTemplate;
            bool isString = fieldType.Equals("String", StringComparison.OrdinalIgnoreCase);
            bool isByteArray = fieldType.Equals("Byte[]", StringComparison.OrdinalIgnoreCase);

            if (isString)
            {
                blockStatementTemplate = SearchAndCustomMethodsTemplates.CODE_FRAG_REFFIELD_ASSIGNMENT;

            }
            else if (isByteArray)
            {
                blockStatementTemplate = SearchAndCustomMethodsTemplates.CODE_FRAG_BYTEARRAYFIELD_ASSIGNMENT;

            }
            else if (isNullable)
            {
                blockStatementTemplate = SearchAndCustomMethodsTemplates.CODE_FRAG_NULLABLEFIELD_ASSIGNMENT;
            }
            else
            {
                blockStatementTemplate = SearchAndCustomMethodsTemplates.CODE_FRAG_FIELD_ASSIGNMENT;
            }



            StringBuilder methodBody = new StringBuilder(blockStatementTemplate);
            // Only the Start placeholders are replaced, because single-value fragments use no End
            // names.
            methodBody.Replace(PLACEHOLDER_FIELDTYPE, fieldType).Replace(PLACEHOLDER_STARTFIELDNAME, fieldName).Replace(PLACEHOLDER_STARTCONTROL, controlName);
            return methodBody;
        }

        internal StringBuilder GetCodeModule()
        {
            // Member order: properties, OnSubmit, then ClearControlValues and OperationName, each
            // joined with a newline.
            return GetProperties().AppendLine().Append(GetSubmitMethod()).AppendLine().Append(GetClearMethod().AppendLine().Append(GetOperationNameProperty()));

        }
        internal UserControlBaseClassParameters CreateBaseClassWriteParameters(string shortEntityName, string rootName, string namespaceName, int instanceNumber, List<ControlDeclarationInfo> controlsToDeclare, string inheritanceConstruct)
        {

            StringBuilder codeToWrite = GetCodeModule();

            // Generated base classes go in a "_Generated\ControlBase" folder under the ASP
            // generator's code folder.
            string codeLocation = _ASPGenerator.GetCodeFolder("_Generated\\ControlBase");

            return new UserControlBaseClassParameters(_DisplayType, shortEntityName, rootName, namespaceName, codeToWrite, instanceNumber, controlsToDeclare, inheritanceConstruct, codeLocation);
        }

        internal static string WriteCodeBehindCode(InformationDisplayTypes displayType, string shortEntityName, string rootName, string namespaceName, StringBuilder codeToWrite, int instanceNumber, List<ControlDeclarationInfo> controlsToDeclare, string inheritanceConstruct, string codeLocation)
        {
            bool useWebAppProject = ASPUserControlBridge.Config.GenerateAspNetAsWebAppProject;

            StringBuilder aSSemblySb = new StringBuilder(100);
            // The control root folder is read from the generation context under a fixed key and
            // must be non-empty. It is checked before any name or path is built.
            string parentFolder = (string)GenerationManager.ActiveManager.Context["ECCB44AD94FE43c397A2383DB2673300"];


            InputValidator.InvalidOperationIfNullOrEmptyCheck(parentFolder, "ctlRootFolder");

            string controlClassName = ASPUserControlBridge.CreateTagName(rootName, instanceNumber, displayType, null);
            // For example, tag name "OrderSearch1" becomes "OrderSearch1Base" and file
            // "OrderSearch1Base.cs" when an inheritance construct is given.
            if (!string.IsNullOrEmpty(inheritanceConstruct))
            {
                controlClassName = controlClassName + "Base";
            }
            string codeFileName = controlClassName + ".cs";
            string parentFolderName;
            // Without an explicit location, the file goes in a per-entity subfolder of the context
            // root folder.
            if (string.IsNullOrEmpty(codeLocation))
            {

                parentFolderName = aSSemblySb.Append(parentFolder).Append("\\").Append(shortEntityName).ToString();

            }
            else
            {
                parentFolderName = codeLocation;
            }

            List<ClassField> controlFields;

            // Declared controls become protected fields, followed by their property definitions,
            // and both are placed before the generated body.
            if (controlsToDeclare != null && controlsToDeclare.Count > 0)
            {
                controlFields = ControlDeclarationInfo.GetFieldDefinitionsFromMarkUp(controlsToDeclare);
                StringBuilder aSSembly = new StringBuilder();
                aSSembly.AppendLine();
                controlFields.ForEach(p => aSSembly.AppendFormat("{0}{1} {2} {3};{4}", SPACING_CLASSMEMBER, KEYWORD_PROTECTED, p.TypeName, p.Name, Environment.NewLine));
                aSSembly.AppendLine();
                ControlDeclarationInfo.WritePropertyDefinition(aSSembly, controlsToDeclare);
                aSSembly.AppendLine();
                aSSembly.Append(codeToWrite);
                codeToWrite = aSSembly;

            }


            // Class name, inheritance construct, namespace and body are substituted into the
            // code-behind template, and the text is written under parentFolderName.
            StringBuilder codeContainer = new StringBuilder(AspNetLayerFiles.UserControlCodeBehindTemplate_2);
            codeContainer.Replace("[ClassName]", controlClassName);
            codeContainer.Replace("[InheritanceConstruct]", inheritanceConstruct);
            codeContainer.Replace("[Namespace]", namespaceName);
            codeContainer.Replace(PLACEHOLDER_CODE_BEHIND_BODY, codeToWrite.ToString());
            ASPUserControlBridge.WriteCodeToFile(codeContainer.ToString(), codeFileName, parentFolderName);
            return codeFileName;
        }

        /// <summary>
        /// Emits a public property for each selector input of the modified method, using names that
        /// carry the "Param" suffix. Each property is filled from a view-state template.
        /// </summary>
        public StringBuilder GetProperties()
        {
            var ssb = new StringBuilder(100);

            foreach (ClassField param in _ModifiedMethod.InputParameters)
            {
                //don't create filters, since filters are gotten from one or two user controls
                if ((param.InstanceClassification == InstanceClassifications.Selector))
                {
                    ssb.AppendLine();

                    string paramTypeDefinition = param.GetTypeDefinitionName();
                    ClassProperty p = new ClassProperty(new ReturnType(paramTypeDefinition, param.NamespaceName, param.IsEntityCollection, param.GetTypeDefinitionName(), paramTypeDefinition), param.NameAsProperty, null, KEYWORD_PUBLIC, false, false);

                    if (!param.IsValueType.HasValue)
                    {
                       // Computed once from the type name and stored on the parameter, so later
                       // calls reuse the cached result.
                       param.IsValueType = MetaType.IsPrimitiveValueType(param.TypeName);
                    }

                    string template;
                    // Non-nullable value types use the value-type template. Everything else,
                    // including nullable value types, uses the reference-type template.
                    if ((param.IsValueType.Value && !param.IsNullable))
                    {
                        template = MarkupResources.ViewStatePropertyTemplate_ValueType;
                    }
                    else
                    {
                        template = MarkupResources.ViewStatePropertyTemplate_ReferenceType;
                    }
                    p.SetTemplateProperties(template, param.NameAsProperty);

                    ssb.Append(p.CreateText());



                }
            }
            ssb.AppendLine();
            return ssb;
        }

    }
}
