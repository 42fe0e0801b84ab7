using System.ComponentModel;
using System;
using System.Collections;

namespace JalviRio.ZalveRex.AntennaGenius.Classes
{
    public class InfoNetwork : CollectionBase, ICustomTypeDescriptor
    {
        #region Collection Support
        /// <summary>Adds an item to the collection.</summary>
        /// <param name="Value">The item to add to the collection.</param>
        public void Add(InfoNetworkitem Value)
        {
            base.List.Add(Value);
        }

        /// <summary>Removes the specified item from the collection.</summary>
        /// <param name="item">The item to remove from the list.</param>
        public void Remove(InfoNetworkitem item)
        {
            base.List.Remove(item);
        }

        /// <summary>Indexer for accessing custom properties by numeric index.</summary>
        /// <param name="index">Index of the item.</param>
        /// <returns>InfoNetworkitem.</returns>
        public InfoNetworkitem this[int index]
        {
            get
            {
                return (InfoNetworkitem)base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }
        #endregion

        #region ICustomTypeDescriptor impl
        /// <summary>Gets the fully qualified type name of the current instance.</summary>
        /// <returns>
        /// A <see cref="T:System.String" /> containing the fully qualified class name or null if the class name is unavailable.</returns>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>Returns a collection of the current instance's attributes.</summary>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.AttributeCollection" /> containing attributes of the current instance.</returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>Returns the name of the current instance.</summary>
        /// <returns>
        /// A <see cref="T:System.String" /> containing the name of the current instance or null.</returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>Gets a converter that is the applied to the current instance.</summary>
        /// <returns>Gets a <see cref="T:System.ComponentModel.TypeConverter" /> that is the applied to the current instance or null.</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>Gets the default event for the current instance.</summary>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.EventDescriptor" /> containing the event that has the <see cref="DefaultEventAttribute" />.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>Returns the default property for the current instance.</summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptor" /> containing the property that has the <see cref="DefaultPropertyAttribute" />.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>Gets the specified editor as an <see cref="T:System.Object" />.</summary>
        /// <param name="editorBaseType">The base type of editor needed.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> of the specified type that is the current instance's editor or null.</returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>Gets the events for the current instance using a specified set of attributes as a filter.</summary>
        /// <param name="attributes">An array of type <see cref="T:System.Attribute" /> that is used as a filter.</param>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> containing the events that match the specified set of attributes for the current instance.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>Gets the events for the current instance.</summary>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> containing the events for the current instance.</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptor[] newProps = new PropertyDescriptor[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                InfoNetworkitem item = this[i];

                //add new InfoNetworkitemDescriptor (modified PropertyDescriptor-derived class)
                newProps[i] = new InfoNetworkitemDescriptor(ref item, attributes);
            }

            return new PropertyDescriptorCollection(newProps);
        }

        /// <summary>Gets the properties for the current instance.</summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> containing the property descriptions for the current instance.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>Returns an object that contains the property described by the specified property descriptor.</summary>
        /// <param name="pd">A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the property whose owner is to be found.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the owner of the specified property.</returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }

    public class InfoNetworkitemDescriptor : PropertyDescriptor
    {
        private InfoNetworkitem Item { get; set; }

        #region Constructor
        public InfoNetworkitemDescriptor(ref InfoNetworkitem myProperty, Attribute[] attrs) : base(myProperty.Name, attrs)
        {
            //Store the items Information.
            Item = myProperty;
        }
        #endregion

        #region PropertyDescriptor Overrides
        /// <summary>When overridden in a derived class, returns whether resetting an object changes its value.</summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns>true if resetting the component changes its value; otherwise, false.</returns>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>Gets the type of the component this property is bound to.</summary>
        /// <returns>A <see cref="T:System.Type" /> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)" /> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)" /> methods are invoked, the object specified might be an instance of this type.</returns>
        public override Type ComponentType
        {
            get
            {
                //Will not be implemented
                //as not needed in our case.
                return null;
            }
        }

        /// <summary>When overridden in a derived class, gets the current value of the property on a component.</summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>
        /// The value of the property that is bound to the specified component.</returns>
        public override object GetValue(object component)
        {
            return Item.Value;
        }

        /// <summary>Gets the description of the member, as specified in the <see cref="T:System.ComponentModel.DescriptionAttribute" />.</summary>
        public override string Description
        {
            get
            {
                return Item.Description;
            }
        }

        /// <summary>Gets the name of the category in which to group the property or event, as specified in the <see cref="T:System.ComponentModel.CategoryAttribute" />.</summary>
        public override string Category
        {
            get
            {
                return Item.Category;
            }
        }

        /// <summary>Gets the name that can be displayed in a window, such as a Properties window.</summary>
        public override string DisplayName
        {
            get
            {
                return Item.Name;
            }
        }

        /// <summary>When overridden in a derived class, gets a value indicating whether this property is read-only.</summary>
        public override bool IsReadOnly
        {
            get
            {
                //This value is always read only, so returns "true".
                return true;
            }
        }

        /// <summary>When overridden in a derived class, resets the value for this property of the component to the default value.</summary>
        /// <param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component)
        {
            return;
        }

        /// <summary>When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.</summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns>
        /// true if the property should be persisted; otherwise, false.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>When overridden in a derived class, sets the value of the component to a different value.</summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        /// <param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            Item.Value = value;
        }

        /// <summary>When overridden in a derived class, gets the type of the property.</summary>
        public override Type PropertyType
        {
            get
            {
                return Item.Value.GetType();
            }
        }
        #endregion
    }
}
