using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using DalreTia.VM;
using System.Windows.Media;

namespace DalreTia
{
    [ComVisible(true)]
    public partial class SfmExplorer : UserControl
    {
        /// <summary>
        /// Raised with a single path from the tree or list double-click, or with a '|'-joined list
        /// from SendSelectedToHost. The plug-in manager subscribes to it by this exact name through
        /// reflection, so renaming it silently cuts the link to the host.
        /// </summary>
        public event FileSelectedHandler FileSelectedEventSource;

        /// <summary>
        /// Does nothing when no handler is attached, so the control also works when created outside
        /// the plug-in manager.
        /// </summary>
        private void RaiseFileSelectedSource(string path)
        {
            if (null != FileSelectedEventSource)
            {
                FileSelectedEventSource(path);
            }
        }

        /// <summary>
        /// Only the two AdornerClient values map to an element. Any other value leaves element null
        /// before GetAdornerLayer is called.
        /// </summary>
        public void OnAdornerRequired(AdornerClient client)
        {
            UIElement element = null;
            switch(client)
            {
                case AdornerClient.eFileExplorer:
                    element = ExplorerView;
                    break;
                case AdornerClient.eSearchResults:
                    element = lvDbView;
                    break;
            }

            // Returns null until the element sits under an AdornerDecorator, such as before it is
            // loaded into a window.
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(element);

            if (null == myLayer)
            {
                // Take no action.
                return;
            }

            // Create an adorner for the UserControl.
            myLayer.Add(new SfmAdorner(element));
        }

        public string Culture
        {
            get
            {
                return _culture;
            }

            set
            {
                // Setting the same culture again is ignored, so the resource dictionaries are not
                // reordered needlessly.
                if(_culture == value)
                {
                    return;
                }   
                _culture = value;
                
                // event registration for culture is unecessary.
                // the control's constructor already did that for us
                // the xaml already references the static resource
                // safe to execute on any thread while the
                // startup of the application is still going
                Execute.OnUIThread(() =>
                {
                    // Reads the field inside the lambda, so if two sets are queued before the
                    // dispatcher runs, both apply the latest value.
                    this.SelectCulture(_culture);
                });
            }
        }

        private SfmVM _vm;
        private string _culture;

        // the control is created on the UI thread that is running
        // the main window of the application.
        // all XAML defined events can be attached here except 
        // those that belong only to child usercontrols
        public SfmExplorer(string hosttype = "")
        {
            InitializeComponent();

            // to be used by calls that come in on a non-UI thread, the view model's start-up
            // thread among them.
            Execute.InitializeWithDispatcher();

            // The view model gets this control as its feedback target, so the events below can
            // only be hooked after it exists.
            _vm = new SfmVM(hosttype, this);
            MainGrid.DataContext = _vm;

            // The date pickers are limited to the range the view model reports, so the user cannot
            // pick outside StartDate..EndDate.
            DpEndDate.SelectedDate = _vm.EndDate;
            DpStartDate.SelectedDate = _vm.StartDate;
            DpEndDate.DisplayDateStart = _vm.StartDate;
            DpEndDate.DisplayDateEnd = _vm.EndDate;
            DpStartDate.DisplayDateStart = _vm.StartDate;
            DpStartDate.DisplayDateEnd = _vm.EndDate;

            // events from vm
            _vm.AdornerRequiredEvent += OnAdornerRequired;
            // Each window of background work paints the progress bar red and indeterminate, then
            // green when it ends.
            _vm.BackgroundWorkEvent += OnBgWork;

            // Transient startup.
            // workerThread fills the tvRoots
            // this visual is adorned with yellow until that thread is finished.
            if (_vm.TvRoots.Count <= 0)
            {
                // Yellow marks the startup state before any work report arrives. Only an empty
                // root list triggers it.
                statusProgress.Foreground = Brushes.Yellow;
            }
        }

        public void OnBgWork(bool working)
        {
            // cannot tell if this callback comes always from the UI thread?
            Execute.OnUIThread(() =>
            {
                // Commands whose CanExecute depends on the busy state are re-evaluated right away
                // instead of waiting for the next input.
                CommandManager.InvalidateRequerySuggested();

                if (working)
                {
                    statusProgress.Foreground = Brushes.Red;
                    statusProgress.IsIndeterminate = true;
                    // Filling the bar to Maximum keeps it fully coloured when indeterminate mode
                    // is switched off again.
                    statusProgress.Value = statusProgress.Maximum;
                }
                else
                {
                    statusProgress.IsIndeterminate = false;
                    statusProgress.Foreground = Brushes.Green;
                }
            });
        }

        // handle single click in the tvitem
        // just eat it. no need to reach out to the list view too.
        private void TvItem_Click(object sender, RoutedEventArgs e)
        {
            // keep the list view from recording a selection
            e.Handled = true;
        }

