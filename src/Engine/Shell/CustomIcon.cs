using System.Drawing;
using System.IO;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shared.CustomIcon;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// An icon of a node or an action, loaded from an image file.
    /// </summary>
    public class CustomIcon
    {
        private readonly Image _image;

        /// <summary>Loads the icon; a relative name is looked for in the product folder.</summary>
        public CustomIcon(string name)
        {
            Name = name;
            // Path.Combine returns name itself when name is rooted, so an absolute name ignores
            // the product folder.
            using (Image file = Image.FromFile(Path.Combine(ProductFolder.ExecuteFolder, name)))
                _image = new Bitmap(file);
        }

        public string Name { get; private set; }

        public Image ToBitmap(IconSize size)
        {
            // Each call makes a new square bitmap, size pixels on each side, which the caller
            // owns.
            return new Bitmap(_image, (int)size, (int)size);
        }
    }
}
