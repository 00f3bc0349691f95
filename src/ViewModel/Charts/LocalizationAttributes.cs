using System;
using System.ComponentModel;
using Quest.PowerGUI.ViewModel.Properties;

namespace Quest.PowerGUI.ViewModel.Charts
{
    /// <summary>
    /// Display name of a chart setting, taken from the resources by its key.
    /// </summary>
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string resourceKey;

        public LocalizableDisplayNameAttribute(string resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        public void Localize()
        {
            DisplayNameValue = Resources.ResourceManager.GetString(resourceKey, Resources.Culture);
        }
    }

    /// <summary>
    /// Description of a chart setting, taken from the resources by its key.
    /// </summary>
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceKey;

        public LocalizableDescriptionAttribute(string resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        public void Localize()
        {
            DescriptionValue = Resources.ResourceManager.GetString(resourceKey, Resources.Culture);
        }
    }

    /// <summary>
    /// Gives a chart setting a category, description or display name taken from the resources by its key.
    /// </summary>
    public class PropertyLocalizationAttribute : Attribute
    {
        private readonly LocalizableAttributes localizedAttribute;
        private readonly string resourceKey;

        public PropertyLocalizationAttribute(LocalizableAttributes localizedAttribute, string resourceKey)
        {
            this.localizedAttribute = localizedAttribute;
            this.resourceKey = resourceKey;
        }

        /// <summary>
        /// The attribute that stands for this one in the property's descriptor.
        /// </summary>
        public Attribute LocalizedAttribute
        {
            get
            {
                string text = Resources.ResourceManager.GetString(resourceKey, Resources.Culture);
                switch (localizedAttribute)
                {
                    case LocalizableAttributes.Description:
                        return new DescriptionAttribute(text);
                    case LocalizableAttributes.DisplayName:
                        return new DisplayNameAttribute(text);
                    default:
                        return new CategoryAttribute(text);
                }
            }
        }
    }

    /// <summary>
    /// Marks a property descriptor with the chart settings object it belongs to.
    /// </summary>
    public class PropertyOwnerAttribute : Attribute
    {
        public PropertyOwnerAttribute(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; private set; }
    }
}
