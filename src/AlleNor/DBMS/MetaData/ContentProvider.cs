#region Using Directives

using System;
using AlleNor.Collections;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using AlleNor.MetaDataOperations;
using AlleNor.Modelling;
using AlleNor.Threading;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	public enum InstanceClassifications
	{
		Unknown,
		Model,
		System,
		PagingInfrastructure,
		Messaging,
		UI,
		None,
		PagingAndSorting,
		AutoGen,
		Filter,
		Selector,
		CollectionSortOption,
		PagingInfo,
		BizEntityCollection
	}
}

namespace AlleNor.DBMS
{
	/// <summary>
	/// Specifies the criteria used to include or exclude objects by their names
	/// </summary>
	public enum SelectionCriteria
	{
		/// <summary>
		/// None is 0, the default when no criteria is set.
		/// </summary>
		None,
		IncludeByPrefix,
		IncludeBySuffix,
		IncludeByRegEx,
		ExcludeByPrefix,
		ExcludeBySuffix,
		ExcludeByRegEx
	}
}

namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// Specifies what type of role a member of a comparative set is in
	/// </summary>
	public enum RangeRoles
	{
		None,
		Start,
		Middle,
		End
	}

	/// <summary>
	/// Specifies the type of table relationship; used to work out the relationships on views
	/// </summary>
	public enum TableRelationshipTypes
	{
		Unknown,
		Many,
		One,
		Zero,
		OneToMany,
		ManyToOne
	}

	/// <summary>
	/// Specifies the searchability of a Table or View
	/// </summary>
	public enum SimpleSearchabilityTypes
	{
		None,
		Range,
		Like,
		Contains,
		ContainsLike,
		Equals,
		Default,
		NotConstrained,
		Numeric,
		NumericBool,
		NumericText,
		Alphanumeric,
		Text,
		Custom,
		AlwaysSearchable,
		Unsearchable,
		Indexable,
		FreeTextSearch,
		IndexableFreeTextSearch,
		FullTextSearchDoesNotContain,
		FullContent,
		ContainingAlphaAndOrNumeralContent
	}

	/// <summary>
	/// Specifies how comparative sets should work against each other; union = OR conditions, Intersection = AND conditions.
	/// </summary>
	public enum SearchAlgorithms
	{
		/// <summary>
		/// None is 0 and marks that no operation was parsed. GetSearchProcessingRequests drops
		/// entries left at None. Union and Intersection are parsed by exact name, so renaming them
		/// breaks stored search requests.
		/// </summary>
		None = 0,
		Union,
		Intersection
	}
}
