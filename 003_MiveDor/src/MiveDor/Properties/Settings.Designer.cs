namespace MiveDor.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ReportFolderName {
            get {
                return ((string)(this["ReportFolderName"]));
            }
            set {
                this["ReportFolderName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Extranet_Debug_Trace_Enabled {
            get {
                return ((bool)(this["Extranet_Debug_Trace_Enabled"]));
            }
            set {
                this["Extranet_Debug_Trace_Enabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DATADUMP")]
        public global::GARRALIA.SharedClasses.Enums.SoftwareCode App_SoftwareCode {
            get {
                return ((global::GARRALIA.SharedClasses.Enums.SoftwareCode)(this["App_SoftwareCode"]));
            }
            set {
                this["App_SoftwareCode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PROD")]
        public global::GARRALIA.SharedClasses.Enums.Environment App_Environment {
            get {
                return ((global::GARRALIA.SharedClasses.Enums.Environment)(this["App_Environment"]));
            }
            set {
                this["App_Environment"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseCustomIp {
            get {
                return ((bool)(this["UseCustomIp"]));
            }
            set {
                this["UseCustomIp"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("192.168.200.1")]
        public string CustomIp {
            get {
                return ((string)(this["CustomIp"]));
            }
            set {
                this["CustomIp"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ExcelSingleTab")]
        public global::MiveDor.Reports.ReportType ReportType {
            get {
                return ((global::MiveDor.Reports.ReportType)(this["ReportType"]));
            }
            set {
                this["ReportType"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Language {
            get {
                return ((string)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }
    }
}
