using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Displays a password dialog to enter the domain password to access deployment share  
    /// </summary>
    internal class InteropCredentials
    {
        /// <summary>
        /// The native Win32 error codes returned by CredUIPromptForCredentials.
        /// </summary>
        private enum Errors : int
        {
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,              // The operation was canceled by the user.
            ERROR_NO_SUCH_LOGON_SESSION = 1312,  // A specified logon session does not exist.  It may already have been terminated.
            ERROR_NOT_FOUND = 1168,              // Element not found
            ERROR_INVALID_ACCOUNT_NAME = 1315,   // The specified account name is not valid.
            ERROR_INSUFFICIENT_BUFFER = 122,     // One of the parameters (EG: strings) is too large (the error description says insufficient buffer)
            ERROR_INVALID_PARAMETER = 87,        // One of the parameters is invalid.
            ERROR_INVALID_FLAGS = 1004,          // One of the flag values is invalid.
        }
        [Flags]
        private enum CREDUI_FLAGS
        {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000,
        }

        /// <summary>
        /// The field order and types must match the native CREDUI_INFO layout, because the struct
        /// is passed by reference to unmanaged code.
        /// </summary>
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [DllImport("credui")]
        private static extern Errors CredUIPromptForCredentials(ref CREDUI_INFO creditUR,
            string targetName,  // TargetName
            IntPtr reserved1, // Reserved
            int iError, // IError
            StringBuilder userName, // pszUserName
            int userNameMaxChars, // ulUserNameMaxChars
            StringBuilder password, // pszPassword
            int passwordMaxChars, // ulPasswordMaxChars
            [MarshalAs(UnmanagedType.Bool)] ref bool iSave, // pfSave
            CREDUI_FLAGS flags); // dwFlags

        /// <summary>
        /// Shows a CredUI prompt to the user to enter credentials for the given target.
        /// </summary>
        /// <param name="username">Username that the user enters.</param>
        /// <param name="password">Password that the user enters.</param>
        /// <param name="captionText">Caption text of the prompt.</param>
        /// <param name="messageText">Message text that is displayed in the CredUI prompt if there are no credentials saved. If there are credentials saved, this message is not displayed.</param>
        /// <returns>True if the user entered credentials, false if the user cancelled out of the prompt (in which case username and password will be null).</returns>
        public static bool PromptForCredentials(out SecureString username, out SecureString password, string captionText, string messageText)
        {
            var credui = new CREDUI_INFO();
            credui.pszCaptionText = captionText;
            credui.pszMessageText = messageText;
            // cbSize must be the marshalled size of the struct, so it is computed from the filled
            // instance before the call.
            credui.cbSize = Marshal.SizeOf(credui);

            var save = false;
            var usernameBuilder = new StringBuilder();
            // These capacities must be at least the 100-character maximums passed to the native
            // call, since it writes into these buffers.
            usernameBuilder.EnsureCapacity(100);
            var passwordBuilder = new StringBuilder();
            passwordBuilder.EnsureCapacity(100);

            var result = CredUIPromptForCredentials(ref credui, "MyDomain", IntPtr.Zero, 0, usernameBuilder,
                100, passwordBuilder, 100, ref save, CREDUI_FLAGS.GENERIC_CREDENTIALS | CREDUI_FLAGS.DO_NOT_PERSIST);
            // Any result other than NO_ERROR, including the user cancelling, is treated as a
            // cancel and leaves both outputs null.
            if (result == Errors.NO_ERROR)
            {
                username = new SecureString();

                var userName = usernameBuilder.ToString();
                for (var i = 0; i < userName.Length; i++)
                {
                    char userChar = userName[i];
                    username.AppendChar(userChar);
                }
                // Clearing the builder drops its copy of the characters, but the string from
                // ToString remains in managed memory.
                usernameBuilder.Remove(0, usernameBuilder.Length);

                password = new SecureString();

                var pw = passwordBuilder.ToString();
                for (var i = 0; i < pw.Length; i++)
                {
                    var pwChar = pw[i];
                    password.AppendChar(pwChar);
                }

                passwordBuilder.Remove(0, passwordBuilder.Length);

                return true;
            }
            username = null;
            password = null;
            return false;
        }
    }
}
