// Stand-in for the Ookii.Dialogs.Wpf package, which no registry here serves: only the members
// that MainWindow calls, showing WinForms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf {
	public class VistaFolderBrowserDialog {
		public string SelectedPath { get; set; }

		public bool? ShowDialog(IntPtr owner) {
			using ( FolderBrowserDialog dialog = new FolderBrowserDialog() { SelectedPath = SelectedPath } ) {
				NativeWindow ownerWindow = new NativeWindow();
				ownerWindow.AssignHandle(owner);
				try {
					if ( dialog.ShowDialog(ownerWindow) != DialogResult.OK )
						return false;
					SelectedPath = dialog.SelectedPath;
					return true;
				} finally {
					ownerWindow.ReleaseHandle();
				}
			}
		}
	}
}
