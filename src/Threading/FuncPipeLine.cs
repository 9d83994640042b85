/*
 * Runs a staged producer and consumer pipeline on background workers: a producer fills the first
 * buffer, each transform moves items to the next buffer, and a consumer empties the last. The
 * buffers are _pipeLineInfo links, each guarded by locking the link object. A stage takes a whole
 * batch at once, either when the buffer holds at least the minimum count or when its upstream
 * stage has stopped. BeginWork starts the workers and StopWork ends production. The stopped flag
 * then passes down the links as each stage drains its input, and the consumer raises Completed
 * once the last link is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Threading
{
    /// <summary>
    /// Per-link state: the buffer between two stages, the minimum batch size, the idle sleep, and
    /// a flag set once the upstream stage has finished.
    /// </summary>
    internal class _pipeLineInfo
    {
        /// <summary>
        /// Milliseconds that a reader of this link sleeps after finding too few items; it comes
        /// from breakTime, and zero or less means no sleep.
        /// </summary>
        internal int _sleep;
        /// <summary>
        /// Shared by the stage that writes and the stage that reads; every access to the list in
        /// the pipeline first locks this _pipeLineInfo object.
        /// </summary>
        internal List<object> _products;
        /// <summary>
        /// Set by the upstream stage once it will add nothing more; readers then take any leftover
        /// items regardless of the minimum.
        /// </summary>
        internal bool _stopped;
        /// <summary>
        /// A reader takes nothing until the buffer reaches this count: with a minimum of 10 and 7
        /// items waiting, it sleeps and retries, unless the link is stopped.
        /// </summary>
        internal int _minProductCount;

        internal _pipeLineInfo(int sleep, int minProductCount)
        {
            _sleep = sleep;
            _stopped = false;
            _minProductCount = minProductCount;
            _products = new List<object>();
        }
    }

    public class FuncPipeLine
    {
        private Action _producer;

        /// <summary>
        /// Set only by the Func constructor; StopWork uses null here to tell the two kinds of
        /// producer apart.
        /// </summary>
        private Func<object> _innerProducer;

        private Action<object> _consumer;

        private Func<object, object>[] _pipes;

        /// <summary>
        /// There is one more link than pipes: link 0 takes the producer's output and link k the
        /// output of pipe k-1. With no pipes, a single link joins the producer to the consumer.
        /// </summary>
        private _pipeLineInfo[] _links;

        /// <summary>
        /// There is one more worker than links: index 0 is the producer, 1 to linklen-1 are the
        /// pipes, and linklen is the consumer.
        /// </summary>
        private Action<int>[] _workers;

        /// <summary>
        /// The Func producer's loop reads this on each pass, and StopWork clears it.
        /// </summary>
        private bool _runTag;

        /// <summary>
        /// Worker i waits i times this many milliseconds before it starts, so each downstream stage
        /// starts later than the one before it.
        /// </summary>
        private int _initialSleep;

        private Action _completed;

        /// <summary>
        /// Add and remove swap the delegate with Interlocked.CompareExchange and retry whenever
        /// another thread changed it between the read and the swap, so concurrent subscriptions are
        /// kept without taking a lock.
        /// </summary>
        public event Action Completed
        {
            add
            {
                Action current = _completed;
                Action original;
                do
                {
                    original = current;
                    Action combined = (Action)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref _completed, combined, original);
                }
                while (current != original);
            }
            remove
            {
                Action current = _completed;
                Action original;
                do
                {
                    original = current;
                    Action reduced = (Action)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref _completed, reduced, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// The producer is called over and over while the pipeline runs, and each result goes into
        /// link 0. Once StopWork clears the run flag, the call in progress finishes and link 0 is
        /// marked stopped.
        /// </summary>
        public FuncPipeLine(int breakTime , int initialSleep , int minProductCount , Func<object> producer , Action<object> consumer , params Func<object, object>[] pipes)
        {
            _innerProducer = producer;
            _producer = () =>
            {
                while (_runTag)
                {
                    object r = _innerProducer();
                    this.Put(r);
                }

                _links[0]._stopped = true;
            };

            _innerInitialize(breakTime, initialSleep, minProductCount, _producer, consumer, pipes);
        }

        /// <summary>
        /// The producer runs once on worker 0. Items reach link 0 only through Put, and only
        /// StopWork marks link 0 stopped, so Completed cannot fire before StopWork.
        /// </summary>
        public FuncPipeLine(int breakTime, int initialSleep, int minProductCount , Action producer , Action<object> consumer, params Func<object, object>[] pipes)
        {
            _innerInitialize(breakTime, initialSleep, minProductCount, producer, consumer, pipes);
        }

        void _innerInitialize(int breakTime, int initialSleep, int minProductCount, Action producer, Action<object> consumer, params Func<object, object>[] pipes)
        {
            {
                _producer = producer;

                _consumer = consumer;

                _pipes = pipes;

                _initialSleep = initialSleep;

                // A null pipe array is treated as no pipes.
                int linklen = _pipes == null ? 1 : _pipes.Length + 1;

                _links = new _pipeLineInfo[linklen];

                for (int i = 0; i < linklen; i++)
                {
                    _links[i] = new _pipeLineInfo(breakTime, minProductCount);
                }

                _workers = new Action<int>[linklen + 1];

                _workers[0] = (int i) =>
                {
                    _producer();
                };

                _workers[linklen] = (int i) =>
                {
                    // The consumer is worker linklen, so with initialSleep 100 and two pipes it
                    // waits 300 ms before its first read.
                    Thread.Sleep(_initialSleep * i);

                    int inputIndex = linklen - 1;

                    _pipeLineInfo input = _links[inputIndex];

                    bool hasNext = true;

                    int sleep = input._sleep;

                    while (hasNext)
                    {
                        object[] objs = null;

                        lock (input)
                        {
                            // A stopped link is emptied whatever its count, so a final batch
                            // smaller than the minimum still goes through.
                            if (input._stopped || input._products.Count >= input._minProductCount)
                            {
                                // Copying and clearing under the lock lets the writer keep adding
                                // items while this batch is consumed outside the lock.
                                objs = input._products.ToArray();

                                input._products.Clear();
                            }
                        }

                        while (true)
                        {
                            int len = objs == null ? 0 : objs.Length;

                            if (len == 0)
                            {
                                // A stopped link that gives nothing is drained.
                                lock (input)
                                {
                                    if (input._stopped && input._products.Count == 0)
                                    {
                                        hasNext = false;
                                        break;
                                    }
                                }

                                if (sleep > 0)
                                {
                                    Thread.Sleep(sleep);
                                }

                                break;
                            }
                            else
                            {
                                for (int j = 0; j < len; j++)
                                {
                                    _consumer(objs[j]);
                                }

                                lock (input)
                                {
                                    // Once upstream has stopped, anything that arrived during this
                                    // batch is taken at once without the minimum-count check. If
                                    // nothing arrived, the link is drained and the worker ends.
                                    if (input._stopped)
                                    {
                                        if (input._products.Count > 0)
                                        {
                                            objs = input._products.ToArray();

                                            input._products.Clear();

                                            continue;
                                        }
                                        else
                                        {
                                            hasNext = false;
                                        }
                                    }
                                }

                                // While the link is still running, control goes back to the outer
                                // loop to recheck the count, with no sleep after a non-empty
                                // batch.
                                break;
                            }
                        }
                    }

                    // Completed runs on the consumer worker's thread after the last link is
                    // drained.
                    if (_completed != null)
                    {
                        _completed();
                    }
                };

                for (int i = 1; i < linklen; i++)
                {
                    // The lambda uses its argument, the index that BeginWork passes, not the loop
                    // variable i, which all these lambdas would share and which ends at linklen.
                    _workers[i] = (int j) =>
                    {
                        Thread.Sleep(_initialSleep * j);

                        int inputIndex = j - 1;

                        bool hasNext = true;

                        _pipeLineInfo input = _links[inputIndex];

                        _pipeLineInfo output = _links[j];

                        int sleep = input._sleep;

                        while (hasNext)
                        {
                            object[] objs = null;

                            lock (input)
                            {
                                if (input._stopped || input._products.Count >= input._minProductCount)
                                {
                                    objs = input._products.ToArray();

                                    input._products.Clear();
                                }
                            }

                            while (true)
                            {
                                int len = objs == null ? 0 : objs.Length;

                                if (len == 0)
                                {
                                    // A stopped link that gives nothing is drained.
                                    lock (input)
                                    {
                                        if (input._stopped && input._products.Count == 0)
                                        {
                                            hasNext = false;
                                            break;
                                        }
                                    }

                                    if (sleep > 0)
                                    {
                                        Thread.Sleep(sleep);
                                    }

                                    break;
                                }
                                else
                                {
                                    object[] results = new object[len];

                                    for (int k = 0; k < len; k++)
                                    {
                                        object r = objs[k];

                                        // Pipe inputIndex turns link inputIndex into link j, so
                                        // the pipe array and the links are offset by one.
                                        results[k] = _pipes[inputIndex](r);
                                    }


                                    // Results are added under the output link's lock, which is
                                    // taken only after the input lock is released, so this stage
                                    // never holds both locks at once.
                                    lock (output)
                                    {
                                        output._products.AddRange(results);
                                    }

                                    lock (input)
                                    {
                                        if (input._stopped)
                                        {
                                            if (input._products.Count > 0)
                                            {
                                                objs = input._products.ToArray();

                                                input._products.Clear();

                                                continue;
                                            }
                                            else
                                            {
                                                hasNext = false;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        // Marking the output stopped only after the input is drained passes the
                        // end of the stream down one link at a time.
                        output._stopped = true;
                    };
                }
            }
        }

        /// <summary>
        /// Adds to link 0 under its lock, so Put can be called from any thread while the workers
        /// read.
        /// </summary>
        public void Put(object product)
        {
            lock (_links[0])
            {
                _links[0]._products.Add(product);
            }
        }

        public void Put(object[] products)
        {
            lock (_links[0])
            {
                _links[0]._products.AddRange(products);
            }
        }

        /// <summary>
        /// Each worker starts asynchronously through BeginInvoke and receives its array index,
        /// which sets its input link and its start delay; BeginWork returns without waiting for the
        /// workers.
        /// </summary>
        public void BeginWork()
        {
            this._runTag = true;

            for(int i = 0;i < this._workers.Length;i++)
            {
                this._workers[i].BeginInvoke(i, null, null);
            }
        }

        public void StopWork()
        {
            // For a Func producer, clearing the flag is all that is needed: its loop marks link 0
            // stopped after the current call returns.
            this._runTag = false;
            // An Action producer has no loop to mark its link stopped: what was put is all.
            if (_innerProducer == null)
            {
                lock (_links[0])
                {
                    _links[0]._stopped = true;
                }
            }
        }
    }
}
