using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Act.Shared.Utilities
{
    /// <summary>
    /// Objects kept by key in files of the user's local application data, so that another process
    /// of the same user reads what this one wrote.
    /// </summary>
    public class DevCache
    {
        private string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ACT", "DevCache");

        public void WriteObject(string key, object value)
        {
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(Path.Combine(folder, key)))
            {
                new BinaryFormatter().Serialize(stream, value);
            }
        }

        /// Returns null when nothing was written under the key.
        public object ReadObject(string key)
        {
            string path = Path.Combine(folder, key);
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
