/*
 * Picks one of three file serializers by format: Newtonsoft JSON, XmlSerializer or DataContract
 * JSON. They share one base that owns the file handling. On write it creates the folder and
 * truncates the file; on read it returns default(T) for a missing or empty file and for any
 * exception. Each subclass only converts between stream and object, and each GetSerilizer call
 * creates a new one with no state.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using MovieMaker.Common.Model;
using Newtonsoft.Json;

namespace MovieMaker.Common.Factory
{
    /// <summary>
    /// File-based (de)serialisation. Serialize creates the file's folder and throws on I/O
    /// errors; DeSerialize gives default(T) for a missing, empty or unreadable file.
    /// </summary>
    public interface ISerializer
    {
        void Serialize(object obj, string filePath);

        T DeSerialize<T>(string filePath);
    }

    public static class SerializerFactory
    {
        /// <summary>The serializer for type, or null when the format has none.</summary>
        public static ISerializer GetSerilizer(SerializerProviderType type)
        {
            // Any value other than the three handled ones falls to default, so callers must check
            // the result for null.
            switch (type)
            {
                case SerializerProviderType.JSON:
                    return new NewtonsoftJsonSerializer();
                case SerializerProviderType.Xml:
                    return new XmlFileSerializer();
                case SerializerProviderType.DataJson:
                    return new DataContractJsonFileSerializer();
                default:
                    return null;
            }
        }

        private abstract class FileSerializer : ISerializer
        {
            public void Serialize(object obj, string filePath)
            {
                // GetFullPath comes first so that a bare file name yields the current folder,
                // since GetDirectoryName of a bare name is empty and CreateDirectory rejects that.
                string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(dir);
                // FileMode.Create truncates an existing file, so a Write that throws part way
                // leaves a partly written file.
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    Write(stream, obj);
                }
            }

            public T DeSerialize<T>(string filePath)
            {
                try
                {
                    // An empty file counts as a missing one and returns default(T) without any
                    // parse.
                    if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
                    {
                        return default(T);
                    }
                    // FileShare.Read lets other readers open the file at the same time.
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // A result of the wrong type, or null cast to a value type, throws here
                        // and is caught, which also gives default(T).
                        return (T)Read(stream, typeof(T));
                    }
                }
                catch (Exception)
                {
                    return default(T);
                }
            }

            protected abstract void Write(Stream stream, object obj);

            protected abstract object Read(Stream stream, Type type);
        }

        private sealed class NewtonsoftJsonSerializer : FileSerializer
        {
            protected override void Write(Stream stream, object obj)
            {
                // UTF8Encoding(false) writes no byte order mark. Disposing the writer closes the
                // stream, and the outer using then disposes it again without effect.
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    writer.Write(JsonConvert.SerializeObject(obj, Formatting.Indented));
                }
            }

            protected override object Read(Stream stream, Type type)
            {
                // StreamReader also honours a byte order mark if the file has one.
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return JsonConvert.DeserializeObject(reader.ReadToEnd(), type);
                }
            }
        }

        private sealed class XmlFileSerializer : FileSerializer
        {
            protected override void Write(Stream stream, object obj)
            {
                // The root element is named for the runtime type of obj, so reading the file back
                // needs that same type.
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }

            protected override object Read(Stream stream, Type type)
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        private sealed class DataContractJsonFileSerializer : FileSerializer
        {
            protected override void Write(Stream stream, object obj)
            {
                // The runtime type of obj is the data contract, so reading with a different type
                // may fail and give default(T).
                new DataContractJsonSerializer(obj.GetType()).WriteObject(stream, obj);
            }

            protected override object Read(Stream stream, Type type)
            {
                return new DataContractJsonSerializer(type).ReadObject(stream);
            }
        }
    }
}
