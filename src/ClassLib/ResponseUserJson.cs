/*
 * Groups plain objects that mirror a nested response: ResponseUserJson holds service addresses,
 * client FTP credentials, a nested user and a nested account. The member names are lowercase and
 * carry no attributes, so a default Newtonsoft.Json mapping binds each property under its own
 * name. Every member is a plain get/set property with no validation, so absent values stay null.
 */
using Newtonsoft.Json;

namespace CaldeRia.ClassLib
{
    public class ResponseUserJson
    {
        private string _id;

        /// <summary>
        /// Kept as a string, like every scalar member in these classes, with no format imposed
        /// here.
        /// </summary>
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _platformIntranetUrl;

        /// <summary>
        /// 云平台内外部访问地址
        /// </summary>
        public string platformIntranetUrl
        {
            get { return _platformIntranetUrl; }
            set { _platformIntranetUrl = value; }
        }
        /// <summary>
        /// The intranet and internet addresses are held as independent strings, and nothing here
        /// chooses between them; the caller must pick one.
        /// </summary>
        private string _platformInternetUrl;

        /// <summary>
        /// 云平台内外部访问地址
        /// </summary>
        public string platformInternetUrl
        {
            get { return _platformInternetUrl; }
            set { _platformInternetUrl = value; }
        }
        private string _ftpInternetUrl;

        /// <summary>
        /// ftp内外部访问地址
        /// </summary>
        public string ftpInternetUrl
        {
            get { return _ftpInternetUrl; }
            set { _ftpInternetUrl = value; }
        }

        private string _ftpIntranetUrl;

        /// <summary>
        /// ftp内外部访问地址
        /// </summary>
        public string ftpIntranetUrl
        {
            get { return _ftpIntranetUrl; }
            set { _ftpIntranetUrl = value; }
        }

        private string _pythonIntranetUrl;

        /// <summary>
        /// python内外部访问地址
        /// </summary>
        public string pythonIntranetUrl
        {
            get { return _pythonIntranetUrl; }
            set { _pythonIntranetUrl = value; }
        }
        private string _pythonInternetUrl;

        /// <summary>
        /// python内外部访问地址
        /// </summary>
        public string pythonInternetUrl
        {
            get { return _pythonInternetUrl; }
            set { _pythonInternetUrl = value; }
        }

        /// <summary>
        /// The client FTP user name and the password below are stored exactly as received.
        /// </summary>
        private string _clientFtpUsername;

        public string clientFtpUsername
        {
            get { return _clientFtpUsername; }
            set { _clientFtpUsername = value; }
        }

        private string _clientFtpPassword;

        public string clientFtpPassword
        {
            get { return _clientFtpPassword; }
            set { _clientFtpPassword = value; }
        }

        /// <summary>
        /// The property shares the name of its type, user; C# resolves each use of the name as the
        /// property or the type from context.
        /// </summary>
        private user _user;

        public user user
        {
            get { return _user; }
            set { _user = value; }
        }

        private account _account;

        public account account
        {
            get { return _account; }
            set { _account = value; }
        }

    }

    /// <summary>
    /// Account data nested in the response; every member is a string.
    /// </summary>
    public class account
    {
        private string _accountSid;

        public string accountSid
        {
            get { return _accountSid; }
            set { _accountSid = value; }
        }
        /// <summary>
        /// A string, so any arithmetic on the credit must first parse it, and parsing can fail on
        /// empty or non-numeric text.
        /// </summary>
        private string _usableCredit;

        public string usableCredit
        {
            get { return _usableCredit; }
            set { _usableCredit = value; }
        }
        private string _accountName;

        public string accountName
        {
            get { return _accountName; }
            set { _accountName = value; }
        }
        private string _accountType;

        public string accountType
        {
            get { return _accountType; }
            set { _accountType = value; }
        }
        private string _status;

        public string status
        {
            get { return _status; }
            set { _status = value; }
        }
    }

    /// <summary>
    /// User data nested in the response, holding an identifier, login details and a token.
    /// </summary>
    public class user
    {
        private string _userSid;

        public string userSid
        {
            get { return _userSid; }
            set { _userSid = value; }
        }
        /// <summary>
        /// This is a string field and unrelated to the account class above, despite the shared
        /// name.
        /// </summary>
        private string _account;

        public string account
        {
            get { return _account; }
            set { _account = value; }
        }
        private string _email;

        public string email
        {
            get { return _email; }
            set { _email = value; }
        }
        /// <summary>
        /// Held as a plain string with no expiry or format recorded here.
        /// </summary>
        private string _token;

        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        private string _nickName;

        public string nickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }
    }
}
