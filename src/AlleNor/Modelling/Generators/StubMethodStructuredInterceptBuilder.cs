using System;
using System.Text;
using System.Linq;

using AlleNor.Text;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Implementation of StructuredInterceptBuilder that relies on Stub method intercepting the core logic
    /// </summary>
    public class StubMethodStructuredInterceptBuilder : StructuredInterceptBuilder
    {
        /// <summary>
        /// Pre and post statements collected between WriteStart and WriteEnd; they are reused and
        /// cleared for each intercepted method.
        /// </summary>
        private StringBuilder _PreStatment;
        private StringBuilder _PostStatment;
        private bool _IsStart;
        private StringBuilder _TextBuilder;

        /// <summary>
        /// Gets the statements to be added to the beginning of the method body.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If called directly before mehod <see cref="WriteStart()"/> is called</exception>
        public override StringBuilder PreStatment
        {
            get
            {
                if (!_IsStart)
                {
                    // Reading this before WriteStart throws, so callers cannot append to text left
                    // from an earlier method.
                    throw new InvalidOperationException("WriteStart() must be called 1st");
                }
                return _PreStatment;
            }
        }

        /// <summary>
        /// Gets the statements to be added to the end of the method body
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If called directly before mehod <see cref="WriteStart()"/> is called</exception>
        public override StringBuilder PostStatment
        {
            get
            {
                if (!_IsStart)
                {
                    throw new InvalidOperationException("WriteStart() must be called 1st");
                }
                return _PostStatment;
            }
        }

        /// <summary>
        /// Constructor, for internal consumption
        /// </summary>
        private StubMethodStructuredInterceptBuilder()
        {
            _PreStatment = new StringBuilder(50);
            _PostStatment = new StringBuilder(50);
            _TextBuilder = new StringBuilder(200);
        }

        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <returns></returns>
        internal static StructuredInterceptBuilder Create()
        {
            return new StubMethodStructuredInterceptBuilder();
        }

        /// <summary>
        /// Signals the instance to begin collecting pre and post statements
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If called out of sequence</exception>
        public override void WriteStart()
        {
            if (_IsStart)
            {
                // Calls must alternate WriteStart and WriteEnd; a second start without an end
                // throws.
                throw new InvalidOperationException("A prior write statement was not closed");
            }
            _PreStatment.Length = 0;
            _PostStatment.Length = 0;
            _IsStart = true;
        }

        /// <summary>
        /// Signals the instance to cease collecting code and instead create an intercept stub method and a conditional stub method call as well
        /// as alter the provided main method body text to be "protected" by the stub method call.
        /// </summary>
        /// <param name="parentClass">The class to which the method belongs</param>
        /// <param name="primaryMethod">The method to be intercepted</param>
        /// <param name="methodIndent">The code lead for the current method body</param>
        /// <param name="mainMethodBody">The method body of the primary method being intercepted</param>
        /// <param name="returnVariableName">The variable name for the referencing the default return value</param>
        /// <exception cref="System.InvalidOperationException">If not called in sequence</exception>
        public override void WriteEnd(RuntimeClass parentClass, MethodSignature primaryMethod, string methodIndent, StringBuilder mainMethodBody, string returnVariableName)
        {
            if (!_IsStart)
            {
                throw new InvalidOperationException("WriteStart() must be called 1st");
            }

            // The stub is generated from the primary method and registered on the class before the
            // call to it is emitted.
            MethodSignature interceptMethod = primaryMethod.CreateStubMethodIntercept(returnVariableName, _TextBuilder);
            parentClass.Intercepts.Add(interceptMethod);

            // insert new line to ensure code aligns properly
            _PreStatment.AppendLine();

            // static intercept methods are called through the class name
            string staticClassName = null;
            if (interceptMethod.IsStatic)
            {
                // Static stubs are called through the class name; otherwise the call has no
                // qualifier.
                staticClassName = parentClass.Name;
            }

            // check if the "grey area" expression has any managed field declarations associated with it. If it does then we may need to 
            // pre-initialize these fields using a conditional type declaration.
            CodeExpressionContext context = primaryMethod.ExpressionContext;
            // Cross-intercept fields are declared ahead of the stub call with default values, so
            // both the stub and the main body can use them afterwards.
            if (context.IsDefined && context.CrossInterceptFields != null)
            {
                string templateVariable;
                string dataType;

                foreach (ClassField field in context.CrossInterceptFields)
                {
                    // generate a reference declaration using the nullable type platform form
                    dataType = context.ProccessParameterDefinition(field.GetFullTypeDefinitionName(false));

                    // will never be a out type becuase we want to capture the resting value.
                    templateVariable = "{0}{1} {2} = {3};";
                    // build a typed empty reference
                    _PreStatment.AppendFormat(templateVariable, methodIndent, dataType, field.NameAsParam, MetaType.GetDefaultAsString(field.TypeName, field.IsNullable, field.IsValueType == true));
                    _PreStatment.AppendLine();
                }
            }

            // write out the conditional return statement

            CodeCreator.StartIFNOT(methodIndent, interceptMethod.GetMethodCallStatement(null, staticClassName).ToString(), _PreStatment);
            // need to pad the sql so that it aligns 
            mainMethodBody.PadLines(null);
            // The original body ends up inside the IF NOT block, so it runs only when the stub
            // call returns false.
            CodeCreator.EndIF(methodIndent, mainMethodBody);

            // ensure provided sql code structure has 1 blank line before the sql statement. This ensures code markup looks proper
            if (!mainMethodBody.ToString().StartsWith(Environment.NewLine))
            {
                // The leading newline makes one blank line between the pre statements and the
                // body.
                mainMethodBody.Insert(0, Environment.NewLine);
            }

            // add pre statements to the beginning of the core sql
            mainMethodBody.Insert(0, _PreStatment);
            // append post statements to the end
            mainMethodBody.Append(_PostStatment);
            // Clears the buffers and the start flag so that the next WriteStart is accepted.
            _PreStatment.Length = 0;
            _PostStatment.Length = 0;
            _IsStart = false;
        }
    }
}
