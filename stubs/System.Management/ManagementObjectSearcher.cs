// Stand-in for Windows' WMI (System.Management) on machines without it.
// It answers "SELECT * FROM <Class>" with one ManagementObject per line of the file <Class>.txt
// in the working folder, the line being the object's Name; none where there is no such file.
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// A WMI object: only its Name property is held.
    /// </summary>
    public class ManagementObject
    {
        private readonly string name;

        internal ManagementObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets a property: "Name", and null for any other.
        /// </summary>
        public object this[string propertyName] => propertyName == "Name" ? name : null;
    }

    /// <summary>
    /// Runs a WMI query against the class files of the working folder.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string class_name;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            class_name = queryString.Split(' ', StringSplitOptions.RemoveEmptyEntries).Last();
        }

        /// <summary>
        /// Gets the objects of the queried class.
        /// </summary>
        public ManagementObject[] Get()
        {
            string class_file = class_name + ".txt";
            if (!File.Exists(class_file))
                return new ManagementObject[0];
            return File.ReadAllLines(class_file).Where(line => line.Length > 0).Select(line => new ManagementObject(line)).ToArray();
        }
    }
}
