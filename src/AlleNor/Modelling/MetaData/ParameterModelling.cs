/*
 * Holds the shared metadata for paging and sorting parameters, plus a list type for markup
 * children. DataPaging builds DBParameter and ClassField descriptions of the paging parameters and
 * keeps them in static fields. The DB-parameter getters rebuild their cached object whenever the
 * requested prefix differs. The class-field getters build once from a null-prefix DB parameter.
 * The filter helpers recognise paging parameters by their PagingAndSorting classification, which
 * GetParam stamps on every parameter it creates. MarkUpChildren keeps each child's Parent pointing
 * at the owning MarkUp and can prune invalid elements recursively.
 */
using System;
using System.Collections.Generic;
using System.Resources;

using AlleNor.Modelling.Generators;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{	public static class DataPaging
	{
		#region Constants

		/// <summary>
		/// These names are the parameter names, the source of the generated parameter names, and
		/// the suffix of the resource key "PagingParameter_" + name that GetParam uses to look up
		/// descriptions.
		/// </summary>
		public const string NAME_PAGESIZE_PARAM = "PageSize";
		public const string NAME_STARTINGROWNUMBER_PARAM = "StartingRowNumber";
		public const string NAME_ENDINGROWNUMBER_PARAM = "EndingRowNumber";
		public const string NAME_PAGENR_PARAM = "PageNr";
		public const string NAME_TOTALCOUNT_PARAM = "TotalCount";
		public const string NAME_SORTINFO_PARAM = "SortInfo";

		/// <summary>
		/// These are type-name strings handed to DBParameter and MetaType; total count is the only
		/// 64-bit one.
		/// </summary>
		public const string TYPE_SORTINFO = "CollectionSortInfo";
		public const string TYPE_PAGESIZE_PARAM = "Int32";
		public const string TYPE_STARTINGROWNUMBER_PARAM = "Int32";
		public const string TYPE_ENDINGROWNUMBER_PARAM = "Int32";
		public const string TYPE_PAGENR_PARAM = "Int32";
		public const string TYPE_TOTALCOUNT_PARAM = "Int64";

		private const string TEXT_TOTALCOUNT_DESCRIPTION = "The total number of instances";

		#endregion

		#region Private Members

		/// <summary>
		/// Lazily built class-field caches; once set they are never cleared or rebuilt, even when
		/// the DB parameter caches below change prefix.
		/// </summary>
		private static ClassField _EndingRowCP;
		private static ClassField _TotalCountCP;
		private static ClassField _StartingRowCP;
		private static ClassField _PageSizeCP;
		private static ClassField _PageNrCP;

		/// <summary>
		/// One cached DBParameter per paging value, replaced whenever a caller asks for a different
		/// prefix; callers share these instances.
		/// </summary>
		private static DBMS.MetaData.DBParameter _PageSizeDbParameter;
		private static DBMS.MetaData.DBParameter _StartingRowDbParameter;
		private static DBMS.MetaData.DBParameter _EndingRowDbParameter;
		private static DBMS.MetaData.DBParameter _PageNrDbParameter;
		private static DBMS.MetaData.DBParameter _TotalCountDbParameter;

		#endregion

		#region StaticProperties

		/// <summary>
		/// Example: GetAllPaged gives true with attachSortInfoModifier false,
		/// CustomSearchQueryPaged gives true and true, and any unlisted type gives false and false.
		/// </summary>
		public static bool GetRedirectForPagingAndSortingOptions( DataCentricOperationTypes queryType, out bool attachSortInfoModifier )
		{
			attachSortInfoModifier = false;
			bool redirectToPaging = false;

			switch ( queryType )
			{
				case DataCentricOperationTypes.GetAllPaged:
				case DataCentricOperationTypes.ForeignKeysPaged:
				case DataCentricOperationTypes.GetAllPagedBatched:
				case DataCentricOperationTypes.ForeignKeysPagedBatched:
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
					redirectToPaging = true;
					break;

				case DataCentricOperationTypes.CustomSearchQueryPaged:
					redirectToPaging = true;
					attachSortInfoModifier = true;
					break;

				default:
					break;
			}

			return redirectToPaging;
		}

		/// <summary>
		/// This is the direct form: starting row, ending row and total count, with no page size or
		/// page number; the entries are the shared cached objects, so changing one changes it for
		/// every caller.
		/// </summary>
		public static List<DBMS.MetaData.DBParameter> GetDirectPagingParameters( string parameterPrefix )
		{
			return new List<DBMS.MetaData.DBParameter>( 3 )
				{
					GetStartingRowNumberDbParam(parameterPrefix),
					GetEndingRowNumberDbParam(parameterPrefix),
					GetTotalCountDbParam(parameterPrefix),
				};
		}

		public static List<DBMS.MetaData.DBParameter> GetPagingDBParameters( MetaEngine engine, bool isDirect )
		{
			if ( isDirect )
				return engine.GetDirectPagingDbParameters();

			return engine.GetPagingDbParameters();
		}

		public static List<ClassField> GetPagingClassParameters( MetaEngine engine, bool isDirect, params string[] exclusionList )
		{
			return GetPagingClassParameters( GetPagingDBParameters( engine, isDirect ), exclusionList );
		}

		/// <summary>
		/// The true flag and the exclusion list go straight to ConvertToClassFields, which decides
		/// how excluded names are dropped.
		/// </summary>
		public static List<ClassField> GetPagingClassParameters( List<DBMS.MetaData.DBParameter> dbPagingParameters, params string[] exclusionList )
		{
			return BaseClassCreator.ConvertToClassFields( dbPagingParameters, true, exclusionList );
		}

		/// <summary>
		/// This class-field form builds its cached parameter with a null prefix, so the class field
		/// always uses the unprefixed parameter name.
		/// </summary>
		public static ClassField GetTotalCountClassParameter()
		{
			// The first call builds the field. Building it calls GetTotalCountDbParam(null), which
			// also swaps the shared DB cache to a null-prefix parameter if it held a prefixed one.
			if ( _TotalCountCP == null )
			{
				_TotalCountCP = BaseClassCreator.ConvertToClassFields( new List<DBMS.MetaData.DBParameter>( 1 )
					{
						GetTotalCountDbParam(null),
					}, true, null )[ 0 ];
			}

			return _TotalCountCP;
		}

		public static ClassField GetStartingRowClassParameter()
		{
			if ( _StartingRowCP == null )
			{
				_StartingRowCP = BaseClassCreator.ConvertToClassFields( new List<DBMS.MetaData.DBParameter>( 1 )
					{
						GetStartingRowNumberDbParam(null),
					}, true, null )[ 0 ];
			}

			return _StartingRowCP;
		}

		public static ClassField GetEndingRowClassParameter()
		{
			if ( _EndingRowCP == null )
			{
				_EndingRowCP = BaseClassCreator.ConvertToClassFields( new List<DBMS.MetaData.DBParameter>( 1 )
					{
						GetEndingRowNumberDbParam(null),
					}, true, null )[ 0 ];
			}

			return _EndingRowCP;
		}

		public static ClassField GetPageSizeClassParameter()
		{
			if ( _PageSizeCP == null )
			{
				_PageSizeCP = BaseClassCreator.ConvertToClassFields( new List<DBMS.MetaData.DBParameter>( 1 )
					{
						GetPageSizeDbParam(null),
					}, true, null )[ 0 ];
			}

			return _PageSizeCP;
		}

		public static ClassField GetPageNrClassParameter()
		{
			if ( _PageNrCP == null )
			{
				_PageNrCP = BaseClassCreator.ConvertToClassFields( new List<DBMS.MetaData.DBParameter>( 1 )
					{
						GetPageNrDbParam(null),
					}, true, null )[ 0 ];
			}

			return _PageNrCP;
		}

		/// <summary>
		/// The description comes from the Comments resources; a missing key makes ResourceManager
		/// return null, and any exception falls back to an empty string. The physical parameter
		/// name is derived from the name and prefix by ConvertColumnNameToParameterName. The
		/// PagingAndSorting classification set here is what ExcludeRowNumberParameters,
		/// EnsureRowNumberParameters and RemovePagingParameters test for.
		/// </summary>
		public static DBMS.MetaData.DBParameter GetParam( string paramName, int parameterSize, string paramDbType,
			string parameterPrefix, bool isOutput )
		{
			ResourceManager rm = Comments.ResourceManager;
			string key = "PagingParameter_" + paramName;
			string description;
			try
			{
				description = rm.GetString( key );
			}
			catch
			{
				description = String.Empty;
			}
			return new DBMS.MetaData.DBParameter( paramName, paramDbType, parameterSize,
                DBMS.MetaData.DBParameter.ConvertColumnNameToParameterName(paramName, parameterPrefix),
				isOutput, false, false, false, false, paramName,
				false, description, false, DBMS.MetaData.SimpleSearchabilityTypes.None,
                null, null, null, null, null, parameterPrefix, false )
			         {
			         	InstanceClassification = DBMS.MetaData.InstanceClassifications.PagingAndSorting
			         };
		}

		#endregion

		#region InternalMethods

		/// <summary>
		/// This uses the lists already stored on the entity model rather than the engine or the
		/// static caches.
		/// </summary>
		internal static List<ClassField> GetPagingClassParameters( EntityModel entityModel, bool isDirect, params string[] exclusionList )
		{
			return BaseClassCreator.ConvertToClassFields( ( isDirect ? entityModel.DirectPagingDbParameters : entityModel.PagingDbParameters ), true, exclusionList );
		}

		/// <summary>
		/// Each of these getters caches one shared instance, which records the prefix it was built
		/// with. A call with a different prefix rebuilds the instance using that prefix.
		/// </summary>
		internal static DBMS.MetaData.DBParameter GetPageSizeDbParam( string ParameterPrefix )
		{
			// String inequality compares values, so a null prefix and an empty prefix count as
			// different and trigger a rebuild.
			if ( _PageSizeDbParameter == null || _PageSizeDbParameter.ParameterPrefix != ParameterPrefix )
			{
				_PageSizeDbParameter = GetParam( NAME_PAGESIZE_PARAM, 4, TYPE_PAGESIZE_PARAM, ParameterPrefix, false );
			}

			return _PageSizeDbParameter;
		}

		internal static DBMS.MetaData.DBParameter GetStartingRowNumberDbParam( string ParameterPrefix )
		{
			if ( _StartingRowDbParameter == null || _StartingRowDbParameter.ParameterPrefix != ParameterPrefix )
			{
				_StartingRowDbParameter = GetParam( NAME_STARTINGROWNUMBER_PARAM, 8, TYPE_STARTINGROWNUMBER_PARAM, ParameterPrefix, false );
			}

			return _StartingRowDbParameter;
		}

		internal static DBMS.MetaData.DBParameter GetEndingRowNumberDbParam( string ParameterPrefix )
		{
			if ( _EndingRowDbParameter == null || _EndingRowDbParameter.ParameterPrefix != ParameterPrefix )
			{
				_EndingRowDbParameter = GetParam( NAME_ENDINGROWNUMBER_PARAM, 8, TYPE_ENDINGROWNUMBER_PARAM, ParameterPrefix, false );
			}

			return _EndingRowDbParameter;
		}

		internal static DBMS.MetaData.DBParameter GetPageNrDbParam( string ParameterPrefix )
		{
			if ( _PageNrDbParameter == null || _PageNrDbParameter.ParameterPrefix != ParameterPrefix )
			{
				_PageNrDbParameter = GetParam( NAME_PAGENR_PARAM, 4, TYPE_PAGENR_PARAM, ParameterPrefix, false );
			}

			return _PageNrDbParameter;
		}

		internal static DBMS.MetaData.DBParameter GetTotalCountDbParam( string ParameterPrefix )
		{
			if ( _TotalCountDbParameter == null || _TotalCountDbParameter.ParameterPrefix != ParameterPrefix )
			{
				// Total count is the only paging parameter created as output. The generic-type
				// flag is reapplied each time the object is rebuilt for a new prefix.
				_TotalCountDbParameter = GetParam( NAME_TOTALCOUNT_PARAM, 8, TYPE_TOTALCOUNT_PARAM, ParameterPrefix, true );
				_TotalCountDbParameter.UseGenericDataTypeForCodeDefinition = true;
			}

			return _TotalCountDbParameter;
		}

		/// <summary>
		/// Non-paging parameters keep their order, and output paging parameters are moved to the
		/// end while paging inputs are dropped. Example: [PageSize, Id, TotalCount(out), Name]
		/// becomes [Id, Name, TotalCount]. A new list is returned, except for null or empty input,
		/// which is returned as is.
		/// </summary>
		internal static List<DBMS.MetaData.DBParameter> ExcludeRowNumberParameters( List<DBMS.MetaData.DBParameter> dbparameters )
		{
			if ( dbparameters == null ||
				dbparameters.Count == 0 )
				return dbparameters;

			List<DBMS.MetaData.DBParameter> res = dbparameters.FindAll( p => p.InstanceClassification != DBMS.MetaData.InstanceClassifications.PagingAndSorting );
			res.AddRange( dbparameters.FindAll( p => p.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting && p.IsOutput ) );

			return res;
		}

		/// <summary>
		/// This changes the given list in place. A match needs a case-insensitive name and the
		/// paging classification. Because each missing field is inserted at index 0, with all three
		/// missing the list starts PageSize, StartingRowNumber, PageNr.
		/// </summary>
		internal static List<ClassField> EnsureRowNumberParameters( List<ClassField> parameters )
		{
			if ( parameters == null ||
				parameters.Count == 0 )
				return parameters;

			if ( parameters.Find( p => NAME_PAGENR_PARAM.Equals( p.Name, StringComparison.OrdinalIgnoreCase ) && p.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting ) == null )
				parameters.Insert( 0, GetPageNrClassParameter() );

			if ( parameters.Find( p => NAME_STARTINGROWNUMBER_PARAM.Equals( p.Name, StringComparison.OrdinalIgnoreCase ) && p.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting ) == null )
				parameters.Insert( 0, GetStartingRowClassParameter() );

			if ( parameters.Find( p => NAME_PAGESIZE_PARAM.Equals( p.Name, StringComparison.OrdinalIgnoreCase ) && p.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting ) == null )
				parameters.Insert( 0, GetPageSizeClassParameter() );

			return parameters;
		}

		/// <summary>
		/// Example: "Customer" gives "GetCustomerCount".
		/// </summary>
		internal static string GetCountMethodName( string entityName )
		{
			return String.Format( "Get{0}Count", entityName );
		}

		/// <summary>
		/// With useInt32 false the return type is resolved from "Int64"; either way it carries the
		/// total-count description.
		/// </summary>
		internal static ReturnType GetTotalCountAsReturnType( bool useInt32 )
		{
			MetaType retType;
			if ( useInt32 )
				retType = MetaType.GetInt32();
			else
				retType = MetaType.GetMetaType( TYPE_TOTALCOUNT_PARAM );
			return new ReturnType( retType ) {Description = TEXT_TOTALCOUNT_DESCRIPTION};
		}

		/// <summary>
		/// Iterating backwards keeps RemoveAt from shifting elements that have not been visited
		/// yet; the same list is returned, or null for null.
		/// </summary>
		internal static List<DBMS.MetaData.DBParameter> RemovePagingParameters( List<DBMS.MetaData.DBParameter> list )
		{
			if ( list != null )
			{
				for ( int i = list.Count - 1; i >= 0; i-- )
				{
					DBMS.MetaData.DBParameter param = list[ i ];
					if ( param.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting )
						list.RemoveAt( i );
				}
			}
			return list;
		}

		internal static List<ClassField> RemovePagingParameters( List<ClassField> list )
		{
			if ( list != null )
			{
				for ( int i = list.Count - 1; i >= 0; i-- )
				{
					ClassField param = list[ i ];
					if ( param.InstanceClassification == DBMS.MetaData.InstanceClassifications.PagingAndSorting )
						list.RemoveAt( i );
				}
			}
			return list;
		}

		/// <summary>
		/// This set has four entries, with page size and page number but no ending row, unlike
		/// GetDirectPagingParameters.
		/// </summary>
		internal static List<DBMS.MetaData.DBParameter> GetPagingDBParameters( string ParameterPrefix )
		{
			return new List<DBMS.MetaData.DBParameter>( 4 )
				{
					GetPageSizeDbParam(ParameterPrefix),
					GetStartingRowNumberDbParam(ParameterPrefix),
					GetPageNrDbParam(ParameterPrefix),
					GetTotalCountDbParam(ParameterPrefix),
				};
		}

		internal static string GetPagingInfoTypeName()
		{
			// This depends on GenerationManager.ActiveManager being set with a configuration when
			// called.
			return GenerationManager.ActiveManager.Configuration.PagingInfoClassName;
		}

		/// <summary>
		/// Ordinary parameters go before the first out or ref field so that out and ref fields stay
		/// trailing; out or ref parameters, or lists with none, are appended. Example: [a, b, out
		/// c] plus d gives [a, b, d, out c]. A null list is ignored.
		/// </summary>
		internal static void AddParamToList( List<ClassField> list, ClassField param )
		{
			if ( list != null )
			{
				bool added = false;
				if ( !param.IsRef && ! param.IsOutput )
				{
					// find the first out field
					int outIdx = list.FindIndex( p => p.IsOutput || p.IsRef );

					if ( outIdx != -1 )
					{
						list.Insert( outIdx, param );
						added = true;
					}
				}
				if ( !added )
					list.Add( param );
			}
		}

		#endregion
	}

	/// <summary>
	/// This list keeps every child's Parent pointing at the MarkUp that owns it.
	/// </summary>
	public class MarkUpChildren : List<MarkUp>
	{
		#region Variables
		private MarkUp _Parent;
		#endregion

		#region Constructors

		public MarkUpChildren( MarkUp parent )
		{
			_Parent = parent;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Because this hides List.Add with new, calls made through a List&lt;MarkUp&gt; reference
		/// skip the parent assignment. Null children are dropped silently.
		/// </summary>
		public new void Add( MarkUp child )
		{
			if (child != null)
			{
                child.Parent = _Parent;
				base.Add( child );
			}
		}

		/// <summary>
		/// Routing through Add gives each child the parent link and skips nulls.
		/// </summary>
		public new void AddRange(IEnumerable<MarkUp> children)
		{
			foreach (MarkUp c in children)
			{
				Add(c);
			}
		}

		public new MarkUp this[ int idx ]
		{
			set
			{
                // The parent is assigned before the element is stored, the same as in Add.
                value.Parent = _Parent;
				base[ idx ] = value;
			}
			get
			{
				return base[ idx ];
			}
		}

		/// <summary>
		/// This works depth first, so grandchildren are pruned before CheckValidity runs on their
		/// parent and the check sees the pruned tree. The backward loop keeps RemoveAt from
		/// skipping entries.
		/// </summary>
		public void RemoveInvalidElements()
		{
			for (int i = this.Count - 1; i >= 0;i-- )
			{
				MarkUp el = this[i];
				el.Children.RemoveInvalidElements();
				el.CheckValidity();
				if (!el.IsValid)
					this.RemoveAt(i);
			}
		}

		#endregion
	}
}
