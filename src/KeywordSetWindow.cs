using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace IxvoRo
{
    /// <summary>
    /// Holds the keyword groups; a group's nGroupID is its index in colNewsGroup.
    /// </summary>
    public class KeywordSetWindow : Window
    {
        public ObservableCollection<NewsGroup> colNewsGroup = new ObservableCollection<NewsGroup>();
    }
}
