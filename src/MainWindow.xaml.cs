/*
 * Hosts an e-mail reader plugin that is loaded through MEF. The constructor first looks for a
 * plugin folder in a development build layout three levels above the base directory, then for a
 * Plugins folder under it; if neither exists, the menu handler asks the user for a folder.
 * LoadReader composes only when a directory catalog offers exactly one export for the reader
 * contract, then shows the reader in its content host and disables the load menu item. The other
 * handlers open an .eml file in the loaded reader, answer folder selection requests from
 * components with a folder dialog, and start links through Process.Start.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Navigation;
using CryptoGateway.FileSystem.VShell;
using CryptoGateway.FileSystem.VShell.Interfaces;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace Demo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Member Variables

        /// <summary>
        /// ComposeParts in LoadReader fills this through the Import attribute, so it stays null
        /// until a plugin has been composed; OnLoadReader and OnOpenMimeFile both test for that.
        /// </summary>
        [Import(typeof(IEMailReader))]
        private IEMailReader reader
        {
            get;
            set;
        }

        #endregion Member Variables

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();

            // register the transition component request to select a folder
            this.AddHandler(ComponentEvents.TransCompSelectFolderEvent, new TransCompSelectFolderEventHandler(OnTransCompSelectFolder));

            // if available use the plugin directory of the debug folder of the reader
            // project
            string pluginDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"..\..\..\MimeViewerLib\bin\Debug\");
            // The first folder that exists is used and the constructor returns; if neither exists,
            // no reader is loaded here.
            if(System.IO.Directory.Exists(pluginDir))
            {
                LoadReader(pluginDir);
                return;
            }

            // if available use the relative plugin directory
            pluginDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"Plugins\");
            if (System.IO.Directory.Exists(pluginDir))
            {
                LoadReader(pluginDir);
                return;
            }
        }

        #endregion Constructors

        #region Event Handling

        private void OnLoadReader(object sender, RoutedEventArgs e)
        {
            // Once a reader has been composed, the dialog is skipped, so only the first composed
            // reader is kept.
            if (reader != null)
                return;

            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Select MIME Reader's path";
            dlg.SelectedPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // Cancel leaves everything as it was; any other dialog result loads from the selected
            // path.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            LoadReader(dlg.SelectedPath);
        }

        private void LoadReader(string pluginDir)
        {
            DirectoryCatalog dirCatalog = new DirectoryCatalog(pluginDir);

            var cname = AttributedModelServices.GetContractName(typeof(IEMailReader));
            // The definition matches any export whose contract name equals the reader's contract
            // name, and it only serves to count the catalog's exports before anything is composed.
            var importDef = new ImportDefinition(e => e.ContractName == cname,
                                                 cname,
                                                 ImportCardinality.ExactlyOne,
                                                 true,
                                                 true);

            // check whether a reader is available and whether it is exactly one
            var exports = dirCatalog.GetExports(importDef).ToList();
            // Composition runs only for exactly one match; with two or more matches, neither
            // branch applies and the method returns without a message.
            if (exports.Count == 1)
            {
                // init the reader
                var container = new CompositionContainer(dirCatalog);
                // ComposeParts sets the reader property through its Import attribute; the
                // container is not stored in a field.
                container.ComposeParts(this);

                // show the reader
                creader.Content = reader;
                creader.Visibility = System.Windows.Visibility.Visible;
                // The callback can only be assigned after composition, because reader is null
                // before it.
                reader.QueryThread = new QueryMessageThreadHanlder(OnQueryThread);

                // disable the load reader command
                mnLoadReader.IsEnabled = false;
                return;
            }

            // inform the user if no reader is found
            if (exports.Count == 0)
            {
                // With no plugin found, the reader host is hidden before the user is told.
                creader.Visibility = System.Windows.Visibility.Collapsed;
                System.Windows.MessageBox.Show("Failed to find any plugin!");
                return;
            }
        }

        private void OnOpenMimeFile(object sender, RoutedEventArgs e)
        {
            if (reader == null)
            {
                System.Windows.MessageBox.Show("The reader has not been loaded.");
                return;
            }

            // Prefers a SampleMessages folder four levels above the base directory and falls back
            // to one under it, which is used as it stands.
            string mailPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"..\..\..\..\SampleMessages\");
            if (!Directory.Exists(mailPath))
            {
                mailPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"SampleMessages\");
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open an electronic mail file";
            dlg.Filter = "Emails (*.eml)|*.eml";
            dlg.Multiselect = false;
            dlg.InitialDirectory = mailPath;

            // let the user select the message file
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The selected file reaches the reader as an absolute file Uri; the info panel is
                // made visible here and never hidden again.
                reader.SourceUri = new Uri(dlg.FileName);

                // show the info panel once a message has been opened
                if (this.info.Visibility != System.Windows.Visibility.Visible)
                {
                    this.info.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Results return to the requesting component through the event args; Handled is set only
        /// on OK, so a cancelled request keeps routing with IsSelectionMade false.
        /// </summary>
        private void OnTransCompSelectFolder(object sender, TransCompSelectFolderEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = e.EventTitle;
            dlg.SelectedPath = e.InitialFolderPath;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                e.SelectedFolderPath = dlg.SelectedPath;
                e.IsSelectionMade = true;
                e.Handled = true;
            }
            else
            {
                e.IsSelectionMade = false;
            }
        }

        private bool OnQueryThread(string MsgID, out ThreadedMessage StartMsg)
        {
            // Every thread query is answered with no start message and false.
            StartMsg = null;
            return false;
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HandleRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string navigateUri = hl.NavigateUri.ToString();

            // Marking the event handled keeps the link from navigating inside the window after it
            // has been passed to Process.Start.
            Process.Start(new ProcessStartInfo(navigateUri));
            e.Handled = true;
        }

        private void OnGetDownloader(object sender, RoutedEventArgs e)
        {
            // Opens a fixed download page through Process.Start, as HandleRequestNavigate does for
            // its link.
            string navigateUri = "http://www.downloads.example/Products/ProductsListEx.aspx?CategoryID=29";
            Process.Start(new ProcessStartInfo(navigateUri));
        }
        #endregion Event Handling
    }
}
