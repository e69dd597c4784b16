/*
 * Holds one named group of news folders for data binding: it raises property-change notifications,
 * reports its position in the owning keyword window's group list, totals the articles across its
 * folders and disposes those folders. ResetFolder and Dispose both dispose every folder. Only
 * Dispose then drops the collection, after which ArticleCount returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IxvoRo
{
    public class NewsGroup : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Replacing colNewsFolder also announces ArticleCount, because that total has no setter of
        /// its own. Adding folders to the existing collection does not pass through here.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == "colNewsFolder")
            {
                OnPropertyChanged("ArticleCount");
            }
        }
        string _strGroupName = "";
        ObservableCollection<NewsFolder> _colNewsFolder = new ObservableCollection<NewsFolder>();
        /// <summary>
        /// May be null, as for groups read back from a saved notification file; nGroupID then
        /// reports -1.
        /// </summary>
        private KeywordSetWindow keyWindow;
        private bool disposed = false;
        public NewsGroup(string _name, KeywordSetWindow _keyWindow)
        {
            strGroupName = _name;
            keyWindow = _keyWindow;
        }

        ~NewsGroup()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path touches colNewsFolder, since the finalizer path must not reach
        /// other managed objects. The disposed flag turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                // Folders are disposed from a copied array, not the live collection. Each failure
                // is only traced, so the remaining folders are still disposed.
                NewsFolder[] tempArray = new NewsFolder[colNewsFolder.Count];
                colNewsFolder.CopyTo(tempArray, 0);
                foreach (NewsFolder colitem in tempArray)
                {
                    try
                    {
                        colitem.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
                colNewsFolder.Clear();
                // Assigning through the setter raises colNewsFolder and then ArticleCount, which
                // now yields an empty string.
                colNewsFolder = null;
            }
            disposed = true;
        }
        /// <summary>
        /// Unlike Dispose, this keeps the same collection instance, so bindings stay attached and
        /// the group can be refilled.
        /// </summary>
        public void ResetFolder()
        {
            NewsFolder[] tempArray = new NewsFolder[colNewsFolder.Count];
            colNewsFolder.CopyTo(tempArray, 0);
            foreach (NewsFolder colitem in tempArray)
            {
                try
                {
                    colitem.Dispose();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
            colNewsFolder.Clear();
        }
        public int nGroupID
        {
            get
            {
                if(keyWindow != null)
                {
                    // IndexOf gives -1 when the group is not in the window's list. The ID is a
                    // position, so it shifts when earlier groups are removed.
                    return keyWindow.colNewsGroup.IndexOf(this);
                }
                return -1;
            }
        }
        public string strGroupName
        {
            get { return _strGroupName; }
            set
            {
                _strGroupName = value;
                OnPropertyChanged("strGroupName");
            }
        }
        public ObservableCollection<NewsFolder> colNewsFolder
        {
            get
            {
                return _colNewsFolder;
            }
            set
            {
                _colNewsFolder = value;
                OnPropertyChanged("colNewsFolder");
            }
        }
        bool _Expanded = false;
        public bool Expanded
        {
            get
            {
                return _Expanded ;
            }
            set
            {
                _Expanded = value;
                OnPropertyChanged("Expanded");
            }
        }
        /// <summary>
        /// Returned as text, so an empty string can stand for no collection. For example, folders
        /// holding 3 and 4 articles give "7".
        /// </summary>
        public string ArticleCount
        {
            get 
            {
                if(colNewsFolder == null)
                {
                    return "";
                }
                int nArticleCount = 0;
                foreach(NewsFolder folder in colNewsFolder)
                {
                    nArticleCount += folder.colNewsArticle.Count;
                }
                return nArticleCount.ToString();
            }
        }
    }
}
