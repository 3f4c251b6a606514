/*
 * Pairs a method signature with the class relationship it was expressed from. One constructor
 * builds it from a plain MethodSignature and a required relationship. The other copies an existing
 * DataProviderMethodSignature, member by member, including its relationship.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Model of the Methods section of an Entity Set Definition.
	/// </summary>
	public class DataProviderMethodSignature : MethodSignature
	{
		#region locals
		/// <summary>
		/// Set by either copying constructor; the parameterless constructor leaves it null until
		/// the setter is used.
		/// </summary>
		private ClassRelationship _ExpressedRelationship;
		#endregion

		#region publics

		/// <summary>
		/// ClassRelationship representing the expression from where this DataProviderMethodSignature exists.
		/// </summary>
		public ClassRelationship ExpressedRelationship
		{
			get
			{
				return _ExpressedRelationship;
			}
			set
			{
				_ExpressedRelationship = value;
			}
		}
		#endregion

		#region ctor
		public DataProviderMethodSignature()
		{ }

		public DataProviderMethodSignature( MethodSignature mSign, ClassRelationship classRelationship )
		{
			InputValidator.ArgumentNullCheck( classRelationship, "classRelationship" );
			InputValidator.ArgumentNullCheck( mSign, "mSign" );

			Description = mSign.Description;
			Id = mSign.Id;
			// Unlike the copy constructor, this passes mSign.InputParameters straight to the
			// setter rather than through ClassField.CopyClassFields.
			InputParameters = mSign.InputParameters;
			Name = mSign.Name;
			QueryType = mSign.QueryType;
			ReturnType = mSign.ReturnType;
			Value = mSign.Value;
			SourceEntityName = mSign.SourceEntityName;
			CodeAttributes = mSign.CodeAttributes;
			AttachCodeAttributesToInterface = mSign.AttachCodeAttributesToInterface;
			IsDataSourceCached = mSign.IsDataSourceCached;
			RelationshipResolutionInfo = mSign.RelationshipResolutionInfo;
			UsageType = mSign.UsageType;
			// The relationship comes from the argument, not from mSign, which has no such member.
			_ExpressedRelationship = classRelationship;
			RootQueryId = mSign.RootQueryId;
		}

		public DataProviderMethodSignature( DataProviderMethodSignature dpm )
		{
			InputValidator.ArgumentNullCheck( dpm, "dpm" );
			Description = dpm.Description;
			Id = dpm.Id;
			// Only the input parameters go through CopyClassFields; every other member, the
			// relationship included, is assigned from dpm as it stands.
			InputParameters = ClassField.CopyClassFields( dpm.InputParameters );
			Name = dpm.Name;
			QueryType = dpm.QueryType;
			ReturnType = dpm.ReturnType;
			Value = dpm.Value;
			SourceEntityName = dpm.SourceEntityName;
			CodeAttributes = dpm.CodeAttributes;
			AttachCodeAttributesToInterface = dpm.AttachCodeAttributesToInterface;
			IsDataSourceCached = dpm.IsDataSourceCached;
			RelationshipResolutionInfo = dpm.RelationshipResolutionInfo;
			UsageType = dpm.UsageType;
			_ExpressedRelationship = dpm.ExpressedRelationship;
			RootQueryId = dpm.RootQueryId;
		}
		#endregion
	}
}
