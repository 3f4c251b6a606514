/*
 * Picks which intercept builder the generators get and keeps that choice in one static field
 * shared by every caller. The static constructor reads the INTERCEPT_MECHANISM dynamic constant
 * from the active generation manager and parses it into InterceptMechanismTypes, and
 * GetStructuredInterceptBuilder switches on the stored value. Any exception while reading or
 * parsing falls back to StubMethod. ResetInterceptMechanismChoice can be called again later to
 * re-read the constant from whichever manager is then active.
 */
using System;

using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Chooses the mechanism used to emit structured intercepts into generated code.
    /// </summary>
    public static class StructuredInterceptsManager
    {
        /// <summary>
        /// Because the values are fixed, a constant of "2" parses to PartialMethod just as the name
        /// "PartialMethod" does.
        /// </summary>
        public enum InterceptMechanismTypes : int
        {
            Unknown = 0,
            StubMethod = 1,
            PartialMethod = 2,
        }

        #region locals
        private static InterceptMechanismTypes _Choice;
        #endregion

        #region publics
        public static InterceptMechanismTypes Choice
        {
            get
            {
                return _Choice;
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// The field starts at Unknown, so the first use of the type always triggers a read; any
        /// exception from that setup is rethrown wrapped with the class's full name.
        /// </summary>
        static StructuredInterceptsManager()
        {
            try
            {
                SetInterceptMechanismChoice();
            }
            catch ( Exception ex )
            {
                throw new TypeInitializationException( "AlleNor.Modelling.Generators.StructuredInterceptsManager", ex );
            }
        }
        #endregion

        #region methods
        internal static StructuredInterceptBuilder GetStructuredInterceptBuilder()
        {
            StructuredInterceptBuilder returnValue;
            // Only PartialMethod selects the partial-method builder; StubMethod, Unknown and any
            // undefined number all get the stub builder.
            switch ( _Choice )
            {
                case InterceptMechanismTypes.PartialMethod:
                    returnValue = PartialMethodStructuredInterceptBuilder.Create();
                    break;
                default:
                    returnValue = StubMethodStructuredInterceptBuilder.Create();
                    break;
            }
            return returnValue;
        }

        private static void SetInterceptMechanismChoice()
        {
            // Reads only while the choice is still Unknown, so a value that has already been set
            // is kept.
            if ( _Choice == InterceptMechanismTypes.Unknown )
            {
                ResetInterceptMechanismChoice();
            }
        }

        internal static void ResetInterceptMechanismChoice()
        {
            try
            {
                DynamicConstantsProvider constants = GenerationManager.ActiveManager.DynamicConstants;
                string mechanism = constants["INTERCEPT_MECHANISM"];
                // The parse is case-sensitive, so "partialmethod" throws and ends up as
                // StubMethod, while an undefined number such as "7" parses without error and then
                // gets the stub builder through the default case.
                _Choice = (InterceptMechanismTypes)Enum.Parse( typeof( InterceptMechanismTypes ), mechanism );
            }
            catch
            {
                // Covers a missing manager or constant as well as text that cannot be parsed.
                _Choice = InterceptMechanismTypes.StubMethod;
            }
        }
        #endregion
    }
}
