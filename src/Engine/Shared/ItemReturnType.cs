using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The types of the objects an item's script returns, most derived first.
    /// </summary>
    public class ItemReturnType
    {
        public ItemReturnType(IEnumerable<string> typeNames)
        {
            TypeNames = new List<string>(typeNames);
        }

        public List<string> TypeNames { get; private set; }

        /// <summary>Gets the type names as one string.</summary>
        public string ReturnString
        {
            get { return string.Join(";", TypeNames); }
        }

        public static bool IsNullOrEmpty(ItemReturnType returnType)
        {
            return returnType == null || returnType.TypeNames.Count == 0;
        }

        /// <summary>Compares two return types; 0 when they name the same types.</summary>
        public static int Compare(ItemReturnType x, ItemReturnType y)
        {
            return string.Compare(IsNullOrEmpty(x) ? string.Empty : x.ReturnString, IsNullOrEmpty(y) ? string.Empty : y.ReturnString);
        }
    }
}
