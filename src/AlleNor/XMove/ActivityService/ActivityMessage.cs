/*
 * Carries one published activity: its name, the data array handed to handlers, a new message GUID,
 * the UTC creation time, and the sender's identifier. ClientAdapter sets that identifier and later
 * compares it to skip its own messages when they come back through the inbound queue. The
 * parameterless constructor and public setters let the inbound queue's XmlMessageFormatter rebuild
 * messages, and that path leaves any field it does not find at its default.
 */
using System;
using AlleNor.Serialization;
namespace AlleNor.XMove.ActivityService
{
    [Serializable]
    public class ActivityMessage
    {
        private object[] _Data;
        private string _ActivityName;
        private Guid _MessageID;
        private ServiceIdentifier _Source;
        private DateTime _CreateTime;
        private Guid _CorelationID;
        #region Constructors
        public ActivityMessage()
        {
        }
        public ActivityMessage(string activityName, object[] data)
        {
            // The check runs before any field is set, so a rejected name leaves no half-built
            // message; the parameterless constructor skips the check.
            if (activityName == null || activityName == String.Empty)
            {
                throw new ArgumentException("Can't be null or empty string", "ActivityName");
            }
            _ActivityName = activityName;
            _Data = data;
            _MessageID = Guid.NewGuid();
            _CreateTime = DateTime.UtcNow;
        }
        #endregion
        #region Propeties
        public Object[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
        public string ActivityName
        {
            get { return _ActivityName; }
            set { _ActivityName = value; }
        }
        public Guid MessageID
        {
            get { return _MessageID; }
            set { _MessageID = value; }
        }
        public ServiceIdentifier Source
        {
            get { return _Source; }
            set { _Source = value; }
        }
        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { _CreateTime = value; }
        }
        public Guid CorelationID
        {
            get { return _CorelationID; }
            set { _CorelationID = value; }
        }
        #endregion
        public override string ToString()
        {
            return AlleNor.Serialization.XmlSerializer.SerializeToUTF8(this);
        }
    }
}
