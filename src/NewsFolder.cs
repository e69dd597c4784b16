/*
 * Wraps one keyword and the observable list of its articles, so a tree can show the keyword as a
 * folder name and the articles as its children. Changing strKeywordInclude announces both
 * strKeywordInclude and strFolderName, because the folder name is read from the keyword on every
 * get.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace IxvoRo
{
    /// <summary>
    /// One keyword's articles inside a group. The tree shows it under strFolderName.
    /// </summary>
    public class NewsFolder : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // The folder name is the keyword, so it is announced when the keyword changes.
            if (propertyName == "strKeywordInclude")
            {
                OnPropertyChanged("strFolderName");
            }
        }
        string _strKeywordInclude = "";
        ObservableCollection<NewsArticle> _colNewsArticle;
        private NewsGroup group;
        private KeywordSetWindow keyWindow;
        private MainWindow window;
        /// <summary>
        /// A null article list gives the folder a new empty one.
        /// </summary>
        public NewsFolder(NewsGroup _group, KeywordSetWindow _keyWindow, string _strKeywordInclude, ObservableCollection<NewsArticle> _colNewsArticle, MainWindow _window)
        {
            group = _group;
            keyWindow = _keyWindow;
            window = _window;
            strKeywordInclude = _strKeywordInclude;
            // The given list is kept by reference, not copied, so articles added through the
            // caller's reference also appear in the folder.
            colNewsArticle = _colNewsArticle ?? new ObservableCollection<NewsArticle>();
        }

        public void Dispose()
        {
            // Clears the list in place, so any other holder of a list passed to the constructor
            // sees it emptied too; the folder itself stays usable.
            colNewsArticle.Clear();
        }
        public string strKeywordInclude
        {
            get { return _strKeywordInclude; }
            set
            {
                _strKeywordInclude = value;
                OnPropertyChanged("strKeywordInclude");
            }
        }
        public string strFolderName
        {
            get { return strKeywordInclude; }
        }
        public ObservableCollection<NewsArticle> colNewsArticle
        {
            get
            {
                return _colNewsArticle;
            }
            set
            {
                _colNewsArticle = value;
                // Replacing the whole list raises colNewsArticle so bound views switch to the new
                // collection; changes inside a list are reported by the collection itself.
                OnPropertyChanged("colNewsArticle");
            }
        }
        bool _Expanded = false;
        public bool Expanded
        {
            get
            {
                return _Expanded;
            }
            set
            {
                _Expanded = value;
                OnPropertyChanged("Expanded");
            }
        }
    }
}
