/*
 * Loads a saved notification file into a tree of NewsGroup, NewsFolder and NewsArticle objects for
 * display, along with the start and end times the file covers. The object is built from a file
 * path and the main window, and nothing is read until LoadPastNotiFile is called; Loaded then
 * records whether that load succeeded. Groups are added to colNewsGroup in document order. Dispose
 * disposes each group, and each group in turn disposes its folders, before the collection is
 * dropped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IxvoRo
{
    public class PastNotiData : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == "colNewsFolder")
            {
                OnPropertyChanged("ArticleCount");
            }
        }
        ObservableCollection<NewsGroup> _colNewsGroup = new ObservableCollection<NewsGroup>();
        private bool disposed = false;
        /// <summary>
        /// Set only by LoadPastNotiFile, to the same value it returns.
        /// </summary>
        public bool Loaded = false;
        /// <summary>
        /// These stay at DateTime.MinValue until a load parses the file, so the time views read
        /// "00:00" before that.
        /// </summary>
        public DateTime StartDateTime = DateTime.MinValue;
        public DateTime EndDateTime = DateTime.MinValue;
        private MainWindow window;
        private string NotiFilePath = "";
        public PastNotiData(string _FilePath, MainWindow _window)
        {
            NotiFilePath = _FilePath;
            window = _window;
        }

        ~PastNotiData()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uses the same pattern as NewsGroup: a copy of the groups is disposed one by one and
        /// failures are only traced, so one bad group does not stop the rest.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                NewsGroup[] tempArray = new NewsGroup[colNewsGroup.Count];
                colNewsGroup.CopyTo(tempArray, 0);
                foreach (NewsGroup colitem in tempArray)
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
                colNewsGroup.Clear();
                colNewsGroup = null;
            }
            disposed = true;
        }
        public ObservableCollection<NewsGroup> colNewsGroup
        {
            get
            {
                return _colNewsGroup;
            }
            set
            {
                _colNewsGroup = value;
                OnPropertyChanged("colNewsGroup");
            }
        }
        public string StartTimeView
        {
            get
            {
                // Shows only hour and minute on a 24-hour clock. A parsed stamp whose last six
                // digits are 093000 shows as "09:30".
                return StartDateTime.ToString("HH:mm");
            }
        }
        public string EndTimeView
        {
            get
            {
                return EndDateTime.ToString("HH:mm");
            }
        }
        /// <summary>
        /// Returns false without touching any state when the file does not exist. Any exception
        /// while reading or parsing is traced and also yields false, but groups added before the
        /// failure remain in colNewsGroup. Each call appends to colNewsGroup without clearing it
        /// first, so loading twice duplicates the groups.
        /// </summary>
        public bool LoadPastNotiFile()
        {
            bool bRet = false;
            if (!File.Exists(NotiFilePath))
            {
                return bRet;
            }
            try
            {
                string fileContents = File.ReadAllText(NotiFilePath);
                XmlDocument document = new XmlDocument();
                document.LoadXml(fileContents);
                // Both time nodes are required. If either is missing, reading its InnerText
                // throws, the load fails and no groups are read.
                XmlNode sdatetimeNode = document.SelectSingleNode("/Fennevel/PastNotiData/startDateTime");
                XmlNode edatetimeNode = document.SelectSingleNode("/Fennevel/PastNotiData/endDateTime");
                // The text must be exactly fourteen digits in year, month, day, hour, minute,
                // second order. The null provider makes ParseExact use the current culture.
                StartDateTime = DateTime.ParseExact(sdatetimeNode.InnerText, "yyyyMMddHHmmss", null);
                EndDateTime = DateTime.ParseExact(edatetimeNode.InnerText, "yyyyMMddHHmmss", null);

                XmlNodeList nodes = document.SelectNodes("/Fennevel/PastNotiData/NewsGroupList/NewsGroup");
                foreach (XmlNode node in nodes)
                {
                    XmlNode groupNode = node.SelectSingleNode("strGroupName");
                    XmlNodeList folders = node.SelectNodes("NewsFolderList/NewsFolder");
                    // A NewsGroup element without strGroupName is skipped together with all of its
                    // folders.
                    if (groupNode != null)
                    {
                        // Groups built here get no keyword window, so their nGroupID is -1.
                        NewsGroup group = new NewsGroup(groupNode.InnerText, null);
                        foreach (XmlNode folderNode in folders)
                        {
                            XmlNode keywordNode = folderNode.SelectSingleNode("strKeywordInclude");
                            // Folders without strKeywordInclude are skipped along with their
                            // articles.
                            if (keywordNode != null)
                            {
                                NewsFolder folder = new NewsFolder(group, null, "", null, window);
                                folder.strKeywordInclude = keywordNode.InnerText;

                                XmlNodeList articles = folderNode.SelectNodes("NewsArticleList/NewsArticle");
                                foreach (XmlNode articleNode in articles)
                                {
                                    NewsArticle article = new NewsArticle(window);
                                    // Each article field is optional. A missing element leaves
                                    // that property at whatever the NewsArticle constructor set.
                                    XmlNode temnode = articleNode.SelectSingleNode("strSerial");
                                    if (temnode != null)
                                    {
                                        article.strSerial = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strTitle");
                                    if (temnode != null)
                                    {
                                        article.strTitle = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strMediaData");
                                    if (temnode != null)
                                    {
                                        article.strMediaData = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strNewsDate");
                                    if (temnode != null)
                                    {
                                        article.strNewsDate = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strNewsTime");
                                    if (temnode != null)
                                    {
                                        article.strNewsTime = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strOnlineArticleURL");
                                    if (temnode != null)
                                    {
                                        article.strOnlineArticleURL = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strOnlineArticleDateTime");
                                    if (temnode != null)
                                    {
                                        article.strOnlineArticleDateTime = temnode.InnerText;
                                    }
                                    temnode = articleNode.SelectSingleNode("strOnlineArticleCollectedDateTime");
                                    if (temnode != null)
                                    {
                                        article.strOnlineArticleCollectedDateTime = temnode.InnerText;
                                    }
                                    // Articles are added before the folder joins the group, so the
                                    // group's total already includes them when Expanded is decided
                                    // below.
                                    folder.colNewsArticle.Add(article);
                                }
                                group.colNewsFolder.Add(folder);
                            }
                        }
                        // ArticleCount is a string, so the check compares text. A group with no
                        // articles in any folder starts collapsed; any other group starts
                        // expanded.
                        if(group.ArticleCount == "0")
                        {
                            group.Expanded = false;
                        }
                        else
                        {
                            group.Expanded = true;
                        }
                        colNewsGroup.Add(group);
                    }
                }
                // Reached only when every node was read without an exception, including a document
                // that has no NewsGroup elements at all.
                bRet = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            Loaded = bRet;
            return bRet;
        }
    }
}
