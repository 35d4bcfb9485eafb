/*
 * Runs a hidden tray form that ties a background Windows service to local hardware. It warns about
 * loud headphone volume, caps screen brightness on low battery, reacts to hotkeys and asks for
 * device settings to be repaired. Form1_Load blocks until the service is running, its event log
 * exists and both log channels answer, then sends start-up commands and applies first-run power
 * settings. The service's entries in OutLog arrive as '^'-separated text that
 * eventLog1_EntryWritten parses; requests go the other way by writing an executable name to
 * eventLog2 and then sending custom service command 0xFF. Volume, mute and jack state are shared
 * fields fed by NAudio notifications, a registered window message and the registry, and all of
 * them lead into gethp.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using System.Threading;
using System.IO;
using System.Management;
namespace ControlCenterTray
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Loop flags that Form1_Load spins on. Each is set by its helper (OpenRaisingEvents,
        /// OpenWMI, Open128) only after the matching calls succeed, so a failure leaves it false
        /// and the loop retries.
        /// </summary>
        private bool EventLogOK;
        private bool StartWMI;
        private bool FirstRun;
        /// <summary>
        /// Headphone jack state as text, taken from the registered window message's WParam or from
        /// the registry. gethp treats any value containing "1" as plugged in and null as "0".
        /// </summary>
        private string JackStatus;
        /// <summary>
        /// Used once in the constructor to find the default playback device whose volume is
        /// tracked.
        /// </summary>
        MMDeviceEnumerator DevEnum = new MMDeviceEnumerator();
        MMDevice defaultDevice;
        /// <summary>
        /// Last known master volume in percent (0 to 100) and mute state. The warning fires only
        /// when the device is unmuted and Volume is above 37.
        /// </summary>
        private int Volume;
        private bool Mute;
        /// <summary>
        /// Set once the warning has been raised, so the ding plays and the form shows only once
        /// until a hide path or the OK button clears it.
        /// </summary>
        private bool ShowAudioWarning;
        /// <summary>
        /// Value taken from the service's Arg057 message. Beep plays the audible sound only while
        /// it is 0.
        /// </summary>
        private int MB_ID;
        public int WM_SYSCOMMAND = 0x0112;
        public int SC_MONITORPOWER = 0xF170;
        /// <summary>
        /// FirstRun registry value as read at load. It is not re-read after load writes "1", so the
        /// Arg057 branch still sees the first-run state for the rest of that session.
        /// </summary>
        private string MyFirstRun;
        /// <summary>
        /// Refreshed with UpdatePowerInfo before each BatteryLifePercent check.
        /// </summary>
        Battery.PowerStatus power = new Battery.PowerStatus();
        /// <summary>
        /// Brightness to restore when the battery rises above 21 percent. LockBrightness is true
        /// while the 50 cap is in force, and BrightnessValueNow is the last brightness read.
        /// </summary>
        private int SaveBrightness;
        private bool LockBrightness;
        private int BrightnessValueNow = 100;


        /// <summary>
        /// Copies an INI value into retStr, or def when the section or key is absent. Callers pass
        /// "null" as def and compare against it to detect a missing entry.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);
        /// <summary>
        /// Brightness calls used with values from 0 to 100. Start-up caps at 76 and the low-battery
        /// lock caps at 50.
        /// </summary>
        [DllImport("brightness.dll")]
        public static extern bool SetBrightness(int Brightness);
        [DllImport("brightness.dll")]
        public static extern int GetBrightness();

        /// <summary>
        /// Separate audio interface used only by the hotkey volume steps, each step wrapped in
        /// OpenAdu and CloseAdu.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static void CloseAdu();
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static int OpenAdu();
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static int GetMute();
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static int SetMute(int State);
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static int GetVolume();
        [System.Runtime.InteropServices.DllImport("AudioControlDLL.dll")]
        public extern static int SetVolume(int volume);

        /// <summary>
        /// Synthesizes key events; used below to press and release the left Windows key.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        /// <summary>
        /// Called here with 1, 2 and 3 as the first argument and a time in seconds as the second
        /// (300 is 5 minutes). ReloadActivePowerPlan follows them so they take effect.
        /// </summary>
        [DllImport("powerlife.dll")]
        public extern static int SetVideoTimeoutAC(int p1, int p2);
        [DllImport("powerlife.dll")]
        public extern static int SetVideoDimAC(int p1, int p2);
        [DllImport("powerlife.dll")]
        public extern static int SetHDDTimeoutAC(int p1, int p2);
        /// <summary>
        /// Imported by ordinal rather than by name, as are the light-sensor calls below.
        /// </summary>
        [DllImport("powerlife.dll", EntryPoint = "#38")]
        public extern static byte ReloadActivePowerPlan();

        /// <summary>
        /// Returns the same message ID to every process that registers the same string, so another
        /// process can send the jack-status message to this window by that ID.
        /// </summary>
        [DllImport("user32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int RegisterWindowMessage(string lpString);
        [DllImport("powerlife.dll", EntryPoint = "#54")]
        public extern static byte SetLightSensor(int a);
        [DllImport("powerlife.dll", EntryPoint = "#55")]
        public extern static byte GetACLightSensor();
        [DllImport("powerlife.dll", EntryPoint = "#56")]
        public extern static byte GetDCLightSensor();

        [DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd,                   // handle to window
                              int hMsg,                    // message
                              int wParam,                  // first message parameter
                              int lParam // second message parameter
                              );

        /// <summary>
        /// Field initializers run before the constructor body, so the ID is known before any
        /// message reaches WndProc.
        /// </summary>
        private int JackEvent = RegisterWindowMessage("WM_VIA_HP_JACK_STATUS");

        struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
        }
        public enum MonitorState
        {
            MONITOR_ON = -1,
            MONITOR_OFF = 2,
            MONITOR_STANBY = 1
        }

        private delegate void eventLog1_EntryWrittenDelegate(object sender, EntryWrittenEventArgs e);
        private delegate void gethpDelegate();
        private delegate void watcher_EventArrivedDelegate(object sender, EventArrivedEventArgs e);

        /// <summary>
        /// On resume from sleep, waits 2 s, asks the service to run MobileBroadbandFix.exe and
        /// re-evaluates the battery brightness lock. Other power modes are ignored, and any
        /// exception is swallowed.
        /// </summary>
        private void powerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case Microsoft.Win32.PowerModes.Resume:
                        System.Threading.Thread.Sleep(2000);
                        // The executable name goes to eventLog2 first, and command 0xFF follows
                        // 100 ms later; the same pair recurs wherever the tray asks the service to
                        // run something.
                        eventLog2.WriteEntry("MobileBroadbandFix.exe");
                        System.Threading.Thread.Sleep(100);
                        serviceController1.ExecuteCommand(0xFF);
                        CheckBattery20();
                        break;

                }
            }
            catch
            { }
        }
        /// <summary>
        /// Checks two window messages before normal processing, which always continues through
        /// base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == JackEvent)
            {
                // WParam carries the jack state as a number, e.g. 1 becomes "1", which gethp reads
                // as plugged in.
                JackStatus = Convert.ToString(m.WParam.ToInt32());
                gethp();

            }
            if (m.Msg == 0x219)
            {
                // Defers the device check by the CheckDevice interval of 3000 ms. Its tick stops
                // the timer, so the check runs once per start.
                CheckDevice.Start();
            }
            base.WndProc(ref m);
        }

        public Form1()
        {
            InitializeComponent();

            try
            {
                // Default render device for the multimedia role. If there is none, the catch
                // leaves Volume at 0 and Mute false, which keeps the warning off until a
                // notification arrives.
                defaultDevice = DevEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                // The scalar runs from 0 to 1, e.g. 0.456 becomes 45.6 and rounds to 46.
                double v = Math.Round(defaultDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100, 0);
                Volume = (int)v;
                Mute = defaultDevice.AudioEndpointVolume.Mute;
                defaultDevice.AudioEndpointVolume.OnVolumeNotification += AudioEndpointVolume_OnVolumeNotification;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Ignores its argument and re-runs the jack check.
        /// </summary>
        private void jack_SendEvent(int log)
        {
    
            gethp();
        }

        /// <summary>
        /// Decides whether to raise or clear the loud-headphone warning from JackStatus, Mute and
        /// Volume, always on the UI thread.
        /// </summary>
        private void gethp()
        {

            // Calls from other threads are re-run synchronously on the form's thread, since Show
            // and Hide touch the form.
            if (this.InvokeRequired)
            {
                this.Invoke(new gethpDelegate(gethp));
                return;
            }

            if (JackStatus == null)
            {
                JackStatus = "0";
            }

            // Any value containing "1" counts, e.g. "1" or "10". With the jack plugged in, volume
            // 38 unmuted warns while 37 does not. When the jack is plugged in but volume is low,
            // nothing is hidden here; the volume callback does that.
            if (JackStatus.Contains("1"))
            {
                if ((Mute == false) && (Volume > 37))
                {
                    this.WindowState = FormWindowState.Normal;
                    this.StartPosition = FormStartPosition.CenterScreen;
                    if (!ShowAudioWarning)
                    {
                        // IsEnableWarning comes from the AudioWarning entry in oem.ini. With 0 the
                        // form stays hidden, but the flag is still set and the ding still plays.
                        if (IsEnableWarning == 1)
                        {
                            this.Show();
                        }
                        ShowAudioWarning = true;

                        // SoundPlayer.Play is asynchronous, so the method returns while the sound
                        // plays.
                        SoundPlayer winSound = new SoundPlayer();
                        winSound.Stream = Properties.Resources.Ding;
                        winSound.Play();
                    }
                }
            }
            else
            {
                // An unplugged or unknown jack state hides the form and clears the flag, so the
                // next plug-in can warn again.
                this.Hide();
                ShowAudioWarning = false;
            }
        }

        void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            // Volume notifications can arrive off the UI thread; they are re-run on it before
            // fields and the form are touched.
            if (this.InvokeRequired)
            {
                this.Invoke(new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification), new object[] { data });
                return;
            }

            // For example, a MasterVolume of 0.384 rounds to 0.38, giving Volume 38.
            double v = Math.Round(data.MasterVolume, 2);
            Volume = (int)(v * 100);
            Mute = data.Muted;
          
            if (Mute == false)
            {
                if (Volume > 37)
                {
                    try
                    {
                        // Registry.GetValue returns null when the key is absent, which gethp turns
                        // into "0". If only the value is missing, the default int 0 makes the
                        // string cast throw, and the catch also gives "0".
                        JackStatus = (string)Registry.GetValue("HKEY_CURRENT_USER\\System\\CurrentControlSet\\Services\\VIA HD Audio Codec Default\\VDeckINI\\VDeck\\TEMP", "HP_JACK_STATUS", 0);
                    }
                    catch
                    {
                        JackStatus = "0";
                    }
                    gethp();
                }
                else
                {
                    // Volume at 37 or below: hide the form and re-arm the warning.
                    this.Hide();
                    ShowAudioWarning = false;
                }
            }
            else
            {
                // Muting hides the form but leaves ShowAudioWarning as it was. If the flag was
                // set, unmuting at high volume does not warn again until volume drops to 37 or
                // below, the jack is unplugged or OK is pressed.
                this.Hide();
            }
         }
        /// <summary>
        /// Start-up sequence. Its waiting loops run on the UI thread with Thread.Sleep, so the form
        /// handles no messages until each condition is met.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(powerModeChanged);
            notifyIcon1.Visible = true;
            // Reads the tray tooltip text and the warning switch from oem.ini before anything uses
            // IsEnableWarning.
            ReadOemIni();
            int Brightness = GetBrightness();
            // Startup caps brightness at 76 before the value is saved as SaveBrightness further
            // down.
            if (Brightness > 76)
            {
                SetBrightness(76);
            }
            EventLogOK = false;
            StartWMI = false;
            // Entries appearing in OutLog are parsed by eventLog1_EntryWritten. eventLog2 is the
            // log this tray writes executable names to before sending command 0xFF.
            eventLog1.Source = "PowerBIOSServer_Out";
            eventLog1.Log = "OutLog";
            eventLog2.Source = "PowerBiosServerSource";//wmi
            eventLog2.Log = "PowerBiosServerLog";
            serviceController1.ServiceName = "PowerBiosServer";
            //check if driver is running, if not, start driver.
            while (serviceController1.Status != ServiceControllerStatus.Running)
            {
                // A service that is still starting is waited for. One that is stopped and cannot
                // start, e.g. disabled, ends the tray, which cannot work without it.
                try
                {
                    // Start is issued only from Stopped; in a pending state the loop just waits 5
                    // s and checks again.
                    if (serviceController1.Status == ServiceControllerStatus.Stopped)
                    {
                        serviceController1.Start();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show(ex.Message);
                    this.notifyIcon1.Visible = false;
                    System.Environment.Exit(0);
                }
                Thread.Sleep(5000);
                // ServiceController caches Status, so without Refresh the loop would never see the
                // service reach Running.
                serviceController1.Refresh();
            }
            try
            {
                // Polls every 5 s with no upper bound until the log exists. An access failure ends
                // the process instead.
                while (!System.Diagnostics.EventLog.Exists("PowerBiosServerLog"))
                {
                    Thread.Sleep(5000);
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("Can not access event log, it may be caused by guest user account login with limited access right. In order to work around this problem, please login in using standard user account.");
                System.Environment.Exit(0);
            }
            //First njotice driver to get its ready
            while (FirstRun == false)
            {
                // Open128 sleeps 2 s on failure, so this retries every 2 s until command 0x80 and
                // its log entries succeed.
                Open128();
            }
            // OpenWMI succeeds only once eventLog2 holds at least one entry; retries are 1 s
            // apart.
            OpenWMI();
            while (StartWMI == false)
            {
                Thread.Sleep(1000);
                OpenWMI();
            }
      
                while (EventLogOK == false)
                {
                    // OpenRaisingEvents sleeps 1 s on failure. Once it succeeds, new OutLog
                    // entries reach eventLog1_EntryWritten.
                    OpenRaisingEvents();
                }

            
            // Two start-up commands, sent 100 ms apart once the event channel is live.
            serviceController1.ExecuteCommand(0xC6);
            Thread.Sleep(100);
            serviceController1.ExecuteCommand(0xB9);
            //First run, copy necessory registry setup
            // A missing key or FirstRun value reads as null.
            MyFirstRun = (string)Registry.CurrentUser.OpenSubKey("Software\\ControlCenter")?.GetValue("FirstRun");
            // First run: store FirstRun as "1", apply the default video, dim and disk timeouts,
            // then reload the active plan.
            if ((null == MyFirstRun) || (MyFirstRun == "0"))
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\ControlCenter", "FirstRun", "1");
                SetVideoTimeoutAC(1, 300);//5min
                SetVideoTimeoutAC(2, 300);//5min
                SetVideoTimeoutAC(3, 300);//5min
                SetVideoDimAC(1, 300);//5min
                SetVideoDimAC(2, 300);//5min
                SetVideoDimAC(3, 120);//2min
                SetHDDTimeoutAC(1, 1200);
                SetHDDTimeoutAC(2, 1200);
                SetHDDTimeoutAC(3, 1200);
                ReloadActivePowerPlan();
            }
            // Opacity is still 0 here, so the form stays invisible until timer1 hides it and makes
            // it opaque.
            this.Size = new Size(426, 147);
            // timer1 fires after 10 ms, and timer2 then runs the first jack check a second later.
            timer1.Start();
            try
            {
                // Initial jack state for that first check, with the same null and cast handling as
                // in the volume callback.
                JackStatus = (string)Registry.GetValue("HKEY_CURRENT_USER\\System\\CurrentControlSet\\Services\\VIA HD Audio Codec Default\\VDeckINI\\VDeck\\TEMP", "HP_JACK_STATUS", 0);
            }
            catch
            {
                JackStatus = "0";
            }
            eventLog2.WriteEntry("MobileBroadbandFix.exe");
            System.Threading.Thread.Sleep(100);
            serviceController1.ExecuteCommand(0xFF);
            // Starts the WMI watcher that holds brightness at 50 while the lock is set.
            SetMonitorEvent();
            BrightnessValueNow = GetBrightness();
            SaveBrightness = BrightnessValueNow;
            ACLightSensorStatus = GetACLightSensor();
            power.UpdatePowerInfo();
            // At 21 percent or less the brightness is locked and capped at 50. SaveBrightness keeps
            // the uncapped value, e.g. 76, for CheckBattery20 to restore once the battery is above
            // 21.
            if (power.BatteryLifePercent <= 21)
            {
                LockBrightness = true;
                if (BrightnessValueNow > 50)
                {
                    SetBrightness(50);
                }
            }
            else
            {
                LockBrightness = false;
            }
            // The designer sets no interval for FixAirplane, so the WinForms default of 100 ms
            // applies. Its tick stops the timer, so the registry and device checks run once.
            FixAirplane.Start();
        }
        /// <summary>
        /// Reports to the service whether either of two ID pairs is present. If Fix3GLink finds
        /// either pair (the first match wins), it writes 0x08000001 as decimal text "134217729";
        /// otherwise it writes 0x08000000 as "134217728". Command 0xF9 follows after 100 ms.
        /// </summary>
        public void Fix3gLinkIssue()
        { 
        
            Fix3GLink myLink = new Fix3GLink();
            int iFix3GLinkID = 0;
           
            int iLinkIDs = 0;
            iFix3GLinkID = myLink.Is3gIdExist("12D1", "1570");
            if (iFix3GLinkID == 1)
            {
                iLinkIDs = 0x08000001;
                eventLog2.WriteEntry(Convert.ToString(iLinkIDs));
                System.Threading.Thread.Sleep(100);
                serviceController1.ExecuteCommand(0xF9);
                return;
            }
            iFix3GLinkID = myLink.Is3gIdExist("12D1", "1573");
            if (iFix3GLinkID == 1)
            {
                iLinkIDs = 0x08000001;
                eventLog2.WriteEntry(Convert.ToString(iLinkIDs));
                System.Threading.Thread.Sleep(100);
                serviceController1.ExecuteCommand(0xF9);
                return;
            }
            iLinkIDs = 0x08000000;
            eventLog2.WriteEntry(Convert.ToString(iLinkIDs));
            System.Threading.Thread.Sleep(100);
            serviceController1.ExecuteCommand(0xF9);
        }
        /// <summary>
        /// Reads [info] version and AudioWarning from oem.ini in the start-up folder. A version
        /// string becomes the tray tooltip. A non-numeric AudioWarning throws, and the catch
        /// swallows it, leaving IsEnableWarning at its default of 1.
        /// </summary>
        private void ReadOemIni()
        {
            StringBuilder str = new StringBuilder(255);
            string defaultText = "null";
            int bufferSize = 255;
            try
            {
                GetPrivateProfileString("info", "version", defaultText, str, bufferSize, Application.StartupPath + @"\oem.ini");

                if (str.ToString() != "null")
                {
                    notifyIcon1.Text = str.ToString();
                }
                // The same StringBuilder is reused; each GetPrivateProfileString call overwrites
                // its contents.
                GetPrivateProfileString("info", "AudioWarning", defaultText, str, bufferSize, Application.StartupPath + @"\oem.ini");
                if (str.ToString() != "null")
                {
                    IsEnableWarning = Convert.ToInt16(str.ToString());
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Launches ControlCenter.exe from this assembly's folder unless a process with that name
        /// is already running. The loop returns on its first element, so any match is enough.
        /// </summary>
        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            Process[] prc;
            string prcstr = "ControlCenter";
            prc = Process.GetProcessesByName(prcstr);
            try
            {
                foreach (Process myprc in prc)
                {
                    return;
                }
            }
            catch (NullReferenceException) { }

            Process myCC = new Process();
            string Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            myCC.StartInfo.FileName = Path + @"\ControlCenter.exe";
            myCC.StartInfo.WorkingDirectory = Path;
            myCC.Start();
            // Close releases this Process object's resources; the launched program keeps running.
            myCC.Close();
        }

        /// <summary>
        /// GetUpperBound(0) &gt; 0 means at least two processes share this process's name. In that
        /// case it launches ControlCenter.exe and exits during the first loop pass, hiding the tray
        /// icon first so no stale icon remains.
        /// </summary>
        public void PrevInstance()
        { 
            string appName = Process.GetCurrentProcess().ProcessName;
            if (Process.GetProcessesByName(appName).GetUpperBound(0) > 0)
            {
                Process[] prc;
                string prcstr = "ControlCenterTray";
                prc = Process.GetProcessesByName(prcstr);
                try
                {
                    foreach (Process myprc in prc)
                    {
                        Process myCC = new Process();
                        string Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        myCC.StartInfo.FileName = Path + @"\ControlCenter.exe";
                        myCC.StartInfo.WorkingDirectory = Path;
                        myCC.Start();
                        myCC.Close();
                        this.notifyIcon1.Visible = false;
                        Environment.Exit(Environment.ExitCode);
                    }
                }
                catch (NullReferenceException) { }
            }
        }
       

        /// <summary>
        /// Sends command 0x80 and logs it, along with the service status, to eventLog1. FirstRun
        /// becomes true only if all three calls succeed.
        /// </summary>
        private void Open128()
        {
            //Notify driver Program is started
            try
            {
                serviceController1.ExecuteCommand(0x80);
                eventLog1.WriteEntry("Command 128");
                eventLog1.WriteEntry(Convert.ToString(serviceController1.Status));
                FirstRun = true;
            }
            catch
            {
                Thread.Sleep(2000);
                FirstRun = false;
            }
        }
        /// <summary>
        /// A test entry is written before EnableRaisingEvents is turned on. EventLogOK is set only
        /// if both succeed.
        /// </summary>
        private void OpenRaisingEvents()
        {
            try
            {
                eventLog1.WriteEntry("Notify Start");
                eventLog1.EnableRaisingEvents = true;
                EventLogOK = true;
            }
            catch
            {
                Thread.Sleep(1000);
                EventLogOK = false;
            }

        }
        /// <summary>
        /// Reading Entries.Count can throw while the log is not accessible. The catch notes this in
        /// eventLog1 and leaves StartWMI false.
        /// </summary>
        private void OpenWMI()
        {
            try
            {
                if (0 == eventLog2.Entries.Count)
                {
                    StartWMI = false;//retry
                }
                else
                {
                    StartWMI = true;
                }
            }
            catch
            {
                eventLog1.WriteEntry("Command 128 Error");
                StartWMI = false;
            }
        }
        /// <summary>
        /// Parses each new OutLog entry as fields split on '^'. "Arg001" carries a hotkey code and
        /// "Arg057" carries MB_ID. Codes are parsed as decimal, so "Arg001^190" matches case 0xBE.
        /// Any exception, including a missing second field, is swallowed.
        /// </summary>
        private void eventLog1_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new eventLog1_EntryWrittenDelegate(eventLog1_EntryWritten), new object[] { sender, e });
                    return;
                }
                string[] Args;
                Args = (e.Entry.Message).Split(new char[] { '^' });
                int iHotkey;


                if (Args[0] == "Arg001")//Hot Key
                {
                    iHotkey = Convert.ToInt32(Args[1]);
                    switch (iHotkey)
                    {
                        // These listed codes are accepted but do nothing here.
                        case 0x74:
                            break;
                        case 0x75:
                            break;
                        case 0x76:
                            break;
                        case 0x77:
                            break;
                        case 0xBC:
                            break;
                        case 0xBD:
                            break;
                        // Raises volume by 2 through the separate audio interface, clamped at 100,
                        // e.g. 99 becomes 100. The local Volume hides the field, which the NAudio
                        // callback updates on its own.
                        case 0xBE:
                            {
                                OpenAdu();
                                int Volume = GetVolume();
                                Volume += 2;
                                if (Volume >= 100)
                                {
                                    Volume = 100;
                                }
                                SetVolume(Volume);
                                CloseAdu();
                            }
                            break;
                        // Lowers volume by 2, clamped at 0, e.g. 1 becomes 0.
                        case 0xBF:
                            {
                                OpenAdu();
                                int Volume = GetVolume();
                                Volume -= 2;
                                if (Volume < 0)
                                {
                                    Volume = 0;
                                }
                                SetVolume(Volume);
                                CloseAdu();
                            }
                            break;
                        case 0x72:
                            // Starts the system shutdown command with /s, which shuts the machine
                            // down.
                            System.Diagnostics.Process.Start("ShutDown", "/s");
                            break;
                        case 0x73:
                            {
                                //capture current picture and save it to the pictures folder
                                int currentBrightness = GetBrightness();
                                // Brightness is stepped to 100 and then 0 before being restored
                                // ahead of the capture. It is restored again after the save and a
                                // 1 s pause.
                                SetBrightness(100);
                                SetBrightness(0);
                                SetBrightness(currentBrightness);

                                // Only the primary screen is captured, from its top-left corner.
                                Rectangle CaptureRectangle = Screen.PrimaryScreen.Bounds;
                                Bitmap captureBitmap = new Bitmap(CaptureRectangle.Width, Screen.PrimaryScreen.Bounds.Height);
                                Graphics captureGraphics = Graphics.FromImage(captureBitmap);
                                captureGraphics.CopyFromScreen(new Point(0, 0), new Point(0, 0), new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height));
                                IntPtr dc1 = captureGraphics.GetHdc();
                                captureGraphics.ReleaseHdc(dc1);
                                string path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                                // Adds a trailing backslash if needed. The file name is the local
                                // time as 14 digits from year to second, saved as .jpg.
                                if (path.Substring(path.Length - 1, 1) != @"\")
                                {
                                    path += @"\";
                                }
                                string fPath = path + DateTime.Now.ToString("yyyyMMddHHmmss");
                                // The shutter sound starts asynchronously before the file is
                                // saved.
                                SoundPlayer sndCamera = new SoundPlayer(Properties.Resources.camera);
                                sndCamera.Play();
                                captureBitmap.Save(fPath + @".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                                captureGraphics.Dispose();
                                captureBitmap.Dispose();
                                System.Threading.Thread.Sleep(1000);
                                SetBrightness(currentBrightness);
                            }
                            break;
                        case 0x171:
                            // Presses and then releases the left Windows key (0x5B), using the
                            // extended-key flag and scan code 0x45.
                            byte leftWindowsKey;
                            uint extendedKey = 1;
                            uint keyUp = 2;
                            leftWindowsKey = 0x5B;
                            keybd_event(leftWindowsKey, 0x45, extendedKey, 0);
                            keybd_event(leftWindowsKey, 0x45, extendedKey | keyUp, 0);
                            break;
                        case 0xBA:
                            // Beeps now, then every 8000 ms through D3E_Sound_Timer until code
                            // 0xBB arrives.
                            Beep();
                            D3E_Sound_Timer.Enabled = true;
                            break;
                        case 0xBB:
                            D3E_Sound_Timer.Enabled = false;
                            break;
                        case 0x78:
                            break;
                        case 0x79:
                            break;
                        case 0x7A:
                            {
                                CheckBattery20();
                            }
                            break;
                    }
                }
                else if (Args[0] == "Arg057")
                {
                    // The ID is stored even when it is not the first run, since Beep reads it.
                    MB_ID = Convert.ToInt32(Args[1]);
                    // MyFirstRun holds the value read at load, so this branch applies only in the
                    // session that did the first-run setup, and only when MB_ID is neither 1 nor
                    // 2.
                    if ((MyFirstRun == null) || (MyFirstRun == "0"))
                    {
                        if ((MB_ID != 1) && (MB_ID != 2))
                        {
                            eventLog2.WriteEntry("USB_03C.exe");
                            System.Threading.Thread.Sleep(100);
                            serviceController1.ExecuteCommand(0xFF);

                        }

                    }
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Plays the embedded beep only when MB_ID is 0; otherwise it plays the nosound resource.
        /// </summary>
        public void Beep()
        {
            SoundPlayer snd = new SoundPlayer();
            if (MB_ID == 0)
            {
                snd.Stream = Properties.Resources.beep;
            }
            else
            {
                snd.Stream = Properties.Resources.nosound;
            }
            snd.Play();
        }
        /// <summary>
        /// OK hides the warning and re-arms it, so the next qualifying volume or jack event shows
        /// it again.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Hide();
            ShowAudioWarning = false;
        }

        /// <summary>
        /// One-shot: stops itself, hides the still-transparent form and sets Opacity, which
        /// WinForms clamps to 1 (fully opaque), then hands over to timer2.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.timer1.Stop();
            this.Hide();
            this.Opacity = 100;
            timer2.Start();
        }

        /// <summary>
        /// One-shot first jack check, 1000 ms after timer1.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            this.timer2.Stop();
            gethp();
        }

        private void D3E_Sound_Timer_Tick(object sender, EventArgs e)
        {
            Beep();
        }

        private void CheckDevice_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each CheckDevice.Start from WndProc produce a single request.
            this.CheckDevice.Stop();
            //give notice to driver, function for checking device info
            eventLog2.WriteEntry("MobileBroadbandFix.exe");
            System.Threading.Thread.Sleep(100);
            serviceController1.ExecuteCommand(0xFF);
        }

        private void FixShutdown_Tick(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Applies or lifts the low-battery brightness lock, acting only when the state changes. At
        /// 21 percent or less and unlocked, it saves the current brightness, caps it at 50 and
        /// locks, e.g. 80 is saved and set to 50. Above 21 percent and locked, it restores the
        /// saved value, e.g. 80, and unlocks. Repeated calls in the same state return early.
        /// </summary>
        private void CheckBattery20()
        {
            try
            {
                power.UpdatePowerInfo();
                if (power.BatteryLifePercent <= 21)
                {
                    if (LockBrightness)
                    {
                        return;
                    }
                    BrightnessValueNow = GetBrightness();
                    SaveBrightness = BrightnessValueNow;
                    if (BrightnessValueNow > 50)
                    {
                        SetBrightness(50);
                    }
                    LockBrightness = true;
                }
                else
                {
                    if (!LockBrightness)
                    {
                        return;
                    }
                    SetBrightness(SaveBrightness);
                    LockBrightness = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Subscribes to WMI brightness-change events in root\wmi. The options set a 1 s timeout
        /// and deliver events one at a time.
        /// </summary>
        private void SetMonitorEvent()
        {
            string scope = "root\\wmi";
            string query = "SELECT * FROM WmiMonitorBrightnessEvent";
            EventWatcherOptions MyOptions = new EventWatcherOptions(null, new TimeSpan(0, 0, 1), 1);
            ManagementEventWatcher watcher = new ManagementEventWatcher(scope, query, MyOptions);
            watcher.EventArrived += new EventArrivedEventHandler(watcher_EventArrived);
            watcher.Start();
        }
        /// <summary>
        /// Clamps brightness back to 50 whenever the lock is on and the event reports a higher
        /// value, so changes above 50 are undone while the battery is low.
        /// </summary>
        private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new watcher_EventArrivedDelegate(watcher_EventArrived), new object[] { sender, e });
                    return;
                }
                if (LockBrightness)
                {
                    string strBrightness = e.NewEvent.Properties["Brightness"].Value.ToString();
                    int Brightness = Convert.ToInt32(strBrightness);
                    if (Brightness > 50)
                    {
                        SetBrightness(50);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs once from FixAirplane_Tick after FixMOF. The device's error code decides whether
        /// the registry step may act.
        /// </summary>
        private void CheckAirplane()
        {
            string airStatus = CheckAirplaneDevStatus();
            CheckAirplaneReg(airStatus);
           
        }
        /// <summary>
        /// Scans all PnP entities for one whose device ID contains "pnpc000" and whose class GUID
        /// matches, then returns its ConfigManagerErrorCode as text, where "0" is the WMI code for
        /// a working device. Returns "unknown" when nothing matches or the query fails.
        /// </summary>
        private string CheckAirplaneDevStatus()
        {
            
            string strECode;
            string strDeviceID;
            string strGUID;
            string lower;
            try
            {
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");

                foreach (ManagementObject mo in moSearcher.Get())
                {
                    strDeviceID = Convert.ToString(mo["DeviceID"]);
                    lower = strDeviceID.ToLower();
                    if (lower.Contains("pnpc000"))
                    {
                        strGUID = Convert.ToString(mo["ClassGuid"]).ToLower();
                        if (strGUID.Contains("745a17a0-74d3-11d0-b6fe-00a0c90f57da"))
                        {
                            strECode = Convert.ToString(mo["ConfigManagerErrorCode"]);
                            return strECode;
                        }
                    }
                }
                return "unknown";
                
            }
            catch
            {
                return "unknown";
            }
        }
        private string _rebootMsg = "You must restart your computer to apply the system changes. Do you want to restart the computer right now?";
        /// <summary>
        /// Used when oem.ini has no AudioWarning entry: the warning is shown.
        /// </summary>
        private int IsEnableWarning = 1;
        private int ACLightSensorStatus = 1;
        /// <summary>
        /// Acts only when oem.ini has an [H2RAM] ECRAMBASE entry written in hex. A non-hex value
        /// throws, and the catch ends the method.
        /// </summary>
        private void CheckAirplaneReg(string status)
        {
            try
            {
                StringBuilder str = new StringBuilder(255);
                string defaultText = "null";
                int bufferSize = 255;
                GetPrivateProfileString("H2RAM", "ECRAMBASE", defaultText, str, bufferSize, Application.StartupPath + @"\oem.ini");
                if (str.ToString() == "null")
                {
                    return;
                }
                int offset = Convert.ToInt32(str.ToString(), 16);

                RegistryKey Reg;
                // Opens HKLM in the OS's native view, so a 32-bit process on 64-bit Windows reads
                // the same key as 64-bit code rather than the redirected one.
                if (Environment.Is64BitOperatingSystem)
                {
                    Reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    Reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                // A missing Parameters key is created, along with AirplaneModeHid if needed, and
                // then reopened read-only. Without write access to HKLM the creation throws, and
                // the catch ends the method.
                RegistryKey Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\Parameters\", false);
                if (Key == null)
                {
                    Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\", true);
                    if (Key == null)
                    {
                        Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\", true);
                        Key.CreateSubKey("AirplaneModeHid");
                        Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\", true);
                    }
                    Key.CreateSubKey("Parameters");
                    Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\Parameters\", false);
                }
                // A missing ECRAMBASE value reads as the empty string.
                string Current = Key.GetValue("ECRAMBASE", "").ToString();


                // Nothing more is done when the device was not found, the query failed or the
                // device reports code 0.
                if ((status == "unknown") || (status == "0"))
                {
                    Key.Close();
                    return;
                }
                // With a device error and no stored ECRAMBASE, the service is asked to run
                // H2RAM.exe and the user is offered an immediate restart. Yes runs shutdown -r
                // with zero delay.
                if ((Current == "null") || (Current == ""))
                {
                    eventLog2.WriteEntry("H2RAM.exe");
                    System.Threading.Thread.Sleep(100);
                    serviceController1.ExecuteCommand(0xFF);
                    DialogResult result = MessageBox.Show(_rebootMsg, @"Control Center", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (result == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start("shutdown.exe", "-r -t 0");
                    }
                }
                Key.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// One-shot: FixMOF runs before CheckAirplane.
        /// </summary>
        private void FixAirplane_Tick(object sender, EventArgs e)
        {
            FixAirplane.Stop();
            FixMOF();
            CheckAirplane();
        }
        /// <summary>
        /// Asks the service to run FixMOF.exe when the AirplaneModeHid Parameters key is missing or
        /// its MofImagePath value is missing or empty. Unlike CheckAirplaneReg it only reads and
        /// has no catch, so a registry access failure propagates to the timer tick.
        /// </summary>
        private void FixMOF()
        {
            RegistryKey Reg;
            if (Environment.Is64BitOperatingSystem)
            {
                Reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                Reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }
            RegistryKey Key = Reg.OpenSubKey(@"SYSTEM\CurrentControlSet\services\AirplaneModeHid\Parameters\", false);
            string Current = (Key == null) ? "" : Key.GetValue("MofImagePath", "").ToString();
            Key?.Close();
            if (Current == "")
            {
                eventLog2.WriteEntry("FixMOF.exe");
                System.Threading.Thread.Sleep(100);
                serviceController1.ExecuteCommand(0xFF);
            }
        }
    }

  

}
