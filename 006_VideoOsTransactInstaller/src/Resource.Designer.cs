namespace VideoOs.Transact.Installer {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoOs.Transact.Installer.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CLCCheckFailed {
            get {
                return ResourceManager.GetString("CLCCheckFailed", resourceCulture);
            }
        }
        
        internal static string CLCInvalid {
            get {
                return ResourceManager.GetString("CLCInvalid", resourceCulture);
            }
        }
        
        internal static string ContinueInTrialMode {
            get {
                return ResourceManager.GetString("ContinueInTrialMode", resourceCulture);
            }
        }
        
        internal static string createProviderSpecificFail {
            get {
                return ResourceManager.GetString("createProviderSpecificFail", resourceCulture);
            }
        }
        
        internal static string DatabaseInstall_Error {
            get {
                return ResourceManager.GetString("DatabaseInstall.Error", resourceCulture);
            }
        }
        
        internal static string DBChangePWDFail {
            get {
                return ResourceManager.GetString("DBChangePWDFail", resourceCulture);
            }
        }
        
        internal static string DBCreateFail {
            get {
                return ResourceManager.GetString("DBCreateFail", resourceCulture);
            }
        }
        
        internal static string DBCreateFuncFail {
            get {
                return ResourceManager.GetString("DBCreateFuncFail", resourceCulture);
            }
        }
        
        internal static string DBCreateSPFail {
            get {
                return ResourceManager.GetString("DBCreateSPFail", resourceCulture);
            }
        }
        
        internal static string DBCreateTableFail {
            get {
                return ResourceManager.GetString("DBCreateTableFail", resourceCulture);
            }
        }
        
        internal static string DBCreateTriggerFail {
            get {
                return ResourceManager.GetString("DBCreateTriggerFail", resourceCulture);
            }
        }
        
        internal static string DBDropFail {
            get {
                return ResourceManager.GetString("DBDropFail", resourceCulture);
            }
        }
        
        internal static string DBExistFail {
            get {
                return ResourceManager.GetString("DBExistFail", resourceCulture);
            }
        }
        
        internal static string DBInstaller_MSDEInstallFailed {
            get {
                return ResourceManager.GetString("DBInstaller.MSDEInstallFailed", resourceCulture);
            }
        }
        
        internal static string DBInstaller_SetPasswordFailed {
            get {
                return ResourceManager.GetString("DBInstaller.SetPasswordFailed", resourceCulture);
            }
        }
        
        internal static string DBMoveOldFail {
            get {
                return ResourceManager.GetString("DBMoveOldFail", resourceCulture);
            }
        }
        
        internal static string DBSetConnectStrFail {
            get {
                return ResourceManager.GetString("DBSetConnectStrFail", resourceCulture);
            }
        }
        
        internal static string DBUpdate22Fail {
            get {
                return ResourceManager.GetString("DBUpdate22Fail", resourceCulture);
            }
        }
        
        internal static string GeneralError {
            get {
                return ResourceManager.GetString("GeneralError", resourceCulture);
            }
        }
        
        internal static string IniFileError {
            get {
                return ResourceManager.GetString("IniFileError", resourceCulture);
            }
        }
        
        internal static string InvalidProductCode {
            get {
                return ResourceManager.GetString("InvalidProductCode", resourceCulture);
            }
        }
        
        internal static string MSDEDetected {
            get {
                return ResourceManager.GetString("MSDEDetected", resourceCulture);
            }
        }
        
        internal static string MSDEDetectedTitle {
            get {
                return ResourceManager.GetString("MSDEDetectedTitle", resourceCulture);
            }
        }

        internal static string NetFrameWorkMissing {
            get {
                return ResourceManager.GetString("NetFrameWorkMissing", resourceCulture);
            }
        }
        
        internal static string PasswordComplexityFail {
            get {
                return ResourceManager.GetString("PasswordComplexityFail", resourceCulture);
            }
        }
        
        internal static string PluginInstall_Error {
            get {
                return ResourceManager.GetString("PluginInstall.Error", resourceCulture);
            }
        }
        
        internal static string PortFailure {
            get {
                return ResourceManager.GetString("PortFailure", resourceCulture);
            }
        }
        
        internal static string PortProcess {
            get {
                return ResourceManager.GetString("PortProcess", resourceCulture);
            }
        }
        
        internal static string ServerInstall_Error {
            get {
                return ResourceManager.GetString("ServerInstall.Error", resourceCulture);
            }
        }
        
        internal static string SLCInvalid {
            get {
                return ResourceManager.GetString("SLCInvalid", resourceCulture);
            }
        }
        
        internal static string SQLExpressInstallFail {
            get {
                return ResourceManager.GetString("SQLExpressInstallFail", resourceCulture);
            }
        }
        
        internal static string TrialExceeded {
            get {
                return ResourceManager.GetString("TrialExceeded", resourceCulture);
            }
        }
        
        internal static string UpdateDatabase {
            get {
                return ResourceManager.GetString("UpdateDatabase", resourceCulture);
            }
        }
        
        internal static string WantToTerminate {
            get {
                return ResourceManager.GetString("WantToTerminate", resourceCulture);
            }
        }
    }
}
