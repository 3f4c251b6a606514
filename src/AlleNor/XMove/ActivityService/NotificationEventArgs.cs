/*
 * Serializable event arguments carrying one ActivityMessage; the message constructor rejects null,
 * while the parameterless constructor and the setter leave it unchecked.
 */
namespace AlleNor.XMove.ActivityService
{
	using System;

	[Serializable]
	public class NotificationEventArgs : EventArgs 
	{
		ActivityMessage _Message;

		public ActivityMessage Message
		{
			get{return _Message;}
			set{_Message = value;}
		}
		
		public NotificationEventArgs()
		{
		}

		public NotificationEventArgs(ActivityMessage aMessage)
		{
		if(aMessage == null)
			{
				throw new ArgumentNullException("aMessage");
			}
			
			_Message = aMessage;
		}
	}
}
