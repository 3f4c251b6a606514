using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor
{
	/// <summary>
	/// The errors, warnings and notes an activity (e.g. a generator) gathers about one subject,
	/// the Key. XML-serializable: generators write it out as their messages file.
	/// </summary>
	[Serializable]
	public class ActivityMessages<T>
	{
		private T _Key;
		private List<ActivityMessageInfo> _Messages = new List<ActivityMessageInfo>();

		public ActivityMessages()
		{
		}

		public ActivityMessages(T key)
		{
			_Key = key;
		}

		public T Key
		{
			get { return _Key; }
			set { _Key = value; }
		}

		[XmlArray("Messages"), XmlArrayItem("Message")]
		public List<ActivityMessageInfo> Messages
		{
			get { return _Messages; }
			set { _Messages = value; }
		}

		public void AddError(string text)
		{
			AddMessage(ActivityMessageTypes.Error, text, 0, null, null);
		}

		public void AddError(string text, string reason)
		{
			AddMessage(ActivityMessageTypes.Error, text, 0, reason, null);
		}

		public void AddWarning(string text)
		{
			AddMessage(ActivityMessageTypes.Warning, text, 0, null, null);
		}

		public void AddWarning(string text, string reason)
		{
			AddMessage(ActivityMessageTypes.Warning, text, 0, reason, null);
		}

		public void AddInformation(string text)
		{
			AddMessage(ActivityMessageTypes.Information, text, 0, null, null);
		}

		public void AddInformation(string text, string reason)
		{
			AddMessage(ActivityMessageTypes.Information, text, 0, reason, null);
		}

		public void AddMessage(ActivityMessageTypes type, string text, int code, string reason, string source)
		{
			_Messages.Add(new ActivityMessageInfo { Type = type, Text = text, Code = code, Reason = reason, Source = source });
		}

		/// <summary>Appends the other set's messages; its Key is not kept.</summary>
		public void AddRange(ActivityMessages<T> messages)
		{
			if (messages != null)
				_Messages.AddRange(messages.Messages);
		}
	}
}
