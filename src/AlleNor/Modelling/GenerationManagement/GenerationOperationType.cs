/*
 * Kinds of generation operation; GenericOperation, declared first, is the default zero value.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum GenerationOperationType
	{
		GenericOperation,
		GenerateFiles,
		Build
	}
}
