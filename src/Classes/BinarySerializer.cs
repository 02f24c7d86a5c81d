/*
 * Writes an object graph to a file with BinaryFormatter and reads it back. CheckDeserialize tells
 * whether a file exists and reads back without throwing.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GartaLin.Classes
{
    public static class BinarySerializer
    {
        public static void Serialize(string path, object obj)
        {
            string directory = System.IO.Path.GetDirectoryName(path);
            // Makes a missing parent folder first; a bare file name has no directory and skips
            // this.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            // File.Create replaces any existing file.
            using (var stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }

        public static object Deserialize(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public static bool CheckDeserialize(string path)
        {
            if (!File.Exists(path))
                return false;

            try
            {
                Deserialize(path);
                return true;
            }
            catch (Exception)
            {
                // Any failure while reading counts as false, and the object that was read is
                // discarded.
                return false;
            }
        }
    }
}
