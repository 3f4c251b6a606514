using System;
using System.Collections.Generic;

using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration.Managers
{
	/// <summary>
	/// Numbers each added activity with a rising sequence id and hides the underlying list from
	/// callers.
	/// </summary>
	public class PropertyActivityManager : Group<Threading.Collections.List<PropertyActivityInfo>, PropertyActivityInfo>
	{
		/// <summary>
		/// Reading or setting Items always throws; use GetActivities, Add and ClearActivities
		/// instead.
		/// </summary>
		public override Threading.Collections.List<PropertyActivityInfo> Items
		{
			get
			{
				throw new NotSupportedException( "The internal collection is not accessible" );
			}
			set
			{
				throw new NotSupportedException( "The internal collection is not accessible" );
			}
		}


		private int _MaxSequenceNr;

		public override void Add( PropertyActivityInfo item )
		{
			// Incremented before assignment, so the first activity gets 1; ClearActivities does
			// not reset it, so numbering continues after a clear.
			this._MaxSequenceNr++;
			item.SequenceId = this._MaxSequenceNr;
			base.Add( item );
		}


		public void Add( Property prop )
		{
			// Callers' Add(activityInfo) also lands here, so an activity info is queued as given. The
			// call goes through the base type so the numbering override runs, not this overload again.
			( (Group<Threading.Collections.List<PropertyActivityInfo>, PropertyActivityInfo>)this ).Add( prop as PropertyActivityInfo ?? new PropertyActivityInfo( prop ) );
		}



		/// <summary>
		/// Returns a copy, so callers can change the result without touching the stored activities;
		/// empty rather than null when there are none.
		/// </summary>
		public List<PropertyActivityInfo> GetActivities()
		{
			List<PropertyActivityInfo> acts;
			if( base.Items != null && base.Items.Count > 0 )
			{
				acts = new List<PropertyActivityInfo>( base.Items );
			}
			else
			{
				acts = new List<PropertyActivityInfo>( 0 );
			}

			return acts;
		}


		public void ClearActivities()
		{
			if( base.Items != null && base.Items.Count > 0 ) 
			{
				base.Items.Clear();
			}
		}
	}
}
