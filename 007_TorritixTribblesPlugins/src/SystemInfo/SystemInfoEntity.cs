using System.Collections.Generic;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// The Wmi Triplet for name, oriin, value.
    /// </summary>
    public class WmiTriplet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WmiTriplet"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="origin">
        /// The origin.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public WmiTriplet(string name, string origin, string value)
        {
            this.Name = name;
            this.Origin = origin;
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Origin.
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// WmiManagementObject.
    /// </summary>
    public class WmiManagementItem
    {
        /// <summary>
        /// WMI properties
        /// </summary>
        private List<WmiTriplet> wmiProperties = new List<WmiTriplet>();

        /// <summary>
        /// Gets or sets WmiProperties.
        /// </summary>
        public List<WmiTriplet> WmiProperties { get { return this.wmiProperties; } set { this.wmiProperties = value; } }

        /// <summary>
        /// Gets or sets ClassName.
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// Gets or sets ClassPath.
        /// </summary>
        public string ClassPath { get; set; }

        /// <summary>
        /// Gets or sets Namespace.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Gets or sets Endpoint.
        /// </summary>
        public string Endpoint { get; set; }
    }
}
