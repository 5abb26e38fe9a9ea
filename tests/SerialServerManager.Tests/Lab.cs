using System;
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
        /// Subscribes to a worker's completion, starts it and waits for it.
        /// </summary>
        public static RunWorkerCompletedEventArgs Run(Action<Action<RunWorkerCompletedEventArgs>> subscribe, Action start)
        {
            RunWorkerCompletedEventArgs completed = null;
            ManualResetEvent done = new ManualResetEvent(false);
            subscribe(e => { completed = e; done.Set(); });
            start();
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
