// Stands in for AsyncEnumerator's ParallelForEachAsync (Dasync.Collections), which is not served: runs the bodies with at most the given number at once.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dasync.Collections
{
    public static class ParallelForEachExtensions
    {
        /// <summary>
        /// Starts no more bodies once cancellation is requested or a body has failed, waits for
        /// the running ones, then throws the first body's exception, or OperationCanceledException.
        /// </summary>
        public static async Task ParallelForEachAsync<T>(this IEnumerable<T> collection, Func<T, Task> asyncItemAction, int maxDegreeOfParallelism, CancellationToken cancellationToken)
        {
            using (var slots = new SemaphoreSlim(maxDegreeOfParallelism))
            {
                var running = new List<Task>();
                foreach (var item in collection)
                {
                    await slots.WaitAsync().ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested || running.Exists(t => t.IsFaulted))
                    {
                        break;
                    }

                    running.Add(RunAsync(item, asyncItemAction, slots));
                }

                await Task.WhenAll(running).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private static async Task RunAsync<T>(T item, Func<T, Task> asyncItemAction, SemaphoreSlim slots)
        {
            try
            {
                await asyncItemAction(item).ConfigureAwait(false);
            }
            finally
            {
                slots.Release();
            }
        }
    }
}
