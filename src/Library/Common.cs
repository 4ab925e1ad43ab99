/*
 * Shared enumerations and a three-field command record; several enums set explicit numbers, which
 * fix the value of every member that follows.
 */
using System;
using Win32;

namespace Library {
    public enum FileTypes {
        /// <summary>
        /// Numbering starts at 1, so Normal is 2 and URL is 5.
        /// </summary>
        LM = 1,
        Normal,
        Metro,
        Special,
        URL
    }

    public enum SETITEMS {
        AIRPLANEMODE = 0,
        TOUCHPAD,
        CAPSLOCK,
        NUMLOCK,
        SCROLLLOCK,
        STARTPROCESS,
        LAUNCHKEY,
    }

    public enum APPMENUTYPES
    {
        TEXTBOX_MENU = 0,
        TEXTBOX_FILE,
        TEXTBOX_URL,
    }

    public enum KEYTYPES
    {
        BACKUP,
        SOCIAL,
        HELP,
        EMAIL,
        PKEY //product key
    }

    public enum SERVICE_COMMAND
    {
        LAUNCHER = 0,
        SHOWOSD,
        SHOWMSG,
        START_PROCESS,
        /// <summary>
        /// Skips 4, so TOAST_ACTION after it is 6.
        /// </summary>
        HIDEOSD = 5,
        TOAST_ACTION
    }

    public enum TOAST_ACTION
    {
        START = 0,
        NOTOAST,
        DISAPPEAR
    }

    public enum PowerPlan {
        Automatic = 0,
        HighPerformance,
        PowerSaver
    }

    /// <summary>
    /// Three 32-bit fields in declaration order, 12 bytes in all.
    /// </summary>
    public struct NAMEDPIPE_COMMAND {
        public Int32 Command;
        public Int32 Value;
        public Int32 Data;
    }

    /// <summary>
    /// Values follow the Win32 ShowWindow nCmdShow codes; several names share a value, e.g. SW_MAX
    /// and SW_FORCEMINIMIZE are both 11.
    /// </summary>
    public enum SHOWWINDOWFLAG {
        // Hidden
        SW_HIDE = 0,

        // Normal
        SW_SHOWNORMAL = 1,
        SW_NORMAL = 1,

        // Minimized
        SW_SHOWMINIMIZED = 2,

        // Maximized
        SW_SHOWMAXIMIZED = 3,
        SW_MAXIMIZE = 3,

        // Flags
        SW_SHOWNOACTIVATE = 4,
        SW_SHOW = 5,
        SW_MINIMIZE = 6,
        SW_SHOWMINNOACTIVE = 7,
        SW_SHOWNA = 8,
        SW_RESTORE = 9,
        SW_SHOWDEFAULT = 10,
        SW_FORCEMINIMIZE = 11,
        SW_MAX = 11
    }
}
