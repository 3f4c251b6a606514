/*
 * Pairs an executed operation with its result as an object set, so both travel together through
 * GetObjects. The two-argument constructor passes each argument to
 * InputValidator.ArgumentNullCheck before storing it; the parameterless constructor and the
 * property setters store values without that check.
 */
using AlleNor.MetaDataOperations;
using AlleNor.Modelling.OutputManagement;
using AlleNor.XMove.ActivityService;

namespace AlleNor.Modelling.Generators.Sessions
{
    public class GenerationOutput: ObjectSet
    {
        public GenerationOutput()
        {
        }

        public GenerationOutput(Operation op, OperationResult result)
        {
            InputValidator.ArgumentNullCheck(op, "op");
            InputValidator.ArgumentNullCheck(result, "result");

            _ExecutedOperation = op;
            _Result = result;

        }
        private Operation _ExecutedOperation;
        private OperationResult _Result;

        public OperationResult Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }
        public Operation ExecutedOperation
        {
            get
            {
                return _ExecutedOperation;
            }
            set
            {
                _ExecutedOperation = value;
            }
        }

        /// <summary>
        /// Builds a new two-element array on each call, operation first and result second; entries
        /// can be null when the parameterless constructor or setters were used.
        /// </summary>
        public override object[] GetObjects()
        {
            return new object[] { _ExecutedOperation, _Result };
        }

    }
}
