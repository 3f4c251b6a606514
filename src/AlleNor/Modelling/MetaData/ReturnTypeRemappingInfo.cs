/*
 * Holds a replacement return type for a generated method, the extra fields it needs, and the code
 * that converts the original return value. The conversion statements are compiled into a format
 * string once, at construction or on a later SetConversionStringFormat call, with '#' replaced by
 * the extra fields' parameter names. GetReturnValueText later replaces '$' with the name of the
 * original return instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using AlleNor.Modelling.MetaData;
using AlleNor.Text;

namespace AlleNor.Modelling.MetaData
{
    public class ReturnTypeRemappingInfo
    {
        /// <summary>
        /// Built from the char constants below; constants are resolved at compile time, so
        /// declaring them after these fields has no effect on the values.
        /// </summary>
        static string _ReturnTypePlaceholder = new string(PLACEHOLDER_INITIAL_RETURNTYPE_INSTANCE, 1);
        static string _AdditionalParametersPlaceholder = new string(PLACEHOLDER_ADDITIONAL_PARAMETERS, 1);
        const char PLACEHOLDER_INITIAL_RETURNTYPE_INSTANCE = '$';
        const char PLACEHOLDER_ADDITIONAL_PARAMETERS = '#';

        ReturnType _RemappedReturnType;
        List<ClassField> _AdditionalFields;
        private string _ConversionStringFormat;
        private int _ConversionStatementCount;

        public List<ClassField> AdditionalFields
        {
            get { return this._AdditionalFields; }
            set { this._AdditionalFields = value; }
        }
        public ReturnType RemappedReturnType
        {
            get { return this._RemappedReturnType; }
            set { this._RemappedReturnType = value; }
        }

        public ReturnTypeRemappingInfo(ReturnType newReturnType, string[] conversionStringStatements, params ClassField[] requiredFields)
        {
            InputValidator.ArgumentNullCheck(newReturnType, "newReturnType");
            // Null required fields give an empty list.
            if (requiredFields == null)
                _AdditionalFields = new List<MetaData.ClassField>(5);
            else
                _AdditionalFields = new List<MetaData.ClassField>(requiredFields);
            _RemappedReturnType = newReturnType;
            SetConversionStringFormat(conversionStringStatements);
        }

        public void SetConversionStringFormat(string[] conversionStatements)
        {
            // Requires at least one statement; a null or empty array is rejected.
            InputValidator.ArgumentNullOrEmptyCheck<string>(conversionStatements, "format");

            System.Text.StringBuilder formatBuilder = new StringBuilder();
            this._ConversionStatementCount = conversionStatements.Length;
            // The parameter fragment is built from the current AdditionalFields, so replacing that
            // list afterwards takes effect only after another call here.
            if (_AdditionalFields.Count > 0)
            {
                StringBuilder paramsFrag = new StringBuilder();
                // Example: fields with parameter names a and b give "a, b" once the final
                // separator is removed.
                _AdditionalFields.ForEach(p => paramsFrag.AppendFormat("{0}{1}", p.NameAsParam, ", "));
                if (paramsFrag.Length > 0)
                    paramsFrag.Remove(paramsFrag.Length - ", ".Length, ", ".Length);

                // A single statement is used as-is, with no return keyword or semicolon added.
                if (_ConversionStatementCount == 1) // return
                {
                    formatBuilder.Append(conversionStatements[0].Replace(_AdditionalParametersPlaceholder, paramsFrag.ToString()));
                }
                else
                {
                    for (int i = 0; i < this._ConversionStatementCount; i++)
                    {
                        string opStmt = conversionStatements[i];
                        // With several statements, all but the last end with a semicolon and
                        // newline, and the last becomes a return statement. Example: ["var r =
                        // Map($, #)", "r.Items"] with fields a and b give "var r = Map($, a, b);"
                        // then "return r.Items;".
                        if (i == this._ConversionStatementCount - 1) // output statement
                            formatBuilder.AppendFormat("{0}{1};", "return ", opStmt.Replace(_AdditionalParametersPlaceholder, paramsFrag.ToString()));
                        else
                            formatBuilder.Append(opStmt.Replace(_AdditionalParametersPlaceholder, paramsFrag.ToString())).Append(';').AppendLine();
                    }
                }
            }
            else
            {
                if (_ConversionStatementCount == 1) // return
                {
                    formatBuilder.Append(conversionStatements[0]);
                }
                else
                {

                    for (int i = 0; i < this._ConversionStatementCount; i++)
                    {
                        string opStmt = conversionStatements[i];
                        if (i == _ConversionStatementCount - 1) // output statement
                            formatBuilder.AppendFormat("{0}{1};", "return ", opStmt);
                        else
                            formatBuilder.Append(opStmt).Append(';').AppendLine();
                    }
                }
            }

            _ConversionStringFormat = formatBuilder.ToString();
        }

        public string GetReturnValueText(string returnInstanceName, string indentation)
        {
            string transform = _ConversionStringFormat;
            // Only multi-statement formats are re-indented, since only they span lines; every '$'
            // is then replaced by the instance name.
            if (this._ConversionStatementCount > 1)
            {
                System.Text.StringBuilder transformPad = new StringBuilder(_ConversionStringFormat);
                Strings.PadLines(transformPad, indentation);
                transform = transformPad.ToString();
            }
            transform = transform.Replace(_ReturnTypePlaceholder, returnInstanceName);
            return transform;

        }
    }
}
