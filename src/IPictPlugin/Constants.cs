/*
 * Holds shared constants: a padding size for image metadata, a registry key path, a clipboard
 * format id, query-string fragments for web service requests, and the message and caption texts
 * shown to the user.
 */
using System.Linq;

namespace IPictPlugin
{
    public static class Constants
    {
        /// <summary>
        /// Number of padding bytes that ImageMetadataManager.WriteKeywords sets in the metadata
        /// header before it writes keywords.
        /// </summary>
        public const int paddingExtendStep      = 4096;
        public const string defEmail            = "";

        public const string RegKey              = @"SOFTWARE\Microsoft\Windows Live\Photo Gallery\Extensibility\{DD181DD0-9791-4c46-94C5-14D98C03DFF2}";
        /// <summary>
        /// Standard Windows clipboard format id for a dropped list of file paths.
        /// </summary>
        public const short CF_HDROP             = 15;

        /// <summary>
        /// Query fragments are filled with string.Format; the base fragment starts the query with
        /// '?' and the optional parameters are appended with '&amp;'.
        /// </summary>
        public const string WSBaseQueryString   = @"?email={0}";
        public const string WSLatitudeParam     = @"&latitude={0}";
        public const string WSLongtitudeParam   = @"&longitude={0}";
        public const string WSApiSignature      = @"apiSig={0}";
        public const string WSDateTimeTakenParam= @"&date={0}";
        public const string WSWithEvents        = @"&withEvents=true";

        public const string MesBadResponse      = @"There was problems during communication with web services, please try again or contact support.";
        /// <summary>
        /// Texts containing {0} are format strings and need one argument.
        /// </summary>
        public const string MesServerError      = @"Server failed processing with message : {0}";
        public const string MesNetworkFailure   = @"There was errors during connection to web services, please check network connection!";
        public const string MesNothingToProcess = @"There is no images to process metadata!";
        public const string MesCurrentEmail     = @"Processing email : {0}.";
        public const string MesDefaultOrEmpty   = @"Please specify processing email. We need it in order to get Geo tags from iPictDB!";
        public const string MesRegLink          = @"Register free account {0}";
        public const string CapWindowTitle      = @"iPictDB";

    }
}
