/*
 * XmlSerializer shape of one named group of directories, with each directory written as a
 * "Directory" element.
 */
using System.Xml.Serialization;

namespace MissingFiles.Configuration {
    public sealed class DirectoryBundleConfiguration {

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Directory")]
        public DirectoryConfiguration[] Directories { get; set; }
    }
}
