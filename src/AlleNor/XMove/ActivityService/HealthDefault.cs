/*
 * IHealth with fixed answers: uptime and working set return 1, Enumerate returns -1, and this
 * class never raises its Online event.
 */
using System;

namespace AlleNor.XMove.ActivityService
{
    class HealthDefault : IHealth
    {
        public int GetUpTime() { return 1; }
        public event EventHandler Online;
        public long GetWorkingSet() { return 1; }
        public int Enumerate(string ResourceName) { return -1; }
    }
}
