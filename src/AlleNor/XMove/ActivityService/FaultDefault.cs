/*
 * IFault implementation whose two Publish overloads discard every fault.
 */
using System;

namespace AlleNor.XMove.ActivityService
{
    class FaultDefault:IFault 
    {
        public void Publish(FaultTypes faulttype, string[] Message, object data, Exception ex) {}
        void IFault.Publish(FaultTypes faulttype, string[] Message) {}
    }
}
