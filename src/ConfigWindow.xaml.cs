/*
 * Settings dialog that loads its options from the "SETTING" section of an INI store into its
 * controls and writes an option back as soon as the user changes it. Each write sets the public
 * isChanged flag, so the caller can see after closing that something was saved. The run-at-startup
 * option is kept elsewhere, as a value under the current user's Windows Run registry key, whose
 * handle is released in OnClosed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;

namespace IxvoRo {
    public partial class ConfigWindow : Window {
        private INI ini;
        private bool isInit = false;
        public bool isChanged = false;

        public ConfigWindow(string _strID) {
            InitializeComponent();

            strID = _strID;
            ini = new INI("Setting", strID);

            // runRegKey is already open here because field initializers run before the constructor
            // body.
            object obj = runRegKey.GetValue("스크랩마스터 뉴스 알리미");
            if (obj == null) {
                cbEnableRunAtWindowStart.IsChecked = false;
            } else if (obj is string) {
                string str = obj as string;
                // The box counts as checked only when the stored command exactly matches the one
                // this dialog writes: working directory, executable name and the -AutoStart
                // argument. A value written from another directory shows as unchecked.
                string tmpPath = Environment.CurrentDirectory + @"\" + AppDomain.CurrentDomain.FriendlyName + " -AutoStart";
                if (str == tmpPath) {
                    cbEnableRunAtWindowStart.IsChecked = true;
                } else {
                    cbEnableRunAtWindowStart.IsChecked = false;
                }
            }

            // Combo boxes store the selected index itself, so the default of 2 selects the third
            // entry.
            int tmpInt = ini.GetInteger("SETTING", "NoticeTerm", 2);
            comboNotiTerm.SelectedIndex = tmpInt;

            bool tmpBool = ini.GetBoolean("SETTING", "DisableShowNotiArticleZero", false);
            cbDisableShowNotiArticleZero.IsChecked = tmpBool;

            tmpInt = ini.GetInteger("SETTING", "NoticeShowMode", 0);
            // Show mode 0 is the only mode that uses a display time, so the time combo is enabled
            // only for it; any other stored number selects the second radio.
            if (tmpInt == 0) {
                radioShowMode0.IsChecked = true;
                comboNotiShowTime.IsEnabled = true;
            } else {
                radioShowMode1.IsChecked = true;
                comboNotiShowTime.IsEnabled = false;
            }

            tmpInt = ini.GetInteger("SETTING", "NoticeShowTime", 1);
            comboNotiShowTime.SelectedIndex = tmpInt;

            tmpInt = ini.GetInteger("SETTING", "NewsLinkMode", 0);
            if (tmpInt == 0) {
                radioNewsLinkMode0.IsChecked = true;
            } else {
                radioNewsLinkMode1.IsChecked = true;
            }

            tmpBool = ini.GetBoolean("SETTING", "EnablePopUpAnimation", true);
            cbEnablePopUpAnimation.IsChecked = tmpBool;

            tmpBool = ini.GetBoolean("SETTING", "EnableSokboNoti", false);
            cbEnableSokboNoti.IsChecked = tmpBool;

            // From here on the SelectionChanged and Checked/Unchecked handlers act. Click handlers
            // need no guard because WPF raises Click only on user input, not when IsChecked is set
            // in code.
            isInit = true;
        }
        
        #region Setting

        string strID = "";
        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
            this.Close();
        }


        /// <summary>
        /// Opened with write access so the checkbox handler can add or delete the startup value.
        /// </summary>
        RegistryKey runRegKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
        private void cbEnableRunAtWindowStart_Click(object sender, RoutedEventArgs e) {
            if (cbEnableRunAtWindowStart.IsChecked.Value == true) {
                runRegKey.SetValue("스크랩마스터 뉴스 알리미", Environment.CurrentDirectory + @"\" + AppDomain.CurrentDomain.FriendlyName + " -AutoStart");
            } else {
                runRegKey.DeleteValue("스크랩마스터 뉴스 알리미", false);
            }
        }

        protected override void OnClosed(EventArgs e) {
            // Each dialog opens its own Run key handle, so it is released when the dialog closes.
            runRegKey.Close();
            base.OnClosed(e);
        }

        private void comboNotiTerm_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Setting SelectedIndex in the constructor raises this event; without the guard the
            // loaded value would be written straight back and isChanged set.
            if (isInit == false) { return; }

            ini.SetInteger("SETTING", "NoticeTerm", comboNotiTerm.SelectedIndex);
            isChanged = true;
        }

        
        private void radioShowMode0_Checked(object sender, RoutedEventArgs e) {
            if (isInit == false) { return; }

            comboNotiShowTime.IsEnabled = true;
        }

        private void radioShowMode0_Unchecked(object sender, RoutedEventArgs e) {
            if (isInit == false) { return; }

            comboNotiShowTime.IsEnabled = false;
        }

        /// <summary>
        /// The mode is saved on Click. Enabling the time combo is left to radioShowMode0's
        /// Checked/Unchecked handlers, which also fire when radioShowMode1 is chosen.
        /// </summary>
        private void radioShowMode0_Click(object sender, RoutedEventArgs e) {
            ini.SetInteger("SETTING", "NoticeShowMode", 0);
            isChanged = true;
        }

        private void radioShowMode1_Click(object sender, RoutedEventArgs e) {
            ini.SetInteger("SETTING", "NoticeShowMode", 1);
            isChanged = true;
        }

        private void comboNotiShowTime_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (isInit == false) { return; }

            ini.SetInteger("SETTING", "NoticeShowTime", comboNotiShowTime.SelectedIndex);
            isChanged = true;
        }

        private void radioNewsLinkMode0_Click(object sender, RoutedEventArgs e) {
            ini.SetInteger("SETTING", "NewsLinkMode", 0);
            isChanged = true;
        }

        private void radioNewsLinkMode1_Click(object sender, RoutedEventArgs e) {
            ini.SetInteger("SETTING", "NewsLinkMode", 1);
            isChanged = true;
        }

        private void btnOpenAppdataFolder_Click(object sender, RoutedEventArgs e) {
            ProcessStartInfo processStartInfo = new ProcessStartInfo(new Util().GetAppDataPath());
            processStartInfo.RedirectStandardError = false;
            processStartInfo.RedirectStandardOutput = false;
            // With shell execution the folder path is handed to the Windows shell, which opens it
            // in the default file browser instead of trying to run it.
            processStartInfo.UseShellExecute = true;
            Process explorerProcess = new Process();
            explorerProcess.StartInfo = processStartInfo;
            explorerProcess.Start();
        }

        private void cbDisableShowNotiArticleZero_Click(object sender, RoutedEventArgs e) {
            ini.SetBoolean("SETTING", "DisableShowNotiArticleZero", cbDisableShowNotiArticleZero.IsChecked.Value);
            isChanged = true;
        }

        private void cbEnablePopUpAnimation_Click(object sender, RoutedEventArgs e) {
            ini.SetBoolean("SETTING", "EnablePopUpAnimation", cbEnablePopUpAnimation.IsChecked.Value);
            isChanged = true;
        }

        private void cbEnableSokboNoti_Click(object sender, RoutedEventArgs e) {
            ini.SetBoolean("SETTING", "EnableSokboNoti", cbEnableSokboNoti.IsChecked.Value);
            isChanged = true;
        }
        #endregion
    }
}
