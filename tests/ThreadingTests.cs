using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ThreadingTests
    {
        public ThreadingTests()
        {
            // Jobs that wait on each other each need a pool thread of their own.
            ThreadPool.SetMinThreads(16, 16);
        }

        static FuncPipeLine Pipe(Action producer, ConcurrentBag<object> consumed, ManualResetEventSlim done)
        {
            // Each consumed item is the produced value times ten.
            var p = new FuncPipeLine(5, 0, 2, producer, consumed.Add, x => (int)x * 10);
            p.Completed += done.Set;
            return p;
        }

        [Fact]
        public void PipeLineWithFuncProducerDrainsAfterStop()
        {
            int next = 0;
            var consumed = new ConcurrentBag<object>();
            var done = new ManualResetEventSlim();
            // Every value produced before the stop has to reach the consumer exactly once, so the
            // consumed set is 1001 to 1000 + next with no gaps.
            var p = new FuncPipeLine(5, 0, 3, () => { Thread.Sleep(1); return Interlocked.Increment(ref next); }, consumed.Add, x => (int)x + 1000);
            p.Completed += done.Set;
            p.BeginWork();
            Thread.Sleep(100);
            p.StopWork();
            Assert.True(done.Wait(5000));
            Assert.Equal(Enumerable.Range(1001, next), consumed.Cast<int>().OrderBy(x => x));
        }

        [Fact]
        public void PipeLineWithActionProducerCompletesOnStop()
        {
            var consumed = new ConcurrentBag<object>();
            var done = new ManualResetEventSlim();
            FuncPipeLine p = null;
            // p is assigned before BeginWork runs the producer, so the closure sees the pipeline.
            p = Pipe(() => p.Put(new object[] { 1, 2, 3 }), consumed, done);
            p.BeginWork();
            Thread.Sleep(50);
            // Putting items does not complete the pipeline on its own; it takes StopWork.
            Assert.False(done.IsSet);
            p.StopWork();
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 10, 20, 30 }, consumed.Cast<int>().OrderBy(x => x));
        }

        [Fact]
        public void PipeLineWithNothingPutCompletes()
        {
            var done = new ManualResetEventSlim();
            // A producer that puts nothing must still let StopWork complete the pipeline.
            var p = Pipe(() => { }, new ConcurrentBag<object>(), done);
            p.BeginWork();
            p.StopWork();
            Assert.True(done.Wait(5000));
        }

        [Fact]
        public void ProductInfoRunsCallbacksThenTheFinalOne()
        {
            var order = new List<string>();
            var info = new ProductInfo("p", i => order.Add("final " + i.ProcessStatus));
            var worker = new ActionWorker(i => { order.Add("work " + i.Product); i.Callback(); }, false);
            worker.BeginWork(info);
            // With false, the work and the final callback have both run before BeginWork returns.
            Assert.Equal(new[] { "work p", "final Completed" }, order);
            // Once completed, the status no longer changes: a timeout is ignored, and Cancel and
            // SetError throw.
            info.SetTimeout();
            Assert.Equal(ProductProcessStatusFlag.Completed, info.ProcessStatus);
            Assert.Throws<InvalidOperationException>(() => info.Cancel());
            var e = Assert.Throws<InvalidOperationException>(() => info.SetError(new Exception()));
            Assert.Contains("Error", e.Message);

            var failed = new ProductInfo(1, i => order.Add("failed " + i.ProcessStatus + " " + i.Exception.Message));
            failed.SetError(new Exception("x"));
            Assert.Equal("failed Error x", order.Last());
            var late = new ProductInfo(1, i => order.Add("timeout " + i.Timeout));
            late.SetTimeout();
            // A timeout on a product not yet processed runs the final callback with Timeout set.
            Assert.Equal("timeout True", order.Last());
            var timed = new ProductInfo(2, i => order.Add("timed " + i.ProcessStatus));
            new ActionWorker(i => { i.SetTimeout(); i.Callback(); }, false).BeginWork(timed);
            // A timeout followed by Callback is expected to end with the status Error.
            Assert.Equal("timed Error", order.Last());
        }

        [Fact]
        public void CancelReportsTheCancelledStatus()
        {
            var info = new ProductInfo(1, i => { });
            info.Callback();
            var e = Assert.Throws<InvalidOperationException>(() => info.Cancel());
            // The message names the Cancelled status that was refused.
            Assert.Contains(ProductProcessStatusFlag.Cancelled.ToString(), e.Message);
            var cancelled = new ProductInfo(1, i => { });
            cancelled.Cancel();
            cancelled.Callback();
            // Callback after Cancel keeps the status Cancelled.
            Assert.Equal(ProductProcessStatusFlag.Cancelled, cancelled.ProcessStatus);
        }

        [Fact]
        public void ControlWorkerLimitsConcurrencyAndReportsOnceAllAreDone()
        {
            int running = 0, max = 0;
            var finals = new ConcurrentBag<object>();
            var all = new CountdownEvent(3);
            var inner = new ActionWorker(i =>
            {
                var now = Interlocked.Increment(ref running);
                lock (finals) max = Math.Max(max, now);
                Thread.Sleep(100);
                Interlocked.Decrement(ref running);
                i.Callback();
            }, true);
            // The array is processed element by element with at most 2 at a time, and each element
            // gets its own final callback.
            var control = new ControlWorker(inner, 2, true);
            int processed = 0;
            control.AllProductsProcessed += (s, e) => Interlocked.Increment(ref processed);
            control.BeginWork(new ProductInfo(new[] { 1, 2, 3 }, i => { finals.Add(i.Product); all.Signal(); }));
            Assert.True(all.Wait(5000));
            // Leaves time for a duplicate AllProductsProcessed to fire before counting.
            Thread.Sleep(50);
            Assert.Equal(new object[] { 1, 2, 3 }, finals.OrderBy(x => x));
            Assert.Equal(2, max);
            Assert.Equal(1, processed);

            // An inner worker that finishes inside BeginWork, then one that finishes at once on
            // another thread: every element runs once and the event fires once.
            var ran = new List<object>();
            var sync = new ControlWorker(new ActionWorker(i => { ran.Add(i.Product); i.Callback(); }, false), 2, true);
            processed = 0;
            sync.AllProductsProcessed += (s, e) => processed++;
            sync.BeginWork(new ProductInfo(new[] { 1, 2, 3 }, i => { }));
            Assert.Equal(new object[] { 1, 2, 3 }, ran);
            Assert.Equal(1, processed);
            // Repeated because finishing and firing the event race; one run seldom shows a double
            // firing.
            for (int run = 0; run < 30; run++)
            {
                var done = new ConcurrentBag<object>();
                var quick = new ControlWorker(new ActionWorker(i => i.Callback(), true), 2, true);
                int fired = 0;
                quick.AllProductsProcessed += (s, e) => Interlocked.Increment(ref fired);
                quick.BeginWork(new ProductInfo(new[] { 1, 2, 3, 4, 5 }, i => done.Add(i.Product)));
                Assert.True(SpinWait.SpinUntil(() => fired > 0, 5000));
                // Short wait so a second firing would be caught.
                Thread.Sleep(5);
                Assert.Equal(new object[] { 1, 2, 3, 4, 5 }, done.OrderBy(x => x));
                Assert.Equal(1, fired);
            }
        }

        [Fact]
        public void ControlWorkerKeepsItsLimitAfterAStop()
        {
            int running = 0, max = 0;
            var release = new ManualResetEventSlim();
            var ends = new CountdownEvent(5);
            var inner = new ActionWorker(i =>
            {
                var now = Interlocked.Increment(ref running);
                lock (release) max = Math.Max(max, now);
                release.Wait(5000);
                Interlocked.Decrement(ref running);
                i.Callback();
            }, true);
            var control = new ControlWorker(inner, 2, false);
            control.BeginWork(new ProductInfo(1, i => ends.Signal()));
            control.BeginWork(new ProductInfo(2, i => ends.Signal()));
            var stopped = new ManualResetEventSlim();
            control.StopWork(stopped.Set);
            release.Set();
            Assert.True(stopped.Wait(5000));
            Thread.Sleep(50);
            // Reset so the new products block and the running count can be observed.
            release.Reset();
            for (int k = 3; k <= 5; k++) control.BeginWork(new ProductInfo(k, i => ends.Signal()));
            Thread.Sleep(200);
            // After a stop and drain the limit of 2 still holds for new work.
            Assert.Equal(2, running);
            release.Set();
            Assert.True(ends.Wait(5000));
            Assert.Equal(2, max);
        }

        [Fact]
        public void GroupWorkerSendsToAllOrToTheSelected()
        {
            var a = new List<object>();
            var b = new List<object>();
            var wa = new ActionWorker(i => { a.Add(i.Product); i.Callback(); }, false);
            var wb = new ActionWorker(i => { b.Add(i.Product); i.Callback(); }, false);
            int finals = 0;
            new GroupWorker(wa, wb).BeginWork(new ProductInfo("x", i => finals++));
            new GroupWorker(p => (string)p == "y" ? new[] { 1 } : new int[0], wa, wb).BeginWork(new ProductInfo("y", i => finals++));
            Assert.Equal(new object[] { "x" }, a);
            Assert.Equal(new object[] { "x", "y" }, b);
            Assert.Equal(3, finals);
            // Selecting no worker throws, and the message is resolved text rather than a
            // "Properties." resource name.
            var e = Assert.Throws<WorkerException>(() => new GroupWorker(p => new int[0], wa).BeginWork(new ProductInfo("z", i => { })));
            Assert.False(e.Message.StartsWith("Properties."));
            var stopped = 0;
            // The stop callback runs once even with two workers in the group.
            new GroupWorker(wa, wb).StopWork(() => stopped++);
            Assert.Equal(1, stopped);
        }

        [Fact]
        public void ManagerWorkerCountsAndCancelsOnStop()
        {
            var release = new ManualResetEventSlim();
            var ended = new CountdownEvent(2);
            // Product 2 fails at once; product 1 blocks until released, so only one is in process
            // at the check.
            var inner = new ActionWorker(i => { if ((int)i.Product == 2) i.SetError(new Exception()); else { release.Wait(5000); i.Callback(); } }, true);
            var manager = new ManagerWorker(inner);
            manager.BeginWork(new ProductInfo(1, i => ended.Signal()));
            manager.BeginWork(new ProductInfo(2, i => ended.Signal()));
            Thread.Sleep(100);
            Assert.Equal(1, manager.InProcessProductCount);
            var stopped = new ManualResetEventSlim();
            manager.StopWork(stopped.Set);
            release.Set();
            Assert.True(ended.Wait(5000));
            Assert.True(stopped.Wait(5000));
            Assert.Equal(2, manager.ProductCount);
            Assert.Equal(1, manager.ErrorProductCount);
            // Product 1 finishes after StopWork and is counted as cancelled.
            Assert.Equal(1, manager.CancelledProductCount);
            Assert.Equal(0, manager.InProcessProductCount);
        }

        [Fact]
        public void AssemblyLineRunsTheChainInOrder()
        {
            var steps = new List<string>();
            var line = new AssemblyLine(
                new ActionWorker(i => { steps.Add("a" + i.Product); i.Product = (int)i.Product + 1; i.Callback(); }, false),
                new ActionWorker(i => { steps.Add("b" + i.Product); i.Callback(); }, false));
            line.BeginWork(new ProductInfo(1, i => steps.Add("end" + i.Product)));
            // The second worker sees the value the first one set, and the final callback runs
            // after the last worker.
            Assert.Equal(new[] { "a1", "b2", "end2" }, steps);
            int stopped = 0;
            line.StopWork(() => stopped++);
            Assert.Equal(1, stopped);
        }
    }
}
