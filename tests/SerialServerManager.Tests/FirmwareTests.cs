/*
 * Tests the firmware work. Images are brought into the product's firmware folder, either from
 * another folder with FirmwareBrowse or FirmwareInternet, or from the test FTP server with
 * FirmwareInternet.DownLoad. An image is sent to the device with UpgradeEngine, both directly and
 * through the upgrade dialog. A test image is 2500 random bytes in a .sfb file, with a .sfi
 * description whose md5sum line can be made wrong on purpose. ProductFolder empties the product
 * folder first, so each test starts from only the files it writes. Each background job is started
 * through Lab.Run, which gives back the job's completion arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SerialServerManager.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// The product's firmware folder, emptied.
        /// </summary>
        static string ProductFolder()
        {
            // The folder is the one FirmwareSource gives for the current private label, the same
            // one the dialog and the download use.
            string folder = new FirmwareSource(PrivateLabel.GetPrivateLabel()).FolderPath;
            foreach (string file in Directory.GetFiles(folder))
                File.Delete(file);
            return folder;
        }

        /// <summary>
        /// An image of random bytes and its description; the md5 of another image when wrongMd5.
        /// </summary>
        static byte[] WriteImage(string folder, string name, bool wrongMd5 = false)
        {
            // At this size UpgradeSendsTheImageToTheDevice expects exactly three records, numbered
            // 1 to 3.
            byte[] image = new byte[2500];
            new Random().NextBytes(image);
            File.WriteAllBytes(Path.Combine(folder, name + ".sfb"), image);
            // With wrongMd5 the hash is of a single zero byte, so the md5 in the description does
            // not match the image.
            byte[] md5 = new MD5CryptoServiceProvider().ComputeHash(wrongMd5 ? new byte[1] : image);
            // BitConverter gives pairs such as "3F-A0"; with the dashes removed the 16-byte hash
            // becomes 32 upper-case hex digits.
            File.WriteAllText(Path.Combine(folder, name + ".sfi"), "[Firmware_Info]\nversion=2.0.0\ndate=2026-12-01\n" +
                "description=test image\nmd5sum=" + BitConverter.ToString(md5).Replace("-", "") + "\n");
            return image;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BrowseCopiesOnlyNewImagesWithADescription(bool throughInternet)
        {
            string product = ProductFolder();
            string source = Lab.NewFolder();
            WriteImage(source, "new");
            WriteImage(source, "known");
            // The product folder already holds "known", and "bare" below has no .sfi, so the only
            // image that qualifies is "new".
            WriteImage(product, "known");
            File.WriteAllBytes(Path.Combine(source, "bare.sfb"), new byte[10]);
            List<string> found = null, copying = new List<string>();
            List<bool> copied = new List<bool>();

            // FirmwareInternet is used through the FirmwareBrowse type, and the same checks must
            // hold for it with a local folder.
            FirmwareBrowse browse = throughInternet ? new FirmwareInternet() : new FirmwareBrowse();
            browse.FilesFound += (s, e) => found = e.FileNames;
            browse.Copying += (s, e) => copying.Add(e.FileName);
            browse.Copied += (s, e) => copied.Add(e.Succeed);
            RunWorkerCompletedEventArgs completed = Lab.Run(done => browse.Completed += (s, e) => done(e),
                () => browse.Execute(new BrowseFirmwareParams(source, product)));

            Assert.Null(completed.Error);
            Assert.Equal(new[] { "new.sfb" }, found);
            Assert.Equal(new[] { "new.sfb" }, copying);
            // The single image gives two Copied events, both successful, and afterwards both
            // new.sfb and new.sfi are in the product folder.
            Assert.Equal(new[] { true, true }, copied);
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "new.sfb")), File.ReadAllBytes(Path.Combine(product, "new.sfb")));
            Assert.True(File.Exists(Path.Combine(product, "new.sfi")));
            Assert.False(File.Exists(Path.Combine(product, "bare.sfb")));

            // a second run of the same browse copies only what is new since
            string more = Lab.NewFolder();
            WriteImage(more, "newer");
            copied.Clear();
            // Runs the same object again with a new source folder; found is replaced by each
            // FilesFound event, so it must hold only the newer image.
            Assert.Null(Lab.Run(done => browse.Completed += (s, e) => done(e),
                () => browse.Execute(new BrowseFirmwareParams(more, product))).Error);
            Assert.Equal(new[] { "newer.sfb" }, found);
            Assert.Equal(new[] { true, true }, copied);
        }

        /// <summary>
        /// Found and Copied results are added across every run, and one Connected result is
        /// collected for each run, so a later run that finds nothing adds no names.
        /// </summary>
        static List<bool> DownLoad(List<string> found, List<bool> copied, int runs = 1)
        {
            List<bool> connected = new List<bool>();
            FirmwareInternet internet = new FirmwareInternet();
            internet.Connecting += (s, e) => { };
            internet.Connected += (s, e) => connected.Add(e.Succeed);
            internet.Disconnecting += (s, e) => { };
            internet.FilesFound += (s, e) => found.AddRange(e.FileNames);
            internet.Copying += (s, e) => { };
            internet.Copied += (s, e) => copied.Add(e.Succeed);
            for (int run = 0; run < runs; run++)
                Assert.Null(Lab.Run(done => internet.Completed += (s, e) => done(e),
                    () => internet.DownLoad(PrivateLabel.GetPrivateLabel())).Error);
            return connected;
        }

        [Fact]
        public void InternetDownloadsTheNewImagesFromTheFtpServer()
        {
            string product = ProductFolder();
            string server = Path.Combine(Lab.Folder, "ftp", "firmware");
            // The older image is already present, so the download must fetch only 1_2_0.
            File.Copy(Path.Combine(server, "SDS_1_1_0.sfb"), Path.Combine(product, "SDS_1_1_0.sfb"));
            List<string> found = new List<string>();
            List<bool> copied = new List<bool>();

            // the second run of the same download finds nothing new
            Assert.Equal(new[] { true, true }, DownLoad(found, copied, 2));

            Assert.Equal(new[] { "SDS_1_2_0.sfb" }, found);
            Assert.Equal(new[] { true }, copied);
            // Both the image and its description must match the server's files byte for byte.
            foreach (string file in new[] { "SDS_1_2_0.sfb", "SDS_1_2_0.sfi" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(server, file)), File.ReadAllBytes(Path.Combine(product, file)));
        }

        [Fact]
        public void AServerThatRefusesReportsNotConnected()
        {
            FtpConfiguration ftp = PrivateLabel.GetPrivateLabel().FtpConfiguration;
            string password = ftp.Password;
            // The label object is changed in place, so the old password is put back in finally for
            // the tests that follow.
            ftp.Password = "wrong";
            try
            {
                List<string> found = new List<string>();
                // One run reports a failed connection and finds nothing, yet DownLoad still
                // requires the run to complete without an error.
                Assert.Equal(new[] { false }, DownLoad(found, new List<bool>()));
                Assert.Empty(found);
            }
            finally
            {
                ftp.Password = password;
            }
        }

        static RunWorkerCompletedEventArgs Upgrade(string file, List<RecordWrittenEventArgs> written, List<int> writing = null)
        {
            string id = Lab.FindDevice();
            DeviceManager manager = DeviceManager.GetDeviceManager();
            UpgradeEngine engine = new UpgradeEngine();
            // Only Succeed is copied into a new args object for each record.
            engine.RecordWritten += (s, e) => written.Add(new RecordWrittenEventArgs { Succeed = e.Succeed });
            // When no list is given, record numbers go into a list that is thrown away.
            engine.RecordWriting += (s, e) => (writing ?? new List<int>()).Add(e.RecordNumber);
            try
            {
                IFramedCommunicationManager device = manager.GetDeviceConnectionPoint(id);
                return Lab.Run(done => engine.UpgradeComplete += (s, e) => done(e),
                    () => engine.UpgradeAsync(new UpgradeParams(file, device, Common.TIMEOUT_UPGRADE_RECIEVE)));
            }
            finally
            {
                // Lab.Run has already returned the completion, so the connection point is released
                // only after the upgrade has finished.
                manager.ReleaseDeviceConnectionPoint(id);
            }
        }

        [Fact]
        public void UpgradeSendsTheImageToTheDevice()
        {
            string folder = Lab.NewFolder();
            byte[] image = WriteImage(folder, "upgrade");
            string received = Path.Combine(Lab.Folder, "received_firmware.bin");
            // The device writes the image it receives into this file; deleting it first keeps a
            // file from an earlier run from passing the test.
            File.Delete(received);
            List<RecordWrittenEventArgs> written = new List<RecordWrittenEventArgs>();
            List<int> writing = new List<int>();

            RunWorkerCompletedEventArgs completed = Upgrade(Path.Combine(folder, "upgrade.sfb"), written, writing);

            Assert.Null(completed.Error);
            // Records are numbered from 1, and each one must be written successfully.
            Assert.Equal(new[] { 1, 2, 3 }, writing);
            Assert.Equal(3, written.Count);
            Assert.All(written, e => Assert.True(e.Succeed));
            Assert.Equal(image, File.ReadAllBytes(received));
        }

        [Fact]
        public void AFailedUpgradeLeavesTheDialogUsable()
        {
            string id = Lab.FindDevice();
            WriteImage(ProductFolder(), "upgrade", wrongMd5: true);
            SynchronizationContext previous = SynchronizationContext.Current;
            // With a Windows Forms context, the dialog's background completion is posted to this
            // thread and runs during Application.DoEvents below; the old context is put back in
            // finally.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                using (UpgradeDlg dialog = new UpgradeDlg(id))
                {
                    dialog.Show();
                    ((ComboBox)dialog.Controls.Find("FirmwareFileComboBox", true)[0]).SelectedIndex = 0;
                    Control close = dialog.Controls.Find("CloseButton", true)[0];
                    ((Button)dialog.Controls.Find("UpgradeButton", true)[0]).PerformClick();
                    // Close stays disabled while the upgrade runs.
                    Assert.False(close.Enabled);

                    // Processes messages for up to 30 seconds, until the failed upgrade's
                    // completion turns Close back on.
                    DateTime stop = DateTime.Now.AddSeconds(30);
                    while (!close.Enabled && DateTime.Now < stop)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.True(close.Enabled);
                    // The dialog must also have released the device after the failure.
                    Assert.False(DeviceManager.GetDeviceManager().IsDeviceBusy(id));
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void AnImageWhoseMd5DiffersIsNotSent()
        {
            string folder = Lab.NewFolder();
            WriteImage(folder, "upgrade", wrongMd5: true);
            List<RecordWrittenEventArgs> written = new List<RecordWrittenEventArgs>();

            RunWorkerCompletedEventArgs completed = Upgrade(Path.Combine(folder, "upgrade.sfb"), written);

            UpgradeEngineException ex = Assert.IsType<UpgradeEngineException>(completed.Error);
            // The md5 check fails before anything is sent, so no record was written.
            Assert.Equal(UpgradeEngineException.ERROR_CODE_CHECK_FIRMWARE, ex.ErrorCode);
            Assert.Empty(written);
        }
    }
}
