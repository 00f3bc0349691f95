/*
 * Base for chart settings objects that chain like decorators, each holding one inner
 * DecoratedSettings, and that show up in a property grid as a single flat object. As a custom type
 * descriptor it lists its own properties, rewritten with localized and owner-tagged attributes,
 * and then the inner object's list, which recurses down the chain. GetPropertyOwner follows the
 * owner tag to the chain member that declares each property. Serialization, storage of custom
 * values and definition updates walk the same chain from head to innermost, matching saved data by
 * class name and ID. Changes are broadcast through one static event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Infragistics.Win.UltraWinChart;

namespace Quest.PowerGUI.ViewModel.Charts {
    [TypeConverter( typeof( ChartSettingsTypeConverter ) )]
    public abstract class ChartSettings : ICustomTypeDescriptor {
        protected ChartSettings(UltraChart propertySource) {
            this.PropertySource = propertySource;
        }

        /// <summary>
        /// The inner settings object; null marks the end of the chain.
        /// </summary>
        [Browsable(false)]
        public ChartSettings DecoratedSettings {
            get {
                return _decoratedSettings;
            }
            private set {
                // The same-chart check applies only when an existing inner object is replaced, not
                // on the first assignment.
                if (_decoratedSettings != null) {
                    if (value.PropertySource != _decoratedSettings.PropertySource)
                        throw new InvalidOperationException("DecoratedSettings must have the same property source");
                }
                _decoratedSettings = value;
            }
        }

        [Browsable(false)]
        protected UltraChart PropertySource {
            get;
            private set;
        }

        /// <summary>
        /// Empty by default. Subclasses override it to tell apart several instances of one class in
        /// saved data.
        /// </summary>
        protected virtual string ID {
            get {
                return string.Empty;
            }
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Apart from the property and owner members, each member passes true so TypeDescriptor
        /// reads the type's own metadata instead of calling back into this descriptor.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() {
            return TypeDescriptor.GetAttributes( this, true );
        }

        string ICustomTypeDescriptor.GetClassName() {
            return TypeDescriptor.GetClassName( this, true );
        }

        string ICustomTypeDescriptor.GetComponentName() {
            return TypeDescriptor.GetComponentName( this, true );
        }

        TypeConverter ICustomTypeDescriptor.GetConverter() {
            return TypeDescriptor.GetConverter( this, true );
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        object ICustomTypeDescriptor.GetEditor( Type editorBaseType ) {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes ) {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
            return TypeDescriptor.GetEvents( this, true );
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes ) {
            return FindProperties( attributes );
        }

        /// <summary>
        /// Passing true for this object bypasses its own descriptor and so avoids endless recursion
        /// into this method. Passing false for the inner object calls that object's GetProperties,
        /// which flattens the rest of the chain in turn. Own properties come first, then the inner
        /// ones, from head to innermost.
        /// </summary>
        private PropertyDescriptorCollection FindProperties(Attribute[] attributes) {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            AddProperties( properties, AddAttributes( TypeDescriptor.GetProperties( this, attributes, true ) ) );
            if (DecoratedSettings != null)
                AddProperties( properties, TypeDescriptor.GetProperties( DecoratedSettings, attributes, false ) );

            // The returned collection is read-only.
            return new PropertyDescriptorCollection( properties.ToArray(), true );
        }

        /// <summary>
        /// Rebuilds every descriptor with rewritten attributes. It localizes names in place, copies
        /// the attributes into a dictionary keyed by attribute type, expands PropertyLocalization
        /// entries and lets subclasses add or replace attributes. It then creates a new descriptor
        /// from the result.
        /// </summary>
        private System.Collections.ICollection AddAttributes(PropertyDescriptorCollection properties) {
            List<PropertyDescriptor> res = new List<PropertyDescriptor>( properties.Count );
            foreach (PropertyDescriptor p in properties) {
                LocalizeAttributes( p.Attributes );
                Dictionary<Type, Attribute> attributes = new Dictionary<Type, Attribute>( p.Attributes.Count );
                foreach (Attribute attribute in p.Attributes) {
                    // Only one attribute per type survives; a later attribute of the same type
                    // overwrites an earlier one.
                    attributes[attribute.GetType()] = attribute;
                }
                LocalizeAttributes( p, attributes );
                // Runs after localization so that overrides, such as the axis prefix, see the
                // localized category.
                PrepareAttributes( p, attributes );
                Attribute[] atts = new Attribute[attributes.Values.Count];
                attributes.Values.CopyTo( atts, 0 );
                PropertyDescriptor pd = TypeDescriptor.CreateProperty( p.ComponentType, p, atts );
                res.Add( pd );
            }
            return res;
        }

        protected void LocalizeAttributes(AttributeCollection attributeCollection) {
            LocalizableDisplayNameAttribute displayName = (LocalizableDisplayNameAttribute)attributeCollection[typeof( LocalizableDisplayNameAttribute )];
            if (displayName != null)
                displayName.Localize();
            LocalizableDescriptionAttribute description = (LocalizableDescriptionAttribute)attributeCollection[typeof( LocalizableDescriptionAttribute )];
            if (description != null)
                description.Localize();
        }

        /// <summary>
        /// The keys are copied to an array first because the loop adds entries to the dictionary,
        /// which would break a live enumeration of its keys.
        /// </summary>
        private void LocalizeAttributes(PropertyDescriptor pd, Dictionary<Type, Attribute> attributes ) {
            Type[] types = new Type[attributes.Keys.Count];
            attributes.Keys.CopyTo( types, 0 );
            for (int i = 0; i < types.Length; i++) {
                Type t = types[i];
                if (t == typeof( PropertyLocalizationAttribute )) {
                    Attribute att = ((PropertyLocalizationAttribute)attributes[t]).LocalizedAttribute;
                        // The produced attribute replaces any attribute of its own type, and the
                        // PropertyLocalization entry itself stays in the set.
                        attributes[att.GetType()] = att;
                }
            }
        }

        protected virtual void PrepareAttributes( PropertyDescriptor pd, Dictionary<Type, Attribute> attributes ) {
            // Tags each descriptor with this instance so GetPropertyOwner can route it back here.
            // Overrides that skip this base lose the tag, and their properties then resolve to the
            // innermost settings object.
            attributes[ typeof( PropertyOwnerAttribute ) ] = new PropertyOwnerAttribute( this );
        }

        private void AddProperties( System.Collections.IList properties, System.Collections.ICollection propCollection ) {
            foreach (PropertyDescriptor pd in propCollection) {
                properties.Add( pd );
            }
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
            return ((ICustomTypeDescriptor)this).GetProperties( null );
        }

        object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd ) {
            return FindPropertyOwner( pd );
        }

        /// <summary>
        /// Null and own-tagged descriptors resolve to this object; any other is passed down the
        /// chain, and a descriptor that no member claims resolves to the innermost one.
        /// </summary>
        private object FindPropertyOwner( PropertyDescriptor pd ) {
            if (pd == null)
                return this;
            else if (OwnsDescriptor(pd))
                    return this;
            else if (DecoratedSettings != null)
                return DecoratedSettings.FindPropertyOwner( pd );
            return this;
        }

        private bool OwnsDescriptor(PropertyDescriptor pd) {
            bool ownsDescriptor = false;
            PropertyOwnerAttribute attr = (PropertyOwnerAttribute)pd.Attributes[typeof(PropertyOwnerAttribute)];
            if (attr != null) {
                // This is a reference comparison, so only the exact instance that built the
                // descriptor owns it.
                if (attr.Owner == this)
                    ownsDescriptor = true;
            }
            return ownsDescriptor;
        }
        #endregion

        /// <summary>
        /// Attaches settings below the innermost member of the decorator's chain and returns the
        /// decorator as the new head. Example: with B already wrapping C, DecorateSettings(A, B)
        /// yields the chain B, C, A.
        /// </summary>
        public static ChartSettings DecorateSettings(ChartSettings settings, ChartSettings decorator) {
            if (decorator == null) {
            	throw new ArgumentNullException("decorator", "Decorator cannot be null!");
            }
            if (settings == null) {
                throw new ArgumentNullException("settings", "Settings to decorate cannot be null!");
            }
            
            // Set the settings as the innermost setting
            ChartSettings current = decorator;
            while (current.DecoratedSettings != null) {
                current = current.DecoratedSettings;
            }
            current.DecoratedSettings = settings;
            return decorator;
        }

        /// <summary>
        /// Reference test over this object and every inner one.
        /// </summary>
        public bool ContainsSettings(ChartSettings setting) {
            foreach (ChartSettings current in this.Enumerate()) {
                if (current == setting) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lazy: yields this object first, then each inner object in turn.
        /// </summary>
        private IEnumerable<ChartSettings> Enumerate() {
            ChartSettings current = this;
            do {
                yield return current;
                current = current.DecoratedSettings;
            } while (current != null);
        }

        /// <summary>
        /// Static, so one handler receives changes from every settings instance; the sender tells
        /// which instance raised it.
        /// </summary>
        public static event EventHandler<SettingChangedArgs> SettingChanged;
        public virtual void OnSettingChanged(SettingChangedArgs e) {
            if (SettingChanged != null)
                SettingChanged(this, e);
        }

        internal void DeserializeCustomProperties(string propertiesXML) {
            XmlDocument propertiesXMLContainer = new XmlDocument();
            // External resources referenced by the XML are not resolved.
            propertiesXMLContainer.XmlResolver = null;
            propertiesXMLContainer.LoadXml(propertiesXML);
            // Finds ChartSettings elements at any depth, not just direct children.
            XmlNodeList settingsNodes = propertiesXMLContainer.GetElementsByTagName(XML_ChartSettingElement);
            ChartSettings current = this;
            do {
                if (current.ShouldSerializeCustomProperties) {
                    // Only chain members that opt in through ShouldSerializeCustomProperties are
                    // looked up and parsed. A member with no matching element keeps its current
                    // values.
                    XmlNode settingsNode = this.FindSettingsNode(current, settingsNodes);
                    if (settingsNode != null) {
                        current.ParseCustomProperties(settingsNode);
                    }
                }
                current = current.DecoratedSettings;
            } while (current != null);
        }

        private XmlNode FindSettingsNode(ChartSettings settings, XmlNodeList settingsNodes) {
            foreach (XmlNode settingsNode in settingsNodes) {
                // Every ChartSettings element needs Type and ID attributes; a missing one makes
                // this indexer return null and the Value read throw.
                string type = settingsNode.Attributes[XML_ChartSettingsTypeAttribute].Value;
                // The stored type name passes through ChartTypeUpdater together with the chain
                // head's class and is then compared with the member's full class name. The first
                // element whose name and ID both match wins.
                type = ChartTypeUpdater.Update(this.GetType(), type);
                if (type == settings.GetType().FullName && settingsNode.Attributes[XML_ChartSettingsIDAttribute].Value == settings.ID) {
                    return settingsNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes one element per opted-in member, all appended directly to the container in chain
        /// order, so DeserializeCustomProperties can match them back by class name and ID.
        /// </summary>
        internal void SerializeCustomProperties(XmlElement container) {
            if (this.ShouldSerializeCustomProperties) {
                XmlElement node = container.OwnerDocument.CreateElement(XML_ChartSettingElement);
                node.SetAttribute(XML_ChartSettingsTypeAttribute, this.GetType().FullName);
                node.SetAttribute(XML_ChartSettingsIDAttribute, this.ID);
                this.SaveCustomProperties(node);
                container.AppendChild(node);
            }
            if (this.DecoratedSettings != null) {
                this.DecoratedSettings.SerializeCustomProperties(container);
            }
        }

        private const string XML_ChartSettingElement = "ChartSettings";
        private const string XML_ChartSettingsTypeAttribute = "Type";
        private const string XML_ChartSettingsIDAttribute = "ID";
        protected virtual void SaveCustomProperties(XmlElement properties) {

        }

        protected virtual void ParseCustomProperties(XmlNode properties) {

        }

        protected virtual bool ShouldSerializeCustomProperties {
            get {
                return false;
            }
        }

        private ChartSettings _decoratedSettings;

        /// <summary>
        /// Returns one entry per chain member, including members whose core method returns null.
        /// </summary>
        public List<CustomPropertiesStorage> StoreCustomProperties() {
            List<CustomPropertiesStorage> properties = new List<CustomPropertiesStorage>();
            foreach (ChartSettings setting in this.Enumerate()) {
                object settings = setting.StoreCustomPropertiesCore();
                CustomPropertiesStorage storage = new CustomPropertiesStorage(setting.GetType(), setting.ID, settings);
                properties.Add(storage);
            }
            return properties;
        }

        protected virtual object StoreCustomPropertiesCore() {
            return null;
        }

        public void RestoreCustomProperties(List<CustomPropertiesStorage> properties) {
            foreach (ChartSettings setting in this.Enumerate()) {
                // The first stored entry with the member's class and ID is applied; members
                // without one are left unchanged.
                CustomPropertiesStorage storage = properties.Find(delegate(CustomPropertiesStorage csp) { return csp.SettingsType == setting.GetType() && csp.ID == setting.ID; });
                if (storage != null) {
                    setting.RestoreCustomPropertiesCore(storage);
                }
            }
        }

        protected virtual void RestoreCustomPropertiesCore(CustomPropertiesStorage storage) {
        }

        /// <summary>
        /// Forwards to every chain member that implements IDefinitionDependentSetting, head first.
        /// The two methods below do the same for removing and forcing a definition by index.
        /// </summary>
        public void AddDefinition() {
            foreach (ChartSettings setting in this.Enumerate()) {
                IDefinitionDependentSetting defSetting = setting as IDefinitionDependentSetting;
                if (defSetting != null) {
                    defSetting.AddDefinition();
                }
            }
        }

        internal void RemoveDefinition(int index) {
            foreach (ChartSettings setting in this.Enumerate()) {
                IDefinitionDependentSetting defSetting = setting as IDefinitionDependentSetting;
                if (defSetting != null) {
                    defSetting.RemoveDefinition(index);
                }
            }
        }

        internal void ForceDefinitionSettings(int index) {
            foreach (ChartSettings setting in this.Enumerate()) {
                IDefinitionDependentSetting defSetting = setting as IDefinitionDependentSetting;
                if (defSetting != null) {
                    defSetting.ForceDefinition(index);
                }
            }
        }

        /// <summary>
        /// Compares the browsable properties of two objects pairwise by position, so a differing
        /// count means not equal and both lists must come in the same order. Each pair of values
        /// must match both by this recursive test and by its Convert.ToString text.
        /// </summary>
        public static bool IsEquals(object settings1, object settings2) {
            PropertyDescriptorCollection settings1Props = ChartSettingsTypeConverter.GetPropertyDescriptorCollectionFromValue(settings1, new Attribute[] { new BrowsableAttribute(true) });
            PropertyDescriptorCollection settings2Props = ChartSettingsTypeConverter.GetPropertyDescriptorCollectionFromValue(settings2, new Attribute[] { new BrowsableAttribute(true) });
            if (settings1Props.Count != settings2Props.Count) {
                return false;
            }
            for (int i = 0; i < settings1Props.Count; i++) {
                object value1 = settings1Props[i].GetValue(settings1);
                object value2 = settings2Props[i].GetValue(settings2);
                if (!ChartSettings.IsEquals(value1, value2)) {
                    return false;
                }
                if (!String.Equals(Convert.ToString(value1), Convert.ToString(value2))) {
                    return false;
                }
            }
            return true;
        }
    }
}