        /// <summary>
        /// Tree items nest, so the double-click bubbles through each ancestor item. The IsSelected
        /// and HasItems checks make only the selected leaf report its path.
        /// </summary>
        private void TvItem_DblClick(object sender, RoutedEventArgs e)
        {
            // leaf node selections only.
            if (! ((TreeViewItem)sender).IsSelected)
                return;
            if (((TreeViewItem)sender).HasItems)
                return;
            // The header is expected to be a TvItem. Any other header type throws here.
            string path = ((TvItem)((TreeViewItem)sender).Header).FullPath;
            if (null == path || String.Empty == path)
                return;
            RaiseFileSelectedSource(path);

            // Only set after a report, so non-leaf clicks keep bubbling to parent items.
            e.Handled = true;
        }

        // handle click in the lvItem
        private void LvItem_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // The item content must be an SfmData row, or the cast throws.
            string path = ((SfmData)((ContentControl)sender).Content).FileName;
            if (null == path || String.Empty == path)
                return;
            RaiseFileSelectedSource(path);
        }

        private void lvDbView_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return is consumed. Every other key is passed on so list navigation still
            // works.
            e.Handled = true;

            if (Key.Return != e.Key)
            {
                e.Handled = false;
                return;
            }

            // simulates EXE.OnFileSelected event
            SendSelectedToHost(false);
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            _vm.Search(QueryTB.Text);
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            _vm.AddFolder();
        }

        private void NukeDB_Click(object sender, RoutedEventArgs e)
        {
            _vm.NukeDB();
        }

        private void QueryTB_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                e.Handled = true;
                // PreviewKeyUp runs before MainGrid's handler, so Return in the query box starts a
                // search and is not seen as a grid shortcut.
                _vm.Search(QueryTB.Text);
            }
        }

        private void MainGrid_KeyUp(object sender, KeyEventArgs e)
        {
            bool control = (ModifierKeys.Control & Keyboard.Modifiers) != 0;

            if(e.Key == Key.Left || e.Key == Key.Right)
            {
                // Left and Right are swallowed at grid level, which stops the tree from expanding
                // or collapsing with the arrow keys.
                e.Handled = true;
                return;
            }

            // Shortcuts are skipped while a text box has focus, so Insert and Delete still edit
            // the query text.
            if(! (Keyboard.FocusedElement is TextBox))
            {
                // && binds tighter than ||, so Insert alone, or Ctrl+A, adds a folder.
                if(Key.A == e.Key && false != control || Key.Insert == e.Key)
                {
                    e.Handled = true;
                    _vm.AddFolder();
                }
                    
                // Delete or Ctrl+R removes the selected tree folder. With Shift held it clears the
                // whole database instead.
                if(Key.R == e.Key && false != control || Key.Delete == e.Key)
                {
                    e.Handled = true;
                    if((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                    {
                        _vm.RmFolder((TvItem)ExplorerView.SelectedItem);
                    }
                    else
                    {
                        _vm.NukeDB();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one string: an optional "[zip]" prefix, then each non-empty file name followed by
        /// '|'. For example, two rows give "a.x|b.x|".
        /// </summary>
        private void SendSelectedToHost(bool zip)
        {
            // simulates EXE.OnFileSelected event
            var sb = new StringBuilder();

            if (zip)
            {
                sb.Append("[zip]");
            }

            bool bSelected = false;
            foreach (SfmData row in lvDbView.SelectedItems)
            {
                if (null != row.FileName && String.Empty != row.FileName)
                {
                    sb.Append(row.FileName + '|');
                    bSelected = true;
                }
            }
            // Nothing is raised when no selected row had a file name.
            if(bSelected)
            {
                // simulation complete, send it over.
                RaiseFileSelectedSource(sb.ToString());
            }
        }

        // xaml defined cultures
        public void SelectCulture(string culture)
        {
            // Find Current Culture among resources Dictionaries
            var dictionaryList = new List<ResourceDictionary>();
            // Copied into a list so the merged collection can be changed below without disturbing
            // this enumeration.
            foreach (ResourceDictionary dictionary in this.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            var cultureXaml = culture + ".xaml";
            // The match is a case-insensitive substring on the source path. An empty culture
            // string matches any dictionary whose path contains ".xaml".
            var requestedCulture = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.ToLower().Contains(cultureXaml.ToLower()));
            if (null == requestedCulture)
            {
                // Falls back to en-us when the requested culture has no dictionary.
                cultureXaml = "en-us.xaml";
                requestedCulture = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.ToLower().Contains(cultureXaml.ToLower()));
            }
            // if we have the requested resource then remove it, place it in the 
            // right position and Select Current Culture
            if (null != requestedCulture)
            {
                // Moving the dictionary to the end of the list lets its keys override earlier
                // dictionaries in resource lookup.
                this.Resources.MergedDictionaries.Remove(requestedCulture);
                this.Resources.MergedDictionaries.Add(requestedCulture);
            }

            // Throws for a culture name .NET does not recognise, even after the en-us resource
            // fallback.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);

            // datetime cultures
            // do not allow the datetime format resource to show as a setting
            // do not use the datetime format setting.
            // there is no need for an independent datetime setting.
            // a combined culture/datetime format contains/is the same thing
            // since a ui culture is not neccessarily the datetime sort format 

            var ci = new System.Globalization.CultureInfo(culture);
            // Unlike the thread culture above, the UI culture gets a fixed year/month/day short
            // date with '/' separators.
            ci.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
            ci.DateTimeFormat.DateSeparator = "/";
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }

    } // end class
} // end namespace
