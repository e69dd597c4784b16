using System;
using System.IO;

namespace IxvoRo
{
    /// <summary>
    /// Paths shared by the windows and the settings store.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// The app data folder, &lt;user's roaming application data folder&gt;\IxvoRo. It is created
        /// when missing.
        /// </summary>
        public string GetAppDataPath()
        {
            string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IxvoRo");
            Directory.CreateDirectory(strPath);
            return strPath;
        }
    }
}
