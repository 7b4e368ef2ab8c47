namespace UNPXeditor.Properties {
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default {
			get { return defaultInstance; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("-1")]
		public double MainWindowLeft {
			get { return ((double)(this["MainWindowLeft"])); }
			set { this["MainWindowLeft"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public double MainWindowTop {
			get { return ((double)(this["MainWindowTop"])); }
			set { this["MainWindowTop"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("800")]
		public double MainWindowWidth {
			get { return ((double)(this["MainWindowWidth"])); }
			set { this["MainWindowWidth"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("600")]
		public double MainWindowHeight {
			get { return ((double)(this["MainWindowHeight"])); }
			set { this["MainWindowHeight"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Normal")]
		public global::System.Windows.WindowState MainWindowState {
			get { return ((global::System.Windows.WindowState)(this["MainWindowState"])); }
			set { this["MainWindowState"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string COTextBaseFolder {
			get { return ((string)(this["COTextBaseFolder"])); }
			set { this["COTextBaseFolder"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LastOpenFolder {
			get { return ((string)(this["LastOpenFolder"])); }
			set { this["LastOpenFolder"] = value; }
		}
	}
}
