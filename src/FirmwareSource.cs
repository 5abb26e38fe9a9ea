using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace SerialServerManager
{
    /// <summary>
    /// The current class handles with firmware source details:
    /// - Firmware name
    /// - Inform file
    /// - Information about the firmware.
    /// - Hash to ensure the firmware image is correct.
    /// </summary>
    public class FirmwareSource
    {
        /// <summary>
        /// Firmware
        /// </summary>
        public static readonly string FIRMWARE_EXTENTION_BIN = "sfb";
        public static readonly string FIRMWARE_EXTENTION_TXT = "sfi";

        /// <summary>
        /// Recovery Image
        /// </summary>
        public static readonly string RECOVERY_IMAGE_EXTENTION_BIN = "sfbr";

        /// <summary>
        /// Private Label
        /// </summary>
        public static readonly string PRIVATE_LABEL_EXTENTION_BIN = "sfbp";

        /// <summary>
        /// Firmware info file
        /// </summary>
        private const string _FIRMWARE_INFO_SECTION_NAME = "Firmware_Info";
        private const string _FIRMWARE_INFO_PARAM_VERSION = "version";
        private const string _FIRMWARE_INFO_PARAM_DATE = "date";
        private const string _FIRMWARE_INFO_PARAM_DESCRIPTION = "description";
        private const string _FIRMWARE_INFO_PARAM_MD5SUM = "md5sum";
        private const string _FIRMWARE_INFO_TEMPLATE_DESCRIPTION = "{0}\n{1}\n{2}";

        /// <summary>
        /// Source location
        /// </summary>
        private string _folderPath;

        /// <summary>
        /// Gets the source folder path.
        /// </summary>
        public string FolderPath
        {
            get
            {
                return _folderPath;
            }
        }

        /// <summary>
        /// Firmware Source constructor that receives the Private label
        /// because firmware source could be different files for different
        /// private labels.
        /// </summary>
        /// <param name="prvLabel">Label information</param>
        public FirmwareSource(PrivateLabel prvLabel)
        {
            // Folder is Documents\<SoftwareName>\Firmware, so each private label reads its own
            // images; it is created on first use so later file listing does not throw.
            this._folderPath =            
                SpecialDirectories.MyDocuments + Path.DirectorySeparatorChar +
                prvLabel.SoftwareName + Path.DirectorySeparatorChar + "Firmware";

            if (!Directory.Exists(_folderPath))
                Directory.CreateDirectory(_folderPath);
        }

        /// <summary>
        /// Gets the firmware image file from the directory with the firmware
        /// extension. Files in the folders are binary files that represent
        /// the PL Software image.
        /// </summary>
        public string[] GetBinFileNames
        {
			get
			{
				// The trailing wildcard also matches longer extensions, so the recovery (sfbr) and
				// private label (sfbp) images are listed together with plain sfb images.
				string[] fileNames = Directory.GetFiles(_folderPath, "*." + FIRMWARE_EXTENTION_BIN + "*");

				for (int i = 0; i < fileNames.Length; i++)
					fileNames[i] = fileNames[i].Replace(_folderPath + Path.DirectorySeparatorChar, "");

				return fileNames;
			}
        }

        /// <summary>
        /// Gets the firmware description text from the info file.
        /// We need to give the function the binary file name and
        /// the function get the info from the right file that contains
        /// some informations about the firmware.
        /// </summary>
        /// <param name="binFileName">Binary file name</param>
        /// <returns>Description Text</returns>
        public string GetDescriptionText(string binFileName)
        {
            // The info file shares the image's name with the sfi extension; for example fw1.sfbr
            // pairs with fw1.sfi.
            string infoFileName = Path.ChangeExtension(binFileName, FIRMWARE_EXTENTION_TXT);

            if (!File.Exists(_folderPath + Path.DirectorySeparatorChar + infoFileName))
                throw new Exception("Firmware info file not found.");

            FileStream infoFileStream =
                new FileStream(_folderPath + Path.DirectorySeparatorChar + infoFileName, FileMode.Open, FileAccess.Read);

            try
            {
                INIParser infoParser = new INIParser(infoFileStream);

                // Description is three lines: version, date and description from the Firmware_Info
                // section.
                return string.Format(_FIRMWARE_INFO_TEMPLATE_DESCRIPTION,
                               infoParser.GetStringValue(_FIRMWARE_INFO_SECTION_NAME, _FIRMWARE_INFO_PARAM_VERSION),
                               infoParser.GetStringValue(_FIRMWARE_INFO_SECTION_NAME, _FIRMWARE_INFO_PARAM_DATE),
                               infoParser.GetStringValue(_FIRMWARE_INFO_SECTION_NAME, _FIRMWARE_INFO_PARAM_DESCRIPTION));
            }
            finally
            {
                // Closed in finally so the info file is not left locked if parsing throws.
                infoFileStream.Close();
            }
        }

        /// <summary>
        /// Reads all bytes from the file binFileName and return it
        /// </summary>
        /// <param name="binFileName"></param>
        /// <returns>File Bytes</returns>
        public byte[] GetBinaryData(string binFileName)
        {
            return File.ReadAllBytes(_folderPath + Path.DirectorySeparatorChar + binFileName);
        }

        /// <summary>
        /// Gets if the binary file is valid to send it to the DS using the MD5
        /// hash function
        /// </summary>
        /// <param name="binFileName">Binary file name</param>
        /// <returns>If file binary is valid</returns>
        public bool IsBinaryValid(string binFileName)
        {
            // Extension is compared in upper case so the check ignores letter case; any other
            // extension is rejected before the file is read.
            string ext = Path.GetExtension(binFileName).ToUpper();

            if (ext != "." + FIRMWARE_EXTENTION_BIN.ToUpper() &&
                ext != "." + RECOVERY_IMAGE_EXTENTION_BIN.ToUpper() &&
                ext != "." + PRIVATE_LABEL_EXTENTION_BIN.ToUpper())
                return false;

            //Reads all bytes from the file to send
            byte[] fileContentBytes = File.ReadAllBytes(binFileName);

            //Creates a MD5 generator
            MD5 cryptographyGenerator = new MD5CryptoServiceProvider();

            //Generetes the MD5 bytes
            Encoding.ASCII.GetBytes(PrivateLabel.GetPrivateLabel().ProductFamily);
            byte[] fileHash = cryptographyGenerator.ComputeHash(fileContentBytes);

            //Gets it in HEX string format for compare it with the standard hash
            string calculatedHexHash = Common.BytesToStrHex(fileHash);
            string standardHexHash = GetStandardHash(binFileName);

            // Both hex strings are lower-cased so a checksum recorded in either case matches.
            return calculatedHexHash.ToLower() == standardHexHash.ToLower();
        }

        /// <summary>
        /// Get the full path for the given firmware.
        /// Gathers the source URL (Folder Path) and the firmware file name.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>String with the full path</returns>
        public string GetFullPath(string fileName)
        {
            return _folderPath + Path.DirectorySeparatorChar + fileName;
        }

        /// <summary>
        /// Validates if the given files exists physically.
        /// Gets the firmware name and derives it into a source and a info file.
        /// With the file derivation it checks if the BIN file exists and the 
        /// info file too.
        /// </summary>
        /// <param name="binFileName">Binary file name</param>
        /// <returns>File Exists</returns>
        public bool FilesExists(string binFileName)
        {
            // Takes a full path, not a bare name, since the folder is not prepended.
            if (!File.Exists(binFileName))
                return false;

            string infoFileName = Path.ChangeExtension(binFileName, FIRMWARE_EXTENTION_TXT);
            return File.Exists(infoFileName);
        }

        /// <summary>
        /// Gets the version version information from the file info. The infor file
        /// has the same name of the firmware but ends info file extension.
        /// With the bin file generates the info file name, open it and get the version.
        /// </summary>
        /// <param name="binFileName">Binary file name</param>
        /// <returns>A string with the version</returns>
        public string GetFirmwareVersion(string binFileName)
        {
            string infoFileName = Path.ChangeExtension(binFileName, FIRMWARE_EXTENTION_TXT);

            try
            {
                FileStream infoFileStream =
                    new FileStream(_folderPath + Path.DirectorySeparatorChar + infoFileName, FileMode.Open, FileAccess.Read);

                try
                {
                    INIParser infoParser = new INIParser(infoFileStream);

                    return infoParser.GetStringValue(_FIRMWARE_INFO_SECTION_NAME, _FIRMWARE_INFO_PARAM_VERSION);
                }
                finally
                {
                    infoFileStream.Close();
                }
            }
            catch (IOException)
            {
                throw new Exception("Firmware info file not found.");
            }
        }

        /// <summary>
        /// Get the hash binary image from the info file and returns the hash to compare
        /// with to check if the image can be sent.
        /// </summary>
        /// <param name="binFileName">Binary file name</param>
        /// <returns>Standard hash</returns>
        private string GetStandardHash(string binFileName)
        {
            string infoFileName = Path.ChangeExtension(binFileName, FIRMWARE_EXTENTION_TXT);

            // A missing info file throws FileNotFoundException here, so IsBinaryValid throws
            // instead of returning false.
            FileStream infoFileStream = new FileStream(infoFileName, FileMode.Open, FileAccess.Read);

            try
            {
                INIParser infoParser = new INIParser(infoFileStream);

                return infoParser.GetStringValue(_FIRMWARE_INFO_SECTION_NAME, _FIRMWARE_INFO_PARAM_MD5SUM);
            }
            finally
            {
                infoFileStream.Close();
            }
        }
    }
}
