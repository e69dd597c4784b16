/*
 * Shows today's saved notification snapshots for the current user ID (window.ui.strID) one at a
 * time, with Prev/Next stepping through them in file-name order. LoadFileList builds the snapshot
 * list once in the constructor. Assigning CurPastNotiData loads a snapshot on first use and hands
 * its groups to the tree through colNewsGroup. OnPropertyChanged raises PropertyChanged for
 * bindings and also, for colNewsGroup and listSokboArticle, resizes the lower grid row holding the
 * isSokbo article list; that row also follows the EnableSokboNoti setting and the expand/fold
 * button. Article text blocks open the article URL on a single or double click, as MainWindow's
 * DoubleClickUrlLink decides.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;


namespace IxvoRo
{
    /// <summary>
    /// PastNotiWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PastNotiWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning main window; supplies the data folder, the user ID used for file names and
        /// settings, and the DoubleClickUrlLink mode.
        /// </summary>
        MainWindow window;


        /////////////////////////////
        #region PROPERTY

        private ObservableCollection<NewsGroup> _colNewsGroup = new ObservableCollection<NewsGroup>();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Besides raising PropertyChanged, this does layout work by name. A new colNewsGroup is
        /// pushed to the tree by hand, since its ItemsSource is not bound, and cascades into
        /// listSokboArticle and SokboArticleCount. listSokboArticle then sets the lower row:
        /// setting off gives height 0, on with no articles gives a folded 42-unit row, and on with
        /// articles gives an expanded 2* row.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            if (propertyName == "colNewsGroup")
            {
                tvNewsList.ItemsSource = colNewsGroup;
                OnPropertyChanged("listSokboArticle");
                OnPropertyChanged("SokboArticleCount");
            }

            if (propertyName == "listSokboArticle")
            {
                if (EnableSokboNoti)
                {
                    if (listSokboArticle != null)
                    {
                        rowdef2Main.Height = new System.Windows.GridLength(0);
                    }

                    // While EnableSokboNoti is true the getter returns a list rather than null, so
                    // Count can be read here.
                    if (listSokboArticle.Count == 0)
                    {
                        SokboExpanded = false;
                        btnExpandFold.Content = "펼치기";
                        rowdef2Main.Height = new System.Windows.GridLength(42);
                    }
                    else
                    {
                        SokboExpanded = true;
                        btnExpandFold.Content = "접기";
                        rowdef2Main.Height = new System.Windows.GridLength(2, GridUnitType.Star);
                    }
                }
                else
                {
                    rowdef2Main.Height = new System.Windows.GridLength(0);
                }
            }
        }

        /// <summary>
        /// Replacing the collection runs the tree and isSokbo refresh in OnPropertyChanged;
        /// changing items inside the current collection does not re-run the isSokbo list or the row
        /// height logic.
        /// </summary>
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


        /// <summary>
        /// Rebuilt on every read by walking groups, folders and articles, and null when the setting
        /// is off. Articles are matched by strSerial, so an article with serial 100 filed under two
        /// folders appears once, as the first one met.
        /// </summary>
        public List<NewsArticle> listSokboArticle
        {
            get
            {
                if (EnableSokboNoti == false)
                    return null;

                List<NewsArticle> list = new List<NewsArticle>();

                foreach (NewsGroup ng in colNewsGroup)
                {
                    foreach (NewsFolder nf in ng.colNewsFolder)
                    {
                        foreach (NewsArticle na in nf.colNewsArticle)
                        {
                            if (na.isSokbo)
                            {
                                //같은기사가 여러분있을수 있기때문에 체크
                                if (list.Exists(a => a.strSerial == na.strSerial) == false)
                                {
                                    list.Add(na);
                                }
                            }
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Gives empty text rather than 0 when the setting is off, because the list getter then
        /// returns null.
        /// </summary>
        public string SokboArticleCount
        {
            get
            {
                if (listSokboArticle == null)
                    return "";
                else
                    return listSokboArticle.Count.ToString();
            }
        }

        /// <summary>
        /// Today's snapshots in ascending file-name order, filled once by LoadFileList; the last
        /// entry is the latest.
        /// </summary>
        private List<PastNotiData> listPastNotiData = new List<PastNotiData>();
        private PastNotiData _CurPastNotiData;
        public PastNotiData CurPastNotiData
        {
            get
            {
                return _CurPastNotiData;
            }
            set
            {
                // Assigning the instance already shown is ignored, so reselecting neither reloads
                // nor re-raises.
                if (_CurPastNotiData != value)
                {
                    _CurPastNotiData = value;

                    // Snapshot files are read lazily, on first selection; if loading still leaves
                    // Loaded false, an empty collection is shown.
                    if (_CurPastNotiData.Loaded == false)
                    {
                        _CurPastNotiData.LoadPastNotiFile();
                    }
                    if (_CurPastNotiData.Loaded)
                    {
                        colNewsGroup = _CurPastNotiData.colNewsGroup;
                    }
                    else
                    {
                        // A new empty collection goes through the setter, which refreshes the tree
                        // and the breaking-news list and leaves the groups of the snapshot shown
                        // before as they are.
                        colNewsGroup = new ObservableCollection<NewsGroup>();
                    }

                    // Flags follow the position: in a list of 3, index 0 gives IsNotFirst false
                    // and IsNotLast true, and index 2 gives true and false.
                    if (listPastNotiData.IndexOf(_CurPastNotiData) == 0)
                        IsNotFirst = false;
                    else
                        IsNotFirst = true;

                    if (listPastNotiData.IndexOf(_CurPastNotiData) == listPastNotiData.Count - 1)
                        IsNotLast = false;
                    else
                        IsNotLast = true;

                    // With an empty list, IndexOf gives -1, which left IsNotFirst true above; this
                    // block forces both flags false.
                    if (listPastNotiData.Count == 0)
                    {
                        IsNotFirst = false;
                        IsNotLast = false;
                    }

                    // CurStartTime and CurEndTime are computed from the current snapshot, so their
                    // change must be raised here for anything bound to them.
                    OnPropertyChanged("CurPastNotiData");
                    OnPropertyChanged("CurStartTime");
                    OnPropertyChanged("CurEndTime");
                }
            }
        }

        /// <summary>
        /// These start values hold only until a snapshot is selected; the CurPastNotiData setter
        /// reassigns both.
        /// </summary>
        private bool _IsNotFirst = true;
        public bool IsNotFirst
        {
            get
            {
                return _IsNotFirst;
            }
            set
            {
                _IsNotFirst = value;
                OnPropertyChanged("IsNotFirst");
            }
        }

        private bool _IsNotLast;
        public bool IsNotLast
        {
            get
            {
                return _IsNotLast;
            }
            set
            {
                _IsNotLast = value;
                OnPropertyChanged("IsNotLast");
            }
        }

        /// <summary>
        /// Shows --:-- when no snapshot is selected, as when no files for today were found.
        /// </summary>
        public string CurStartTime
        {
            get
            {
                if (_CurPastNotiData == null)
                    return "--:--";
                return _CurPastNotiData.StartTimeView;
            }
        }
        public string CurEndTime
        {
            get
            {
                if (_CurPastNotiData == null)
                    return "--:--";
                return _CurPastNotiData.EndTimeView;
            }
        }

        /// <summary>
        /// Read once from the per-user INI in the constructor; until then it is false, so anything
        /// raised earlier treats the isSokbo list as off.
        /// </summary>
        bool EnableSokboNoti = false;

        #endregion
        /////////////////////////////

        private List<string> DataFileList = new List<string>();
        /// <summary>
        /// Order matters. LoadFileList needs window, and the latest snapshot is selected before
        /// EnableSokboNoti is read. That selection's notifications therefore see the setting off
        /// and set the row to 0, so the block after the INI read and the two closing notifications
        /// redo the row height and the list with the real setting.
        /// </summary>
        public PastNotiWindow(MainWindow _window)
        {
            InitializeComponent();

            window = _window;

            LoadFileList();

            if (listPastNotiData.Count > 0)
                CurPastNotiData = listPastNotiData[listPastNotiData.Count - 1];

            btnPrevNoti.DataContext = this;
            lbStartTime.DataContext = this;
            lbEndTime.DataContext = this;
            btnNextNoti.DataContext = this;

            lvSokboNoti.DataContext = this;
            labelSokboCount.DataContext = this;
            btnPrevNoti.SetImageFromResource(0, 0, 60, 24, new Uri("pack://application:,,,/Skin/btn_PrevNoti.png"), 4);
            btnNextNoti.SetImageFromResource(0, 0, 60, 24, new Uri("pack://application:,,,/Skin/btn_NextNoti.png"), 4);
            tvNewsList.ItemsSource = colNewsGroup;

            // The isSokbo list view binds to this window directly; each PropertyChanged for
            // listSokboArticle makes the binding re-read the getter and so rebuild the list.
            Binding bind = new Binding("listSokboArticle");
            bind.Source = this;
            lvSokboNoti.SetBinding(ListView.ItemsSourceProperty, bind);

            // Settings are kept per user ID; a missing key reads as false.
            INI ini = new INI("Setting", window.ui.strID);
            EnableSokboNoti = ini.GetBoolean("SETTING", "EnableSokboNoti", false);
            if (EnableSokboNoti == false)
            {
                rowdef2Main.Height = new System.Windows.GridLength(0);
            }
            else
            {
                if (listSokboArticle != null)
                {
                    rowdef2Main.Height = new System.Windows.GridLength(0);
                }

                if (listSokboArticle.Count == 0)
                {
                    SokboExpanded = false;
                    btnExpandFold.Content = "펼치기";
                    rowdef2Main.Height = new System.Windows.GridLength(42);
                }
                else
                {
                    SokboExpanded = true;
                    btnExpandFold.Content = "접기";
                    rowdef2Main.Height = new System.Windows.GridLength(2, GridUnitType.Star);
                }
            }

            OnPropertyChanged("listSokboArticle");
            OnPropertyChanged("SokboArticleCount");
        }

        /// <summary>
        /// Lets the custom title bar drag the window; marking the event handled keeps the press
        /// from reaching elements beneath.
        /// </summary>
        private void TitleBarGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
            e.Handled = true;

            return;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Context-menu items carry the article as their DataContext; any other sender is ignored.
        /// </summary>
        private void menuCopyURL_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).DataContext is NewsArticle)
            {
                NewsArticle theNa = (sender as MenuItem).DataContext as NewsArticle;
                if (theNa != null)
                    Clipboard.SetText(theNa.strOnlineArticleURL);
            }
        }

        /// <summary>
        /// Double-click state: the timer limits the pair of clicks to 300 ms from the first press,
        /// click_count records a completed first click, and CurArticle holds the article under the
        /// latest press.
        /// </summary>
        DispatcherTimer DClickTimer;
        NewsArticle CurArticle = null;
        int click_count = 0;
        /// <summary>
        /// Ends the double-click window; a release that comes after this matches neither branch in
        /// the mouse-up handler and does nothing.
        /// </summary>
        private void DClickTimer_Tick(object sender, EventArgs e)
        {
            DClickTimer.Stop();
            click_count = 0;
            CurArticle = null;
        }

        /// <summary>
        /// Only acts in double-click mode. A press starts the 300 ms timer when it is idle.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (window.DoubleClickUrlLink == true)
            {
                if (sender is TextBlock)
                {
                    var theTB = (sender as TextBlock);

                    if (theTB.DataContext is NewsArticle)
                    {
                        var theNa = (theTB.DataContext as NewsArticle);
                        CurArticle = theNa;

                        if (DClickTimer == null)
                        {
                            DClickTimer = new DispatcherTimer();
                            DClickTimer.Interval = TimeSpan.FromMilliseconds(300);
                            DClickTimer.Tick += DClickTimer_Tick;
                        }

                        // The timer is running but no release was counted, meaning a press came
                        // without a release in between; the state is cleared and the timer
                        // restarts below, so this press counts as a new first click.
                        if (DClickTimer.IsEnabled && click_count == 0)
                        {
                            DClickTimer.Stop();
                            click_count = 0;
                            CurArticle = null;
                        }

                        if (DClickTimer.IsEnabled == false)
                        {
                            DClickTimer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In single-click mode the URL opens on release. In double-click mode, press 1 starts the
        /// timer, release 1 sets click_count to 1, and press 2 updates CurArticle. Release 2 within
        /// 300 ms then opens the URL only if it lands on that same article.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (window.DoubleClickUrlLink == false)
            {
                if (sender is TextBlock)
                {
                    var theTB = (sender as TextBlock);

                    if (theTB.DataContext is NewsArticle)
                    {
                        var theNa = (theTB.DataContext as NewsArticle);

                        // Articles with an empty URL are skipped, both here and in the
                        // double-click path.
                        if (theNa.strOnlineArticleURL != "")
                        {
                            System.Diagnostics.Process.Start(theNa.strOnlineArticleURL);
                            theNa.IsWebOpened = true;
                        }
                    }
                }
            }
            else
            {
                // 검사하지 전에 이전 클릭의 여부를 검사해서   
                // 더블클릭의 성립여부를 미리 확인한다. 
                if (DClickTimer != null && DClickTimer.IsEnabled && click_count == 0)
                {
                    click_count = 1;
                    return;
                }

                // 더블클릭이 성립됨. 
                if (DClickTimer != null && DClickTimer.IsEnabled && click_count == 1)
                {
                    click_count = 0;
                    if (sender is TextBlock)
                    {
                        var theTB = (sender as TextBlock);

                        if (theTB.DataContext is NewsArticle)
                        {
                            var theNa = (theTB.DataContext as NewsArticle);

                            if (theNa == CurArticle)
                            {
                                if (theNa.strOnlineArticleURL != "")
                                {
                                    System.Diagnostics.Process.Start(theNa.strOnlineArticleURL);
                                    theNa.IsWebOpened = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Load Files

        /// <summary>
        /// Keeps only .dat files whose name starts with the current ID plus "_" and contains "_"
        /// plus today's yyyyMMdd, as in user1_yyyyMMddHHmm.dat. Sorting by name then orders them by
        /// the HHmm part, oldest first.
        /// </summary>
        private void LoadFileList()
        {
            DataFileList.Clear();
            string strDataPath = window.strPastDataPath;

            //디렉토리 내의 모든 파일들
            string[] files = System.IO.Directory.GetFiles(strDataPath + System.IO.Path.DirectorySeparatorChar, "*.dat");
            string curID = window.ui.strID;
            foreach (string file in files)
            {
                string fname = System.IO.Path.GetFileName(file);

                //File Name Rule : id_yyyyMMddHHmm.dat
                if (fname.IndexOf(curID + "_") == 0)
                {
                    if (fname.IndexOf("_" + DateTime.Today.ToString("yyyyMMdd")) != -1) //Today Data Only
                        DataFileList.Add(file);
                }
            }

            DataFileList.Sort(new Comparison<string>(
                delegate(string x, string y)
                {
                    string xf = System.IO.Path.GetFileName(x);
                    string yf = System.IO.Path.GetFileName(y);
                    return xf.CompareTo(yf);
                }
                )
            );

            listPastNotiData.Clear();
            foreach (string file in DataFileList)
            {
                // Each file is handled on its own, so a file whose PastNotiData construction
                // throws is traced and skipped while the rest still load.
                try
                {
                    // The file can disappear between the directory listing and this check.
                    if (false == System.IO.File.Exists(file))
                        continue;
                    PastNotiData theData = new PastNotiData(file, window);
                    listPastNotiData.Add(theData);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        #endregion

        /// <summary>
        /// With no current snapshot and a non-empty list, the button jumps to the latest snapshot
        /// instead of stepping back; at the first entry it does nothing.
        /// </summary>
        private void btnPrevNoti_Click(object sender, RoutedEventArgs e)
        {
            // An empty list means nothing was ever selected, so CurPastNotiData is already null
            // and the setter's equality check turns this assignment into a no-op.
            if (listPastNotiData.Count == 0)
            {
                CurPastNotiData = null;
                return;
            }

            if (CurPastNotiData == null && listPastNotiData.Count > 0)
            {
                CurPastNotiData = listPastNotiData[listPastNotiData.Count - 1];
                return;
            }

            if (listPastNotiData.IndexOf(CurPastNotiData) == 0)
                return;

            int index = listPastNotiData.IndexOf(CurPastNotiData) - 1;
            CurPastNotiData = listPastNotiData[index];
        }

        /// <summary>
        /// Mirrors Prev: it steps forward and stops at the last entry.
        /// </summary>
        private void btnNextNoti_Click(object sender, RoutedEventArgs e)
        {
            if (listPastNotiData.Count == 0)
            {
                CurPastNotiData = null;
                return;
            }

            if (CurPastNotiData == null && listPastNotiData.Count > 0)
            {
                CurPastNotiData = listPastNotiData[listPastNotiData.Count - 1];
                return;
            }

            if (listPastNotiData.IndexOf(CurPastNotiData) == listPastNotiData.Count - 1)
                return;

            int index = listPastNotiData.IndexOf(CurPastNotiData) + 1;
            CurPastNotiData = listPastNotiData[index];
        }

        /// <summary>
        /// Odd or fractional widths shift the top menu bar one unit right: a width of 401 gives 401
        /// % 2 = 1 and a left margin of 1, while 400 gives 0 and no shift.
        /// </summary>
        private void gridNotiMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (gridNotiMain.ActualWidth % 2 == 0)
                panelTopMenuBar.Margin = new Thickness(0, 4, 0, 0);
            else
                panelTopMenuBar.Margin = new Thickness(1, 4, 0, 0);
        }

        /// <summary>
        /// Fold state of the isSokbo row; OnPropertyChanged and the constructor also set it,
        /// folding when the list is empty and expanding when it has articles.
        /// </summary>
        private bool SokboExpanded = true;
        /// <summary>
        /// Toggles between a fixed 42-unit folded row and a 2* proportional expanded row, updating
        /// the button text to match.
        /// </summary>
        private void btnExpandFold_Click(object sender, RoutedEventArgs e)
        {
            if (SokboExpanded)
            {
                SokboExpanded = false;
                btnExpandFold.Content = "펼치기";
                rowdef2Main.Height = new System.Windows.GridLength(42);
                return;
            }

            SokboExpanded = true;
            btnExpandFold.Content = "접기";
            rowdef2Main.Height = new System.Windows.GridLength(2, GridUnitType.Star);
        }

        /// <summary>
        /// Selecting a group or folder expands it; selecting an article changes nothing.
        /// </summary>
        private void tvNewsList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(e.NewValue is NewsFolder)
            {
                (e.NewValue as NewsFolder).Expanded = true;
            }
            else if(e.NewValue is NewsGroup)
            {
                (e.NewValue as NewsGroup).Expanded = true;
            }
        }

        /// <summary>
        /// Marking the request handled stops the tree from scrolling an item into view when it is
        /// selected or focused.
        /// </summary>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            //Http://stackoverflow.com/questions/2092483/wpf-treeview-selecteditem-blue-background-when-out-of-focus
            e.Handled = true;
        }
    }
}
