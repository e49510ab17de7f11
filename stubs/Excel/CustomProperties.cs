// Stand-in for Microsoft.Office.Interop.Excel.CustomProperties and CustomProperty: the named values
// kept on an in-memory worksheet, so the add-in runs without Excel.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class CustomProperties : IEnumerable
    {
        private readonly List<CustomProperty> list = new List<CustomProperty>();

        internal CustomProperties()
        {
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// By 1-based position.
        /// </summary>
        public CustomProperty this[int Index]
        {
            get
            {
                if (Index < 1 || Index > list.Count)
                {
                    throw Errors.Failed("CustomProperties.Item", "no property at " + Index);
                }
                return list[Index - 1];
            }
        }

        /// <summary>
        /// Throws a COMException when a property with this name exists already (the add-in's
        /// SetProperties updates the value in its catch).
        /// </summary>
        public CustomProperty Add(string Name, object Value)
        {
            if (Get(Name) != null)
            {
                throw Errors.Failed("CustomProperties.Add", "a property named " + Name + " exists");
            }
            CustomProperty property = new CustomProperty(this, Name, Value);
            list.Add(property);
            return property;
        }

        /// <summary>
        /// Enumerates a copy, so a property may be deleted during the loop.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new List<CustomProperty>(list).GetEnumerator();
        }

        /// <summary>
        /// Adds the property or replaces its value (used when a workbook is read).
        /// </summary>
        internal void Set(string name, object value)
        {
            CustomProperty existing = Get(name);
            if (existing == null)
            {
                Add(name, value);
            }
            else
            {
                existing.Value = value;
            }
        }

        internal void Remove(CustomProperty property)
        {
            list.Remove(property);
        }

        private CustomProperty Get(string name)
        {
            return list.Find(p => p.Name == name);
        }
    }

    public class CustomProperty
    {
        private readonly CustomProperties owner;

        internal CustomProperty(CustomProperties owner, string name, object value)
        {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; set; }

        public void Delete()
        {
            owner.Remove(this);
        }
    }
}
