/*
 * Checks that OSInfo.OSSku picks the SKU for each EditionID written to the registry, choosing the
 * x64 or x86 member by the running OS.
 */
using System;
using Library;
using Xunit;

namespace LMLiveUpdate.Tests
{
    public class OSInfoTests
    {
        [Theory]
        [InlineData("Professional", UPDATE_OSSKU.WIN8_PRO_X86, UPDATE_OSSKU.WIN8_PRO_X64)]
        [InlineData("CoreSingleLanguage", UPDATE_OSSKU.WIN8_SL_X86, UPDATE_OSSKU.WIN8_SL_X64)]
        [InlineData("CoreCountrySpecific", UPDATE_OSSKU.WIN8_CN_X84, UPDATE_OSSKU.WIN8_CN_X64)]
        [InlineData("Core", UPDATE_OSSKU.WIN8_X86, UPDATE_OSSKU.WIN8_X64)]
        [InlineData(null, UPDATE_OSSKU.WIN8_X86, UPDATE_OSSKU.WIN8_X64)]
        internal void OSSkuFollowsEditionAndBitness(string editionID, UPDATE_OSSKU x86, UPDATE_OSSKU x64)
        {
            // A null edition deletes the value, which exercises the missing-value default.
            UpdateServer.SetEdition(editionID);

            Assert.Equal(Environment.Is64BitOperatingSystem ? x64 : x86, OSInfo.OSSku);
        }
    }
}
