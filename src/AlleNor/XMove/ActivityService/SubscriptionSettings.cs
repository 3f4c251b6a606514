/*
 * Holds one subscription's activity name, callback delegate and subscriber name; Server keeps each
 * instance in a per-subscriber table keyed by activity name, then hands the same name and delegate
 * back to UnSubscribe when it removes that subscription or the whole subscriber.
 */
namespace AlleNor.XMove.ActivityService
{
	#region Imports
	using System;

	#endregion
	/// <summary>
	/// Class to represent the settings for an inbound subscription.
	/// </summary>
	[Serializable]
	class SubscriptionSettings
	{
		private string _ActivityName;
		private ActivityOccuredDelegate _AOD;
		private string _SubscriberName;

		/// <summary>
		/// Arguments are not checked, so null names or delegates are stored as given.
		/// </summary>
		internal SubscriptionSettings(string activityName, ActivityOccuredDelegate aod, string subscriberName)
		{
			this._ActivityName = activityName;
			this._AOD = aod;
			this._SubscriberName = subscriberName;
		}

		internal string ActivityName
		{
			get
			{
				return _ActivityName;
			}
			set
			{
				_ActivityName = value;
			}
		}
		internal ActivityOccuredDelegate AOD
		{
			get
			{
				return _AOD;
			}
			set
			{
				_AOD = value;
			}
		}
		internal string SubscriberName
		{
			get
			{
				return _SubscriberName;
			}
			set
			{
				_SubscriberName = value;
			}
		}
	}
}
