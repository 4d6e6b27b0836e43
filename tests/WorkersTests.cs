/*
 * xUnit tests for Worker: it calls its Action again each interval until stopped, logs an exception
 * from one call without ending the loop, and overlaps calls only when IsParallel is set.
 */
using System;
using System.Threading;
using LogManager;
using Workers;
using Xunit;

namespace Backend.Tests
{
    public class WorkersTests
    {
        [Fact]
        public void WorkerRunsItsActionEachIntervalUntilStoppedAndLogsItsExceptions()
        {
            var id = Guid.NewGuid();
            var runs = 0;
            using (var worker = new Worker("tests", 100, new Logger("tests")))
            {
                worker.Action = logger =>
                {
                    // Only the first call throws; the later runs prove the loop survived it, and
                    // its message must show in the log.
                    if (Interlocked.Increment(ref runs) == 1) throw new InvalidOperationException($"tick {id}");
                };
                worker.Start();
                Thread.Sleep(1000);
                worker.Stop();
            }

            // Waits 200 ms so a call already under way can finish, then checks that no further run
            // starts during the next 300 ms.
            Thread.Sleep(200);
            var stopped = runs;
            Thread.Sleep(300);
            // Three to fifteen runs in the one-second window are accepted, leaving room for timing
            // drift.
            Assert.InRange(stopped, 3, 15);
            Assert.Equal(stopped, runs);
            Assert.Contains($"[ERR] tick {id}", LogManagerTests.TodayLog());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnlyAParallelWorkerStartsATickWhileTheLastStillRuns(bool isParallel)
        {
            var running = 0;
            var most = 0;
            // Each call sleeps 200 ms against a 20 ms interval, so ticks fall due while a call is
            // still running; no logger is passed.
            using (var worker = new Worker("tests", TimeSpan.FromMilliseconds(20), null) { IsParallel = isParallel })
            {
                worker.Action = logger =>
                {
                    var now = Interlocked.Increment(ref running);
                    if (now > most) most = now;
                    Thread.Sleep(200);
                    Interlocked.Decrement(ref running);
                };
                worker.Start();
                Thread.Sleep(700);
            }

            // most above 1 means two calls overlapped, which must happen exactly when IsParallel
            // is true.
            Assert.Equal(isParallel, most > 1);
        }
    }
}
