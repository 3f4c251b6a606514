/*
 * Diagnostic publisher that calls the inherited Publish ExecutionCount times in a row; zero or
 * less publishes nothing.
 */
namespace AlleNor.XMove.ActivityService.Diagnostics
{
    public class Publisher : ClientBase
    {
        public Publisher()
        {
        }

        public void Execute(int ExecutionCount)
        {
            for (int sequence = 0; sequence < ExecutionCount; sequence++)
            {
                Publish();
            }
        }
    }
}
