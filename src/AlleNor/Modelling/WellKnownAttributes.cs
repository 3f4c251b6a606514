/*
 * Names well-known project and database attributes, such as namespaces, target server, identifier
 * quoting and naming settings; Undefined is the zero default.
 */
namespace AlleNor.Modelling
{
	public enum WellKnownAttributes
	{
		Undefined,
		UINamespace,
		UIProcessNamespace,
		PrimaryDataNamespace,
		PrimaryBusinessNamespace,
		TargetServerName,
		TargetDatabaseName,
		ProjectName,
		ProjectVersion,
		EngineVersion,
		ProjectDescription,
		WebServiceDescription,
		WebServiceName,
		UniversalClassHeader,
		IncludeClassComments,
		IdentifierNamingSetting,
		DbStatementParameterPrefix,
		DbIdentifierQuoteOpen,
		DbIdentifierQuoteClose,
		DbmsSupportsMultipleStatementsPerCall,
		Title,
		Description,
		TargetNamespace,
		SQLNamingOption,
		DefaultSchemaName
	}
}
