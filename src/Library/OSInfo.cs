/*
 * Maps the registry's EditionID value and the OS bitness to an update SKU, each edition having an
 * x64 and an x86 member.
 */
using System;

namespace Library
{
    internal static class OSInfo
    {
        private const string OS_REG_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static UPDATE_OSSKU OSSku
        {
            get
            {
                bool x64 = Environment.Is64BitOperatingSystem;
                // A missing key or value gives null, which goes to the default plain SKU, just as
                // an unlisted edition such as "Core" does.
                switch (CSMethods.RegistryGetString(OS_REG_PATH, "EditionID"))
                {
                    case "Professional":
                        return x64 ? UPDATE_OSSKU.WIN8_PRO_X64 : UPDATE_OSSKU.WIN8_PRO_X86;
                    case "CoreSingleLanguage":
                        return x64 ? UPDATE_OSSKU.WIN8_SL_X64 : UPDATE_OSSKU.WIN8_SL_X86;
                    case "CoreCountrySpecific":
                        return x64 ? UPDATE_OSSKU.WIN8_CN_X64 : UPDATE_OSSKU.WIN8_CN_X84;
                    default:
                        return x64 ? UPDATE_OSSKU.WIN8_X64 : UPDATE_OSSKU.WIN8_X86;
                }
            }
        }
    }
}
