/*
 * Lets a subclass raise PropertyChanged for a named property; nothing is raised while no handler
 * is attached.
 */
using System.ComponentModel;

namespace Lib {
	public class ObservableObject : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
