/*
 * Two zero-based enums for update language and OS SKU.
 */
using System.IO.Pipes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using Win32;


namespace Library
{
    internal enum UPDATE_LANG {
        BG,
        CS,
        DA,
        DE,
        EL,
        EN,
        ES,
        FI,
        FR,
        HR,
        HU,
        IT,
        JA,
        KO,
        /// <summary>
        /// NB sits between KO and NL, so its value is 14.
        /// </summary>
        NB,
        NL,
        PL,
        PT,
        RO,
        RU,
        SK,
        SL,
        SV,
        TR,
        ZH_CHS,
        ZH_CHT,
    }

    /// <summary>
    /// Eight members, 0 to 7, in x86 and x64 pairs, the same count as the SKU code array in
    /// Program.
    /// </summary>
    internal enum UPDATE_OSSKU {
        WIN8_X86,
        WIN8_X64,
        WIN8_PRO_X86,
        WIN8_PRO_X64,
        WIN8_SL_X86,
        WIN8_SL_X64,
        WIN8_CN_X84,
        WIN8_CN_X64,
    }

}
