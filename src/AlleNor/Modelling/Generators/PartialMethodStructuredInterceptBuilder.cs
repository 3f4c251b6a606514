/*
 * Wraps a generated method body with a call to a partial-method intercept that can cancel the
 * body. Callers call WriteStart, may append to PreStatment and PostStatment, then call WriteEnd.
 * WriteEnd creates the intercept, registers it on the parent class and splices the prepared
 * statements around the body. The state is then reset so the builder can serve the next method.
 * Calls out of this order throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling.MetaData;
using AlleNor.Text;

namespace AlleNor.Modelling.Generators
{
    public class PartialMethodStructuredInterceptBuilder: StructuredInterceptBuilder
    {
        private System.Text.StringBuilder _PreStatment;
        public override System.Text.StringBuilder PreStatment 
        {
            get 
            {
                // Access is allowed only between WriteStart and WriteEnd.
                if (!_IsStart)
                    throw new InvalidOperationException("WriteStart() must be called 1st");
                else
                    return _PreStatment;
            }
        }

        private System.Text.StringBuilder _PostStatment;
        public override System.Text.StringBuilder PostStatment 
        {
            get 
            {
                if (!_IsStart)
                    throw new InvalidOperationException("WriteStart() must be called 1st");
                else
                    return _PostStatment;
            }
        }
        private bool _IsStart;
        /// <summary>
        /// Scratch builder handed to CreatePartialMethodIntercept on every WriteEnd; it is
        /// allocated once and never cleared here.
        /// </summary>
        private System.Text.StringBuilder _TextBuilder;

        public PartialMethodStructuredInterceptBuilder()
        {
            _PreStatment = new System.Text.StringBuilder(50);
            _PostStatment = new System.Text.StringBuilder(50);
            _TextBuilder = new System.Text.StringBuilder(200);
        }

        #region static helpers
        /// <summary>create a concrete instance</summary>
        internal static StructuredInterceptBuilder Create()
        {
            return new PartialMethodStructuredInterceptBuilder();
        }


        #endregion

        #region IStructuredInterceptBuilder Members

        /// <summary>helper: signals that intercepting and relexcution adding has started</summary>
        public override void WriteStart()
        {
            // Nested starts are rejected, so each WriteStart must be matched by a WriteEnd.
            if (_IsStart)
                throw new InvalidOperationException("A prior write statement was not closed");

            // Clears leftover text before callers append to the two statements.
            _PreStatment.Length = 0;
            _PostStatment.Length = 0;
            _IsStart = true;
        }

        /// <summary>helper: signals that intercepting and relexcution adding has ended</summary>
        /// <param name="parentClass">The class into which interception methods can be added</param>
        /// <param name="primaryMethod">The primary method that invokes the intercepts</param>
        public override void WriteEnd(MetaData.RuntimeClass parentClass, MethodSignature primaryMethod, string methodIndent, StringBuilder mainMethodBody, string returnVariableName)
        {
            if (_IsStart == false)
                throw new InvalidOperationException("WriteStart() must be called 1st");

            List<MetaData.ClassField> interceptParams;
            // The intercept signature is derived from the primary method. interceptParams receives
            // the fields it passes, or null.
            MethodSignature intercept = primaryMethod.CreatePartialMethodIntercept(returnVariableName, _TextBuilder, out interceptParams);
            parentClass.Intercepts.Add(intercept); // intercept is generated and added in parentClass

            string parentTypeMatchForStaticCall = null;
            // Static intercepts are called through the parent class name; instance intercepts get
            // no qualifier.
            if (intercept.IsStatic)
                parentTypeMatchForStaticCall = parentClass.Name;                       

            this._PreStatment.AppendLine();
            // The main body runs only while this flag is still false after the intercept call.
            this._PreStatment.AppendFormat("{0}Boolean {1} = false;", methodIndent, "methodExecutionCancelled").AppendLine();

            bool appendedInterceptParams = false;
            
            // Each intercept parameter is set to its type's default before the call. These lines
            // carry no type, unlike the cross-field declarations below.
            if (interceptParams != null) // create the temporary field variables
            {
                appendedInterceptParams = true;
                foreach (MetaData.ClassField field in interceptParams)
                    this._PreStatment.AppendFormat("{0}{1} = {2};", methodIndent, field.NameAsParam, AlleNor.Modelling.MetaType.GetDefaultAsString(field.TypeName, field.IsNullable, field.IsValueType == true)).AppendLine();
            }

            CodeExpressionContext expCtx = primaryMethod.ExpressionContext;
            if (expCtx.IsDefined && expCtx.CrossInterceptFields != null)
            {
                foreach (ClassField crossField in expCtx.CrossInterceptFields) //create cross-intercept-field copies, if any
                {
                    // Skips any cross field that is already an intercept parameter; the rest are
                    // still declared.
                    if (appendedInterceptParams && interceptParams.Contains(crossField))
                        continue;

                    // The cross field's type name goes through the expression context, then a
                    // local of that type is declared with the default value.
                    string crossFieldParam = expCtx.ProccessParameterDefinition(crossField.GetFullTypeDefinitionName(false));
                    this._PreStatment.AppendFormat("{0}{1} {2} = {3};", methodIndent, crossFieldParam, crossField.NameAsParam, AlleNor.Modelling.MetaType.GetDefaultAsString(crossField.TypeName, crossField.IsNullable, crossField.IsValueType == true)).AppendLine();
                }
            }

            // Resulting pre text order: caller text, newline, flag declaration, parameter
            // assignments, cross-field locals, intercept call, then the opening of the
            // if-not-cancelled block.
            this._PreStatment.AppendFormat("{0}{1};", methodIndent, intercept.GetMethodCallStatement(null, parentTypeMatchForStaticCall).ToString()).AppendLine();
            CodeCreator.StartIFNOT(methodIndent, "methodExecutionCancelled", _PreStatment);

            // The body is padded and its block closed before the pre text is prepended, so the pre
            // text stays at methodIndent.
            Strings.PadLines(mainMethodBody, null);

            CodeCreator.EndIF(methodIndent, mainMethodBody);

            // Guarantees a line break between the pre text and the body.
            if (!mainMethodBody.ToString().StartsWith(Environment.NewLine))
                mainMethodBody.Insert(0, Environment.NewLine);

            //insert the PreStatment at the beginning of mainMethodBody
            mainMethodBody.Insert(0, _PreStatment);

            //append the PostStatment at the end of mainMethodBody
            mainMethodBody.Append(_PostStatment);

            //finally readjust state variables
            _PreStatment.Length = 0;
            // Resetting here lets the next WriteStart pass its check.
            _PostStatment.Length = 0;
            _IsStart = false;
        }

        #endregion

        /// <summary>Trim and Normalize intercept text. should be centrally done by clients before generation writes</summary>
        /// <param name="interceptContent">The text to normalize</param>
        public static StringBuilder NormalizeInterceptText(System.Text.StringBuilder interceptContent)
        {
            // Modifies the given builder in place and returns that same instance.
            BaseClassCreator.AdjustNewlines(interceptContent, 3, 2);
            return interceptContent;
        }
    }
}
