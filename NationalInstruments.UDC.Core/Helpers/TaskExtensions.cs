using System.Threading.Tasks;

namespace NationalInstruments.UDC.Core.Helpers
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Wait for a task to complete with a specified timeout.
        /// </summary>
        /// <param name="task">Task to wait</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>True, if the task completed. False, if the task has timed-out.</returns>
        public static async Task<bool> WaitWithTimeoutAsync(this Task task, int timeoutMs)
        {
            // On timeout the task keeps running and the delay is not cancelled; a faulted task
            // counts as completed and its exception is not rethrown here.
            return await Task.WhenAny(task, Task.Delay(timeoutMs)) == task;
        }
    }
}
