namespace DownloadManager
{
    internal class OEMStrings
    {
        //================================== ATTENTION ==================================
        // NEXT TIME YOU NEED TO MODIFY THIS FILE, PLEASE EXCLUDE THE FOLLOWING LINE
        //================================= DANGER! =====================================

        /// <summary>
        /// Default Copyright string that is used if Copyright string exceeds 128 characters
        /// </summary>
        public const string DefaultCopyright = "Copyright © 2009 Calbevia Systems A/S"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Company name
        /// </summary>
        public const string CompanyName = "Calbevia Systems A/S"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Languages supported in this version. Keep the possibility to support all languages for future use.
        /// </summary>
        public const string Languages = "ar-SA cs-CZ da-DK de-DE en-US es-ES fr-FR it-IT ja-JP ko-KR nl-NL pl-PL ru-RU sv-SE tr-TR zh-CHS zh-CHT"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the application product
        /// </summary>
        public const string ProductName = "Calbevia XProtect Download Manager"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the Download Manager Register
        /// </summary>
        public const string RegisterProductName = "Calbevia XProtect Download Register"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of end-user application
        /// </summary>
        public const string ProgramName = "Download Manager"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the Interface DMP file
        /// </summary>
        public const string LibraryName = "SSCM.Interface"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the Retriever DMP file
        /// </summary>
        public const string LibraryRetriever = "SSCM.Interface.Retriever"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the Interface DMP file
        /// </summary>
        public const string LibraryInterface = "SSCM.Interface"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the string library DMP file
        /// </summary>
        public const string StringLibrary = "SSCMStringLibrary"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the plugin library DMP file
        /// </summary>
        public const string PluginInstallHelper = "SSCMPluginInstallHelper"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the Program folder in the start menu
        /// </summary>
        public const string ProgramMenuFolder = "DOWNLOADMANAGER_PROGRAM_NAME"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the default Registry Location
        /// </summary>
        public static string RegistryLocation = @"SOFTWARE\VideoOS"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Default installation path
        /// </summary>
        public static string DefaultProgramPath = @"[ProgramFilesFolder]Calbevia\[ProductName]"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the interface mutex. Used by Download Manager Register and Download Manager to provide sync
        /// </summary>
        public const string InterfaceMutexName = "SSCM.Interface.Mutex"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the interface event. Used by Download Manager Register and Download Manager to provide sync
        /// </summary>
        public const string InterfaceEventName = "SSCM.Interface.Manager.Event"; //DANGERLINE - DO NOT MODIFY

        /// <summary>
        /// Name of the interface Help file
        /// </summary>
        public const string HelpFilename = "XPE65.chm";

        /// <summary>
        /// Our .NET namespace
        /// </summary>
        public const string CentralAPINameSpace = "calbeviaSurveillance";

        /// <summary>
        /// Version of Satellites (usually the start version)
        /// </summary>
        public const string SatelliteVersion = "1.0.0.0";

        //================================ RELAX, IT IS SAFE NOW ========================

    }
}
