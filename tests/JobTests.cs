using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ControlCenterTray.Tests
{
    /// <summary>One test a job of the tray, as the program joins it.</summary>
    public class JobTests
    {
        [Fact]
        public void StartStartsTheServiceAndHandshakes()
        {
            using (Tray tray = new Tray(startService: false))
            {
                Assert.Equal(new[] { "command 128", "command 198", "command 185", "run MobileBroadbandFix.exe" }, tray.Read("PowerBiosServer.log").Split('\n').Take(4));
                Assert.True(((NotifyIcon)tray.Field("notifyIcon1")).Visible);
            }
        }

        [Fact]
        public void FirstRunSetsThePowerPlan()
        {
            using (Tray tray = new Tray(t => Registry.CurrentUser.DeleteSubKeyTree(@"Software\ControlCenter", false)))
            {
                Assert.Equal("1", Registry.GetValue(@"HKEY_CURRENT_USER\Software\ControlCenter", "FirstRun", null));
                Assert.Equal("SetVideoTimeoutAC 1 300\nSetVideoTimeoutAC 2 300\nSetVideoTimeoutAC 3 300\nSetVideoDimAC 1 300\nSetVideoDimAC 2 300\nSetVideoDimAC 3 120\n"
                    + "SetHDDTimeoutAC 1 1200\nSetHDDTimeoutAC 2 1200\nSetHDDTimeoutAC 3 1200\nReloadActivePowerPlan", tray.Read("powerplan"));
            }
        }

        [Fact]
        public void StartCapsBrightnessAt76()
        {
            using (Tray tray = new Tray(t => t.Write("brightness", 90)))
            {
                Assert.Equal("76", tray.Read("brightness"));
            }
        }

        [Fact]
        public void LoudHeadphonesShowTheWarningAtStart()
        {
            using (Tray tray = new Tray(t => { Registry.SetValue(Tray.JackKey, "HP_JACK_STATUS", "1"); t.Write("volume", 50); }))
            {
                Assert.True(Tray.WaitFor(() => tray.Invoke(() => tray.Form.Visible)));
            }
        }

        [Fact]
        public void HotkeysTurnIntoActions()
        {
            string home = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            Func<string[]> screenshots = () => Directory.GetFiles(home).Where(f => Regex.IsMatch(Path.GetFileName(f), @"^Pictures\\\d{14}\.jpg$")).ToArray();
            string[] before = screenshots();
            using (Tray tray = new Tray(t => { t.Write("volume", 40); t.Write("brightness", 60); }))
            {
                tray.Hotkey("Arg001^190", "Arg001^190", "Arg001^191", "Arg001^114", "Arg001^369", "Arg001^115", "Arg001^186");
                Assert.True(Tray.WaitFor(() => screenshots().Length > before.Length));
                Assert.Equal("42", tray.Read("volume"));
                Assert.Equal("ShutDown /s", tray.Read("shutdown"));
                Assert.Equal("5B 45 1\n5B 45 3", tray.Read("keys"));
                Assert.True(Tray.WaitFor(() => ((Timer)tray.Field("D3E_Sound_Timer")).Enabled));
                Assert.Equal("60", tray.Read("brightness"));
                tray.Hotkey("Arg001^187");
                Assert.True(Tray.WaitFor(() => !((Timer)tray.Field("D3E_Sound_Timer")).Enabled));
            }
            foreach (string shot in screenshots().Except(before))
            {
                File.Delete(shot);
            }
        }

        [Fact]
        public void Arg057DuringTheFirstRunAsksForUsb03C()
        {
            using (Tray tray = new Tray(t => Registry.CurrentUser.DeleteSubKeyTree(@"Software\ControlCenter", false)))
            {
                tray.Hotkey("Arg057^3");
                Assert.True(Tray.WaitFor(() => tray.Read("PowerBiosServer.log").EndsWith("run USB_03C.exe")));
                Assert.Equal(3, tray.Field("MB_ID"));
            }
        }

        [Fact]
        public void LowBatteryCapsAndLocksBrightnessUntilCharged()
        {
            using (Tray tray = new Tray(t => { t.Write("battery", 15); t.Write("brightness", 70); }))
            {
                Assert.Equal("50", tray.Read("brightness"));
                tray.Write("brightness", 70);
                Assert.True(Tray.WaitFor(() => tray.Read("brightness") == "50"), "push " + tray.Read("brightness"));
                tray.Write("battery", 60);
                tray.Hotkey("Arg001^122");
                Assert.True(Tray.WaitFor(() => tray.Read("brightness") == "70"), "restore " + tray.Read("brightness") + tray.Field("SaveBrightness") + tray.Field("LockBrightness"));
            }
        }

        [Fact]
        public void ResumeAndDeviceChangesAskForMobileBroadbandFix()
        {
            using (Tray tray = new Tray())
            {
                Func<int> requests = () => Regex.Matches(tray.Read("PowerBiosServer.log"), "run MobileBroadbandFix.exe").Count;
                tray.Call("powerModeChanged", null, new PowerModeChangedEventArgs(PowerModes.Resume));
                Assert.True(Tray.WaitFor(() => requests() == 2));
                for (int i = 0; i < 3; i++)
                {
                    tray.Call("WndProc", Message.Create(IntPtr.Zero, 0x219, IntPtr.Zero, IntPtr.Zero));
                }
                Assert.True(Tray.WaitFor(() => requests() == 3));
                Assert.False(((Timer)tray.Field("CheckDevice")).Enabled);
            }
        }

        [Fact]
        public void Fix3gLinkIssueSendsTheLinkIdOfTheModem()
        {
            using (Tray tray = new Tray(t => t.Write("Win32_PnPEntity", @"DeviceID=USB\VID_12D1&PID_1570\5&1")))
            {
                tray.Form.Fix3gLinkIssue();
                Assert.True(Tray.WaitFor(() => tray.Read("PowerBiosServer.log").Contains("link 134217729")));
            }
        }
    }

    /// <summary>The jobs that need the tray in a process of its own, started with stubs/run.</summary>
    public class OwnProcessJobTests : IDisposable
    {
        private readonly Process trayer = Process.Start("trayer");

        public void Dispose()
        {
            trayer.Kill();
        }

        private static void PointAtIcon(string then = "")
        {
            Tray.Sh("eval $(xdotool search --name \"^panel$\" getwindowgeometry --shell); xdotool mousemove $((X+13)) $((Y+13)) " + then);
        }

        [Fact]
        public void OemIniGivesTheTooltipAndCanHideTheWarning()
        {
            Func<bool> warning = () => Tray.Sh("xdotool search --onlyvisible --name \"^Warning$\"") != "";
            using (Tray tray = new Tray(t => { File.WriteAllText(Tray.OemIni, "[info]\nversion=Tray 1.2\nAudioWarning=0\n"); Registry.SetValue(Tray.JackKey, "HP_JACK_STATUS", "1"); t.Write("volume", 50); }, ownProcess: true))
            {
                PointAtIcon();
                Assert.True(Tray.WaitFor(() => Tray.Sh("xdotool search --onlyvisible --name \"^Tray 1.2$\"") != ""));
                Assert.False(Tray.WaitFor(warning, 3));
            }
        }

        [Fact]
        public void ClickOnTheIconStartsControlCenterOnce()
        {
            using (Tray tray = new Tray(ownProcess: true))
            {
                for (int i = 0; i < 2; i++)
                {
                    PointAtIcon("click 1");
                    Assert.True(Tray.WaitFor(() => tray.Read("ControlCenter") == "started"));
                }
            }
        }

        [Fact]
        public void SecondTrayStartsControlCenterAndExits()
        {
            using (Tray tray = new Tray(ownProcess: true))
            {
                Process second = Tray.Start();
                Assert.True(second.WaitForExit(30000));
                Assert.Equal("started", tray.Read("ControlCenter"));
                Assert.True(Tray.Sh("pgrep -f ControlCenterTray.exe") != "");
                Tray.Sh("kill -TERM -" + second.Id);
            }
        }

        [Fact]
        public void AirplaneRepairAsksForH2RamAndRestartsOnYes()
        {
            using (Tray tray = new Tray(t =>
            {
                File.WriteAllText(Tray.OemIni, "[H2RAM]\nECRAMBASE=FE00\n");
                t.Write("Win32_PnPEntity", @"DeviceID=ACPI\PNPC000\1;ClassGuid={745a17a0-74d3-11d0-b6fe-00a0c90f57da};ConfigManagerErrorCode=22");
                Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid", false);
                Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\Parameters").Close();
            }, ownProcess: true))
            {
                Tray.Sh("xdotool search --sync --onlyvisible --name \"^Control Center$\" windowfocus --sync key Return");
                Assert.True(Tray.WaitFor(() => tray.Read("shutdown") == "shutdown.exe -r -t 0"));
                Assert.Equal("run FixMOF.exe\nrun H2RAM.exe", string.Join("\n", tray.Read("PowerBiosServer.log").Split('\n').Skip(4)));
                Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid");
            }
        }
    }
}
