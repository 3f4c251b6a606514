/*
 * Two sample activity names, Act1 and Act2, with values 0 and 1.
 */
namespace AlleNor.XMove.ActivityService.Diagnostics
{
    public enum ActivityNames
    {
        Act1 = 0,
        Act2 = 1,
    }
}
