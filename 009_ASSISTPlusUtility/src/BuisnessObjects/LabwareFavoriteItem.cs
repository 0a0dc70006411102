/*
 * An XML-serializable entry whose Type is written as an attribute and whose Name is the element
 * text.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects
{
    public class LabwareFavoriteItem 
    {

        [XmlAttribute]
        public string Type { get; set; }

        [XmlText]
        public string Name { get; set; }

    }

}
