/*
 * XmlSerializer shape of one directory: its display name and its file-system path, both read from
 * XML attributes.
 */
using System.Xml.Serialization;

namespace MissingFiles.Configuration {
    public sealed class DirectoryConfiguration {

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Path { get; set; }
    }
}
