using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sony.Utilities.VPM.SPMCommon;
using Sony.Utilities.VPM.SPMDam;
using Xunit;

namespace Sony.Utilities.VPM.Tests
{
    public class DataManagerTests : PowerStore
    {
        private const int OPTICAL_DRIVE = 1;
        private const int COLOR_QUALITY = 6;

        [Fact]
        public void ReadsFunctionsAndTheSchemesPositions()
        {
            Dictionary<int, FunctionInfo> info = new Dictionary<int, FunctionInfo>();
            Assert.True(LoadDataManager().GetFunctionInfo(info));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, info.Keys.ToArray());
            Assert.Equal("Optical disc drive", info[OPTICAL_DRIVE].Name);
            Assert.Equal("LCD/video", info[COLOR_QUALITY].Group);

            Dictionary<int, FuncParamIndex> param = ReadPowerSaver();
            Assert.Equal(7, param.Count);
            // Power saver: the drive on (position 0) when plugged in, off (position 1) on battery.
            Assert.Equal(0, param[OPTICAL_DRIVE].ACIndex);
            Assert.Equal(1, param[OPTICAL_DRIVE].DCIndex);
            Assert.Equal("Medium (16 bit)", info[COLOR_QUALITY].DCDisplayItems[param[COLOR_QUALITY].DCIndex].Label);
        }

        [Fact]
        public void WrittenValueIsReadBackByANewDataManager()
        {
            Dictionary<int, FuncParamIndex> param = ReadPowerSaver();
            param[OPTICAL_DRIVE].DCIndex = 0;
            Guid scheme = PowerSaver;
            Assert.True(LoadDataManager().SetParameter(ref scheme, param));

            Assert.Equal(0, ReadPowerSaver()[OPTICAL_DRIVE].DCIndex);
            Assert.Contains("8d269bc5-f6a4-4907-968b-d06558e4eef1 a029102a-95eb-4d23-9b1c-492fa888ad87 1 1", File.ReadAllText(StorePath));
        }

        [Fact]
        public void ResetDefaultBringsBackEveryPredefinedScheme()
        {
            Dictionary<int, FuncParamIndex> param = ReadPowerSaver();
            param[OPTICAL_DRIVE].DCIndex = 0;
            param[COLOR_QUALITY].ACIndex = 1;
            Guid scheme = PowerSaver;
            LoadDataManager().SetParameter(ref scheme, param);

            Assert.True(LoadDataManager().ResetDefault());

            param = ReadPowerSaver();
            Assert.Equal(1, param[OPTICAL_DRIVE].DCIndex);
            Assert.Equal(0, param[COLOR_QUALITY].ACIndex);
        }

        [Fact]
        public void ViewManagerGivesEachFunctionsValues()
        {
            ISPMViewManager view = LoadDataManager() as ISPMViewManager;
            Guid scheme = PowerSaver;
            Assert.Equal(7, view.GetFuncCount());
            Assert.True(view.SUSGetParam(ref scheme));

            FuncValueInfo value = new FuncValueInfo();
            Assert.True(view.GetFuncCurValue(5, ref value));
            Assert.Equal(COLOR_QUALITY, value.funcID);
            Assert.Equal(32, value.acValue);
            Assert.Equal(16, value.dcValue);
            Assert.False(view.GetFuncCurValue(7, ref value));

            Guid unknown = Guid.NewGuid();
            Assert.False(view.SUSGetParam(ref unknown));
            Assert.False(view.GetFuncCurValue(0, ref value));
        }

        [Fact]
        public void FunctionWhoseSettingTheSchemeLacksIsLeftOut()
        {
            ReadPowerSaver();
            File.WriteAllLines(StorePath, File.ReadAllLines(StorePath)
                .Where(line => !(line.Contains(PowerSaver.ToString()) && line.Contains("cbd69592-0e54-4463-a259-100521979fed"))));

            Dictionary<int, FuncParamIndex> param = ReadPowerSaver();
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7 }, param.Keys.ToArray());
        }

        [Fact]
        public void ListsPassedInAreClearedFirst()
        {
            Guid scheme = PowerSaver;
            Dictionary<int, FuncParamIndex> param = new Dictionary<int, FuncParamIndex>();
            param.Add(99, new FuncParamIndex());
            LoadDataManager().GetParameter(ref scheme, param);
            Assert.False(param.ContainsKey(99));
        }
    }
}
