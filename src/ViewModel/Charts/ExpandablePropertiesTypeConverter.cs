/*
 * Type converter that makes a component expandable in a property grid. It lists the value's
 * declared properties, lets subclasses add or replace attributes per property, localizes names and
 * descriptions, and keeps only the properties that match the grid's attribute filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel.Charts {
    public abstract class ExpandablePropertiesTypeConverter<TComponent> : TypeConverter {
        protected static readonly Attribute[] EmptyAttributes = new Attribute[0];

        /// <summary>
        /// Hook for subclasses; attributes returned here replace existing ones of the same type.
        /// </summary>
        protected virtual Attribute[] GetPropertyAttributes( TComponent component, PropertyDescriptor property ) {
            return EmptyAttributes;
        }
        /// <summary>
        /// Returning true is what shows the expand box in the grid.
        /// </summary>
        public override bool GetPropertiesSupported( ITypeDescriptorContext context ) {
            return true;
        }
        protected void LocalizeAttribute(AttributeCollection attributeCollection) {
            LocalizableDisplayNameAttribute displayName = (LocalizableDisplayNameAttribute)attributeCollection[typeof( LocalizableDisplayNameAttribute )];
            if (displayName != null)
                displayName.Localize();
            LocalizableDescriptionAttribute description = (LocalizableDescriptionAttribute)attributeCollection[typeof( LocalizableDescriptionAttribute )];
            if (description != null)
                description.Localize();
        }
        public override PropertyDescriptorCollection 
            GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter ) {
           
            if (value != null) {
                TComponent component = (TComponent)value;

                // Passing true reads the declared properties and ignores any custom type
                // descriptor the value implements.
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties( value, true );
                List<PropertyDescriptor> modifiedProps = new List<PropertyDescriptor>( props.Count );

                foreach (PropertyDescriptor prop in props) {

                    Attribute[] attrs = this.GetPropertyAttributes( component, prop );

                    // FromExisting builds a new collection in which the added attributes replace
                    // those of the same type.
                    AttributeCollection attributes = AttributeCollection.FromExisting( prop.Attributes, attrs );
                    LocalizeAttribute( attributes );
                    // Keeps a property only when it matches every filter attribute. An attribute
                    // missing from the property still matches when it is that attribute's default,
                    // and a null filter keeps all properties.
                    if (attributes.Contains( filter )) {
                        Attribute[] attributesArray = new Attribute[attributes.Count];
                        attributes.CopyTo( attributesArray, 0 );
                        PropertyDescriptor modifiedProp = TypeDescriptor.CreateProperty(
                            prop.ComponentType, prop, attributesArray );
                        modifiedProps.Add( modifiedProp );
                    }
                }
                return new PropertyDescriptorCollection( modifiedProps.ToArray(), ((IList)props).IsReadOnly );
                }
            // With no value, falls back to the type's properties unchanged, with no extra
            // attributes and no localization.
            return TypeDescriptor.GetProperties( typeof(TComponent), filter );
        }
    }
}
