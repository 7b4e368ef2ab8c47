/*
 * Opens and saves .unpx files through UNPXDoc and binds the loaded document to the grid and the
 * language checkbox. On load, it makes sure the text-base folder from settings exists and
 * publishes it as COTextBase.DefaultFolder. On close, it copies the window placement and that
 * folder back into settings. FilePath tracks where Save writes and is replaced only by loading or
 * by a successful Save As.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;

namespace UNPXeditor {
	public partial class MainWindow : Window {
		public UNPXDoc UnpxDoc;
		public string FilePath = "";

		public MainWindow() {
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			if ( ! Directory.Exists(Properties.Settings.Default.COTextBaseFolder) )
				Properties.Settings.Default.COTextBaseFolder = AppDomain.CurrentDomain.BaseDirectory;
			// Setting the static default here lets COTextBase.GetBase calls made without a folder
			// find their files in the chosen folder.
			COTextBase.COTextBase.DefaultFolder = Properties.Settings.Default.COTextBaseFolder;
			buttonSetTextsFolder.ToolTip = COTextBase.COTextBase.DefaultFolder;
			progressBar.Visibility = Visibility.Collapsed;
		}

		private void Window_Closed(object sender, EventArgs e) {
			Properties.Settings.Default.MainWindowLeft = Left;
			Properties.Settings.Default.MainWindowTop = Top;
			Properties.Settings.Default.MainWindowWidth = Width;
			Properties.Settings.Default.MainWindowHeight = Height;
			Properties.Settings.Default.MainWindowState = WindowState;
			Properties.Settings.Default.COTextBaseFolder = COTextBase.COTextBase.DefaultFolder;
		}

		public async void LoadFileAsync(string filePath) {
			Title = App.Title;
			dataGrid.DataContext = null;
			checkBoxPreferRusLang.DataContext = null;
			textStatus.Text = "Loading '" + filePath + "'";
			// The file buttons stay disabled while the load runs, so no second load or save starts
			// on a half-loaded document.
			buttonOpenFile.IsEnabled = false;
			buttonSaveFile.IsEnabled = false;
			buttonSaveFileAs.IsEnabled = false;
			FilePath = filePath;
			progressBar.Visibility = Visibility.Visible;
			// The Progress is created on the UI thread, so its callback updates progressBar there
			// while loading runs.
			UnpxDoc = await UNPXDoc.CreateFromFileAsync(filePath, new Progress<int>(percent => { progressBar.Value = percent; }));
			progressBar.Visibility = Visibility.Collapsed;
			progressBar.Value = 0;
			textStatus.Text = "";
			buttonOpenFile.IsEnabled = true;
			buttonSaveFile.IsEnabled = true;
			buttonSaveFileAs.IsEnabled = true;
			if ( ! string.IsNullOrEmpty(UnpxDoc.Error) )
				textStatus.Text = "Error: " + UnpxDoc.Error;
			// Error and warning can both be present; the warning goes on a new line after the
			// error.
			if ( ! string.IsNullOrEmpty(UnpxDoc.Warning) ) {
				if ( ! string.IsNullOrEmpty(textStatus.Text) )
					textStatus.Text += Environment.NewLine;
				textStatus.Text += "Warning: " + UnpxDoc.Warning;
			}
			// Only a valid document is bound; otherwise the grid and checkbox stay cleared from
			// the start of the load.
			if ( UnpxDoc.IsValid ) {
				Title = FilePath + " - " + App.Title;
				dataGrid.DataContext = UnpxDoc;
				checkBoxPreferRusLang.DataContext = UnpxDoc;
			}
			// The grid's first visual child is taken as a border wrapping its ScrollViewer, so the
			// new document is shown from the top.
			Decorator border = VisualTreeHelper.GetChild(dataGrid, 0) as Decorator;
			if ( border != null )
				( border.Child as ScrollViewer ).ScrollToTop();
		}

		private void buttonOpenFile_Click(object sender, RoutedEventArgs e) {
			OpenFileDialog dialog = new OpenFileDialog() {
				InitialDirectory = Properties.Settings.Default.LastOpenFolder,
				Filter = "Settings files (*.unpx)|*.unpx"
			};
			if ( dialog.ShowDialog(this) == true ) {
				Properties.Settings.Default.LastOpenFolder = Path.GetDirectoryName(dialog.FileName);
				LoadFileAsync(dialog.FileName);
			}
		}

		private void buttonSaveFile_Click(object sender, RoutedEventArgs e) {
			if ( UnpxDoc == null )
				return;
			if ( UnpxDoc.Save(FilePath) )
				textStatus.Text = "";
			else
				textStatus.Text = "Error: " + UnpxDoc.Error;
		}

		private void buttonSaveFileAs_Click(object sender, RoutedEventArgs e) {
			if ( UnpxDoc == null )
				return;
			SaveFileDialog dialog = new SaveFileDialog() {
				InitialDirectory = Properties.Settings.Default.LastOpenFolder,
				Filter = "Settings files (*.unpx)|*.unpx"
			};
			if ( dialog.ShowDialog(this) == true ) {
				if ( UnpxDoc.Save(dialog.FileName) ) {
					FilePath = dialog.FileName;
					textStatus.Text = "";
					Title = FilePath + " - " + App.Title;
				} else {
					textStatus.Text = "Error: " + UnpxDoc.Error;
				}
			}
		}

		private void buttonSetTextsFolder_Click(object sender, RoutedEventArgs e) {
			string folder = COTextBase.COTextBase.DefaultFolder;
			if ( folder.Last() != Path.DirectorySeparatorChar )
				folder += Path.DirectorySeparatorChar.ToString();
			VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog() { SelectedPath = folder };
			if ( dialog.ShowDialog(new WindowInteropHelper(this).Handle).Value ) {
				// Only bases not yet cached by COTextBase.GetBase use the new folder; cached ones
				// are returned as first loaded.
				COTextBase.COTextBase.DefaultFolder = dialog.SelectedPath;
				buttonSetTextsFolder.ToolTip = COTextBase.COTextBase.DefaultFolder;
			}
		}

		private async void TextBox_Loaded(object sender, RoutedEventArgs e) {
			TextBox tb = sender as TextBox;
			if ( tb != null ) {
				e.Handled = true;
				// The 100 ms wait follows Loaded before the box takes focus and selects its whole
				// text. Setting Handled stops the event from routing further.
				await Task.Delay(100);
				tb.Focus();
				tb.SelectAll();
			}
		}
	}
}
