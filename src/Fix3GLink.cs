using System;
using System.Management;

namespace ControlCenterTray
{
    public class Fix3GLink
    {
        /// <summary>
        /// 1 when a Plug and Play device whose DeviceID holds VID_vid&amp;PID_pid is present, else 0.
        /// A failing query counts as not present.
        /// </summary>
        public int Is3gIdExist(string vid, string pid)
        {
            string id = ("VID_" + vid + "&PID_" + pid).ToLower();
            try
            {
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
                foreach (ManagementObject mo in moSearcher.Get())
                {
                    if (Convert.ToString(mo["DeviceID"]).ToLower().Contains(id))
                    {
                        return 1;
                    }
                }
            }
            catch
            {
            }
            return 0;
        }
    }
}
