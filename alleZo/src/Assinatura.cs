using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace alleZo
{
    class Assinatura
    {
        #region Variaveis

        // Guarda o arquivo XML assinado
        private XmlDocument XMLDoc;

        // Retorna o arquivo XML assinado
        public XmlDocument XMLDocAssinado
        {
            get { return XMLDoc; }
        }
        #endregion

        #region AssinarNFe

        /// <summary>
        /// Metodo que assina a NFe
        /// </summary>
        /// <param name="numeroSerial">Número de Serie do Certificado</param>
        /// <param name="tag">TAG do XML que será assinada</param>
        /// <param name="xmlNFe">XmlDocument que será assinado</param>
        /// <returns></returns>
        public string AssinarNFe(string numeroSerial, string tag, XmlDocument xmlNFe)
        {
            try
            {
                // Busca a tag indicada
                foreach (XmlNode nodeObjectToSign in xmlNFe.GetElementsByTagName(tag))
                {
                    // Indica o elemento a ser assinado pelo seu atributo Id
                    Reference reference = new Reference();
                    // The element must carry an "Id" attribute; without one this throws and the
                    // caught message is returned. The reference points at that Id, e.g. Id
                    // "NFe123" gives "#NFe123".
                    reference.Uri = "#" + nodeObjectToSign.Attributes["Id"].InnerText;

                    // Adiciona transformadas (algoritmos que serão utilizados na assinatura)
                    XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                    // The enveloped transform makes the digest skip the Signature element, which
                    // is appended inside the signed element's parent after signing.
                    reference.AddTransform(env);

                    XmlDsigC14NTransform c14 = new XmlDsigC14NTransform();
                    reference.AddTransform(c14);

                    // Busca o certificado
                    Certificado certificado = new Certificado();
                    // The certificate is searched again on every element, by the same serial
                    // number.
                    X509Certificate2 x509 = certificado.BuscaCertificado(numeroSerial);

                    // Adiciona a assinatura ao XML
                    SignedXml signedXml = new SignedXml(xmlNFe);

                    // carrega a chave privada do certificado
                    signedXml.SigningKey = x509.PrivateKey;

                    // carrega os dados do certificado, utilizados para verificar a assinatura pela chave publica
                    KeyInfo keyInfo = new KeyInfo();
                    keyInfo.AddClause(new KeyInfoX509Data(x509));

                    // (Re)carrega a chave privada do certificado
                    signedXml.SigningKey = x509.PrivateKey;
                    // Adiciona o KeyInfo
                    signedXml.KeyInfo = keyInfo;
                    // Adiciona a Reference
                    signedXml.AddReference(reference);

                    // Computa a Assinatura
                    signedXml.ComputeSignature();

                    // Adiciona o no da assinatura no XML da NFe
                    nodeObjectToSign.ParentNode.AppendChild(signedXml.GetXml());

                    // XMLDoc is the caller's document itself, now carrying the signature.
                    this.XMLDoc = xmlNFe;
                }
                // Null means success, including when no element matches the tag, in which case
                // nothing is signed and XMLDoc stays as it was.
                return null;
            }
            catch (Exception ex)
            {
                // Only the message is returned; a failure partway through leaves earlier elements
                // already signed in xmlNFe.
                return ex.Message;
            }
        }
        #endregion

    }
}
