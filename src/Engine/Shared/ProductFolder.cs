using System.IO;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The folders and files of the product.
    /// </summary>
    public static class ProductFolder
    {
        /// <summary>Gets the installation folder.</summary>
        public static string ExecuteFolder
        {
            get { return Path.GetDirectoryName(typeof(ProductFolder).Assembly.Location); }
        }

        /// <summary>
        /// The names of the product's folders under its configuration folder.
        /// </summary>
        public static class SpecialFolder
        {
            public const string ChartPresets = "ChartPresets";
        }
    }
}
