namespace ControlCenterTray.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ControlCenterTray.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap Sound
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Sound"); }
        }

        internal static global::System.IO.UnmanagedMemoryStream Ding
        {
            get { return ResourceManager.GetStream("Ding"); }
        }

        internal static global::System.IO.UnmanagedMemoryStream beep
        {
            get { return ResourceManager.GetStream("beep"); }
        }

        internal static global::System.IO.UnmanagedMemoryStream nosound
        {
            get { return ResourceManager.GetStream("nosound"); }
        }

        internal static global::System.IO.UnmanagedMemoryStream camera
        {
            get { return ResourceManager.GetStream("camera"); }
        }
    }
}
