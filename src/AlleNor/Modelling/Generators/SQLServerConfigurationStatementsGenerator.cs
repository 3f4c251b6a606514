/*
 * Declares an internal class whose only member is an empty public constructor.
 */
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
	class SQLServerConfigurationStatementsGenerator
	{
		public SQLServerConfigurationStatementsGenerator()
		{
		}
	}
}
