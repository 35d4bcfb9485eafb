using System;
using System.Windows.Forms;

namespace ControlCenterTray
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form1 form = new Form1();
            form.PrevInstance();
            Application.Run(form);
        }
    }
}
