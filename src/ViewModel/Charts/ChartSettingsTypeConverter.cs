/*
 * Type converter for chart settings objects that makes them expandable, lists LegendVisible first,
 * and locks ShowConcentricLegend whenever LegendVisible is false. The locking works by rebuilding
 * the descriptor collection with a read-only copy of that one descriptor. The helper that does
 * this is public and static, so it can be called without a converter instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Quest.PowerGUI.ViewModel.Charts
{
    public class ChartSettingsTypeConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Always true, telling callers that GetProperties can be used to list child properties.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
        {
            PropertyDescriptorCollection propertyDescriptorCollection = null;

            // With no object to read LegendVisible from, the base converter's listing is used and
            // no locking is applied.
            if (value != null)
            {
                propertyDescriptorCollection = ChartSettingsTypeConverter.GetPropertyDescriptorCollectionFromValue(value, filter);
            }
            else
            {
                propertyDescriptorCollection = base.GetProperties(context, value, filter);
            }

            return propertyDescriptorCollection.Sort(new string[] { "LegendVisible" });
        }

        public static PropertyDescriptorCollection GetPropertyDescriptorCollectionFromValue(object value, Attribute[] filter)
        {
            PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(value, filter);
            PropertyDescriptor showConcentricLegend = propertyDescriptorCollection["ShowConcentricLegend"];
            PropertyDescriptor legendVisible = propertyDescriptorCollection["LegendVisible"];

            // Both properties must exist on the object; if either is missing, the collection is
            // returned exactly as TypeDescriptor produced it.
            if (showConcentricLegend != null && legendVisible != null)
            {
                Boolean isLegendVisible = (Boolean)legendVisible.GetValue(value);

                if (!isLegendVisible)
                {
                    List<PropertyDescriptor> list = new List<PropertyDescriptor>(propertyDescriptorCollection.Count);
                    Attribute[] newattributes;
                    AttributeCollection attributes;
                    Attribute[] arr;
                    PropertyDescriptor descriptor;

                    foreach (PropertyDescriptor item in propertyDescriptorCollection)
                    {
                        // FromExisting merges ReadOnlyAttribute.Yes into the existing attributes,
                        // replacing any ReadOnlyAttribute already there, and CreateProperty builds
                        // a descriptor over the original with the merged set.
                        if (item.Name == "ShowConcentricLegend")
                        {
                            newattributes = new Attribute[] { ReadOnlyAttribute.Yes };
                            attributes = AttributeCollection.FromExisting(item.Attributes, newattributes);
                            arr = new Attribute[attributes.Count];
                            attributes.CopyTo(arr, 0);
                            descriptor = TypeDescriptor.CreateProperty(item.ComponentType, item, arr);

                            list.Add(descriptor);
                        }
                        else
                        {
                            list.Add(item);
                        }
                    }

                    // The new collection keeps the original order and the original read-only flag;
                    // only the ShowConcentricLegend entry is replaced.
                    propertyDescriptorCollection = new PropertyDescriptorCollection(list.ToArray(), ((IList)propertyDescriptorCollection).IsReadOnly);
                }
            }

            return propertyDescriptorCollection;
        }
    }
}
