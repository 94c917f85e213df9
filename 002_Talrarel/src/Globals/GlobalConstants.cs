/*
 * Central constants for assembly metadata, the application's display and folder names, its
 * registry settings path and its per-user data folder. The registry path and the data folder each
 * end in their own private version segment, which is kept apart from the assembly version.
 */
using System;

namespace Talrarel.Globals
{
    public static class GlobalConstants
    {
        public const string AssemblyVersion = "1.3.*";
        public const string CompanyName = "TALRAREL";
        public const string Copyright = "Copyright © TALRAREL 2010";
        public const string Website = "www.talrarel.example";
        public const string NeutralResourcesLanguageAttribute = "en-US";
        public const string CommonAssemblyNameHeader = "Talrarel.";

        /// <summary>
        /// Changing either segment moves settings or data to a new location, and values stored
        /// under the old segment are left where they are.
        /// </summary>
        private const string MainApplicationDataFolderVersion = "00";
        private const string MainApplicationRegistryVersion = "00";

        public const string MainApplicationName = "CastAway™-CTD";
        public const string MainApplicationFolderAndRegistryName = "CastAway-CTD";
        public const string MainApplicationSettingsRegistryPath = "SOFTWARE\\TALRAREL\\CastAway-CTD\\" + MainApplicationRegistryVersion;
        /// <summary>
        /// Resolved once at type load, for example LocalApplicationData\TALRAREL\CastAway-CTD\00.
        /// </summary>
        public static readonly string MainApplicationDataFolder = CommonUtilities.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName,
                                                                                              MainApplicationFolderAndRegistryName + "\\" + MainApplicationDataFolderVersion);
    }
}
