/*
 * Converts WMI ManagementObject results into plain WmiManagementItem records. The class name,
 * path, namespace and server are copied from the object's paths, and each property becomes a name,
 * origin and string-value triplet. AdaptWmiCollection applies the single-object conversion to
 * every element, keeping their order.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// SystemInfoAdapter definitions
    /// </summary>
    public static class SystemInfoAdapter
    {
        /// <summary>
        /// Adapts from WMI CimInstance to WmiManagementObject.
        /// </summary>
        /// <param name="mo">
        /// The cim instance.
        /// </param>
        /// <returns>
        /// The <see cref="WmiManagementItem"/>.
        /// </returns>
        public static WmiManagementItem AdaptWmiManagementObject(ManagementObject mo)
        {
            // A null object yields a null item rather than an empty one, and AdaptWmiCollection
            // adds that null to its list as is.
            if (mo == null)
            {
                return null;
            }

            var wmiManagementObject = new WmiManagementItem
            {
                ClassName = mo.Path.ClassName,
                ClassPath = mo.Path.Path,
                Namespace = mo.Path.NamespacePath,
                Endpoint = mo.ClassPath.Server
            };

            foreach (PropertyData propertyData in mo.Properties)
            {
                string value = null;
                if (propertyData.Value == null)
                {
                    // A null property is stored as an empty string, unlike an empty array, which
                    // leaves value null.
                    value = string.Empty;
                }
                else if (propertyData.IsArray)
                {
                    // Each element is followed by a comma, and the last one is trimmed below: an
                    // array {1, 2} builds "1,2," and ends as "1,2".
                    foreach (var data in (Array)propertyData.Value)
                    {
                        value = value + data.ToString() + ",";
                    }
                }
                else
                {
                    value = propertyData.Value.ToString();
                }

                if (!string.IsNullOrEmpty(value))
                {
                    // TrimEnd removes every trailing comma, so a scalar value "a,," is also stored
                    // as "a".
                    value = value.TrimEnd(',');
                }

                wmiManagementObject.WmiProperties.Add(new WmiTriplet(propertyData.Name, propertyData.Origin, value));
            }

            return wmiManagementObject;
        }

        /// <summary>
        /// The adapt wmi collection.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        /// <returns>
        /// The System.Collections.Generic.List`1[T -&gt; Torritix.Tribbles.Plugins.SystemInfo.WmiManagementItem].
        /// </returns>
        public static List<WmiManagementItem> AdaptWmiCollection(IEnumerable<ManagementObject> list)
        {
            // Null input returns null, not an empty list, so callers must check for both.
            if (list == null)
            {
                return null;
            }

            var wmiManagementItems = new List<WmiManagementItem>();
            foreach (var managementObject in list)
            {
                wmiManagementItems.Add(AdaptWmiManagementObject(managementObject));
            }

            return wmiManagementItems;
        }
    }
}
