/*
 * Strips a default-namespace declaration by editing the document's serialized text and reparsing
 * it into a new XmlDocument; the input document is left as it was.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Security;
using System.Xml.Serialization;
using System.ServiceModel;
namespace alleZo
{
    class Ferramentas
    {
        public XmlDocument RemoveNS(XmlDocument doc)
        {
            string attributeToRemove = "xmlns=\"http://www.portalfiscal.inf.br/nfe\"";

            string docWithoutNS = doc.OuterXml;
            // Every match in the text is removed, not just the one on the root.
            string docWithoutNS1 = Regex.Replace(docWithoutNS, attributeToRemove, "");
            XmlDocument docFinal = new XmlDocument();
            docFinal.LoadXml(docWithoutNS1);
            return docFinal; 
        }
    }
}
