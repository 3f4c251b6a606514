/*
 * Generates the source of a search helper class, named after the target class with "SearchHelper"
 * appended. The base class creator writes the class, and GetClass then adds an OnSubmit and an
 * OnClear method. OnSubmit is assembled from text templates in QueriesAndMethods. For each
 * property group it writes statements that move the search controls' values into the search
 * properties. It then adds the pre-search fragment, the grid data binding wrapped in an error
 * block and, with custom paging, the post-search fragment. OnClear resets each group's controls,
 * and every template is filled by replacing the /-...-/ placeholder constants with field names,
 * types and control value expressions.
 */
using System;
using System.Collections.Generic;

using System.Text;

using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Does not provide Reference Table support for search fields.
    /// </summary>
    class SearchSubmitMethodsCreator:BaseClassCreator
    {
        /// <summary>
        /// Placeholder markers that appear inside the QueriesAndMethods templates and are swapped
        /// for generated text by the Get...Statements helpers.
        /// </summary>
        public const string PLACEHOLDER_SAFE_MAXVALUE = "/-SafeMaxValue-/";
        public const string PLACEHOLDER_SAFE_MINVALUE = "/-SafeMinValue-/";
        public const string PLACEHOLDER_FIELDTYPE = "/-FieldType-/";
        public const string PLACEHOLDER_STARTFIELDNAME = "/-StartFieldName-/";
        public const string PLACEHOLDER_ENDFIELDNAME = "/-EndFieldName-/";
        public const string PLACEHOLDER_STARTCONTROLVALUESTATEMENT = "/-StartControlValueStatment-/";
        public const string PLACEHOLDER_ENDCONTROLVALUESTATEMENT = "/-EndControlValueStatment-/";
        public const string PLACEHOLDER_GETANDBINDDATASTATMENTS = "/-GetAndBindDataStatments-/";

        /// <summary>
        /// Class whose search method is called in the data binding statement; its namespace and
        /// name qualify the call.
        /// </summary>
        private RuntimeClass _TargetClass;
        private string _ResultGridName;
        private bool _GeneratePaging;
        private MethodSignature _SearchMethod;
        /// <summary>
        /// Keyed by group name; each list holds one field and control for a plain search value, or
        /// a start pair and an end pair for a range. Only the first two entries of a list are used,
        /// and each list must hold at least one.
        /// </summary>
        private Dictionary<string, List<ASPSearchView.FieldAndControl>> _PropertyGroups;
        private bool _UseCusomtPaging;

        /// <summary>
        /// targetClass must not be null, since its Namespace and Name are read for the base call
        /// before any check runs; searchMethod and propertyGroups are checked by ExceptionGateway.
        /// </summary>
        public SearchSubmitMethodsCreator(
            MethodSignature searchMethod,
            string resultGridName,
            Dictionary<string, List<ASPSearchView.FieldAndControl>> propertyGroups,
            RuntimeClass targetClass,
            List<ClassField> fieldDefinitions,
            bool generatePaging,
            bool useCustomPaging,
            IPersistanceAttributesProvider<EntityModel> parentGenerator)
            : base(
                targetClass.Namespace,
                targetClass.Name + "SearchHelper",
                AccessibilityLevels.PUBLIC,
                fieldDefinitions,
                searchableEntityInstance: true,
                type: ClassTypes.PrimaryModel,
                autoImplementProperties: true,
                inherits: null,
                parentGenerator: parentGenerator)
        {
            ExceptionGateway.CheckIsNull(searchMethod, "searchMethod");
            ExceptionGateway.CheckIsNull(propertyGroups, "propertyGroups");
            this._SearchMethod = searchMethod;
            this._TargetClass = targetClass;
            this._ResultGridName = resultGridName;
            this._GeneratePaging = generatePaging;
            this._PropertyGroups = propertyGroups;
            this._UseCusomtPaging = useCustomPaging;

        }
        /// <summary>
        /// The base output comes first, so the two methods are appended after the members it
        /// writes, separated by a blank line.
        /// </summary>
        public override StringBuilder GetClass(ref RuntimeClass rClass)
        {
            StringBuilder output = base.GetClass(ref rClass);

            ClassMemberWriter(this.GetSubmitMethod(), output);
            output.AppendLine();
            ClassMemberWriter(this.GetClearMethod(), output);

            return output;
        }
        /// <summary>
        /// The body is written in this order: value derivation for every group in dictionary order,
        /// then the pre-search statements, then the out-parameter initialisations and the bound
        /// grid inside the error block, then the optional paging statements. Placeholders left
        /// anywhere in the body are removed at the end by RemovePlaceHolders.
        /// </summary>
        public StringBuilder GetSubmitMethod()
        {
            MethodSignature submitMethod = new MethodSignature(ReturnType.GetVoidReturnType(), "OnSubmit", null, DBStatementTypes.Unknown, ModelUsageTypes.Unknown);
            StringBuilder methodWrapper = this.GetMethodContainer("OnSubmit", "void", null, false);


            string groupKey;
            List<ASPSearchView.FieldAndControl> groupItems;

            foreach (KeyValuePair<string, List<ASPSearchView.FieldAndControl>> groupKeyAndValue in this._PropertyGroups)
            {
                groupKey = groupKeyAndValue.Key;
                groupItems = groupKeyAndValue.Value;


                // For each group do the following:
                // 
                //  1. Create a assignment statement for the Business class property that will hold the search value.
                //  2. For each element that assignment statement as a condition(s) as applies.


                // For now we only handle range matching if there are two statements.
                ClassField property = groupItems[0].Field;
                ASPInputWebControl control = groupItems[0].Control;
                ClassField property2;
                ASPInputWebControl control2;

                // Two or more entries mean a range search, e.g. a group holding a start date and
                // an end date; a third entry would be ignored.
                if (groupItems.Count > 1)
                {
                    property2 = groupItems[1].Field;
                    control2 = groupItems[1].Control;

                    this.AppendRangeDataDerivationStatments(methodWrapper, groupKey, property, property2, control, control2);
                }
                else
                {
                    this.AppendSingleFieldDataDerivationStatments(methodWrapper, property, control);
                }

            }

            this.AppendPreDataStatements(methodWrapper);
            this.AppendDataBindStatement(this._ResultGridName, this._TargetClass, methodWrapper);

            // With custom paging, the post-search fragment is written after the grid is bound.
            if (this._UseCusomtPaging)
            {
                this.AppendPostDataStatments(methodWrapper);

            }
            methodWrapper = RemovePlaceHolders(methodWrapper);
            return methodWrapper;

        }
        private void AppendPostDataStatments(StringBuilder methodContainer)
        {
            this.MethodBodyWriter(new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCHVIEW_POST_SEARCH_STATEMENTS), methodContainer);
        }
        private void AppendPreDataStatements(StringBuilder methodContainer)
        {
            this.MethodBodyWriter(new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCHVIEW_PRE_SEARCH_STATEMENTS), methodContainer);
        }
        /// <summary>
        /// OnClear takes the usual event handler parameters (object source, EventArgs e). For every
        /// group it writes each control's reinitialisation statement followed by a semicolon,
        /// handling at most two controls per group like OnSubmit. Its output is not passed through
        /// RemovePlaceHolders.
        /// </summary>
        public StringBuilder GetClearMethod()
        {
            MethodSignature clearMethod = new MethodSignature(
                ReturnType.GetVoidReturnType(),
                "OnClear",
                new List<ClassField>(
                    new ClassField[] {
                        new ClassField("source", "object", false, false, false, null, false, false, false, null, false, -1, false, false, false),
                        new ClassField("e", "EventArgs", false, false, false, null, false, false, false, null, false, -1, false, false, false)
                    }
                    ),
                DBStatementTypes.Unknown,
                ModelUsageTypes.Unknown);

            StringBuilder methodWrapper = this.GetMethodContainer("OnClear", "void", new List<string>(new string[] { "object source", "EventArgs e" }), false);

            string groupKey;
            List<ASPSearchView.FieldAndControl> groupItems;
            ASPInputWebControl control;
            ASPInputWebControl control2;


            foreach (KeyValuePair<string, List<ASPSearchView.FieldAndControl>> groupKeyAndValue in this._PropertyGroups)
            {
                groupKey = groupKeyAndValue.Key;
                groupItems = groupKeyAndValue.Value;

                // For now we only handle range matching if there are two statements.
                control = groupItems[0].Control;

                this.MethodLineWriter(control.GetUserReinitializationStatement().Append(';'), methodWrapper, SPACING_METHODSTATEMENT);

                if (groupItems.Count > 1)
                {
                    control2 = groupItems[1].Control;

                    this.MethodLineWriter(control2.GetUserReinitializationStatement().Append(';'), methodWrapper, SPACING_METHODSTATEMENT);

                }

            }


            return methodWrapper;

        }


        /// <summary>
        /// Writes the statements for a group with one field. A Guid field goes through its own
        /// template instead of a direct assignment. Any other type gets a plain "declaration =
        /// control value;" line.
        /// </summary>
        private void AppendSingleFieldDataDerivationStatments(
            StringBuilder methodContainer,
            ClassField property,
            ASPInputWebControl control)
        {
            // Single elements can only ever be string types as they are the only ones that are support as 
            // single State search elements.

            string fieldType = property.TypeName;

            // Any field that we know will not work in a raw string comparison will need to be explicitly 
            // tested and customized for.

            switch (fieldType)
            {
                case "Guid":
                    {

                        this.MethodBodyWriter(this.GetGuidAssignmentStatements(property.Name, control.GetValueStatement().ToString()), methodContainer);
                        break;
                    }

                default:
                    {
                        this.MethodLineWriter(new StringBuilder(30)
                       .Append(property.GetDeclaration())
                       .Append(" = ")
                       .Append(control.GetValueStatement())
                       .AppendLine(";")
                       , methodContainer, SPACING_METHODSTATEMENT);
                        break;
                    }
            }


        }

        /// <summary>
        /// Picks the range template by the start field's type name; the end field is taken to share
        /// that type. Double and Single use the plain numeric range template, as does every type
        /// not listed, e.g. Int32. DateTime has its own template, and Decimal uses the safe range
        /// template with the fixed minimum and maximum given below.
        /// </summary>
        private void AppendRangeDataDerivationStatments(
            StringBuilder methodContainer,
            string targetField,
            ClassField startProperty,
            ClassField endProperty,
            ASPInputWebControl startControl,
            ASPInputWebControl endControl)
        {
            // For the range cases such conditional statements are required.

            StringBuilder statments;

            switch (startProperty.TypeName)
            {
                // For Decimal we need an additional range check to see if the search value is within a safe minimum and maximum value.
                // This additional check is necessary as otherwise the Parse call generates an error condition when the value is outside of the range.

                case "Double":
                case "Single":
                    {
                        statments = this.GetNumericRangeStatements(startProperty.TypeName, startProperty.Name, endProperty.Name, startControl.GetValueStatement().ToString(), endControl.GetValueStatement().ToString());

                        break;
                    }
                case "DateTime":
                    {
                        statments = this.GetDateTimeRangeStatements(startProperty.TypeName, startProperty.Name, endProperty.Name, startControl.GetValueStatement().ToString(), endControl.GetValueStatement().ToString());

                        break;
                    }
                case "Decimal":
                    {
                        // These two strings are copied verbatim into the safe range template as
                        // its minimum and maximum bounds.
                        statments = this.GetNumericRangeStatements(startProperty.TypeName, startProperty.Name, endProperty.Name, startControl.GetValueStatement().ToString(), endControl.GetValueStatement().ToString(), "-214748.3648", "214748.3647");

                        break;
                    }
                default:
                    {
                        // For the cases where there is not chance that the value will break the parsing routines we don't need to do any additional checking
                        // before assigning values.
                        statments = this.GetNumericRangeStatements(startProperty.TypeName, startProperty.Name, endProperty.Name, startControl.GetValueStatement().ToString(), endControl.GetValueStatement().ToString());

                        break;
                    }
            }

            this.MethodBodyWriter(statments, methodContainer);


        }

        /// <summary>
        /// Each out parameter of the search method first gets an assignment of 0. The DataSource
        /// assignment calls the search method qualified by the business class's namespace and name,
        /// and a DataBind() call on GridName follows it. Both lines are inserted into the error
        /// block template at the GetAndBindData placeholder.
        /// </summary>
        private void AppendDataBindStatement(string GridName, RuntimeClass bizClass, StringBuilder methodContainer)
        {

            // IF there are any OUT parameters initialize them here, some out parameters don't make
            // sense for some kinds of searches and may cause errors or not exectue an optimal search.
            StringBuilder dataBindStatement = new StringBuilder(100);
            List<ClassField> outParams = this._SearchMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.OutParametersNoKeyWord);

            foreach (ClassField param in outParams)
            {
                this.MethodLineWriter(param.GetDeclaration().AppendLine("=0;"), methodContainer, SPACING_METHODSTATEMENT);
            }

            dataBindStatement
                .Append(SPACING_SUBMETHODSTATEMENT)
                .Append(GridName).Append(".DataSource = ")
                .Append(bizClass.Namespace).Append('.').Append(bizClass.Name).Append('.')
                .Append(this._SearchMethod.GetMethodCallStatement(null))
                .AppendLine(";");
            dataBindStatement
                .Append(SPACING_SUBMETHODSTATEMENT)
                .Append(GridName).AppendLine(".DataBind();");


            StringBuilder output = new StringBuilder(100)
                .Append(QueriesAndMethods.CODE_FRAG_SEARCH_GETDATA_ERRORBLOCK)
                .Replace(PLACEHOLDER_GETANDBINDDATASTATMENTS, dataBindStatement.ToString());

            this.MethodBodyWriter(output, methodContainer);


        }

        /// <summary>
        /// Fills the plain numeric range template; used for Double, Single and every type without
        /// special handling.
        /// </summary>
        private StringBuilder GetNumericRangeStatements(
            string fieldType,
            string startFieldName,
            string endFieldName,
            string startControlValueStatment,
            string endControlValueStatment)
        {
            StringBuilder output = new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCH_NUMERIC_RANGE_ASSIGNMENT);

            output.Replace(PLACEHOLDER_FIELDTYPE, fieldType)
                .Replace(PLACEHOLDER_STARTFIELDNAME, startFieldName)
                .Replace(PLACEHOLDER_ENDFIELDNAME, endFieldName)
                .Replace(PLACEHOLDER_STARTCONTROLVALUESTATEMENT, startControlValueStatment)
                .Replace(PLACEHOLDER_ENDCONTROLVALUESTATEMENT, endControlValueStatment);

            return output;
        }

        /// <summary>
        /// Overload that fills the safe range template, which also takes minimum and maximum
        /// values, e.g. "-214748.3648" and "214748.3647" for Decimal.
        /// </summary>
        private StringBuilder GetNumericRangeStatements(
            string fieldType,
            string startFieldName,
            string endFieldName,
            string startControlValueStatment,
            string endControlValueStatment,
            string safeMinValue,
            string safeMaxValue)
        {
            StringBuilder output = new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCH_SAFE_RANGE_ASSIGNMENT);

            output.Replace(PLACEHOLDER_FIELDTYPE, fieldType)
                .Replace(PLACEHOLDER_STARTFIELDNAME, startFieldName)
                .Replace(PLACEHOLDER_ENDFIELDNAME, endFieldName)
                .Replace(PLACEHOLDER_STARTCONTROLVALUESTATEMENT, startControlValueStatment)
                .Replace(PLACEHOLDER_ENDCONTROLVALUESTATEMENT, endControlValueStatment)
                .Replace(PLACEHOLDER_SAFE_MINVALUE, safeMinValue)
                .Replace(PLACEHOLDER_SAFE_MAXVALUE, safeMaxValue);

            return output;
        }

        /// <summary>
        /// Fills the Guid template with only the field name and the control value statement; no
        /// type or end field is given.
        /// </summary>
        private StringBuilder GetGuidAssignmentStatements(string startFieldName, string startControlValueStatment)
        {

            StringBuilder output = new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCH_GUID_ASSIGNMENT);

            output.Replace(PLACEHOLDER_STARTFIELDNAME, startFieldName)
                .Replace(PLACEHOLDER_STARTCONTROLVALUESTATEMENT, startControlValueStatment);
                

            return output;

        }

        /// <summary>
        /// Same replacements as the plain numeric overload, but applied to the DateTime range
        /// template.
        /// </summary>
        private StringBuilder GetDateTimeRangeStatements(
            string fieldType,
            string startFieldName,
            string endFieldName,
            string startControlValueStatment,
            string endControlValueStatment)
        {
            StringBuilder output = new StringBuilder(QueriesAndMethods.CODE_FRAG_SEARCH_DATETIME_RANGE_ASSIGNMENT);

            output.Replace(PLACEHOLDER_FIELDTYPE, fieldType)
                .Replace(PLACEHOLDER_STARTFIELDNAME, startFieldName)
                .Replace(PLACEHOLDER_ENDFIELDNAME, endFieldName)
                .Replace(PLACEHOLDER_STARTCONTROLVALUESTATEMENT, startControlValueStatment)
                .Replace(PLACEHOLDER_ENDCONTROLVALUESTATEMENT, endControlValueStatment);

            return output;
        }
    }
}
