/*
 * Serializable data a client supplies to start a service session: a callback queue path, the
 * client's service context and an optional authentication object. The constructor requires a
 * non-empty path and a context whose ServiceID is set, and throws ArgumentException otherwise.
 * AuthenticationInfo stays null until it is assigned. The setters do not repeat the constructor's
 * checks.
 */
using System;

namespace AlleNor.XMove.ActivityService
{
	[Serializable]
	public class InitialzationInfo
	{
		string _CallBackQueuePath;
		object _AuthenticationInfo;
		ServiceContext _ServiceContext;

		#region information about the Service context of the service
		public ServiceContext ServiceContext
		{
			get{ return _ServiceContext;}
			set{_ServiceContext=value;}
		}
		#endregion

		#region the callback queue path in order for the service to be able to push activities back to the client
		public string CallBackQueuePath
		{
			get{return _CallBackQueuePath;}
			set{_CallBackQueuePath=value;}
		}		
		#endregion
		
		#region Something to authenticate the client against - maybe replaced by a username/password combo or an 
		//encrypted activation key
		public object AuthenticationInfo
		{
			get{return _AuthenticationInfo;}
			set{_AuthenticationInfo=value;}
		}
		#endregion

		public InitialzationInfo(string callBackPath, ServiceContext serviceContext)
		{
			
			if(callBackPath == null || callBackPath ==String.Empty)
			{
				throw new System.ArgumentException("Can;t be null or empty string","callBackPath");
			}
			if(serviceContext == null || serviceContext.ServiceID == null)
			{
				throw new System.ArgumentException("ServiceContext can't be null. ServiceContext.ServiceID can't be null");
			}
			_CallBackQueuePath = callBackPath;
			_ServiceContext= serviceContext;
		}
	}
}
