/*
 * Tests how the spec schemes section of the settings file is read. Each test overwrites the
 * settings file, calls GetSpecScheme on a list, and checks both the boolean result and what is
 * left in the list. The shipped file is captured when the test instance is built and written back
 * in Dispose, so every test starts from the shipped text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sony.Utilities.VPM.SPMCommon;
using Sony.Utilities.VPM.SPMDam;
using Xunit;

namespace Sony.Utilities.VPM.Tests
{
    /// <summary>
    /// Puts another settings document in place of the shipped one for the length of a test.
    /// </summary>
    public class SpecSchemeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this snapshot is taken before that test
        /// writes anything.
        /// </summary>
        private readonly string m_Shipped = File.ReadAllText(CommonPath.SPMSettingPath);

        public void Dispose()
        {
            File.WriteAllText(CommonPath.SPMSettingPath, m_Shipped);
        }

        /// <summary>
        /// Wraps the fragment in the root and section elements and seeds the list with one blank
        /// scheme; the assertions expect that blank entry not to survive the read.
        /// </summary>
        private static List<PowerScheme> Read(string schemes, out bool result)
        {
            File.WriteAllText(CommonPath.SPMSettingPath, "<SPMSetting><SpecSchemes>" + schemes + "</SpecSchemes></SPMSetting>");
            List<PowerScheme> list = new List<PowerScheme>();
            list.Add(new PowerScheme());
            result = new SpecScheme().GetSpecScheme(list);
            return list;
        }

        /// <summary>
        /// One valid scheme holding one setting, with AC 1 and DC 0; the DC 0 is checked after a
        /// mixed read.
        /// </summary>
        private const string GOOD = "<SchemeItem SchemeGUID='381b4222-f694-41f0-9685-ff5bb260df2e'><SubGroup SubGroupGUID='8d269bc5-f6a4-4907-968b-d06558e4eef1'>" +
            "<PowerSetting PowerSettingGUID='a029102a-95eb-4d23-9b1c-492fa888ad87' ACValue='1' DCValue='0'/></SubGroup></SchemeItem>";

        [Fact]
        public void ReadsTheShippedDefaults()
        {
            List<PowerScheme> list = new List<PowerScheme>();
            // Reads the untouched shipped document into an empty list.
            Assert.True(new SpecScheme().GetSpecScheme(list));
            Assert.Equal(3, list.Count);
            Assert.Equal(new Guid("a1841308-3541-4fab-bc81-f71556f20b4a"), list[2].SchemeGUID);
            Assert.Equal(16, list[2].SubGroups[1].PowerSettings[0].DCValueIndex);
        }

        [Fact]
        public void SchemeWithoutGuidOrWithAFailingSubGroupIsSkippedAndTheOthersKept()
        {
            bool result;
            // Three items: the valid one, one with no SchemeGUID, and one whose ACValue 'x' is not
            // a number.
            List<PowerScheme> list = Read(GOOD + "<SchemeItem/>" +
                "<SchemeItem SchemeGUID='a1841308-3541-4fab-bc81-f71556f20b4a'><SubGroup SubGroupGUID='8d269bc5-f6a4-4907-968b-d06558e4eef1'>" +
                "<PowerSetting PowerSettingGUID='a029102a-95eb-4d23-9b1c-492fa888ad87' ACValue='x' DCValue='0'/></SubGroup></SchemeItem>", out result);
            // The read reports failure, yet only the two bad items are dropped and the valid
            // scheme stays.
            Assert.False(result);
            Assert.Single(list);
            Assert.Equal(new Guid("381b4222-f694-41f0-9685-ff5bb260df2e"), list[0].SchemeGUID);
            Assert.Equal(0, list[0].SubGroups[0].PowerSettings[0].DCValueIndex);
        }

        [Fact]
        public void MalformedSchemeGuidEmptiesTheList()
        {
            bool result;
            // Unlike a missing GUID, a GUID that is present but cannot be parsed clears the list,
            // including the scheme already read.
            List<PowerScheme> list = Read(GOOD + "<SchemeItem SchemeGUID='not-a-guid'/>", out result);
            Assert.False(result);
            Assert.Empty(list);
        }
    }
}
