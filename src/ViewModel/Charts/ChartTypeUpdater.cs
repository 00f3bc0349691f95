using System;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Maps a type name stored in a preset to the current type, for types that moved to another namespace.
    /// </summary>
    public static class ChartTypeUpdater
    {
        /// <summary>
        /// Returns typeName if it names a type; else the full name of the type of the same name
        /// in the assembly of contextType, if there is one.
        /// </summary>
        public static string Update(Type contextType, string typeName)
        {
            if (string.IsNullOrEmpty(typeName) || Type.GetType(typeName) != null)
                return typeName;
            string name = typeName.Split(',')[0].Trim();
            name = name.Substring(name.LastIndexOf('.') + 1);
            Type current = Array.Find(contextType.Assembly.GetTypes(), t => t.Name == name);
            return current != null ? current.FullName : typeName;
        }
    }
}
