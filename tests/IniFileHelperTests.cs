/*
 * Writes one key twice, and the same key in a second section, to a single temporary INI file, then
 * reads each back.
 */
using System.IO;
using AppUpdaterC.Helper;
using Xunit;

namespace AppUpdaterC.Tests
{
    public class IniFileHelperTests
    {
        [Fact]
        public void ReadsTheLatestValueOfEachSection()
        {
            string iniFilePath = Path.GetTempFileName();

            IniFileHelper.WriteValueByIni("Update", "Version", "1.0", iniFilePath);
            IniFileHelper.WriteValueByIni("Update", "Version", "1.1", iniFilePath);
            IniFileHelper.WriteValueByIni("Other", "Version", "2.0", iniFilePath);

            Assert.Equal("1.1", IniFileHelper.ReadValueByIni("Update", "Version", iniFilePath));
            Assert.Equal("2.0", IniFileHelper.ReadValueByIni("Other", "Version", iniFilePath));
            // A key that was never written reads as an empty string, which AppUpdater.Update
            // treats as no update folder.
            Assert.Equal("", IniFileHelper.ReadValueByIni("Update", "UpdatePath", iniFilePath));
            File.Delete(iniFilePath);
        }
    }
}
