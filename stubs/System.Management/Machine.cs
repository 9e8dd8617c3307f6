// Stands for Windows WMI (System.Management) on this machine: the WMI repository that the stand-in reads.
// The machine description is the file named by the environment variable WMI_MACHINE_FILE, else machine.xml beside
// this assembly. It is read at each query, so a test may write it and a user may edit it while the program runs:
//   <machine>
//     <namespace name="root\cimv2">
//       <class name="Win32_BIOS">
//         <instance>
//           <Manufacturer>...</Manufacturer>                         string (the default type)
//           <SMBIOSMajorVersion type="uint16">3</SMBIOSMajorVersion>  any CIM type: boolean, uint8..uint64, sint8..sint64,
//                                                                     real32, real64, datetime (WMI's text form)
//           <ChassisTypes type="uint16[]"><item>10</item></ChassisTypes>  arrays list <item>s;
//           <SMBiosData type="uint8[]">00 18 00 00 ...</SMBiosData>   a uint8[] may be written as hex bytes instead
// A property the instance does not give is NULL. A class with no <instance> exists and has no instances.
// Queries: SELECT * | Prop[, Prop...] FROM Class [WHERE Prop = literal [AND ...]] (also <>); names and string
// comparisons are case-insensitive, as in WQL. Namespace paths may start with a server (\\.\root\cimv2): every
// namespace starts at "root", so a segment before it is taken as the server, which is always this machine
// (so \\root\wmi, as 007 writes it, reads as root\wmi). No scope means root\cimv2.
namespace System.Management
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    internal static class Machine
    {
        private static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+(?<class>\w+)(?:\s+WHERE\s+(?<where>.+?))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Condition = new Regex(
            @"^\s*(?<prop>\w+)\s*(?<op>=|<>|!=)\s*(?:'(?<value>[^']*)'|""(?<value>[^""]*)""|(?<value>\S+))\s*$");

        private static readonly Dictionary<string, Type> CimTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "string", typeof(string) }, { "datetime", typeof(string) }, { "boolean", typeof(bool) },
            { "uint8", typeof(byte) }, { "sint8", typeof(sbyte) }, { "uint16", typeof(ushort) }, { "sint16", typeof(short) },
            { "uint32", typeof(uint) }, { "sint32", typeof(int) }, { "uint64", typeof(ulong) }, { "sint64", typeof(long) },
            { "real32", typeof(float) }, { "real64", typeof(double) },
        };

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("WMI_MACHINE_FILE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Path.GetDirectoryName(typeof(Machine).Assembly.Location), "machine.xml")
                    : path;
            }
        }

        internal static ManagementPath ClassPath(string path)
        {
            int colon = path.IndexOf(':');
            return new ManagementPath(Namespace(path.Substring(0, colon)), path.Substring(colon + 1));
        }

        internal static List<ManagementObject> Query(string scope, string wql)
        {
            Match query = Select.Match(wql ?? string.Empty);
            List<Match> conditions = !query.Groups["where"].Success ? new List<Match>()
                : Regex.Split(query.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase).Select(c => Condition.Match(c)).ToList();
            if (!query.Success || conditions.Any(c => !c.Success))
            {
                throw new ManagementException("Invalid query");
            }

            XElement cls = Class(Namespace(scope), query.Groups["class"].Value);
            var path = new ManagementPath((string)cls.Parent.Attribute("name"), (string)cls.Attribute("name"));
            string props = query.Groups["props"].Value.Trim();
            string[] selected = props == "*" ? null : props.Split(',').Select(p => p.Trim()).ToArray();

            var result = new List<ManagementObject>();
            foreach (XElement instance in cls.Elements("instance"))
            {
                List<PropertyData> all = instance.Elements().Select(p => new PropertyData(p.Name.LocalName, path.ClassName, Value(p))).ToList();
                if (conditions.All(c => Holds(all, c)))
                {
                    result.Add(new ManagementObject(path, selected == null ? all
                        : selected.Select(name => Find(all, name) ?? new PropertyData(name, path.ClassName, null)).ToList()));
                }
            }

            return result;
        }

        private static string Namespace(string path)
        {
            List<string> parts = (path ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts.Count > 0 && !Same(parts[0], "root"))
            {
                parts.RemoveAt(0);
            }

            return parts.Count == 0 ? @"root\cimv2" : string.Join(@"\", parts);
        }

        private static XElement Class(string ns, string className)
        {
            XElement space = XDocument.Load(FilePath).Root.Elements("namespace").FirstOrDefault(n => Same((string)n.Attribute("name"), ns))
                ?? throw new ManagementException("Invalid namespace");
            return space.Elements("class").FirstOrDefault(c => Same((string)c.Attribute("name"), className))
                ?? throw new ManagementException("Invalid class");
        }

        private static bool Holds(List<PropertyData> properties, Match condition)
        {
            // As in WQL, NULL (and an array) compares false both ways.
            object value = Find(properties, condition.Groups["prop"].Value)?.Value;
            if (value == null || value is Array)
            {
                return false;
            }

            bool equal = Same(Convert.ToString(value, CultureInfo.InvariantCulture), condition.Groups["value"].Value);
            return condition.Groups["op"].Value == "=" ? equal : !equal;
        }

        private static object Value(XElement property)
        {
            string type = (string)property.Attribute("type") ?? "string";
            bool array = type.EndsWith("[]", StringComparison.Ordinal);
            if (!CimTypes.TryGetValue(array ? type.Substring(0, type.Length - 2) : type, out Type t))
            {
                throw new ManagementException("Unknown type " + type + " of " + property.Name.LocalName + " in " + FilePath);
            }

            if (!array)
            {
                return Convert.ChangeType(property.Value, t, CultureInfo.InvariantCulture);
            }

            if (t == typeof(byte) && !property.HasElements)
            {
                string hex = Regex.Replace(property.Value, @"\s+", string.Empty);
                return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            }

            List<XElement> items = property.Elements("item").ToList();
            Array values = Array.CreateInstance(t, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                values.SetValue(Convert.ChangeType(items[i].Value, t, CultureInfo.InvariantCulture), i);
            }

            return values;
        }

        private static PropertyData Find(List<PropertyData> properties, string name)
        {
            return properties.FirstOrDefault(p => Same(p.Name, name));
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
