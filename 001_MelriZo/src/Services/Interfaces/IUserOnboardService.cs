using System;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IUserOnboardService
    {
        /// <summary>
        /// Validates the onboard.
        /// </summary>
        /// <param name="completedAction">The completed action.</param>
        /// <param name="failedAction">The failed action.</param>
        /// <returns></returns>
        Task ValidateOnboard(Func<Task> completedAction, Func<Task> failedAction);
    }
}
