using System;

namespace AlleNor.XMove.ActivityService
{
    /// <summary>
    /// Names one running service: its logical name, the session it belongs to and the instance
    /// serving it. Two identifiers are equal when all three are, also after travelling through
    /// remoting or a queue; ToString gives the same text for equal identifiers, used as the key
    /// of a subscriber.
    /// </summary>
    [Serializable]
    public class ServiceIdentifier
    {
        private string _ServiceName;
        private Guid _SessionID;
        private string _InstanceID;

        #region properties
        public string ServiceName
        {
            get { return _ServiceName; }
            set { _ServiceName = value; }
        }

        public Guid SessionID
        {
            get { return _SessionID; }
            set { _SessionID = value; }
        }

        public string InstanceID
        {
            get { return _InstanceID; }
            set { _InstanceID = value; }
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}|{1}|{2}", _ServiceName, _SessionID, _InstanceID);
        }

        public override bool Equals(object obj)
        {
            ServiceIdentifier other = obj as ServiceIdentifier;
            return other != null
                && string.Equals(_ServiceName, other._ServiceName, StringComparison.Ordinal)
                && _SessionID == other._SessionID
                && string.Equals(_InstanceID, other._InstanceID, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(ServiceIdentifier left, ServiceIdentifier right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ServiceIdentifier left, ServiceIdentifier right)
        {
            return !(left == right);
        }
    }
}
