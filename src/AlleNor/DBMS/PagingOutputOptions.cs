#region Using Directives

using System.Xml.Serialization;

#endregion //Using Directives

namespace AlleNor.DBMS
{
	/// <summary>
	/// Determines the scheme of paging output for a select DbCommand
	/// </summary>
	public enum PagingOutputOptions
	{
		/// <summary>
		/// None is 0, so unset paging options read as None.
		/// </summary>
		None,
		RowNumberBased, //Uses the USP_GET_RECORDPAGING_WITH_ROWNUMBERS (i.e. ROW_NUMBER() calls)
		SelfContainedRowNumberBased, //Uses the USP_GET_RECORDPAGING_SELFCONTAINED_WITH_ROWNUMBERS (i.e. MIN(SELECT n) calls)
		PrimaryKeyBased, //Uses the USP_GET_RECORDPAGING (i.e BETWEEN calls)
		SelfContainedPrimaryKeyBased, //Uses the USP_GET_RECORDPAGING_SELFCONTAINED (i.e IN calls)
		Linear,
		NotSupported,
		ReturnByReference
	}
}
