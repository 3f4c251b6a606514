/*
 * Declares a builder for generated code that collects text before and after a statement, with
 * start and end writers.
 */
using System.Text;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    public interface IStructuredInterceptBuilder
    {
        StringBuilder PreStatment { get; }
        StringBuilder PostStatment { get; }
        void WriteStart();
        void WriteEnd(RuntimeClass parentClass, MethodSignature primaryMethod, string methodIndent, StringBuilder mainMethodBody, string returnVariableName);
    }
}
