using System.Collections.Generic;

namespace BaseClasses
{
    /// <summary>
    /// A tag: its name (in Name) and its attributes in the order they were read.
    /// </summary>
    public class AttributeList : Attribute
    {
        protected List<Attribute> m_list = new List<Attribute>();

        public List<Attribute> List
        {
            get { return m_list; }
        }

        /// <summary>
        /// The attribute at pIndex, or null past the last one.
        /// </summary>
        public Attribute this[int pIndex]
        {
            get { return pIndex >= 0 && pIndex < m_list.Count ? m_list[pIndex] : null; }
        }

        public void Add(Attribute pAttribute)
        {
            m_list.Add(pAttribute);
        }

        public void Clear()
        {
            m_list.Clear();
        }
    }
}
