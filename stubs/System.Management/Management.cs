// Stands for Windows WMI (System.Management) on this machine. Mono's System.Management throws
// NotImplementedException; this assembly has the same name and version (4.0.0.0), sits beside the program and is
// loaded instead. It answers WQL queries and class enumerations from a machine description file (see Machine.cs):
// the file named by the environment variable WMI_MACHINE_FILE, else machine.xml beside this assembly.
// Only the members that the callers (003 SystemManagement, 007 SystemQueryHelper/SystemInfoAdapter) use are written,
// with the real signatures, so that code compiled against the framework's reference assembly binds to them too.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class ManagementObjectSearcher : Component
    {
        private readonly string scope;
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString) : this(null, queryString)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Machine.Query(this.scope, this.queryString));
        }
    }

    public class ManagementClass : ManagementObject
    {
        // path: [\\server\]namespace:ClassName, e.g. \\.\root\wmi:MSSMBios_RawSMBiosTables
        public ManagementClass(string path)
            : base(Machine.ClassPath(path), new List<PropertyData>())
        {
        }

        // The description has no class hierarchy, so a deep enumeration lists the same instances as a shallow one.
        public ManagementObjectCollection GetInstances(EnumerationOptions options)
        {
            return new ManagementObjectCollection(Machine.Query(this.Path.NamespacePath, "SELECT * FROM " + this.Path.ClassName));
        }
    }

    public class EnumerationOptions
    {
        public bool EnumerateDeep { get; set; }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(this.objects.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Dispose does nothing in this stub; the real collection releases the WMI enumerator it
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator inner;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner)
            {
                this.inner = inner;
            }

            public ManagementBaseObject Current => this.inner.Current;

            object IEnumerator.Current => this.Current;

            public bool MoveNext() => this.inner.MoveNext();

            public void Reset() => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject : Component
    {
        private readonly ManagementPath path;

        internal ManagementBaseObject(ManagementPath path, List<PropertyData> properties)
        {
            this.path = path;
            this.Properties = new PropertyDataCollection(properties);
        }

        public PropertyDataCollection Properties { get; }

        public virtual ManagementPath ClassPath => this.path;

        public object this[string propertyName] => this.Properties[propertyName].Value;
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(ManagementPath path, List<PropertyData> properties) : base(path, properties)
        {
            this.Path = path;
        }

        public virtual ManagementPath Path { get; }
    }

    public class ManagementPath
    {
        internal ManagementPath(string namespacePath, string className)
        {
            this.Server = Environment.MachineName;
            this.NamespacePath = namespacePath;
            this.ClassName = className;
        }

        public string Server { get; }

        public string NamespacePath { get; }

        public string ClassName { get; }

        /// <summary>
        /// Gives only the server, namespace and class; for an instance, the real Path also names
        /// its key properties after the class name.
        /// </summary>
        public string Path => @"\\" + this.Server + @"\" + this.NamespacePath + ":" + this.ClassName;
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> properties;

        internal PropertyDataCollection(List<PropertyData> properties)
        {
            this.properties = properties;
        }

        public PropertyData this[string propertyName] =>
            this.properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase))
            ?? throw new ManagementException("Not found");

        public PropertyDataEnumerator GetEnumerator()
        {
            return new PropertyDataEnumerator(this.properties.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public class PropertyDataEnumerator : IEnumerator
        {
            private List<PropertyData>.Enumerator inner;

            internal PropertyDataEnumerator(List<PropertyData>.Enumerator inner)
            {
                this.inner = inner;
            }

            public PropertyData Current => this.inner.Current;

            object IEnumerator.Current => this.Current;

            public bool MoveNext() => this.inner.MoveNext();

            public void Reset() => throw new NotSupportedException();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, string origin, object value)
        {
            this.Name = name;
            this.Origin = origin;
            this.Value = value;
        }

        public string Name { get; }

        // The class that declares the property.
        public string Origin { get; }

        public object Value { get; }

        /// <summary>
        /// This stub reads IsArray from the value, so a NULL property never counts as an array; the
        /// real IsArray follows the property's CIM type, whatever its value.
        /// </summary>
        public bool IsArray => this.Value is Array;
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
