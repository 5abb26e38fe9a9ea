/*
 * Loads branding and firmware-download settings once from an INI file in the startup directory and
 * exposes them read-only. GetPrivateLabel builds a single shared instance on its first call,
 * through the parameterless constructor, which reads the file with INIParser; later calls return
 * that cached instance. The FTP settings and the comment are optional, while the other GENERAL
 * keys must be present or construction fails. ProductPath builds a FirmwareSource from the shared
 * instance on each read.
 */
namespace SerialServerManager
{
    using System.IO;

    /// <summary>
    /// Class to support private label substitution of graphics
    /// and custom application / kernel code
    /// </summary>
    public class PrivateLabel
    {
        #region Fields

        /// <summary>
        /// Joined to Common.STARTUP_DIRECTORY_NAME by plain string concatenation, so no path
        /// separator is inserted here.
        /// </summary>
        private const string CFG_FILE_NAME = "prvlbl.ini";

        private const string GENERAL = "GENERAL";
        private const string FIRMWARE_FTP = "FIRMWARE_FTP";

        private const string PRODUCT = "product";
        private const string FWFTP_SRVR = "fwftp_srvr";
        private const string FWFTP_USER = "fwftp_user";
        private const string FWFTP_PASS = "fwftp_pass";

        private const string SWMANAGER = "swmanager";
        private const string LOGO_IMAGE = "logo_image";
        private const string ICON_IMAGE = "icon_image";
        private const string COMPANY = "company";
        private const string COMMENT = "comment";

        #endregion

        #region Constants

        /// <summary>
        /// Both tokens have the same value "*", so they cannot be told apart by value.
        /// </summary>
        public const string TOKEN_ANY_COMPANY_NAME = "*";
        public const string TOKEN_ANY_PRODUCT_FAMILY = "*";

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the only way to get an instance is GetPrivateLabel. A missing file makes the
        /// FileStream open throw FileNotFoundException, and no instance is cached.
        /// </summary>
        private PrivateLabel()
            : this(Common.STARTUP_DIRECTORY_NAME + CFG_FILE_NAME)
        {
        }

        /// <summary>
        /// Constructor for private label based on INI file formatted for INIParser class
        /// </summary>
        /// <param name="path">Private label file</param>
        private PrivateLabel(string path)
        {
            // The stream is closed when the using block ends, so every INIParser lookup happens
            // inside the block.
            using (FileStream configuration = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                //create ini parser object
                INIParser iniParser = new INIParser(configuration);
                // Stays null when the FIRMWARE_FTP section or any of its three keys is absent, and
                // the FtpConfiguration property then returns null.
                FtpConfiguration ftpConfiguration = null;
                try
                {
                    ftpConfiguration = new FtpConfiguration(iniParser.GetStringValue(FIRMWARE_FTP, FWFTP_SRVR),
                    iniParser.GetStringValue(FIRMWARE_FTP, FWFTP_USER),
                    iniParser.GetStringValue(FIRMWARE_FTP, FWFTP_PASS));
                }
                catch (INIParserException ex)
                {
                    // Only a missing section or parameter is tolerated. Any other parser error
                    // code, or any exception not of type INIParserException, propagates and aborts
                    // construction.
                    if (ex.ErrorCode != INIParserException.RETURN_CODE_SECTION_NOT_FOUND &&
                        ex.ErrorCode != INIParserException.RETURN_CODE_PARAMETER_NOT_FOUND)
                    {
                        throw;
                    }
                }

                try
                {
                    _comment = iniParser.GetStringValue(GENERAL, COMMENT);
                }
                catch (INIParserException ex)
                {
                    // Unlike the FTP block, a missing GENERAL section is rethrown here. _comment
                    // stays null when only the key is missing.
                    if (ex.ErrorCode != INIParserException.RETURN_CODE_PARAMETER_NOT_FOUND)
                    {
                        throw;
                    }
                }

                // The remaining GENERAL keys are mandatory: no catch surrounds them, so a missing
                // key throws out of the constructor.
                _productFamily = iniParser.GetStringValue(GENERAL, PRODUCT);

                _softwareName = iniParser.GetStringValue(GENERAL, SWMANAGER);

                // The configured image name is appended to the startup directory name, and the
                // file's existence is not checked here.
                _logoPath = Common.STARTUP_DIRECTORY_NAME + iniParser.GetStringValue(GENERAL, LOGO_IMAGE);

                _iconPath = Common.STARTUP_DIRECTORY_NAME + iniParser.GetStringValue(GENERAL, ICON_IMAGE);

                _companyName = iniParser.GetStringValue(GENERAL, COMPANY);

                _ftpConfiguration = ftpConfiguration;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Cached instance, null until the first GetPrivateLabel call completes without throwing.
        /// </summary>
        private static PrivateLabel _privateLabel;
        private string _companyName;
        private string _productFamily;
        private string _softwareName;
        private string _logoPath;
        private string _iconPath;
        private string _comment;
        private FtpConfiguration _ftpConfiguration;

        public static PrivateLabel GetPrivateLabel()
        {
            // If construction throws, the field stays null and the next call tries to read the
            // file again.
            if (_privateLabel == null)
            {
                _privateLabel = new PrivateLabel();
            }

            return _privateLabel;
        }

        public string ProductFamily
        {
            get
            {
                return _productFamily;
            }
        }

        public FtpConfiguration FtpConfiguration
        {
            get
            {
                return _ftpConfiguration;
            }
        }

        public string ProductPath
        {
            get
            {
                // Uses the shared instance from GetPrivateLabel rather than this, and creates a
                // new FirmwareSource on every read.
                FirmwareSource firmwareSource = new FirmwareSource(GetPrivateLabel());

                return firmwareSource.FolderPath;
            }
        }

        public string SoftwareName
        {
            get
            {
                return _softwareName;
            }
        }

        public string LogoPath
        {
            get
            {
                return _logoPath;
            }
        }

        public string IconPath
        {
            get
            {
                return _iconPath;
            }
        }

        public string CompanyName
        {
            get
            {
                return _companyName;
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
        }
        #endregion
    }
}
