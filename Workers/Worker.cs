/*
 * A worker whose tick runs a settable Action and passes it the worker's logger; with no Action
 * set, a tick does nothing.
 */
using System;
using LogManager;

namespace Workers
{
    public class Worker : BaseWorker
    {
        public Action<ILogger> Action { get; set; }

        public Worker(string name, double interval, ILogger logger)
            : base(name, interval, logger) { }
        public Worker(string name, TimeSpan interval, ILogger logger)
            : base(name, interval, logger) { }

        public override void Elapsed()
        {
            try
            {
                Action?.Invoke(Logger);
            }
            catch (Exception ex)
            {
                // Caught here, so the base class's catch is not reached; the message is logged as
                // text.
                Logger?.Error(ex, ex.Message);
            }
        }
    }
}
