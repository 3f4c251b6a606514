namespace AlleNor.Modelling
{
    public enum WellKnownAttributes
    {
        PrimaryDataNamespace,       //> a provider should set this value IF it is applicable
        PrimaryBusinessNamespace,   //> a provider should set this value IF it is applicable
        TargetServerName,           //> a provider should set this value IF it is applicable
        TargetDatabaseName,         //> a provider should set this value IF it is applicable
        ProjectName,                //> the project name of the project being transformed, no spaces permited
        ProjectVersion,             //> the project version of the project being transformed, no spaces permited
        EngineVersion,              //> the full semantic versioning of the engine which is performing the transformation. a transformation will typically set this value
        ProjectDescription,         //> a free form description of the project being transformed. this may contain spaces
        WebServiceDescription,      //> either a stylistic reference or a description depending on whether the style or the transformation sets this value
        WebServiceName,             //> the name of the web service that is being generated.
        /// <summary>
        /// Undefined is last, so an unset or default value reads as PrimaryDataNamespace (0), not
        /// Undefined. Inserting members before it changes its number.
        /// </summary>
        Undefined
    }
}
