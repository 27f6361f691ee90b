using System;
using System.Xml;

namespace Calratix.Utilities
{
    /// <summary>
    /// Reads and writes the elements and attributes of XML nodes
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Gets an attribute's value, or the default where the attribute is absent
        /// </summary>
        /// <returns></returns>
        public static string GetAttribute(XmlNode node, string name, string defaultvalue)
        {
            XmlAttribute attribute = node.Attributes[name];

            return attribute == null ? defaultvalue : attribute.Value;
        }

        /// <summary>
        /// Gets an attribute's value as a Guid, or the default where the attribute is absent
        /// </summary>
        /// <returns></returns>
        public static Guid GetAttribute(XmlNode node, string name, Guid defaultvalue)
        {
            XmlAttribute attribute = node.Attributes[name];

            return attribute == null ? defaultvalue : new Guid(attribute.Value);
        }

        /// <summary>
        /// Appends a new element to the parent and returns it
        /// </summary>
        /// <returns></returns>
        public static XmlNode AddElement(XmlNode parent, string name)
        {
            return parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        /// <summary>
        /// Sets an attribute on the element
        /// </summary>
        public static void AddAttribute(XmlNode node, string name, string value)
        {
            ((XmlElement)node).SetAttribute(name, value);
        }

        /// <summary>
        /// Sets a Guid attribute on the element
        /// </summary>
        public static void AddAttribute(XmlNode node, string name, Guid value)
        {
            AddAttribute(node, name, value.ToString());
        }
    }
}
