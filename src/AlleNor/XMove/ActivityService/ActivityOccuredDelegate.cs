/*
 * Handler shape for activities: the activity name plus its data array.
 */
namespace AlleNor.XMove.ActivityService
{
    public delegate void ActivityOccuredDelegate(string ActivityName, object[] data);
}
