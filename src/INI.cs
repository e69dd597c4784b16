using System;
using System.IO;
using System.Collections.Generic;

namespace IxvoRo
{
    /// <summary>
    /// Settings kept per user in the file &lt;app data folder&gt;\&lt;id&gt;_&lt;name&gt;.ini, as plain
    /// "[SECTION]" and "Key=Value" lines. Every Set writes the file at once.
    /// </summary>
    public class INI
    {
        private string strFilePath = "";
        public INI(string _strName, string _strID)
        {
            strFilePath = Path.Combine(new Util().GetAppDataPath(), _strID + "_" + _strName + ".ini");
        }

        /// <summary>
        /// A missing file, section or key, or a value that is not a number, gives the default.
        /// </summary>
        public int GetInteger(string _strSection, string _strKey, int _nDefault)
        {
            int nRet;
            if (int.TryParse(GetValue(_strSection, _strKey), out nRet))
                return nRet;
            return _nDefault;
        }

        public bool GetBoolean(string _strSection, string _strKey, bool _bDefault)
        {
            bool bRet;
            if (bool.TryParse(GetValue(_strSection, _strKey), out bRet))
                return bRet;
            return _bDefault;
        }

        public void SetInteger(string _strSection, string _strKey, int _nValue)
        {
            SetValue(_strSection, _strKey, _nValue.ToString());
        }

        public void SetBoolean(string _strSection, string _strKey, bool _bValue)
        {
            SetValue(_strSection, _strKey, _bValue.ToString());
        }

        /// <summary>
        /// Returns null when the file, the section or the key is missing.
        /// </summary>
        private string GetValue(string _strSection, string _strKey)
        {
            if (File.Exists(strFilePath) == false)
                return null;

            string strSection = null;
            foreach (string strLine in File.ReadAllLines(strFilePath))
            {
                string str = strLine.Trim();
                if (str.StartsWith("[") && str.EndsWith("]"))
                {
                    strSection = str.Substring(1, str.Length - 2);
                    continue;
                }
                int nIndex = str.IndexOf('=');
                if (strSection == _strSection && nIndex > 0 && str.Substring(0, nIndex).Trim() == _strKey)
                    return str.Substring(nIndex + 1).Trim();
            }
            return null;
        }

        /// <summary>
        /// Replaces the key's line in place, or adds it after the last line of its section, or adds
        /// the section at the end of the file. All other lines stay as they were.
        /// </summary>
        private void SetValue(string _strSection, string _strKey, string _strValue)
        {
            List<string> listLine = new List<string>();
            if (File.Exists(strFilePath))
                listLine.AddRange(File.ReadAllLines(strFilePath));

            string strSection = null;
            int nInsertIndex = -1;
            for (int i = 0; i < listLine.Count; i++)
            {
                string str = listLine[i].Trim();
                if (str.StartsWith("[") && str.EndsWith("]"))
                {
                    strSection = str.Substring(1, str.Length - 2);
                    if (strSection == _strSection)
                        nInsertIndex = i + 1;
                    continue;
                }
                if (strSection != _strSection)
                    continue;

                int nIndex = str.IndexOf('=');
                if (nIndex > 0 && str.Substring(0, nIndex).Trim() == _strKey)
                {
                    listLine[i] = _strKey + "=" + _strValue;
                    File.WriteAllLines(strFilePath, listLine);
                    return;
                }
                if (str != "")
                    nInsertIndex = i + 1;
            }

            if (nInsertIndex == -1)
            {
                listLine.Add("[" + _strSection + "]");
                nInsertIndex = listLine.Count;
            }
            listLine.Insert(nInsertIndex, _strKey + "=" + _strValue);
            File.WriteAllLines(strFilePath, listLine);
        }
    }
}
