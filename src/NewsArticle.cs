/*
 * Holds the text fields of one article and tells bound views when any of them changes. Each setter
 * stores its value and calls OnPropertyChanged with the property's own name, even when the value
 * is unchanged. strTime and isSokbo have no fields; they are worked out again from strNewsTime and
 * strTitle on every read.
 */
using System;
using System.ComponentModel;

namespace IxvoRo
{
    /// <summary>
    /// One news article of a folder. Every text is "" until it is set.
    /// </summary>
    public class NewsArticle : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setting strNewsTime raises two events in order: first strNewsTime, then strTime from the
        /// nested call. The nested call passes "strTime", so the check fails there and the
        /// recursion stops after one level.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            // With no handlers attached, the null-conditional call does nothing, so setters can
            // run before any view binds.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // strTime is read from strNewsTime, so it is announced as well.
            if (propertyName == "strNewsTime")
            {
                OnPropertyChanged("strTime");
            }
        }
        private MainWindow window;
        public NewsArticle(MainWindow _window)
        {
            window = _window;
        }
        string _strSerial = "";
        public string strSerial
        {
            get { return _strSerial; }
            set
            {
                _strSerial = value;
                // Each setter passes the exact property name, and bindings refresh only when the
                // name matches; a misspelt string would raise a notice that no binding listens
                // for.
                OnPropertyChanged("strSerial");
            }
        }
        string _strTitle = "";
        public string strTitle
        {
            get { return _strTitle; }
            set
            {
                _strTitle = value;
                OnPropertyChanged("strTitle");
            }
        }
        string _strMediaData = "";
        public string strMediaData
        {
            get { return _strMediaData; }
            set
            {
                _strMediaData = value;
                OnPropertyChanged("strMediaData");
            }
        }
        string _strNewsDate = "";
        public string strNewsDate
        {
            get { return _strNewsDate; }
            set
            {
                _strNewsDate = value;
                OnPropertyChanged("strNewsDate");
            }
        }
        string _strNewsTime = "";
        public string strNewsTime
        {
            get { return _strNewsTime; }
            set
            {
                _strNewsTime = value;
                OnPropertyChanged("strNewsTime");
            }
        }
        string _strOnlineArticleURL = "";
        public string strOnlineArticleURL
        {
            get { return _strOnlineArticleURL; }
            set
            {
                _strOnlineArticleURL = value;
                OnPropertyChanged("strOnlineArticleURL");
            }
        }
        string _strOnlineArticleDateTime = "";
        public string strOnlineArticleDateTime
        {
            get { return _strOnlineArticleDateTime; }
            set
            {
                _strOnlineArticleDateTime = value;
                OnPropertyChanged("strOnlineArticleDateTime");
            }
        }
        string _strOnlineArticleCollectedDateTime = "";
        public string strOnlineArticleCollectedDateTime
        {
            get { return _strOnlineArticleCollectedDateTime; }
            set
            {
                _strOnlineArticleCollectedDateTime = value;
                OnPropertyChanged("strOnlineArticleCollectedDateTime");
            }
        }
        /// <summary>
        /// The time shown beside the title.
        /// </summary>
        public string strTime
        {
            // strTime only forwards strNewsTime, so it has no field or setter; its change notice
            // comes from OnPropertyChanged when strNewsTime is set.
            get { return strNewsTime; }
        }
        /// <summary>
        /// Breaking news: the title holds "[속보]".
        /// </summary>
        public bool isSokbo
        {
            // Contains here compares ordinally and is case-sensitive, so the marker must appear
            // exactly. A title set to null makes this getter throw.
            get { return strTitle.Contains("[속보]"); }
        }
        bool _IsWebOpened = false;
        public bool IsWebOpened
        {
            get
            {
                return _IsWebOpened;
            }
            set
            {
                _IsWebOpened = value;
                // Notifying IsWebOpened lets a bound view update the article as soon as the flag
                // is set.
                OnPropertyChanged("IsWebOpened");
            }
        }
    }
}
