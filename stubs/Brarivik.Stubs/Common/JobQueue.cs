// Stand-in for the maker's scan schedulers: one worker thread that runs queued jobs in turn.
using System;
using System.Collections.Generic;
using System.Threading;
using Brarivik.Common.Logging;

namespace Brarivik.Common.Types
{
    /// <summary>
    /// Runs queued jobs one after another on its own thread, with a short gap between them.
    /// </summary>
    internal class JobQueue
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(JobQueue));
        private readonly Queue<Action> _jobs = new Queue<Action>();
        private readonly int _gapMs;
        private Thread _thread;

        public JobQueue(int gapMs)
        {
            _gapMs = gapMs;
        }

        public void Add(Action job)
        {
            lock (_jobs)
            {
                _jobs.Enqueue(job);
                if (_thread == null)
                {
                    _thread = new Thread(Run) { IsBackground = true };
                    _thread.Start();
                }
                Monitor.Pulse(_jobs);
            }
        }

        /// <summary>
        /// Drops the queued jobs and ends the thread after the job it is running.
        /// </summary>
        public void Stop()
        {
            lock (_jobs)
            {
                _jobs.Clear();
                _thread = null;
                Monitor.Pulse(_jobs);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action job;
                lock (_jobs)
                {
                    while (_jobs.Count == 0 && _thread == Thread.CurrentThread)
                    {
                        Monitor.Wait(_jobs);
                    }
                    if (_thread != Thread.CurrentThread)
                    {
                        return;
                    }
                    job = _jobs.Dequeue();
                }
                try
                {
                    job();
                }
                catch (Exception ex)
                {
                    Log.Error("Scan job failed: " + ex.Message);
                }
                Thread.Sleep(_gapMs);
            }
        }
    }
}
