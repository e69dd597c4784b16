/*
 * Checks that INI writes settings to a file per ID, reads them back, and falls back to defaults
 * for missing or unparsable values. xUnit makes a new class instance for each test, so each test
 * works in its own fresh temporary folder.
 */
using System;
using System.IO;
using Xunit;

namespace IxvoRo.Tests
{
    /// <summary>
    /// The settings store that ConfigWindow writes and MainWindow and PastNotiWindow read. The
    /// application data folder is pointed at a temporary folder, removed after each test.
    /// </summary>
    public class INITests : IDisposable
    {
        private string strTempPath = Path.Combine(Path.GetTempPath(), "IxvoRoTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous value is kept so Dispose can restore it; a null here sets the variable back
        /// to unset.
        /// </summary>
        private string strOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public INITests()
        {
            // An application data folder that doesn't exist reads as "", so it is made first.
            Directory.CreateDirectory(strTempPath);
            // On Unix, ApplicationData is taken from XDG_CONFIG_HOME, so Util.GetAppDataPath and
            // every INI file land under the temporary folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strTempPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strOldConfigHome);
            if (Directory.Exists(strTempPath))
                Directory.Delete(strTempPath, true);
        }

        [Fact]
        public void ValuesSetForOneIDAreReadBackByANewINIWithThatID()
        {
            INI ini = new INI("Setting", "user1");
            ini.SetInteger("SETTING", "NewsLinkMode", 1);
            ini.SetBoolean("SETTING", "EnableSokboNoti", true);

            INI iniAgain = new INI("Setting", "user1");
            Assert.Equal(1, iniAgain.GetInteger("SETTING", "NewsLinkMode", 0));
            Assert.True(iniAgain.GetBoolean("SETTING", "EnableSokboNoti", false));

            INI iniOther = new INI("Setting", "user2");
            Assert.Equal(0, iniOther.GetInteger("SETTING", "NewsLinkMode", 0));
            Assert.False(iniOther.GetBoolean("SETTING", "EnableSokboNoti", false));
            // Confirms that the redirection took effect, so the files checked above were written
            // under the temporary folder.
            Assert.StartsWith(strTempPath, new Util().GetAppDataPath());
        }

        [Fact]
        public void MissingKeyOrSectionAndUnparsableValueGiveTheDefault()
        {
            INI ini = new INI("Setting", "user1");
            ini.SetInteger("SETTING", "NoticeTerm", 4);

            Assert.Equal(2, ini.GetInteger("SETTING", "NoticeShowTime", 2));
            Assert.Equal(2, ini.GetInteger("OTHER", "NoticeTerm", 2));
            // NoticeTerm holds "4", which bool.TryParse rejects, so the default true comes back.
            Assert.True(ini.GetBoolean("SETTING", "NoticeTerm", true));
        }

        [Fact]
        public void SettingAKeyAgainReplacesItsValueAndKeepsTheRest()
        {
            INI ini = new INI("Setting", "user1");
            ini.SetInteger("SETTING", "NoticeTerm", 1);
            ini.SetBoolean("SETTING", "EnablePopUpAnimation", false);
            ini.SetInteger("OTHER", "NoticeTerm", 7);
            ini.SetInteger("SETTING", "NoticeTerm", 3);
            // Before this call the file reads [SETTING], NoticeTerm=3, EnablePopUpAnimation=False,
            // [OTHER], NoticeTerm=7. FindKey's insert index ends at 3, so NoticeShowMode goes in
            // before [OTHER].
            ini.SetInteger("SETTING", "NoticeShowMode", 1);

            INI iniAgain = new INI("Setting", "user1");
            Assert.Equal(3, iniAgain.GetInteger("SETTING", "NoticeTerm", 0));
            Assert.False(iniAgain.GetBoolean("SETTING", "EnablePopUpAnimation", true));
            Assert.Equal(7, iniAgain.GetInteger("OTHER", "NoticeTerm", 0));
            Assert.Equal(1, iniAgain.GetInteger("SETTING", "NoticeShowMode", 0));
            string[] arrLine = File.ReadAllLines(Path.Combine(new Util().GetAppDataPath(), "user1_Setting.ini"));
            // Exactly one such line shows that the key was replaced in place rather than appended,
            // and that OTHER's NoticeTerm=7 line was left alone.
            Assert.Single(arrLine, strLine => strLine.StartsWith("NoticeTerm=3"));
        }
    }
}
