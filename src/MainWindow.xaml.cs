using System;
using System.IO;
using System.Windows;

namespace IxvoRo
{
    /// <summary>
    /// The main window: opens the settings dialog and the past-alerts window.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The user whose ID names the settings file and the past-alert files.
        /// </summary>
        public UserInfo ui = new UserInfo();
        /// <summary>
        /// &lt;app data folder&gt;\PastData, where the past-alert files are kept.
        /// </summary>
        public string strPastDataPath = "";
        /// <summary>
        /// True when an article opens on double click, false when it opens on single click.
        /// </summary>
        public bool DoubleClickUrlLink = false;

        public MainWindow()
        {
            InitializeComponent();

            ui.strID = Environment.UserName;
            strPastDataPath = Path.Combine(new Util().GetAppDataPath(), "PastData");
            Directory.CreateDirectory(strPastDataPath);

            LoadSetting();
        }

        /// <summary>
        /// NewsLinkMode is written by ConfigWindow; any value other than 0 means double click.
        /// </summary>
        private void LoadSetting()
        {
            INI ini = new INI("Setting", ui.strID);
            DoubleClickUrlLink = ini.GetInteger("SETTING", "NewsLinkMode", 0) != 0;
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog, since the dialog's Close button sets DialogResult.
            ConfigWindow configWindow = new ConfigWindow(ui.strID);
            configWindow.Owner = this;
            configWindow.ShowDialog();
            if (configWindow.isChanged)
            {
                LoadSetting();
            }
        }

        private void btnPastNoti_Click(object sender, RoutedEventArgs e)
        {
            PastNotiWindow pastNotiWindow = new PastNotiWindow(this);
            pastNotiWindow.Show();
        }
    }
}
