/*
 * Diagnostic subscriber that adds only a public parameterless constructor to ClientBase.
 */
namespace AlleNor.XMove.ActivityService.Diagnostics
{
    public class Subscriber : ClientBase
    {
        public Subscriber()
        {
        }
    }
}
