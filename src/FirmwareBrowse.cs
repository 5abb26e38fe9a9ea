/*
 * Finds firmware files that a destination folder lacks and copies them from a local folder or
 * downloads them from an FTP server, doing the work on a BackgroundWorker and reporting each stage
 * through events. A file qualifies only if its binary name is absent from the destination and a
 * companion with the text extension exists; both files are then transferred.
 * FirmwareBrowse.Execute runs Browse on the worker, which hands FilesFound, Copying and Copied
 * arguments to ReportProgress; OnProgressChanged casts each UserState back and raises the matching
 * event with the percentage filled in. FirmwareInternet.DownLoad runs connect, list, filter,
 * download and disconnect on its own worker, whose reports feed both its connection events and the
 * inherited copy events. Each worker takes one job at a time, since RunWorkerAsync throws while it
 * is busy.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Collections;

namespace SerialServerManager
{
    public class FirmwareBrowse
    {
        /// <summary>
        /// FilesFound, Copying and Copied are invoked without a null check, so each must have a
        /// handler before a run that reports that kind of argument.
        /// </summary>
        public event FilesFoundEventHandler FilesFound;
        public event CopyingEventHandler Copying;
        public event CopiedEventHandler Copied;
        /// <summary>
        /// Raised when the worker finishes, even after an exception in Browse, which then arrives
        /// as e.Error instead of a result. Unlike the progress events, it may be left without
        /// handlers.
        /// </summary>
        public virtual event RunWorkerCompletedEventHandler Completed;

        /// <summary>
        /// Used only by Execute. FirmwareInternet declares its own worker and file list under the
        /// same names, hiding these, so base and derived jobs run on separate workers and lists.
        /// </summary>
        BackgroundWorker _backgroundWorker = new BackgroundWorker();
        List<string> arrFileList = new List<string>();

        public FirmwareBrowse()
        {
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;

            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
            // synchronization context captured by RunWorkerAsync, so a job started on a UI thread
            // delivers these events on that thread.
            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnDoWork);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.OnProgressChanged);
            _backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RunWorkerCompletedEventHandler);
        }

        public void Execute(BrowseFirmwareParams browseFirmwareParams)
        {
            _backgroundWorker.RunWorkerAsync(browseFirmwareParams);
        }

        /// <summary>
        /// One handler serves all three progress kinds: the argument's type picks the event, and
        /// the percentage from ReportProgress is copied onto the argument first.
        /// </summary>
        protected void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is FilesFoundEventArgs)
            {
                FilesFoundEventArgs rwArgs = (FilesFoundEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                FilesFound(this, rwArgs);
            }

            if (e.UserState is CopyingEventArgs)
            {
                CopyingEventArgs rwArgs = (CopyingEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                Copying(this, rwArgs);
            }

            if (e.UserState is CopiedEventArgs)
            {
                CopiedEventArgs rwArgs = (CopiedEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                Copied(this, rwArgs);
            }
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            BrowseFirmwareParams arg = (BrowseFirmwareParams)e.Argument;

            Browse(arg);
            // Completed handlers see this fresh CopiedEventArgs as the result, with Succeed left
            // false, so the run's overall outcome travels in the last Copied event instead.
            e.Result = new CopiedEventArgs();
        }

        private void RunWorkerCompletedEventHandler(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        private void ReportProgress(int percentProgress, object userState)
        {
            _backgroundWorker.ReportProgress(percentProgress, userState);
        }

        /// <summary>
        /// Both folders must exist before anything is listed; a missing one throws
        /// DirectoryNotFoundException with the folder path as its message, which ends the job.
        /// </summary>
        private void Browse(BrowseFirmwareParams browseFirmwareParams)
        {
            if (!Directory.Exists(browseFirmwareParams.SourceFolder))
            {
                throw new DirectoryNotFoundException(browseFirmwareParams.SourceFolder);
            }

            if (!Directory.Exists(browseFirmwareParams.DestFolder))
            {
                throw new DirectoryNotFoundException(browseFirmwareParams.DestFolder);
            }

            DirectoryInfo diSource = new DirectoryInfo(browseFirmwareParams.SourceFolder);
            DirectoryInfo diDest = new DirectoryInfo(browseFirmwareParams.DestFolder);

            //Find Hex--files that don't exist
            FileInfo[] fiSource = diSource.GetFiles("*." + FirmwareSource.FIRMWARE_EXTENTION_BIN + "*");
            // The trailing wildcard also takes files whose extension merely starts with the binary
            // extension.
            FileInfo[] fiDest = diDest.GetFiles("*." + FirmwareSource.FIRMWARE_EXTENTION_BIN + "*");

            GetListFiles(fiSource, fiDest);

            //Files where found
            FilesFoundEventArgs filesFoundEventArgs = new FilesFoundEventArgs();
            filesFoundEventArgs.FileNames = arrFileList;
            // FileNames refers to arrFileList itself, not a copy, so handlers hold the list that
            // the next run clears and refills.
            ReportProgress(0, filesFoundEventArgs);

            int i = 0;
            bool isSucceed = true;
            
            foreach (string strFile in arrFileList)
            {
                CopyingEventArgs CopyingEventArgs = new CopyingEventArgs();
                CopyingEventArgs.FileName = strFile;
                ReportProgress(0, CopyingEventArgs);

                //Copying
                CopiedEventArgs copiedEventArgs = new CopiedEventArgs();
                // Progress after each file is 100/(count+1) in integer math times the file's
                // position. With 3 files that gives 25, 50 and 75, leaving the last step to the
                // closing report; with 100 or more files the quotient is 0 and every per-file
                // report says 0.
                copiedEventArgs.Succeed = CopyFiles(browseFirmwareParams.SourceFolder, browseFirmwareParams.DestFolder, strFile);

                //Update progress
                ReportProgress(100 / (arrFileList.Count + 1) * ++i, copiedEventArgs);

                // One failure marks the whole run as failed, but the loop still tries the
                // remaining files.
                if (!copiedEventArgs.Succeed) isSucceed = false;
            }

            //if at least one file copyed
            if (i > 0)
            {
                // i counts files attempted, successful or not, so this closing report at 100
                // carries the combined result and is skipped only when no file qualified.
                CopiedEventArgs copiedEventArgs = new CopiedEventArgs();
                copiedEventArgs.Succeed = isSucceed;
                ReportProgress(100, copiedEventArgs);
            }
        }

        /// <summary>
        /// Copies the binary and then its text companion, and only when the companion exists in the
        /// source folder. File.Copy does not overwrite, so a name already present at the
        /// destination throws and yields false, as does any other copy error.
        /// </summary>
        private bool CopyFiles(string SourcePath, string DestPath, string strFile)
        {
            string strSourceFileTxt = GetFileTxt(strFile);
            if (File.Exists(SourcePath + "\\" + strSourceFileTxt))
            {
                try
                {
                    File.Copy(SourcePath + "\\" + strFile, DestPath + "\\" + strFile);
                    File.Copy(SourcePath + "\\" + strSourceFileTxt, DestPath + "\\" + strSourceFileTxt);
                }
                catch
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists source binaries whose exact name, compared case-sensitively, is not among the
        /// destination files and whose text companion exists beside them in the source folder.
        /// </summary>
        private void GetListFiles(FileInfo[] fiSource, FileInfo[] fiDest)
        {
            int j;
            // Each run lists only what it finds itself.
            arrFileList.Clear();

            foreach (FileInfo fi in fiSource)
            {
                for (j = 0; j < fiDest.Length; j++)
                {
                    if (fi.Name == fiDest[j].Name)
                        break;
                }

                // j reaches fiDest.Length only when the inner loop finished without a match.
                if (j == fiDest.Length) //not found add to list
                {
                    if (File.Exists(GetFileTxt(fi.FullName)))
                        arrFileList.Add(fi.Name);
                }
            }
        }

        /// <summary>
        /// Path.ChangeExtension replaces only the last extension and keeps any folder part, so a
        /// full path yields a full path and a bare name a bare name.
        /// </summary>
        protected string GetFileTxt(string strFileHex)
        {
            return Path.ChangeExtension(strFileHex, FirmwareSource.FIRMWARE_EXTENTION_TXT);
        }

        /// <summary>
        /// Returns the text after the last dot, so fw.tar.gz gives gz. A name without a dot, or
        /// shorter than three characters, gives an empty string.
        /// </summary>
        protected string GetExt(string strfile)
        {
            if (strfile.Length < 3) return string.Empty;
            int i = strfile.LastIndexOf(".");
            if (i == -1) return string.Empty;
            return strfile.Substring(i + 1);
        }
    }

    /// <summary>
    /// Adds an FTP source to the same copy logic. It lists a remote folder, picks the binaries
    /// missing locally whose text companion is on the server, and downloads both into ProductPath.
    /// </summary>
    public class FirmwareInternet : FirmwareBrowse
    {
        public event ConnectingEventHandler Connecting;
        public event ConnectedEventHandler Connected;
        public event DisconnectingEventHandler Disconnecting;
        public override event RunWorkerCompletedEventHandler Completed;

        /// <summary>
        /// Separate from the base worker, so a download and an Execute job can run at the same time
        /// on one instance.
        /// </summary>
        BackgroundWorker _backgroundWorker = new BackgroundWorker();
        List<string> arrFileList = new List<string>();

        public FirmwareInternet()
        {
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;

            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DoWork);
            // Both handlers see every report. The first raises the connection events and the
            // inherited one raises FilesFound, Copying and Copied, so a download job also drives
            // the copy events.
            _backgroundWorker.ProgressChanged 
                += new System.ComponentModel.ProgressChangedEventHandler(this.OnProgressDownloadChanged);
            _backgroundWorker.ProgressChanged 
                += new System.ComponentModel.ProgressChangedEventHandler(this.OnProgressChanged);
            _backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RunWorkerCompletedEventHandler);
            // Subscriptions go to this class's Completed; the inherited Execute raises the base
            // one, which hands on to them.
            base.Completed += (sender, e) => { if (Completed != null) Completed(sender, e); };
        }

        /// <summary>
        /// PrivateLabel supplies the FtpConfiguration used to connect and ProductPath, the local
        /// folder that is compared against and written to.
        /// </summary>
        public void DownLoad(PrivateLabel downloadParams)
        {
            _backgroundWorker.RunWorkerAsync(downloadParams);
        }

        private void OnProgressDownloadChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is ConnectingEventArgs)
            {
                ConnectingEventArgs rwArgs = (ConnectingEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                Connecting(this, rwArgs);
            }

            if (e.UserState is ConnectedEventArgs)
            {
                ConnectedEventArgs rwArgs = (ConnectedEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                Connected(this, rwArgs);
            }

            if (e.UserState is DisconnectingEventArgs)
            {
                DisconnectingEventArgs rwArgs = (DisconnectingEventArgs)e.UserState;
                rwArgs.ProgressPercentage = e.ProgressPercentage;
                Disconnecting(this, rwArgs);
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            StartDownLoad((PrivateLabel)e.Argument);
            // This result is set even when StartDownLoad returned early after a failed connection,
            // so Completed fires the same way in both cases. Only the Connected event's Succeed
            // tells them apart.
            e.Result = new DisconnectingEventArgs();
        }

        private void RunWorkerCompletedEventHandler(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        /// <summary>
        /// The order matters because each step feeds the next: the request from ConnectToFtp is
        /// reused for listing, the listing feeds the filter that fills arrFileList, and the
        /// download loop walks that list.
        /// </summary>
        private void StartDownLoad(PrivateLabel downloadParams)
        {
            System.Net.FtpWebRequest ftpRequest = ConnectToFtp(downloadParams.FtpConfiguration);

            // A failed connection stops here, so neither FilesFound nor Disconnecting is raised
            // for that run.
            if (ftpRequest == null)
                return;

            List<string> lstFiles = GetFileList(ftpRequest);
            GetNewFileList(lstFiles, downloadParams.ProductPath);
            DownloadFiles(ftpRequest, downloadParams.ProductPath);
            // isUpdate is true whenever this run found at least one new file, whether or not the
            // downloads succeeded.
            DisconnectFtp(out ftpRequest, !(arrFileList.Count == 0));
        }

        private void ReportProgressDownload(int percentProgress, object userState)
        {
            _backgroundWorker.ReportProgress(percentProgress, userState);
        }

        private void DownloadFiles(System.Net.FtpWebRequest ftpRequest, string DestFolder)
        {
            int i = 0;
            foreach (string strFile in arrFileList)
            {
                CopyingEventArgs CopyingEventArgs = new CopyingEventArgs();
                CopyingEventArgs.FileName = strFile;
                ReportProgressDownload(0, CopyingEventArgs);

                CopiedEventArgs copiedEventArgs = new CopiedEventArgs();
                copiedEventArgs.Succeed = DownloadFile(ftpRequest, DestFolder, strFile);
                // Integer progress of 80/count times the file's position keeps the downloads at or
                // below 80, before the disconnect report at 100. Three files give 26, 52 and 78;
                // an empty list never enters the loop, so there is no division by zero.
                ReportProgressDownload(80 / arrFileList.Count * ++i, copiedEventArgs);
            }
        }

        /// <summary>
        /// Joins each name to the request's absolute URI and downloads the binary and then its text
        /// companion with the same credentials. The result is true only if both transfers succeed.
        /// </summary>
        private bool DownloadFile(System.Net.FtpWebRequest ftpRequest, string DestFolder, string strFile)
        {
            // Names from the server listing are refused when empty, . or .., or when they contain
            // any character Path.GetInvalidFileNameChars lists, which on Windows includes both
            // slash kinds. This keeps each download directly inside DestFolder.
            if (!IsPlainFileName(strFile))
                return false;

            string seporator;
            // A base path that already ends in a slash gets no extra separator, so the joined URL
            // has exactly one slash before the name.
            if (ftpRequest.RequestUri.AbsolutePath.EndsWith("/"))
                seporator = ""; else 
                seporator = "/";

            bool Succeed = Download(ftpRequest.RequestUri.AbsoluteUri + seporator + strFile,
                DestFolder + Path.DirectorySeparatorChar + strFile, 
                (System.Net.NetworkCredential)ftpRequest.Credentials);

            // &= evaluates the right-hand call whatever the first result was, so the text file is
            // fetched even when the binary failed.
            Succeed &= Download(ftpRequest.RequestUri.AbsoluteUri + seporator + GetFileTxt(strFile),
                DestFolder + Path.DirectorySeparatorChar + GetFileTxt(strFile),
                (System.Net.NetworkCredential)ftpRequest.Credentials);

            return Succeed;
        }

        private static bool IsPlainFileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                return false;
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Streams the remote file to a local file in 1024-byte chunks until Read returns 0.
        /// File.Create replaces an existing local file, and any exception along the way, from the
        /// request, the response or the write, makes the result false.
        /// </summary>
        private bool Download(string downloadUrl, string fileName, System.Net.NetworkCredential Credential)
        {
            System.IO.Stream iStream = null;
            System.IO.FileStream oStream = null;
            try
            {
                System.Net.FtpWebRequest ftpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(downloadUrl);
                ftpRequest.Credentials = Credential;
                System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)ftpRequest.GetResponse();
                try
                {
                    iStream = ftpResponse.GetResponseStream(); // Get the right response stream
                    oStream = System.IO.File.Create(fileName); // Save the binary file
                    try
                    {
                        byte[] buffer = new byte[1024];
                        while (true)
                        {
                            int bytesRead = iStream.Read(buffer, 0, buffer.Length);
                            if (bytesRead == 0)
                                break;
                            else
                                oStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    finally
                    {
                        oStream.Close();
                    }
                }
                finally
                {
                    ftpResponse.Close();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

         /// <summary>
         /// Gathers listed names whose extension equals the text extension into a Hashtable used as
         /// a set; the stored 0 is never read.
         /// </summary>
         private Hashtable GetAllTxtFiles(List<string> lstFiles)
        {
            Hashtable htableFiles = new Hashtable();

            foreach (string strFile in lstFiles)
            {
                if (GetExt(strFile) == FirmwareSource.FIRMWARE_EXTENTION_TXT)
                {
                    htableFiles.Add(strFile, 0);
                }
            }
            return htableFiles;
        }

        /// <summary>
        /// Keeps listed names with the binary or recovery extension that match no local file from
        /// the binary-extension pattern and whose text companion, derived by ChangeExtension,
        /// appears in the same listing. The name and Hashtable comparisons are case-sensitive.
        /// </summary>
        private void GetNewFileList(List<string> lstFiles, string DestFolder)
        {
            DirectoryInfo diDest = new DirectoryInfo(DestFolder);
            FileInfo[] fiDest = diDest.GetFiles("*." + FirmwareSource.FIRMWARE_EXTENTION_BIN + "*");

            Hashtable htableFiles = GetAllTxtFiles(lstFiles);

            int i;
            // Each run lists only what it finds itself, so isUpdate tells of this run alone.
            arrFileList.Clear();

            foreach (string strFile in lstFiles)
            {
                if (GetExt(strFile) != FirmwareSource.FIRMWARE_EXTENTION_BIN &&
                    GetExt(strFile) != FirmwareSource.RECOVERY_IMAGE_EXTENTION_BIN)
                    continue;

                for (i = 0; i < fiDest.Length; i++)
                {
                    if (strFile == fiDest[i].Name)
                        break;
                }

                // i equals fiDest.Length only if no local file had the same name.
                if (i == fiDest.Length && htableFiles[GetFileTxt(strFile)] != null)
                {
                    arrFileList.Add(strFile);
                }
            }

            //Files where found
            FilesFoundEventArgs filesFoundEventArgs = new FilesFoundEventArgs();
            filesFoundEventArgs.FileNames = arrFileList;
            ReportProgressDownload(0, filesFoundEventArgs);
        }

        private void GetNewFileList(List<string> lstFiles)
        {
            GetNewFileList(lstFiles, "");
        }

        /// <summary>
        /// Sends the request, which ConnectToFtp set to NLST, and returns each line of the reply as
        /// one entry, in the order the server sent them.
        /// </summary>
        private List<string> GetFileList(System.Net.FtpWebRequest ftpRequest)
        {
            System.IO.StreamReader sr = null;
            System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)ftpRequest.GetResponse();
            try
            {
                sr = new System.IO.StreamReader(ftpResponse.GetResponseStream());

                List<string> strList = new List<string>();

                //Read Folder List
                while (!sr.EndOfStream)
                {
                    string str = sr.ReadLine();
                    strList.Add(str);
                }
                return strList;
            }
            finally
            {
                ftpResponse.Close();
            }
        }

        /// <summary>
        /// Raises Disconnecting at 100 and clears the caller's request variable through the out
        /// parameter.
        /// </summary>
        private void DisconnectFtp(out System.Net.FtpWebRequest ftpRequest, bool isUpdate)
        {
            DisconnectingEventArgs disconnectingEventArgs = new DisconnectingEventArgs();
            disconnectingEventArgs.isUpdate = isUpdate;
            ReportProgressDownload(100, disconnectingEventArgs);
            ftpRequest = null;
        }

        /// <summary>
        /// Reports Connecting, then tests the server by sending the NLST request once. On any
        /// failure the returned request is null and the Connected report at 10 carries Succeed
        /// false.
        /// </summary>
        private System.Net.FtpWebRequest ConnectToFtp(FtpConfiguration ftpConfig)
        {
            ConnectingEventArgs connectingEventArgs = new ConnectingEventArgs();
            ReportProgressDownload(0, connectingEventArgs);

            System.Net.FtpWebRequest ftpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpConfig.UrlText);
            ftpRequest.Credentials = new System.Net.NetworkCredential(ftpConfig.User, ftpConfig.Password);
            ftpRequest.Method = "NLST";

            ConnectedEventArgs connectedEventArgs = new ConnectedEventArgs();
            connectedEventArgs.Succeed = true;

            try
            {
                System.Net.FtpWebResponse ftpResponse = (System.Net.FtpWebResponse)ftpRequest.GetResponse();
            }
            catch
            {
                connectedEventArgs.Succeed = false;
                ftpRequest = null;
            }
            ReportProgressDownload(10, connectedEventArgs);
            return ftpRequest;
        }
    }

    /// <summary>
    /// Carries the two folder paths for FirmwareBrowse.Execute; Browse throws if either folder is
    /// missing when the job runs.
    /// </summary>
    public class BrowseFirmwareParams
    {
        string _sourcefolder;
        string _destfolder;

        public BrowseFirmwareParams(string sourcefolder, string destfolder)
        {
            _sourcefolder = sourcefolder;
            _destfolder = destfolder;
        }

        public string SourceFolder
        {
            get { return _sourcefolder; }
            set { _sourcefolder = value; }
        }
        
        public string DestFolder
        {
            get { return _destfolder; }
            set { _destfolder = value; }
        }
    }

    /// <summary>
    /// Sent once per run at 0 percent, before any transfer, with the names chosen for that run.
    /// </summary>
    public class FilesFoundEventArgs : FirmwareDownloadEventArgs
    {
        public List<string> FileNames;
        public FilesFoundEventArgs()
        {
        }
    }

    /// <summary>
    /// Sent at 0 percent just before a file's transfer starts, naming that file.
    /// </summary>
    public class CopyingEventArgs : FirmwareDownloadEventArgs
    {
        public string FileName;
        public CopyingEventArgs()
        {
        }
    }

    /// <summary>
    /// Sent after each file with that file's result. A local copy run sends one more at 100
    /// carrying the combined result of all files.
    /// </summary>
    public class CopiedEventArgs : RecordWritingEventArgs
    {
        public bool Succeed;
        public CopiedEventArgs()
        {
        }
    }
}
