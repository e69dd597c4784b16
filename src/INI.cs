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
            List<string> listLine = ReadLines();
            int nInsertIndex;
            int nIndex = FindKey(listLine, _strSection, _strKey, out nInsertIndex);
            if (nIndex == -1)
                return null;
            return listLine[nIndex].Substring(listLine[nIndex].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's line in place, or adds it after the last line of its section, or adds
        /// the section at the end of the file. All other lines stay as they were.
        /// </summary>
        private void SetValue(string _strSection, string _strKey, string _strValue)
        {
            List<string> listLine = ReadLines();
            int nInsertIndex;
            int nIndex = FindKey(listLine, _strSection, _strKey, out nInsertIndex);
            if (nIndex != -1)
            {
                listLine[nIndex] = _strKey + "=" + _strValue;
            }
            else
            {
                if (nInsertIndex == -1)
                {
                    listLine.Add("[" + _strSection + "]");
                    nInsertIndex = listLine.Count;
                }
                listLine.Insert(nInsertIndex, _strKey + "=" + _strValue);
            }
            File.WriteAllLines(strFilePath, listLine);
        }

        private List<string> ReadLines()
        {
            List<string> listLine = new List<string>();
            if (File.Exists(strFilePath))
                listLine.AddRange(File.ReadAllLines(strFilePath));
            return listLine;
        }

        /// <summary>
        /// Returns the index of the key's line in the section, or -1. nInsertIndex is the index just
        /// after the section's last line, or -1 when the section is missing.
        /// </summary>
        private int FindKey(List<string> listLine, string _strSection, string _strKey, out int nInsertIndex)
        {
            string strSection = null;
            nInsertIndex = -1;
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
                    return i;
                if (str != "")
                    nInsertIndex = i + 1;
            }
            return -1;
        }
    }
}
