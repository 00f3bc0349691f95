using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The folders and files of the product.
    /// </summary>
    public static class ProductFolder
    {
        /// <summary>Gets the installation folder: the folder of the application.</summary>
        public static string ExecuteFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The names of the product's configuration files.
        /// </summary>
        public static class SpecialFile
        {
            /// <summary>The types configuration: the property that identifies the objects of a type.</summary>
            public const string CFG_TYPES_NAME = "Types.xml";
            public const string OLD_CFG_TYPES_NAME = "Types.config";
        }

        /// <summary>
        /// The names of the product's folders under its configuration folder.
        /// </summary>
        public static class SpecialFolder
        {
            public const string ChartPresets = "ChartPresets";

            /// <summary>The script files that power packs install, in a folder per power pack.</summary>
            public const string Scripts = "Scripts";
        }
    }
}
