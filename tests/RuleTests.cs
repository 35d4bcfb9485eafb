using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ControlCenterTray.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void WarningShowsOncePerLoudEpisode()
        {
            using (Tray tray = new Tray(t => { Registry.SetValue(Tray.JackKey, "HP_JACK_STATUS", "1"); t.Write("volume", 30); }))
            {
                Func<bool> shown = () => tray.Invoke(() => tray.Form.Visible);
                tray.Write("volume", 50);
                Assert.True(Tray.WaitFor(shown));
                tray.Write("mute", 1);
                Assert.True(Tray.WaitFor(() => !shown()));
                tray.Write("mute", 0);
                Assert.False(Tray.WaitFor(shown, 1)); // muting left the episode open
                tray.Write("volume", 37);
                Assert.True(Tray.WaitFor(() => !(bool)tray.Field("ShowAudioWarning")));
                tray.Write("volume", 50);
                Assert.True(Tray.WaitFor(shown));
                tray.Invoke(() => { ((Button)tray.Field("button1")).PerformClick(); return 0; });
                Assert.False(shown());
                tray.Write("volume", 52);
                Assert.True(Tray.WaitFor(shown));
                tray.Call("WndProc", Message.Create(IntPtr.Zero, (int)tray.Field("JackEvent"), IntPtr.Zero, IntPtr.Zero));
                Assert.False(shown());
            }
        }

        [Fact]
        public void VolumeStepsClampAndEntriesWithoutCaretAreDropped()
        {
            using (Tray tray = new Tray(t => t.Write("volume", 99)))
            {
                tray.Hotkey("Arg001^190");
                Assert.True(Tray.WaitFor(() => tray.Read("volume") == "100"));
                tray.Write("volume", 1);
                tray.Hotkey("Arg001", "Arg001^191");
                Assert.True(Tray.WaitFor(() => tray.Read("volume") == "0"));
            }
        }

        [Fact]
        public void BatteryLatchSavesOnceAndRestoresOnce()
        {
            using (Tray tray = new Tray(t => { t.Write("battery", 60); t.Write("brightness", 70); }))
            {
                tray.Write("brightness", 80);
                Assert.False(Tray.WaitFor(() => tray.Read("brightness") != "80", 1)); // the watcher acts only while locked
                tray.Write("battery", 15);
                tray.Press("Arg001^122");
                Assert.Equal("50", tray.Read("brightness"));
                tray.Write("brightness", 40);
                tray.Press("Arg001^122");
                Assert.Equal("40", tray.Read("brightness"));
                tray.Write("battery", 60);
                tray.Press("Arg001^122");
                Assert.Equal("80", tray.Read("brightness"));
                tray.Write("brightness", 30);
                tray.Press("Arg001^122");
                Assert.Equal("30", tray.Read("brightness"));
            }
        }

        [Fact]
        public void FirstRunIsNotRepeatedAndArg057AsksOnlyThen()
        {
            using (Tray tray = new Tray())
            {
                Assert.Equal("", tray.Read("powerplan"));
                tray.Press("Arg057^3");
                Assert.DoesNotContain("USB_03C.exe", tray.Read("PowerBiosServer.log"));
            }
            using (Tray tray = new Tray(t => Registry.SetValue(@"HKEY_CURRENT_USER\Software\ControlCenter", "FirstRun", "0")))
            {
                Assert.EndsWith("ReloadActivePowerPlan", tray.Read("powerplan"));
                tray.Press("Arg057^1");
                tray.Press("Arg057^2");
                Assert.DoesNotContain("USB_03C.exe", tray.Read("PowerBiosServer.log"));
            }
        }

        [Fact]
        public void AirplaneRepairAsksNothingWhenTheDeviceIsFineOrMissing()
        {
            foreach (string devices in new[] { @"DeviceID=ACPI\PNPC000\1;ClassGuid={745a17a0-74d3-11d0-b6fe-00a0c90f57da};ConfigManagerErrorCode=0", "" })
            {
                using (Tray tray = new Tray(t =>
                {
                    File.WriteAllText(Tray.OemIni, "[H2RAM]\nECRAMBASE=FE00\n");
                    t.Write("Win32_PnPEntity", devices);
                    Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\Parameters").Close();
                }, ownProcess: true))
                {
                    Assert.False(Tray.WaitFor(() => tray.Read("PowerBiosServer.log").Contains("H2RAM.exe"), 2));
                }
            }
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid");
        }

        [Fact]
        public void Fix3gLinkIssueKnowsBothModemsAndNone()
        {
            using (Tray tray = new Tray(t => t.Write("Win32_PnPEntity", @"DeviceID=USB\VID_12D1&PID_1573\5&1")))
            {
                tray.Form.Fix3gLinkIssue();
                tray.Write("Win32_PnPEntity", @"DeviceID=USB\VID_12D1&PID_1574\5&1");
                tray.Form.Fix3gLinkIssue();
                Assert.EndsWith("link 134217729\nlink 134217728", tray.Read("PowerBiosServer.log"));
            }
        }

        [Fact]
        public void CommandBeforeTheServiceRunsIsRetried()
        {
            using (Tray tray = new Tray())
            {
                tray.StopService();
                tray.Call("Open128");
                Assert.False((bool)tray.Field("FirstRun"));
                Process.Start("mono", Tray.Service);
                Assert.True(Tray.WaitFor(() => { tray.Call("Open128"); return (bool)tray.Field("FirstRun"); }));
                Assert.EndsWith("command 128", tray.Read("PowerBiosServer.log"));
            }
        }
    }
}
