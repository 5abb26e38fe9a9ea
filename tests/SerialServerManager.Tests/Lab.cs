using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Xunit;

// The lab has one device and binds fixed UDP ports, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SerialServerManager.Tests
{
    /// <summary>
    /// The lab network of stubs/lab.sh: the device stand-in's address and the folder where it
    /// writes the firmware it receives.
    /// </summary>
    static class Lab
    {
        /// <summary>
        /// The engines' events reach the screens in the order they were raised, through the
        /// message loop; this context keeps that order for the tests.
        /// </summary>
        class InOrderContext : SynchronizationContext
        {
            readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> _posted = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

            public InOrderContext()
            {
                Thread loop = new Thread(() =>
                {
                    foreach (KeyValuePair<SendOrPostCallback, object> callback in _posted.GetConsumingEnumerable())
                        callback.Key(callback.Value);
                });
                loop.IsBackground = true;
                loop.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        static readonly SynchronizationContext Context = new InOrderContext();

        public static string DeviceIp
        {
            get { return Environment.GetEnvironmentVariable("SSM_DEVICE_IP") ?? "10.200.0.2"; }
        }

        public static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SSM_LAB") ?? "/tmp/ssm-lab"; }
        }

        /// <summary>
        /// Runs a search as MainForm starts it and returns what SearchComplete reports.
        /// </summary>
        public static SearchCompleteEventArgs Search(SearchOption option, string address, FoundEventHandler found = null,
            IFramedCommunicationManager connectionPoint = null)
        {
            SearchEngene engene = new SearchEngene();
            if (found != null)
                engene.DeviceFound += found;
            RunWorkerCompletedEventArgs completed = Run(done => engene.SearchComplete += (s, e) => done(e),
                () => engene.SearchAcync(new SearchParams
                {
                    SearchOption = option,
                    SearchAddress = address,
                    PrivateLabel = PrivateLabel.GetPrivateLabel(),
                    ConnectionPoint = connectionPoint
                }));
            if (completed.Error != null)
                throw new Exception("search failed", completed.Error);
            return (SearchCompleteEventArgs)completed.Result;
        }

        /// <summary>
        /// Finds the device stand-in at its address and returns its id in DeviceManager.
        /// </summary>
        public static string FindDevice()
        {
            SearchCompleteEventArgs result = Search(SearchOption.CertainIp, DeviceIp);
            Assert.Single(result.DevicesInfo);
            return result.DevicesInfo[0].Id;
        }

        /// <summary>
        /// Subscribes to a worker's completion, starts it and waits for it; its events arrive in
        /// order, as on the screens.
        /// </summary>
        public static RunWorkerCompletedEventArgs Run(Action<Action<RunWorkerCompletedEventArgs>> subscribe, Action start)
        {
            RunWorkerCompletedEventArgs completed = null;
            ManualResetEvent done = new ManualResetEvent(false);
            subscribe(e => { completed = e; done.Set(); });
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                start();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            Assert.True(done.WaitOne(60000), "the worker did not complete");
            return completed;
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
