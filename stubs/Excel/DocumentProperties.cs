// Stand-in for Microsoft.Office.Core.DocumentProperties and DocumentProperty: the named values kept
// on an in-memory workbook, so the add-in runs without Office.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Core
{
    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> list = new List<DocumentProperty>();
        private readonly bool builtIn;

        /// <summary>
        /// Nothing fills the built-in collection here (Add refuses it and the list is private), so
        /// every lookup in it throws, unlike Office, where it holds properties such as Title.
        /// </summary>
        internal DocumentProperties(bool builtIn)
        {
            this.builtIn = builtIn;
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// By name or by 1-based position; throws when there is no such property.
        /// </summary>
        public DocumentProperty this[object Index]
        {
            get
            {
                string name = Index as string;
                DocumentProperty found;
                if (name != null)
                {
                    found = Get(name);
                }
                else
                {
                    int position = Variant.ToInt(Index);
                    found = position >= 1 && position <= list.Count ? list[position - 1] : null;
                }
                if (found == null)
                {
                    throw Errors.Failed("DocumentProperties.Item", "no property " + Index);
                }
                return found;
            }
        }

        /// <summary>
        /// Throws when a property with this name exists already, and on the built-in collection,
        /// to which no property can be added.
        /// </summary>
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (builtIn)
            {
                throw Errors.Failed("DocumentProperties.Add", "no property can be added to the built-in properties");
            }
            if (Get(Name) != null)
            {
                throw Errors.Failed("DocumentProperties.Add", "a property named " + Name + " exists");
            }
            // This stub ignores LinkToContent, Type and LinkSource, while Office uses Type to set
            // the property's type.
            DocumentProperty property = new DocumentProperty(this, Name, Value);
            list.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<DocumentProperty>(list).GetEnumerator();
        }

        internal void Remove(DocumentProperty property)
        {
            list.Remove(property);
        }

        private DocumentProperty Get(string name)
        {
            return list.Find(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    public class DocumentProperty
    {
        private readonly DocumentProperties owner;

        internal DocumentProperty(DocumentProperties owner, string name, object value)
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
