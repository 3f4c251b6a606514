/*
 * Contract for turning a given path into its resolved form.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public interface IOutputManager
	{
		string GetResolvedPath(string pathToResolve);
	}
}
