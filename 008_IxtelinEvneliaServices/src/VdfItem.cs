using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    /// Class VdfItem.
    /// </summary>
    internal class VdfItem
    {
        /// <summary>
        /// The properties
        /// </summary>
        private Dictionary<string, object> _properties = new Dictionary<string, object>();
        /// <summary>
        /// The name
        /// </summary>
        private string _name = string.Empty;
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public Dictionary<string, object> Properties
        {
            get { return _properties; }
        }
        /// <summary>
        /// Finds the property value.
        /// </summary>
        /// <param name="path">The path.</param>
        public object FindPropertyValue(string path)
        {
            if (path == null)
            {
                throw new global::System.ArgumentNullException("path");
            }

            Match m = Regex.Match(path, @"^\s*(?<propertyName>\w+)\s*(/(?<subPath>.+))?\s*$");
            if (m.Success)
            {
                string propertyName = m.Groups["propertyName"].Value;
                if (this.ContainsProperty(propertyName))
                {
                    object property = this.GetProperty(propertyName);
                    if (m.Groups["subPath"].Success)
                    {
                        VdfItem item = property as VdfItem;
                        if (item != null)
                        {
                            return item.FindPropertyValue(m.Groups["subPath"].Value);
                        }

                        return null;
                    }

                    return property;
                }

                return null;
            }

            return null;
        }
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("{0} Properties count: {1}", this.Name, this.Properties != null ? this.Properties.Count : 0);
        }
        /// <summary>
        /// Determines whether the specified property name contains property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        ///   <c>true</c> if the specified property name contains property; otherwise, <c>false</c>.
        /// </returns>
        private bool ContainsProperty(string propertyName)
        {
            string lowerName = propertyName.ToLower();
            return this.Properties.Keys.Any(p => p.ToLower() == lowerName);
        }
        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private object GetProperty(string propertyName)
        {
            string lowerName = propertyName.ToLower();
            foreach (var kvPair in this.Properties)
            {
                if (kvPair.Key.ToLower() == lowerName)
                {
                    return kvPair.Value;
                }
            }

            return this.Properties[propertyName];
        }
    }
}
