// Stands in for Nito.Mvvm.Async's NotifyTask, which is not served: a task's result that a binding can follow.
using System.ComponentModel;
using System.Threading.Tasks;

namespace Nito.Mvvm
{
    public static class NotifyTask
    {
        public static NotifyTask<TResult> Create<TResult>(Task<TResult> task)
        {
            return new NotifyTask<TResult>(task);
        }
    }

    public sealed class NotifyTask<TResult> : INotifyPropertyChanged
    {
        private readonly Task<TResult> task;

        internal NotifyTask(Task<TResult> task)
        {
            this.task = task;
            if (!task.IsCompleted)
            {
                _ = NotifyWhenCompletedAsync();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The task's result once it has run to completion; the default value before that and
        /// when it failed or was cancelled.
        /// </summary>
        public TResult Result => task.Status == TaskStatus.RanToCompletion ? task.Result : default;

        private async Task NotifyWhenCompletedAsync()
        {
            // WhenAny completes with the task without rethrowing its exception; the handlers run
            // on the creator's context, as bindings need.
            await Task.WhenAny(task);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
        }
    }
}
