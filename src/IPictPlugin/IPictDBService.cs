/*
 * Queries a remote keyword service over HTTP GET for an image's tags and returns them as an array.
 * GetKeywords builds the request URI from the registry-stored service address plus email, optional
 * coordinates and an optional normalized capture time. It sends the request with a 5-second
 * timeout and scans the text reply for a message or error element. A failure reply becomes a
 * WebServiceException, while transport errors from GetResponse are not caught here and reach the
 * caller. PingServices separately checks reachability and does not throw; one lazily created
 * instance is shared through Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Net;
using log4net;

namespace IPictPlugin
{
    internal class IPictDBService
    {
		/// <summary>
		/// Uses the logger named after IPictPluginImpl, so service entries appear under the same
		/// logger name as the rest of the plug-in.
		/// </summary>
		private static ILog logger = LogManager.GetLogger(typeof(IPictPluginImpl).Name);
        #region Fields
        private static IPictDBService instance;

        #endregion

        #region Properties
        /// <summary>
        /// Created on first access and reused afterwards; the constructor is private, so this is
        /// the only way to obtain the service.
        /// </summary>
        public static IPictDBService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IPictDBService();
                }
                return instance;
            }
        }

        #endregion

        #region Constructor
        private IPictDBService()
        {
        }

        #endregion

        #region methods

		/// <summary>
		/// Returns true when a plain GET to the service address answers within 5 seconds. Any
		/// exception, including an HTTP error status or a timeout, is logged and turned into false.
		/// </summary>
		public bool PingServices()
		{
			try
			{ logger.Info("ping services start");
				var request = (HttpWebRequest) HttpWebRequest.Create(RegistryManager.Instance.GetWSUri());
				request.KeepAlive = true;
				request.Method = "GET";
				request.Timeout = 5000;
				var response = (HttpWebResponse) request.GetResponse();
				if (response != null)
				{
					// Closing releases the connection; the body is not read.
					response.Close();
					logger.Info("ping services successfull");
					return true;
				}
				logger.Info("ping services failed , reponse is null");
				return false;
			}
			catch (Exception ex)
			{
				logger.Error("ping services failed with exception : "+ ex.Message);
				return false;
			}
		}

	    /// <summary>
	    /// Example: a reply message of "beach;sunset" yields {"beach", "sunset"}. An empty or
	    /// missing message gives null, which MetadataProcessor treats as nothing to write.
	    /// </summary>
	    public string[] GetKeywords(string email, double? latitude, double? longtitude, string dateTimeTaken)
        {
            var keywordsString = GetKeywordFromService(email, latitude, longtitude, dateTimeTaken);
            if (!string.IsNullOrEmpty(keywordsString))
            {
				return keywordsString.Split(';');
            }
            return null;
        }

		/// <summary>
		/// The reply is matched as plain text rather than parsed as XML. Without a FAIL status the
		/// text between the message tags is returned, or an empty string when there is no message
		/// element; with FAIL an exception is thrown.
		/// </summary>
		private string GetKeywordFromService(string email, double? latitude, double? longtitude, string dateTime)
		{
			var result = string.Empty;
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(GetRequestUri(email, latitude, longtitude, dateTime));
			request.KeepAlive = true;
			request.Method = "GET";
			request.Timeout = 5000;
			logger.Info("request for keywords : " + request.RequestUri);
			
			// Network and HTTP errors thrown here propagate uncaught to the caller.
			var response = (HttpWebResponse) request.GetResponse();

			var streamReader = new StreamReader(response.GetResponseStream());
			try
			{
				var responseString = streamReader.ReadToEnd();
				if (!responseString.Contains("<status>FAIL</status>"))
				{
					var messageStart = responseString.IndexOf("<message>");
					if (messageStart != -1)
					{
						var messageEnd = responseString.IndexOf("</message>");
						// The substring starts at the opening tag, so the Replace strips it:
						// "<message>a;b</message>" gives "<message>a;b" and then "a;b".
						result = responseString.Substring(messageStart, messageEnd - messageStart).Replace("<message>",
						                                                                                         string.Empty);
						logger.Info("request successful, with keywords : " + result);
					}
				}
				else
				{
					// Adding 7, the length of the opening error tag, moves the start past the tag
					// to the error text.
					var errorStart = responseString.IndexOf("<error>") + 7;
					var errorEnd = responseString.IndexOf("</error>");
					if (errorStart > 0 && errorEnd > 0)
					{
						var errorMessage = responseString.Substring(errorStart, errorEnd - errorStart);
						logger.Info("request failed, with : " + errorMessage);
						// A non-empty message lets the processing window show the server's own
						// text; the parameterless form below leads to a generic bad-response
						// message instead.
						throw new WebServiceException(errorMessage);
					}
					else
						throw new WebServiceException();
				}

			}
			finally
			{
				// Disposing the reader also closes the response stream it wraps.
				if (streamReader != null)
					streamReader.Dispose();
			}
			return result;
		}

        /// <summary>
        /// Appends to the service address the base query with the escaped email, where null becomes
        /// empty. Latitude and longitude follow only when both are present, then the capture time
        /// only when it parses, and finally the events flag.
        /// </summary>
        private string GetRequestUri(string email, double? latitude, double? longtitude,string dateTime)
        {
            var requestUri = new StringBuilder();
			requestUri.Append(RegistryManager.Instance.GetWSUri());
            // EscapeDataString keeps characters such as @ and + in the email from breaking the
            // query string.
            requestUri.Append(String.Format(Constants.WSBaseQueryString, Uri.EscapeDataString(email ?? string.Empty)));
            if (latitude != null && longtitude != null)
            {
                var latVal = GetDoubleValueInProperFormat(latitude.Value);
                var lonVal = GetDoubleValueInProperFormat(longtitude.Value);
                requestUri.Append(String.Format(Constants.WSLatitudeParam, latVal));
                requestUri.Append(String.Format(Constants.WSLongtitudeParam, lonVal));
            }
            var properDate = GetProperDateString(dateTime);
            if (!string.IsNullOrEmpty(properDate))
            {
                requestUri.Append(String.Format(Constants.WSDateTimeTakenParam, properDate));
            }
            requestUri.Append(Constants.WSWithEvents);

            return requestUri.ToString();
        }

        /// <summary>
        /// Returns an empty string for null, empty or unparseable input, which makes GetRequestUri
        /// omit the date parameter. Otherwise the value, parsed with the current culture, is
        /// rewritten in a fixed year-first 24-hour form.
        /// </summary>
        private string GetProperDateString(string dateTimeTaken)
        {
            var result = string.Empty;
            if (!String.IsNullOrEmpty(dateTimeTaken))
            {
                DateTime date;
                var isParsed = DateTime.TryParse(dateTimeTaken, out date);
                if (isParsed)
                {
                    result = date.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            return result;
        }

        /// <summary>
        /// Forces a dot as the decimal separator, so a latitude of 48.5 is not written as 48,5
        /// under cultures that use a comma.
        /// </summary>
        private string GetDoubleValueInProperFormat(double number)
        {
            var numberFormat = new NumberFormatInfo();
            numberFormat.NumberDecimalSeparator = ".";
            return number.ToString(numberFormat);
        }
        #endregion
    }
}
