/*
 * Root of the XML configuration. It holds the directory bundles, each written as a
 * "DirectoryBundle" element, and loads itself from a file.
 */
using System.IO;
using System.Xml.Serialization;

namespace MissingFiles.Configuration {
    public sealed class MissingFilesConfiguration {

        [XmlArrayItem("DirectoryBundle")]
        public DirectoryBundleConfiguration[] DirectoryBundles { get; set; }

        public static MissingFilesConfiguration Load(string path) {
            XmlSerializer serializer = new XmlSerializer(typeof(MissingFilesConfiguration));
            // The stream is disposed as soon as deserialization ends. Errors from opening or
            // parsing the file reach the caller.
            using (FileStream stream = File.OpenRead(path)) {
                return (MissingFilesConfiguration) serializer.Deserialize(stream);
            }
        }
    }
}
