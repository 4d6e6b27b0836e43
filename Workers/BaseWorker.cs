/*
 * Runs an overridable Elapsed callback on a repeating System.Timers.Timer, with start, stop and
 * dispose wrappers that log through an optional logger. Each tick goes through TimerElapsed, which
 * skips ticks arriving while an earlier one is still running unless IsParallel is set, and logs
 * any exception instead of letting it reach the timer.
 */
using LogManager;
using System;
using System.Timers;

namespace Workers
{
    public abstract class BaseWorker : IDisposable
    {
        public readonly string Name;
        public readonly ILogger Logger;
        public bool Enabled => Timer?.Enabled ?? false;
        public double Interval => Timer?.Interval ?? 0;
        public bool IsParallel { get; set; }
        /// <summary>
        /// Set for the length of a non-parallel tick; a tick that sees it set returns without
        /// running Elapsed and without clearing it.
        /// </summary>
        private bool IsParallelLocked = false;
        private readonly Timer Timer = new Timer();


        public BaseWorker(string name, TimeSpan interval, ILogger logger)
        {
            Name = name;
            Logger = logger;
            // Timer.Interval is in milliseconds, so a five-second TimeSpan becomes 5000.
            Timer.Interval = interval.TotalMilliseconds;
            Timer.Elapsed += TimerElapsed;
        }
        public BaseWorker(string name, double interval, ILogger logger)
        {
            Name = name;
            Logger = logger;
            Timer.Interval = interval;
            Timer.Elapsed += TimerElapsed;
        }

        public void Start()
        {
            if (Timer != null)
            {
                // Checking Enabled keeps a second Start call from logging again.
                if (!Enabled)
                {
                    Timer.Start();
                    Logger?.Info($"Worker started\n" +
                                 $"  Name: '{Name}'\n" +
                                 $"  Interval: {Interval} ms");
                }
            }
        }

        public void Stop()
        {
            if (Timer != null && Enabled)
            {
                Timer.Stop();
                Logger?.Info($"Worker '{Name}' stoped");
            }
        }

        public void Dispose()
        {
            if (Timer != null)
            {
                // Stopping first logs the stop when the timer was still running.
                Stop();

                Timer.Close();
                Timer.Dispose();
            }
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Ticks fire on pool threads and can overlap; returning here leaves the flag for
                // the running tick to clear.
                if (IsParallelLocked)
                    return;

                if (!IsParallel)
                    IsParallelLocked = true;

                Elapsed();
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, $"Worker '{Name}' return exception:");
            }

            // Reached after Elapsed returns or throws, releasing the flag for the next tick.
            IsParallelLocked = false;
        }

        public abstract void Elapsed();
    }
}
