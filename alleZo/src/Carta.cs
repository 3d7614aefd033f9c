/*
 * Sends event documents held in an XmlDocument to remote event-reception web services over
 * connections that carry a client certificate, and keeps the service's XML reply. The four public
 * methods share one pattern. Each picks a generated service client by a code string (or, in
 * enviarManifesto, by an environment number) and points it at a URL. It then attaches the
 * certificate that Certificado.BuscaCertificado finds for a serial number, sends the document's
 * second top-level node and parses the reply into an XElement. The only shared state is
 * xmlRetCarta, which callers read through _xmlRetCarta after a send; each method returns null when
 * no exception occurred and the exception message otherwise.
 */
using System;
using System.Xml;
using System.Net;
using System.Xml.Linq;
using System.Data.OleDb;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Runtime;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace alleZo
{
    /// <summary>
    /// Every method builds fresh Certificado, Enderecos and client objects on each call, so an
    /// instance can be reused for many sends. The stored reply from one send is replaced by the
    /// next send that gets a reply.
    /// </summary>
    class Carta
    {
        /// <summary>
        /// Last reply parsed from a service. It is written only after both the send and the parse
        /// succeed. A call that throws, or a code that matches no branch, leaves the earlier value
        /// in place, and the field is null until the first successful send.
        /// </summary>
        private XElement xmlRetCarta;

        /// <summary>
        /// Read-only view of the stored reply. Read it only after a send method has returned null.
        /// Null is also returned when no branch matched, and in that case this still holds the
        /// previous reply or null.
        /// </summary>
        public XElement _xmlRetCarta
        {
            get { return xmlRetCarta; }
        }

        /// <summary>
        /// Sends the event through the client chosen by tipoEndereco and takes each URL from
        /// Enderecos._Enderecos. Seven codes are handled; any other string skips every branch,
        /// sends nothing and returns null. For example, with "410107" the proCancelNFePr client
        /// gets the URL that _Enderecos("410107") returns. The header carries UF and "1.00", and
        /// the reply element replaces xmlRetCarta.
        /// </summary>
        public string enviarCarta(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCarta)
        {
            try
            {
                // Both helpers are created per call. BuscaCertificado supplies the client
                // certificate and _Enderecos the service URL for each branch.
                Certificado objcertificado = new Certificado();
                Enderecos objEndereco = new Enderecos();

                // Codes are compared with string ==, an exact, case-sensitive ordinal match. A
                // code with extra spaces or different letter case falls through to the null
                // return.
                if (tipoEndereco == "000207")
                {
                    var aut = new wsCancelNFeScan.nfeCabecMsg();
                    var cce = new wsCancelNFeScan.RecepcaoEvento();
                    // The client object is new on every call, so the URL has to be set before the
                    // send below and nothing carries over from an earlier send.
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    // The certificate found for numeroSerial is added to the client's certificate
                    // collection so that it goes out with the request. If BuscaCertificado throws,
                    // the catch block turns that into the returned message.
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    // The header is filled and then assigned to nfeCabecMsgValue so that the call
                    // below sends it with the body. cUF comes straight from the caller and
                    // versaoDados is fixed at "1.00".
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    // ChildNodes[1] is the document's second top-level node, not the document
                    // itself. When the document starts with an XML declaration, that node is the
                    // root element. XmlNodeList's indexer yields null instead of throwing when
                    // there is only one top-level node.
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    // The reply node is cast to XmlElement and re-parsed from its OuterXml into a
                    // separate LINQ to XML tree. A reply that is not an element makes the cast
                    // throw, and a null reply makes OuterXml throw. Both paths end in the catch
                    // block, so xmlRetCarta keeps its old value.
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410107")
                {
                    var aut = new proCancelNFePr.nfeCabecMsg();
                    var cce = new proCancelNFePr.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410207")
                {
                    var aut = new wsCancelNFePr.nfeCabecMsg();
                    var cce = new wsCancelNFePr.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420107")
                {
                    var aut = new alleZo.svc.rs.pro.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.rs.pro.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420207")
                {
                    // The client types used for 420207 here are also used unchanged for that code
                    // by enviarCarta3 and enviarCarta4.
                    var aut = new alleZo.svc.rs.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.rs.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990107")
                {
                    // 990107 and 990207 use the same client types in enviarCarta, enviarCarta3 and
                    // enviarCarta4. Only the URL lookup differs: _Enderecos here and _Enderecos3
                    // in the other two.
                    var aut = new alleZo.svc.an.pro.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.pro.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990207")
                {
                    var aut = new alleZo.svc.an.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }

                // Reached both after a successful send and when no branch matched, so a null
                // result alone does not prove that anything was sent.
                return null;
            }
            catch (Exception ex)
            {
                // Whatever failed (certificate lookup, URL lookup, the service call or the reply
                // cast), only the message text is returned. The exception type and stack trace are
                // dropped, so callers can tell failures apart only by that text.
                return ex.Message;
            }
        }

        /// <summary>
        /// Same pattern as enviarCarta, but URLs come from Enderecos._Enderecos3 and several codes
        /// use different client types. It handles eleven codes. Four of them (430107, 430207,
        /// carProNFCe and carProNFCeRS) use URLs written in place, and the last two of those are
        /// non-numeric codes.
        /// </summary>
        public string enviarCarta3(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCarta)
        {
            try
            {
                Certificado objcertificado = new Certificado();
                Enderecos objEndereco = new Enderecos();

                if (tipoEndereco == "000207")
                {
                    var aut = new wsCancelNFeScan.nfeCabecMsg();
                    var cce = new wsCancelNFeScan.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410107")
                {
                    // 410107 and 410207 use different client types here than in enviarCarta, so
                    // the two methods can reach different service contracts for the same code.
                    var aut = new proCancelNFEPR3.nfeCabecMsg();
                    var cce = new proCancelNFEPR3.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410207")
                {
                    var aut = new nfe3EventoPR.nfeCabecMsg();
                    var cce = new nfe3EventoPR.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420107")
                {
                    var aut = new alleZo.br.gov.rs.svrs.nfe.Evento.nfeCabecMsg();
                    var cce = new alleZo.br.gov.rs.svrs.nfe.Evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420207")
                {
                    var aut = new alleZo.svc.rs.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.rs.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "430107")
                {
                    var aut = new alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg();
                    var cce = new alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento();
                    // The URL is a fixed string here rather than a lookup, so a change in
                    // Enderecos does not affect this branch.
                    cce.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "430207")
                {
                    var aut = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();
                    var cce = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();
                    // As with 430107, the URL is fixed in place. The client types for this code
                    // are reused unchanged by enviarCarta4.
                    cce.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990107")
                {
                    var aut = new alleZo.svc.an.pro.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.pro.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990207")
                {
                    var aut = new alleZo.svc.an.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "carProNFCe")
                {
                    // The client types for carProNFCe appear only here and in enviarCarta4, which
                    // sends this code the same way with the same fixed URL.
                    var aut = new alleZo.nfceProEvento.nfeCabecMsg();
                    var cce = new alleZo.nfceProEvento.RecepcaoEvento();
                    cce.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "carProNFCeRS")
                {
                    // carProNFCeRS sends through the same client type and the same fixed URL as
                    // the 430107 branch, so the two codes behave identically in this method.
                    var aut = new alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg();
                    var cce = new alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento();
                    cce.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                // As in enviarCarta, null also comes back for a code that matched no branch.
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends a manifest event document and stores the reply in the same field the other methods
        /// use, so a manifest reply replaces any stored event reply. The target is chosen by
        /// tipoAmbiente alone: 1 and 2 each select their own client type and fixed URL. Any other
        /// number sends nothing and returns null.
        /// </summary>
        public string enviarManifesto(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlManifesto)
        {
            try
            {
                Certificado objcertificado = new Certificado();
                Enderecos objEndereco = new Enderecos();
                
                if (tipoAmbiente == 1)
                {
                    var aut = new manifestoAN.nfeCabecMsg();
                    var cce = new manifestoAN.RecepcaoEvento();
                    // Fixed URL for tipoAmbiente 1. The branch for 2 below uses a different fixed
                    // URL and a different client type.
                    cce.Url = "https://www.nfe.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    // As in the other methods, the second top-level node of xmlManifesto is sent,
                    // and the reply element is parsed into xmlRetCarta.
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlManifesto.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoAmbiente == 2)
                {
                    var aut = new wsManifestoAN.nfeCabecMsg();
                    var cce = new wsManifestoAN.RecepcaoEvento();
                    cce.Url = "https://hom.nfe.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlManifesto.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }

                // Null here means either success or a tipoAmbiente other than 1 or 2.
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Handles the same eleven codes as enviarCarta3. Four of them (410107, 420107, 430107 and
        /// carProNFCeRS) switch to NFeRecepcaoEvento4 clients, which take the XML directly with no
        /// nfeCabecMsg header object and use fixed URLs. The other seven codes are sent exactly as
        /// in enviarCarta3, including the _Enderecos3 lookups and fixed URLs.
        /// </summary>
        public string enviarCarta4(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCarta)
        {
            try
            {
                Certificado objcertificado = new Certificado();
                Enderecos objEndereco = new Enderecos();
                // ServicePointManager.SecurityProtocol is a static, process-wide setting.
                // Assigning Tls12 replaces the whole set of allowed protocols, and the new value
                // stays in effect after this method returns. Because it is set before the
                // branches, every call to this method applies it, even one whose code matches
                // nothing.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                if (tipoEndereco == "000207")
                {
                    var aut = new wsCancelNFeScan.nfeCabecMsg();
                    var cce = new wsCancelNFeScan.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410107")
                {
                    // This client has no header object, so the UF argument is not used for this
                    // code. The URL is written in place rather than looked up.
                    var nfe = new proCancelNFEPR4.NFeRecepcaoEvento4();
                    nfe.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4?wsdl";
                    nfe.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    // The method called here is nfeRecepcaoEventoNF. Every other client in this
                    // file is called through nfeRecepcaoEvento.
                    XmlNode xRetCarta = nfe.nfeRecepcaoEventoNF(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "410207")
                {
                    var aut = new nfe3EventoPR.nfeCabecMsg();
                    var cce = new nfe3EventoPR.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420107")
                {
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // Another client without a header object, using a fixed URL. The reply is
                    // cast, parsed and stored exactly as in every other branch.
                    var cce = new alleZo.br.gov.rs.svrs.nfeCancelar4.NFeRecepcaoEvento4();
                    cce.Url = "https://nfe.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "420207")
                {
                    var aut = new alleZo.svc.rs.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.rs.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "430107")
                {
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // Unlike enviarCarta3, 430107 here uses its own header-less client type and a
                    // different fixed URL.
                    var cce = new alleZo.br.gov.rs.sefazrs.nfeEvento4.NFeRecepcaoEvento4();
                    cce.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "430207")
                {
                    // 430207 keeps the header-based client and the same fixed URL it has in
                    // enviarCarta3.
                    var aut = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();
                    var cce = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();
                    cce.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990107")
                {
                    var aut = new alleZo.svc.an.pro.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.pro.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "990207")
                {
                    var aut = new alleZo.svc.an.hom.evento.nfeCabecMsg();
                    var cce = new alleZo.svc.an.hom.evento.RecepcaoEvento();
                    cce.Url = objEndereco._Enderecos3(tipoEndereco);
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "carProNFCe")
                {
                    var aut = new alleZo.nfceProEvento.nfeCabecMsg();
                    var cce = new alleZo.nfceProEvento.RecepcaoEvento();
                    cce.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    aut.cUF = UF;
                    aut.versaoDados = "1.00";
                    cce.nfeCabecMsgValue = aut;
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                else if (tipoEndereco == "carProNFCeRS")
                {
                    // carProNFCeRS no longer matches the 430107 path in this method: it has its
                    // own header-less client type and its own fixed URL.
                    var cce = new alleZo.br.gov.rs.sefazrs.nfceEvento4.NFeRecepcaoEvento4();
                    cce.Url = "https://nfce.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    cce.ClientCertificates.Add(objcertificado.BuscaCertificado(numeroSerial));
                    XmlNode xRetCarta = cce.nfeRecepcaoEvento(xmlCarta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse(((XmlElement)xRetCarta).OuterXml);
                    xmlRetCarta = xmlRetorno;
                }
                // Null here also covers a code that matched none of the eleven branches, in which
                // case nothing was sent and xmlRetCarta is unchanged.
                return null;
            }
            catch (Exception ex)
            {
                // Only the message text reaches the caller. The protocol setting made above stays
                // in effect even when the call fails.
                return ex.Message;
            }
        }
    }
}
