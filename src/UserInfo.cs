using System;

namespace IxvoRo
{
    /// <summary>
    /// The signed-in user. strID names the user's settings file and past-alert files.
    /// </summary>
    public class UserInfo
    {
        public string strID = "";
    }
}
