/*
 * Uploads a firmware, recovery or private-label image to a device in 1024-byte records and reports
 * progress as typed events. Upgrade checks the file through FirmwareSource and reads it whole. It
 * connects with a service type chosen by file extension, sends each record with up to three
 * attempts, and disconnects in a finally block. Each step posts an args object through
 * BackgroundWorker.ReportProgress, and ProgressChanged routes it to Checked, RecordWriting or
 * RecordWritten by its exact runtime type. UpgradeAsync runs Upgrade on the worker, and the
 * worker's completion, with any exception, is forwarded through UpgradeComplete.
 */
namespace SerialServerManager
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using Microsoft.VisualBasic;

    /// <summary>
    /// Defines exceptions arised during upgrade procedure
    /// </summary>
    public class UpgradeEngineException : System.Exception
    {
        #region Fields

        /// <summary>
        /// Indexed by error code, so each ERROR_CODE constant must match its message's position: 0
        /// is the checksum message and 1 the missing-files message.
        /// </summary>
        public static readonly string[] ERROR_MESSAGES = new string[]{
			"Checking firmware error. Wrong checksum or incorrect firmware.",
			"Files not found"};


        #endregion

        #region Constants

        public const int ERROR_CODE_CHECK_FIRMWARE = 0;
        public const int ERROR_CODE_FILES_NOT_FOUND = 1;

        #endregion



        #region Constructors

        /// <summary>
        /// A code outside 0..1 makes the ERROR_MESSAGES lookup throw IndexOutOfRangeException while
        /// the base constructor's argument is evaluated.
        /// </summary>
        public UpgradeEngineException(int errorCode)
            : base(UpgradeEngineException.ERROR_MESSAGES[errorCode])
        {
            _errorCode = errorCode;
        }

        #endregion

        #region Accessors

        private int _errorCode;

        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
        }
        #endregion

    };

    /// <summary>
    /// Class to support passing parameters on Upgrade starting
    /// </summary>
    public class UpgradeParams
    {
        #region Fields

        /// <summary>
        /// FileName is both the path read from disk and the name copied into every progress args;
        /// TimeOut is passed unchanged to each Exchange call.
        /// </summary>
        public string FileName;
        public int TimeOut;
        public IFramedCommunicationManager ConnectionPoint;

        #endregion



        #region Constructors

        public UpgradeParams(string fileName, IFramedCommunicationManager connectionPoint, int timeOut)
        {
            FileName = fileName;
            TimeOut = timeOut;
            ConnectionPoint = connectionPoint;
        }

        #endregion
    };

    /// <summary>
    /// Class to support passing parameters through an event
    /// </summary>
    public class FirmwareUploadEventArgs : System.EventArgs
    {
        public int ProgressPercentage;
    };

    public class CheckedEventArgs : FirmwareUploadEventArgs
    {
        public string FileName;
    };

    /// <summary>
    /// RecordNumber counts from 1 for the first record sent; RecordsTotal is the count computed by
    /// TotalPackages.
    /// </summary>
    public class RecordWritingEventArgs : CheckedEventArgs
    {
        public int RecordNumber;
        public int RecordsTotal;
    };

    public class RecordWrittenEventArgs : CheckedEventArgs
    {
        /// <summary>
        /// Succeed is false both for a single CRC-failed attempt, which is retried, and for a
        /// record given up on; message is set only in the CRC case.
        /// </summary>
        public bool Succeed;
        public string message;
    };

    /// <summary>
    /// Event handler delegates for the upgrade progress events.
    /// </summary>
    public delegate void CheckedEventHandler(object sender, CheckedEventArgs e);
    public delegate void RecordWritingEventHandler(object sender, RecordWritingEventArgs e);
    public delegate void RecordWrittenEventHandler(object sender, RecordWrittenEventArgs e);

    public class UpgradeEngine
    {
        #region Events
        private CheckedEventHandler _checked;
        private RecordWritingEventHandler _recordWriting;
        private RecordWrittenEventHandler _recordWritten;
        private RunWorkerCompletedEventHandler _upgradeComplete;
        #endregion

        #region Properties

        /// <summary>
        /// One worker serves every upgrade of this engine, so UpgradeAsync can run only one at a
        /// time.
        /// </summary>
        private BackgroundWorker _bWorkerUpgade = new BackgroundWorker();

        public bool IsBusy
        {
            get { return _bWorkerUpgade.IsBusy; }
        }
        #endregion

        #region Accessors

        public event CheckedEventHandler Checked
        {
            add
            {
                _checked += value;
            }
            remove
            {
                _checked -= value;
            }
        }

        public event RecordWritingEventHandler RecordWriting
        {
            add
            {
                _recordWriting += value;
            }
            remove
            {
                _recordWriting -= value;
            }
        }

        public event RecordWrittenEventHandler RecordWritten
        {
            add
            {
                _recordWritten += value;
            }
            remove
            {
                _recordWritten -= value;
            }
        }

        public event RunWorkerCompletedEventHandler UpgradeComplete
        {
            add
            {
                _upgradeComplete += value;
            }
            remove
            {
                _upgradeComplete -= value;
            }
        }
        #endregion

        #region Constructors

        public UpgradeEngine()
        {
            // Progress reporting must be enabled, or each ReportProgress call made from Upgrade
            // would throw InvalidOperationException.
            _bWorkerUpgade.WorkerSupportsCancellation = true;
            _bWorkerUpgade.WorkerReportsProgress = true;

            _bWorkerUpgade.DoWork += new DoWorkEventHandler(background_DoWork);
            _bWorkerUpgade.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            _bWorkerUpgade.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpgradeCompleted);
        }

        /// <summary>
        /// Event handler for when Background worker complete her work
        /// </summary>
        void UpgradeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error carries any exception thrown by Upgrade, and e.Result carries the object set
            // in background_DoWork when Upgrade returned.
            if (_upgradeComplete != null)
                _upgradeComplete(this, e);
        }

        /// <summary>
        /// Event handler for when progress is changed
        /// </summary>
        void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Types are compared exactly rather than with is, so a RecordWritingEventArgs is never
            // also delivered as CheckedEventArgs although it derives from it. UserState must be
            // non-null, and every report made by Upgrade passes an args object.
            if (e.UserState.GetType() == typeof(RecordWritingEventArgs))
                if (_recordWriting != null)
                {
                    RecordWritingEventArgs p = (RecordWritingEventArgs)e.UserState;
                    // The percentage is stamped onto the args just before raising the event.
                    p.ProgressPercentage = e.ProgressPercentage;
                    _recordWriting(this, p);
                }
            if (e.UserState.GetType() == typeof(RecordWrittenEventArgs))
                if (_recordWritten != null)
                {
                    RecordWrittenEventArgs p = (RecordWrittenEventArgs)e.UserState;
                    p.ProgressPercentage = e.ProgressPercentage;
                    _recordWritten(this, p);
                }
            if (e.UserState.GetType() == typeof(CheckedEventArgs))
                if (_checked != null)
                {
                    CheckedEventArgs p = (CheckedEventArgs)e.UserState;
                    p.ProgressPercentage = e.ProgressPercentage;
                    _checked(this, p);
                }
        }

        private void background_DoWork(object sender, DoWorkEventArgs e)
        {
            // Exceptions from Upgrade are not caught here; BackgroundWorker places them in
            // RunWorkerCompletedEventArgs.Error for UpgradeComplete handlers.
            Upgrade((UpgradeParams)e.Argument);

            // A fresh object with default fields (Succeed false), set whenever Upgrade returns,
            // including when a record failed and the upload stopped early.
            e.Result = new RecordWrittenEventArgs();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ceiling division. For 2500 bytes and 1024-byte packages, integer division gives 2, then
        /// 2500/1024 ≈ 2.44 exceeds 2, so the result is 3. An empty file gives 0, and a packageSize
        /// of 0 throws DivideByZeroException at the first division.
        /// </summary>
        private int TotalPackages(byte[] binFile, int packageSize)
        {
            int result = binFile.Length / packageSize;
            decimal rest = decimal.Parse(binFile.Length.ToString()) / decimal.Parse(packageSize.ToString());

            if (rest > result)
                result += 1;

            return result;
        }

        /// <summary>
        /// Builds the next buffer.
        /// </summary>
        /// <param name="binFile">The bin file.</param>
        /// <param name="packageSize">Size of the package.</param>
        /// <param name="startBlockIdx">The start block idx.</param>
        /// <returns></returns>
        private Stream BuildBuffer(byte[] binFile, int packageSize, ref int startBlockIdx)
        {
            Stream st = new MemoryStream();

            // With >=, a record ending exactly at the end of the file takes this branch. For 2048
            // bytes the second call starts at 1024, writes 1024 bytes and sets the index to 2048,
            // which ends the loop in Upgrade.
            if (startBlockIdx + packageSize >= binFile.Length)
            {
                st.Write(binFile, startBlockIdx, binFile.Length - startBlockIdx);
                startBlockIdx = binFile.Length;
            }
            else
            {
                st.Write(binFile, startBlockIdx, packageSize);
                startBlockIdx += packageSize;
            }
            // Rewinds so the reader sees the record from its first byte; otherwise the stream
            // would sit after the written data.
            st.Position = 0;

            return st;
        }

        private static bool CheckResponse(Stream response)
        {
            return true;
        }

        #endregion

        private const int RECORD_SIZE = 1024;
        private const int MAX_RETRIVE_TO_SENT_COUNT = 3;

        private void ReportProgress(int percentProgress, object userState)
        {
            _bWorkerUpgade.ReportProgress(percentProgress, userState);
        }

        /// <summary>
        /// Starts the upgrade in the background if no upgrade is running
        /// </summary>
        /// <param name="upgradeParams"></param>
        public void UpgradeAsync(UpgradeParams upgradeParams)
        {

            // A call while an upgrade is running is silently ignored; callers can check IsBusy
            // first.
            if (!_bWorkerUpgade.IsBusy)
            {
                _bWorkerUpgade.RunWorkerAsync(upgradeParams);
            }
        }

        public void Upgrade(UpgradeParams upgradeParams)
        {
            double progress = 0;
            int currentPos = 0;

            // Built from the shared PrivateLabel, so a missing private-label file fails here,
            // before the firmware file is checked.
            FirmwareSource firmwareSource = new FirmwareSource(PrivateLabel.GetPrivateLabel());

            if (!firmwareSource.FilesExists(upgradeParams.FileName))
            {
                throw new UpgradeEngineException(UpgradeEngineException.ERROR_CODE_FILES_NOT_FOUND);
            }

            RecordWrittenEventArgs rcwresult = new RecordWrittenEventArgs();
            rcwresult.FileName = upgradeParams.FileName;

            RecordWritingEventArgs rcwriting = new RecordWritingEventArgs();
            rcwriting.FileName = upgradeParams.FileName;

            IFramedCommunicationManager connectionPoint = upgradeParams.ConnectionPoint;

            //Check firmware on inconsistensy
            byte[] firmware = File.ReadAllBytes(upgradeParams.FileName);

            rcwriting.RecordsTotal = TotalPackages(firmware, RECORD_SIZE);

            // One portion per record plus one for the check. For 3 records this is 100/4 = 25, so
            // progress reads 25 after the check and 50, 75 and 100 after the records.
            double portionPercentIncrease = (100d / (rcwriting.RecordsTotal + 1));

            CheckedEventArgs chkFile;

            if (firmwareSource.IsBinaryValid(upgradeParams.FileName))
            {
                chkFile = new CheckedEventArgs();
                chkFile.FileName = rcwriting.FileName;
                progress += portionPercentIncrease;
                ReportProgress((int)Math.Round(progress), chkFile);
            }
            else
            {
                throw new UpgradeEngineException(UpgradeEngineException.ERROR_CODE_CHECK_FIRMWARE);
            }

            // Extensions compare case-insensitively by upper-casing both sides. For a file
            // matching none of the three, no Connect call is made, yet records are still exchanged
            // and Disconnect still runs.
            string ext = Path.GetExtension(upgradeParams.FileName).ToUpper();

            if (ext == "." + FirmwareSource.FIRMWARE_EXTENTION_BIN.ToUpper())
            {
                connectionPoint.Connect(ServiceType.UpdateFirmware);
            }
            else if (ext == "." + FirmwareSource.RECOVERY_IMAGE_EXTENTION_BIN.ToUpper())
            {
                connectionPoint.Connect(ServiceType.UpdateRecoveryImage);
            }
            else if (ext == "." + FirmwareSource.PRIVATE_LABEL_EXTENTION_BIN.ToUpper())
            {
                connectionPoint.Connect(ServiceType.UpdatePrivateLabelInformation);
            }
            try
            {

                int recCounter = 0;
                // BuildBuffer advances currentPos through ref, so the loop ends after the last
                // record is built or when a failed record breaks out.
                while (currentPos < firmware.Length)
                {
                    // Each report gets its own result object (made below), so a report still on its
                    // way to the screen keeps its values.
                    rcwresult.message = null; //make clean

                    recCounter++;
                    // Each record is reported with its own args: the event reaches the screen
                    // after the next record has started.
                    rcwriting = new RecordWritingEventArgs { FileName = rcwriting.FileName, RecordsTotal = rcwriting.RecordsTotal };
                    rcwriting.RecordNumber = recCounter;

                    Stream buffer = BuildBuffer(firmware,
                        RECORD_SIZE, ref currentPos);

                    ushort errCode;

                    Stream response = null;
                    int i;
                    for (i = 0; i < MAX_RETRIVE_TO_SENT_COUNT; i++)
                    {

                        try
                        {
                            // Reported before the exchange, so RecordWriting shows the percentage
                            // reached by earlier records; each retry reports the same record
                            // again.
                            ReportProgress((int)Math.Round(progress), rcwriting);

                            // The ushort casts truncate a total or record number above 65535 in
                            // C#'s default unchecked context.
                            response = connectionPoint.Exchange((ushort)rcwriting.RecordsTotal, (ushort)recCounter,
                                buffer, upgradeParams.TimeOut, out errCode, out errCode);
                            progress += portionPercentIncrease;

                            break;
                        }
                        catch (MessageProtocolHelperException ex)
                        {
                            // An invalid CRC reports a failed attempt and retries the same buffer;
                            // the buffer position is not reset here, as Send reads from the start.
                            if (ex.ErrorCode == MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_CRC)
                            {
                                rcwresult = new RecordWrittenEventArgs { FileName = upgradeParams.FileName };
                                rcwresult.message = ex.Message;
                                rcwresult.Succeed = false;
                                ReportProgress((int)Math.Round(progress), rcwresult);

                                continue;
                            }
                            else
                                if (ex.ErrorCode == MessageProtocolHelperException.RETURN_CODE_RECIEVE_NACK)
                                {
                                    // A NACK gives up on this record at once; setting i to
                                    // the limit marks the record as failed below. Other protocol
                                    // errors propagate, and the finally still disconnects.
                                    i = MAX_RETRIVE_TO_SENT_COUNT;
                                    break;
                                }
                                else
                                    throw;
                        }
                    }

                    // i is below the limit only when an attempt returned without an exception;
                    // after three CRC failures or a NACK it equals the limit.
                    if (i < MAX_RETRIVE_TO_SENT_COUNT && CheckResponse(response))
                    {
                        rcwresult = new RecordWrittenEventArgs { FileName = upgradeParams.FileName };
                        rcwresult.message = null;
                        rcwresult.Succeed = true;
                        ReportProgress((int)Math.Round(progress), rcwresult);
                    }
                    else
                    {
                        rcwresult = new RecordWrittenEventArgs { FileName = upgradeParams.FileName };
                        rcwresult.message = null;
                        rcwresult.Succeed = false;
                        ReportProgress((int)Math.Round(progress), rcwresult);
                        // A failed record stops the upload without an exception: Upgrade returns
                        // normally after Disconnect, and later records are never sent.
                        break;
                    }
                }
            }
            finally
            {
                // Only exceptions raised inside the try pass through here; a failure in Connect or
                // in the file checks above leaves Disconnect uncalled.
                connectionPoint.Disconnect();
            }
        }
    }
}
