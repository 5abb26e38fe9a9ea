/*
 * Sends a device configuration to a device as numbered blocks over an IFramedCommunicationManager,
 * or reads one back block by block, either on the caller's thread or on one shared
 * BackgroundWorker. The async entry points attach the matching DoWork handler and start the
 * worker, and TaskCompleted detaches the handler and forwards the result to Completed. Both the
 * sync and async paths report each sent block through ReportProgress, which ends in the BlockSent
 * event. Only one async operation can run at a time, because every async call checks IsBusy first.
 */
using System;
using SerialServerManager.Messages;
using System.IO;
using System.ComponentModel;

namespace SerialServerManager
{
    public class ConfigurationEngene
    {
        #region Events

        /// <summary>
        /// Configuration BLOCK is sent.
        /// </summary>
        public event BlockSentEvent BlockSent;

        /// <summary>
        /// Configuration settings are completly sent.
        /// </summary>
        public event RunWorkerCompletedEventHandler Completed;     

        #endregion

        #region Private Members

        /// <summary>
        /// Shared by both async operations; its DoWork handler changes per call while its
        /// completion and progress handlers stay attached for the object's lifetime.
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationEngene"/> class.
        /// </summary>
        public ConfigurationEngene()
        {
            // The worker must exist before any public method runs, since each of them reads IsBusy
            // or reports progress through it.
            InitBackground();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the configuration async.
        /// </summary>
        /// <param name="comunicationManager">The comunication manager.</param>
        /// <param name="deviceConfiguration">The device configuration.</param>
        public void SetConfigurationAsync(IFramedCommunicationManager comunicationManager, ConfigurationRequest deviceConfiguration)
        {
            // The DoWork handler is added on each call and removed in TaskCompleted. This lets the
            // worker run either operation the next time. A call while the worker is busy attaches
            // nothing, so no stale handler is left to run with the next call's argument.
            if (_backgroundWorker.IsBusy)
                throw new InvalidOperationException("A configuration operation is already running.");
            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(background_SetConfiguration);
            // This object reaches background_SetConfiguration as e.Argument.
            _backgroundWorker.RunWorkerAsync(new SetConfigurationParams(comunicationManager, deviceConfiguration));
        }


        /// <summary>
        /// Sets the configuration async.
        /// </summary>
        /// <param name="comunicationManager">The comunication manager.</param>
        /// <param name="fileName">The file name.</param>
        /// <exception cref="Exception">File name is not specified</exception>
        public void SetConfigurationAsync(IFramedCommunicationManager comunicationManager, string fileName)
        {
            // The busy check comes before the file is opened, so a rejected call leaves no file
            // open.
            if (_backgroundWorker.IsBusy)
                throw new InvalidOperationException("A configuration operation is already running.");
            // Only the empty string is rejected here; any other name, including an invalid one,
            // fails inside FileStream instead.
            if (fileName != string.Empty)
            {
                FileStream configurationFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                try
                {
                    // If parsing throws, no handler has been attached and the finally block still
                    // closes the file.
                    ConfigurationRequest deviceConfiguration = new ConfigurationRequest(configurationFile);

                    _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(background_SetConfiguration);
                    _backgroundWorker.RunWorkerAsync(new SetConfigurationParams(comunicationManager, deviceConfiguration));
                }
                finally
                {
                    // This runs as soon as RunWorkerAsync returns, so the request must already
                    // hold what it needs from the file once its constructor finishes.
                    configurationFile.Close();
                }
            }
            else
            {
                throw new Exception("File name is not specified");
            }
        }

        /// <summary>
        /// Gets the configuration async.
        /// </summary>
        /// <param name="comunicationManager">The comunication manager.</param>
        public void GetConfigurationAsync(IFramedCommunicationManager comunicationManager)
        {
            if (_backgroundWorker.IsBusy)
                throw new InvalidOperationException("A configuration operation is already running.");
            // The result comes back to Completed through RunWorkerCompletedEventArgs.Result,
            // because background_GetConfiguration stores it in e.Result.
            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(background_GetConfiguration);
            _backgroundWorker.RunWorkerAsync(new GetConfigurationParams(comunicationManager));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets configuration based on paramets in setConfigurationParams.
        /// </summary>
        /// <param name="setConfigurationParams">The set configuration params.</param>
        /// <remarks>
        /// Used for a synchronous calls
        /// </remarks>
        public void SetConfiguration(SetConfigurationParams setConfigurationParams)
        {
            // With no worker, progress goes through ReportProgress, and while the worker is idle
            // that raises BlockSent directly on the calling thread.
            SetConfiguration(null, null, setConfigurationParams);
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="comunicationManager">The comunication manager.</param>
        /// <remarks>Used for a synchronous calls</remarks>
        public ConfigurationRequest GetConfiguration(IFramedCommunicationManager comunicationManager)
        {
            // Exceptions reach the caller directly here, while on the async path the worker
            // captures them and delivers them in the Completed event args.
            return GetConfiguration(null, null, new GetConfigurationParams(comunicationManager));
        }

        

        private void background_SetConfiguration(object sender, DoWorkEventArgs e)
        {
            // The argument is the SetConfigurationParams object that was passed to RunWorkerAsync.
            SetConfiguration(_backgroundWorker, e, e.Argument as SetConfigurationParams);
        }
        private void SetConfiguration(BackgroundWorker backgroundWorker, DoWorkEventArgs e, SetConfigurationParams setConfigurationParams)
        {
            IFramedCommunicationManager communicationManager = setConfigurationParams.CommunicationManager ;
            // Connect is called before the try block, so Disconnect only runs after a successful
            // connect.
            communicationManager.Connect(ServiceType.SetConfiguration);
            try
            {
                int portsCount = setConfigurationParams.DeviceConfiguration.PortsSettings.Count;
                // The total block count depends only on the number of ports: two fixed blocks plus
                // three per port. For example, two ports give 8, numbered 1 general, 2 network, 3
                // to 5 for the first port and 6 to 8 for the second. Null port sections are
                // skipped but still counted.
                UInt16 messageCounter = (UInt16)(portsCount * 3 + 2);
                // The counter and total the device returns during a send are not used.
                UInt16 counter;
                UInt16 total;

                MemoryStream settingsStream = new MemoryStream();
                try
                {
                    // General settings are always block 1, sent first.
                    GeneralSettings.ToStream(settingsStream, setConfigurationParams.DeviceConfiguration.GeneralSettings);
                    communicationManager.Exchange(messageCounter, 1, settingsStream, Common.TIMEOUT_SET_CONFIG_RECIEVE, out counter, out total);
                    // The percentage is always 0; only the block name tells the listener what was
                    // sent.
                    ReportProgress(0, new BlockSentEventArgs(0, "General Settings"));

                }
                finally
                {
                    settingsStream.Close();
                }

                // A new stream is needed because the previous one was closed in its finally block.
                settingsStream = new MemoryStream();
                try
                {
                    NetworkSettings.ToStream(settingsStream, setConfigurationParams.DeviceConfiguration.NetworkSettings);
                    communicationManager.Exchange(messageCounter, 2, settingsStream, Common.TIMEOUT_SET_CONFIG_RECIEVE, out counter, out total);
                    ReportProgress(0, new BlockSentEventArgs(0, "Network Settings"));
                }
                finally
                {
                    settingsStream.Close();
                }
                
                

                // Each port owns three consecutive block numbers, starting at i * 3 + 3 for index
                // i, whether or not its sections are present.
                for (int i = 0; i < portsCount; i++)
                {
                    if (setConfigurationParams.DeviceConfiguration.PortsSettings[i].SerialSettings != null)
                    {
                        settingsStream = new MemoryStream();
                        try
                        {
                            // The port number given to the serializer is 1-based, while the list
                            // index is 0-based.
                            SerialSettings.ToStream(settingsStream, setConfigurationParams.DeviceConfiguration.PortsSettings[i].SerialSettings, i + 1);
                            // For port index 1, the serial block is 1 * 3 + 3 = 6.
                            communicationManager.Exchange(messageCounter, (ushort)(i * 3 + 3), settingsStream, Common.TIMEOUT_SET_CONFIG_RECIEVE, out counter, out total);
                            ReportProgress(0, new BlockSentEventArgs(0, string.Format("Serial Settings port {0}", i + 1)));
                        }
                        finally
                        {
                            settingsStream.Close();
                        }
                    }
                    if (setConfigurationParams.DeviceConfiguration.PortsSettings[i].SocketSettings != null)
                    {
                        settingsStream = new MemoryStream();
                        try
                        {
                            SocketSettings.ToStream(settingsStream, setConfigurationParams.DeviceConfiguration.PortsSettings[i].SocketSettings, i + 1);
                            // Socket settings take the second number of the port's group, for
                            // example 7 for port index 1.
                            communicationManager.Exchange(messageCounter, (ushort)(i * 3 + 4), settingsStream, Common.TIMEOUT_SET_CONFIG_RECIEVE, out counter, out total);
                            ReportProgress(0, new BlockSentEventArgs(0, string.Format("Socket Settings port {0}", i + 1)));
                        }
                        finally
                        {
                            settingsStream.Close();
                        }
                    }
                    if (setConfigurationParams.DeviceConfiguration.PortsSettings[i].AdvancedSettings != null)
                    {
                        settingsStream = new MemoryStream();
                        try
                        {
                            AdvancedSettings.ToStream(settingsStream, setConfigurationParams.DeviceConfiguration.PortsSettings[i].AdvancedSettings, i + 1);
                            // Advanced settings take the last number of the group, for example 8
                            // for port index 1.
                            communicationManager.Exchange(messageCounter, (ushort)(i * 3 + 5), settingsStream, Common.TIMEOUT_SET_CONFIG_RECIEVE, out counter, out total);
                            ReportProgress(0, new BlockSentEventArgs(0, string.Format("Advanced Settings port {0}", i + 1)));
                        }
                        finally
                        {
                            settingsStream.Close();
                        }
                    }
                }
            }
            finally
            {
                // Disconnect runs even when serialization or an exchange throws, and the exception
                // still propagates.
                communicationManager.Disconnect();
            }
        }


        /// <summary>
        /// The first exchange requests block 1 with counter 0, and the device's reply supplies max,
        /// the number of blocks. Blocks 2 to max are then requested with that count, and the
        /// payloads are appended in order. For example, max = 4 gives three more requests for
        /// blocks 2, 3 and 4. If max is below 2, only block 1 is read.
        /// </summary>
        private ConfigurationRequest GetConfiguration(BackgroundWorker backgroundWorker, DoWorkEventArgs e, GetConfigurationParams getConfigurationParams)
        {
            UInt16 counter = 0;
            UInt16 max, total;
            MemoryStream deviceConfiguration = new MemoryStream();
            byte[] buffer;

            // The same empty stream serves as the request payload for every exchange and is closed
            // only after disconnecting.
            MemoryStream requestStream = new MemoryStream();
            try
            {
                IFramedCommunicationManager communicationManager = getConfigurationParams.CommunicationManager;
                communicationManager.Connect(ServiceType.GetConfiguration);
                try
                {
                        Stream result = communicationManager.Exchange(counter, 1, requestStream, Common.TIMEOUT_GET_CONFIG_RECIEVE, out max, out total);
                        buffer = new byte[result.Length];
                        // One Read call is expected to fill the whole buffer of result.Length
                        // bytes.
                        result.Read(buffer, 0, buffer.Length);
                        deviceConfiguration.Write(buffer, 0, buffer.Length);

                        // Later requests carry the block count from the first reply as their
                        // counter.
                        counter = max;
                        // max is an out argument of each Exchange inside the loop, so the upper
                        // bound can change with every reply.
                        for (ushort i = 2; i <= max; i++)
                        {
                            result = communicationManager.Exchange(counter, i, requestStream, Common.TIMEOUT_GET_CONFIG_RECIEVE, out max, out total);
                            buffer = new byte[result.Length];
                            result.Read(buffer, 0, buffer.Length);
                            deviceConfiguration.Write(buffer, 0, buffer.Length);
                        }
                        // The stream is rewound so the ConfigurationRequest constructor reads the
                        // assembled data from the start.
                        deviceConfiguration.Position = 0;
                        return new ConfigurationRequest(deviceConfiguration);
                }
                finally
                {
                    communicationManager.Disconnect();
                }
            }
            finally
            {
                requestStream.Close();
            }
        }

        private void background_GetConfiguration(object sender, DoWorkEventArgs e)
        {
            // Storing the parsed configuration in e.Result is how it reaches the Completed
            // subscribers.
            e.Result = GetConfiguration(_backgroundWorker, e, e.Argument as GetConfigurationParams);
        }

        #region Background API
        private void TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both handlers are removed because only one was attached, and removing a delegate
            // that is not attached does nothing. This leaves DoWork empty for the next call.
            _backgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(background_SetConfiguration);
            _backgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(background_GetConfiguration);
            // Subscribers receive the worker as sender, not this object.
            if (Completed != null)
                Completed(sender, e);
        }

        private void ReportProgress(int percentProgress, object userState)
        {
            // IsBusy separates the worker-thread path, where the worker raises ProgressChanged for
            // its subscribers, from the synchronous path, where the handler is called directly on
            // the current thread.
            if (_backgroundWorker.IsBusy)
            {
                _backgroundWorker.ReportProgress(percentProgress, userState);
            }
            else
                ProgressChanged(this, new ProgressChangedEventArgs(percentProgress, userState));
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only user state of exactly type BlockSentEventArgs is forwarded; a derived type is
            // ignored.
            if (e.UserState.GetType() == typeof(BlockSentEventArgs))
            {
                if (BlockSent != null)
                {
                    BlockSentEventArgs blockSentEventArgs = (BlockSentEventArgs)e.UserState;
                    // The event args are updated in place with the reported percentage before
                    // BlockSent is raised.
                    blockSentEventArgs.ProgressPercentage = e.ProgressPercentage;

                    BlockSent(this, blockSentEventArgs);
                }
            }
        }

        private void InitBackground()
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.WorkerSupportsCancellation = true;
            // Required, because BackgroundWorker.ReportProgress throws InvalidOperationException
            // when progress reporting is off.
            _backgroundWorker.WorkerReportsProgress = true;
            // These two handlers are attached once here and never removed, unlike DoWork, which is
            // attached per call.
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TaskCompleted);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
        }
        #endregion

        #endregion

    }
}
