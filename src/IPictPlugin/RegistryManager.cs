/*
 * Reads and writes the plug-in's per-user settings under a key of HKEY_CURRENT_USER: service
 * address and port, user email, ID, password and debug options. Each call opens the key afresh, so
 * a change made elsewhere shows up on the next read. Getters return null when the key does not
 * exist, and the Save methods return false in that case without creating it. The password is
 * stored encrypted with the Windows data protection API for the current user and is decrypted on
 * read.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace IPictPlugin
{
    /* 
     * Registry format
     * [HKEY_CURRENT_USER\Software\Microsoft\Windows Live\Photo Gallery\Extensibility\{DD181DD0-9791-4c46-94C5-14D98C03DFF2}]
     * "UserEmail"		= ""
	 * "UserID"			= ""
	 * "UserPassword"	= ""	(saved as bytes protected for the current user)
	 * "PrimaryServerAddress"		= "http://<host>:{0}/gtg/service/find"
	 * "PrimaryServerPort"			= "8080"	
     */
	internal class RegistryManager
	{
        #region Fields
        /// <summary>
        /// Backing field for Instance. Because the constructor is public, separate instances can
        /// also exist, and they read the same registry state.
        /// </summary>
        private static RegistryManager instance;

        #endregion

        #region Properties
        public static RegistryManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RegistryManager();
                }
                return instance;
            }
        }

        #endregion

        #region constructor
        public RegistryManager()
        {

        }

        #endregion

        #region methods


		/// <summary>
		/// Uses the stored address only when it contains the {0} placeholder and a port is stored,
		/// then substitutes the port: an address ending in ":{0}/gtg/service/find" with port "8080"
		/// ends in ":8080/gtg/service/find". Otherwise, or when the key is missing, the built-in
		/// default address is returned.
		/// </summary>
		public string GetWSUri()
		{
			const string primaryAdress = "http://geotag-service.example:8080/gtg/service/find";

			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
			if (key != null)
			{
				var primaryAdressRegistry = (string)key.GetValue("PrimaryServerAddress");
				var primaryAdressPort = (string)key.GetValue("PrimaryServerPort");
				if (!String.IsNullOrEmpty(primaryAdressRegistry) && primaryAdressRegistry.Contains("{0}") && !String.IsNullOrEmpty(primaryAdressPort))
				{
					return String.Format(primaryAdressRegistry, primaryAdressPort);
				}
			}
			return primaryAdress;
		}

        public string GetUsersEmail()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
            if (key != null)
            {
                return (string)key.GetValue("UserEmail");
            }
            else
                return null;
        }

		public string GetUserID()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
			if (key != null)
			{
				return (string)key.GetValue("UserID");
			}
			else
				return null;
		}

		public string GetUserPassword()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
			if (key != null)
			{
				var pswd = key.GetValue("UserPassword");
				var protectedPswd = pswd as byte[];
				// A byte array is taken as protected data, decrypted for the current Windows user
				// and decoded as UTF-8. Any other value is cast to string, so a plain string is
				// returned as stored and an absent value gives null.
				return protectedPswd != null ? Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedPswd, null, DataProtectionScope.CurrentUser)) : (string)pswd;
			}
			else
				return null;
		}

		public string GetDebugPath()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
			if (key != null)
			{
				return (string)key.GetValue("DebugFile");
			}
			else
				return null;
		}

		/// <summary>
		/// Only a stored string that parses to exactly 1 enables debug mode. A missing key, a
		/// missing value, another number or unparseable text all give false.
		/// </summary>
		public bool IsDebug()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey);
			if (key != null)
			{
				var debug = (string)key.GetValue("Debug");
				var debugNumber = 0;
				if (!String.IsNullOrEmpty(debug) && Int32.TryParse(debug,out debugNumber))
				{
					return debugNumber == 1;
				}
			}
			return false;
		}

	    public bool SaveUserEmail(string email)
	    {
			// Opens the existing key for writing; the Save methods return false without creating
			// anything when the key is absent.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue);
		    if(key != null)
		    {
			    key.SetValue("UserEmail", email);
				return true;
		    }
		    return false;
	    }

		public bool SaveUserID(string userID)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue);
			if(key != null)
			{
				key.SetValue("UserID", userID);
				return true;
			}
			return false;
		}

		public bool SaveUserPassword(string password)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue);
			if(key != null)
			{
				// The UTF-8 bytes are encrypted with the current-user scope, so only the same
				// Windows account can decrypt them in GetUserPassword.
				key.SetValue("UserPassword", ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
				return true;
			}
			return false;
		}

        #endregion
    }
}
