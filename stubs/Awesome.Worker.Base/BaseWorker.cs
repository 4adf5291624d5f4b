// Stand-in for Awesome.Worker.Base, which no registry serves: the base of the plug-in's workers,
// with only the members that they call.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// Runs Elapsed every interval on a timer, the first time one interval after it is made, and
    /// never two at once. What Elapsed throws is logged and the next run still comes. A worker made
    /// with isRun false never runs. Dispose stops it.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string name;
        private readonly TimeSpan interval;
        private readonly Timer timer;
        private bool disposed;

        protected BaseWorker(string name, TimeSpan interval, bool isRun = true)
        {
            this.name = name;
            this.interval = interval;
            timer = new Timer(Run, null, isRun ? interval : Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        protected ILogger Logger => Log.ForContext("Worker", name);

        public abstract void Elapsed();

        private void Run(object state)
        {
            try
            {
                Elapsed();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Worker {Worker} failed: {ErrorMessage}", name, exception.Message);
            }

            lock (timer)
            {
                if (!disposed)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (timer)
            {
                disposed = true;
                timer.Dispose();
            }
        }
    }
}
