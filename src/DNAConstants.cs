/*
 * Holds shared constants: file and executable names, storage folder names, fixed labels, and the
 * Win32 system-command message values.
 */
namespace IXVEVO.Vision.Dirctr.DNA
{
    public class DNAConstants
    {
        public const string USER32 = @"user32.dll";
        public const string UI_EXE = @"UIDDDW.exe";
        public const string USB_PARTIAL_DEVICE = @"partial device";
        public const string APP_NAME = "VALNOREN";
        public const string MANUFACTURER = "IXVEVO";
        public const string STORAGE = "storage";
        public const string ARCHIVE = "archive";
        public const string UPDATE_PACKAGE = "dddwupkg.zip";
        public const string DB_FILE_NAME = "DADiags";
        /// <summary>
        /// 0x0112 is the Win32 WM_SYSCOMMAND message; sent with SC_CLOSE 0xF060 it asks a window to
        /// close.
        /// </summary>
        public const uint WM_SYSCOMMAND = 0x0112;
        public const uint SC_CLOSE = 0xF060;
        public const string EMPTY_DEVICE = "Empty";
    }
}
