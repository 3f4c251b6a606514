/*
 * Generates the source text of a partial class that re-exposes a business class's static methods
 * as public wrapper methods. GetClass first has the base creator produce the class text, passing
 * the stored using statements. It then walks every method in the business class's inheritance
 * hierarchy. Each static, non-private one gets the shared ClassExpressionContext and is appended
 * as a wrapper that calls into the business class. ClassExpressionContext should therefore be set
 * before GetClass runs.
 */
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    internal class ASPObjectDataSourceModelViewCreator : BaseClassCreator
    {
        #region Properties


        private CodeExpressionContext _ClassExpressionContext;
        public CodeExpressionContext ClassExpressionContext
        {
            get { return _ClassExpressionContext; }
            set { _ClassExpressionContext = value; }
        }        

        private EntityGroup _EntityGroup = null;
        public EntityGroup EntityGroup
        {
            get { return _EntityGroup; }
            set { _EntityGroup = value; }
        }
	

        #endregion

        #region Constructors


        public ASPObjectDataSourceModelViewCreator(IList<string> additionalUsingStatement, string uiNamespace, string className, IPersistanceAttributesProvider<EntityModel> parentGenerator)
            : base(uiNamespace, className, "private", null, ClassTypes.Unknown, StructureTypes.PartialClass, null, parentGenerator, className)
        {
            InputValidator.ArgumentNullOrEmptyCheck(uiNamespace, "uiNamespace");

            // Kept until GetClass, which hands these usings to the base class generator.
            _AdditionalUsingStatements = additionalUsingStatement;
        }

        #endregion

        #region Public Methods

        IList<string> _AdditionalUsingStatements;

        public StringBuilder GetClass(ref RuntimeClass rClass, RuntimeClass businessClass)
        {
            StringBuilder title = base.GetClass(ref rClass, _AdditionalUsingStatements, null, false, true);

            List<MethodSignature> methods;

            businessClass.GetMethodsInInheritanceHierarchy(base.ParentGenerator.GetSource(), out methods);

            foreach (MethodSignature method in methods)
            {
                // Instance and private methods are skipped, so only static, non-private methods
                // get wrappers.
                if (!method.IsStatic) continue;
                if (method.IsPrivate) continue;

                // Every wrapped method receives the same context object; if the property was never
                // set, each gets null.
                method.ExpressionContext = _ClassExpressionContext;

                // Builds a public wrapper that calls the method through the business class's full
                // name, with the result held in a variable named "returnValue".
                StringBuilder methodDef = method.WrapInternalCall(method, SPACING_CLASSMEMBER, SPACING_METHODSTATEMENT, KEYWORD_PUBLIC, false, 
                    businessClass.GetFullName(), null, null, "returnValue", null, true, true, MethodSignature.ParameterInputTypes.Parameter, "returnValue", InterceptBuilder, rClass, null, false, rClass, true, true, null);

                // Wrappers are appended to the class text in the order the hierarchy lookup
                // returned them.
                WritePublicMethod(methodDef, title);
            }

            return title;
        }

        #endregion
    }
}
