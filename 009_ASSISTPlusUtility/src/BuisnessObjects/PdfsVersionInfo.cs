/*
 * XML model of a list of document versions under a root element named "Vialink".
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ASSIST_Plus.Utility.BuisnessObjects
{
    [XmlRoot(ElementName ="Vialink")]
    public class PdfsVersionInfo
    {
        /// <summary>
        /// When reading, Pdf elements become PdfVersionInfo and Manual elements become
        /// PdfVersionInfo2. When writing, each item's runtime type picks its element name.
        /// </summary>
        [XmlElement("Pdf", typeof(PdfVersionInfo))]
        [XmlElement("Manual", typeof(PdfVersionInfo2))]
        public List<PdfVersionInfo> Pdfs;
    }

    [XmlType(TypeName = "Pdf")]
    public class PdfVersionInfo
    {
        [XmlAttribute]
        public string Version { get; set; }
        [XmlText]
        public string FileName { get; set; }
    }
    [XmlType(TypeName = "Manual")]
    public class PdfVersionInfo2 : PdfVersionInfo
    {

    }
}
