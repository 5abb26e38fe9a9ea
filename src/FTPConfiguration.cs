/*
 * Holds FTP connection settings: the raw URL text, its parsed Uri, and a user name and password
 * that Credential packages for network calls. The constructor and UrlText parse the URL and keep
 * the Uri only when its scheme is ftp, so callers must check Url for null.
 */
using System;
using System.Net;

namespace SerialServerManager
{
    /// <summary>
    /// This class handle with the connection settings for FTP
    /// for example, a FTP connection should receive the URL,
    /// user & password to connect.
    /// </summary>
    public class FtpConfiguration
    {
      
        private string _strftpurl;
        private string _struser;
        private string _strpassword;
        private Uri _ftpurl;

        
        /// <summary>
        /// Leaves every field null until the properties are set.
        /// </summary>
        public FtpConfiguration()
        { }

        public FtpConfiguration(string url, string user, string password)
        {
            _strftpurl = url;
            _ftpurl = new Uri(url);
            if (_ftpurl.Scheme != Uri.UriSchemeFtp)
                _ftpurl = null;
            _struser = user;
            _strpassword = password;
        }

         public string User
         {
             get 
             { 
                 return this._struser;
             }
             set
             { 
                this._struser = value; 
             }
         }

         public string Password
         {
             get
             {
                 return this._strpassword;
             }
             set
             {
                 this._strpassword = value;
             }
         }

         public string UrlText
         {
             get
             {
                 return this._strftpurl;
             }
             set
             {
                 this._strftpurl = value;
                 // A malformed string throws here, after _strftpurl has already taken the new
                 // value.
                 this._ftpurl = new Uri(_strftpurl);
                 if (_ftpurl.Scheme != Uri.UriSchemeFtp)
                     _ftpurl = null;
             }
         }

         public NetworkCredential Credential
         {
             get
             {
                 // Built fresh on each read, so later changes to User or Password appear in the
                 // next credential.
                 return new NetworkCredential(this._struser, this._strpassword);
             }
         }

         public Uri Url
         {
             get { return this._ftpurl; }
         }       
    }
}
