using alleZo.br.gov.fazenda.svc.wwwEvento4;
using alleZo.br.gov.rs.sefazrs.nfehomEvento;
using alleZo.br.gov.rs.sefazrs.nfeEvento;
using alleZo.br.gov.rs.sefazrs.nfeEvento4;
using alleZo.br.gov.rs.sefazrs.nfceEvento4;
using alleZo.br.gov.rs.svrs.nfe.Evento;
using alleZo.br.gov.rs.svrs.nfeCancelar4;
using alleZo.wsCancelNFeScan;
using alleZo.proCancelNFEPR4;
using alleZo.proCancelNFEPR3;
using alleZo.nfe3EventoPR;
using alleZo.nfceHomEvento;
using alleZo.nfceProEvento4;
using alleZo.proCancelNFePr;
using alleZo.wsCancelNFePr;
using alleZo.svc.rs.pro.evento;
using alleZo.svc.rs.hom.evento;
using alleZo.svc.an.pro.evento;
using alleZo.svc.an.hom.evento;
using System;
using System.Xml;
using System.Xml.Linq;

namespace alleZo
{
    /// <summary>
    /// Sends a signed cancellation event to one tax-authority event-reception service, picked by
    /// the tipoEndereco key. The reply is kept in xmlCancelNFe, and the outcome comes back as a
    /// string: null on success, or an exception message. One instance holds only the last reply, so
    /// calls that share an instance overwrite each other's results.
    /// </summary>
    class Cancelar
    {
        /// <summary>
        /// Holds the reply from the last call that reached the service. A failed call or an unknown
        /// key leaves it unchanged, so it can still hold an older reply. It stays null until the
        /// first successful call.
        /// </summary>
        XElement xmlCancelNFe;

        /// <summary>
        /// Read-only view of the last reply. Read it only after a cancel method has returned null.
        /// After an error string, or after an unmatched key, it still holds whatever was stored
        /// before.
        /// </summary>
        public XElement _xmlCancelNFe
        {
            get { return xmlCancelNFe; }
        }
        
        //=======================================================
        //Rotina para o cancelamento da NFe
        //=======================================================
        public string cancelarNfe(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCancel)
        {
            // Every failure is caught below and turned into a message string, so callers must
            // check the return value rather than wait for an exception. Such failures include a
            // missing certificate, a network or SOAP fault, or an input document with fewer than
            // two child nodes.
            try
            {
                //certificado
                Certificado x509cert = new Certificado();

                //endereços
                Enderecos enderecoCanc = new Enderecos();


                // Each key picks its own generated proxy type, because each service has its own
                // namespace and header class. A key that matches no branch sends nothing and
                // returns null, which looks the same as success. tipoAmbiente is never read, so
                // the environment comes only from the key.
                if (tipoEndereco == "000207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.wsCancelNFeScan.nfeCabecMsg cabCancelNfe = new alleZo.wsCancelNFeScan.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.wsCancelNFeScan.RecepcaoEvento cancelNfe = new alleZo.wsCancelNFeScan.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // The header's cUF is taken from the caller's UF parameter as it is, with no
                    // check that it matches the state the key points to.
                    cabCancelNfe.cUF = UF;

                    // versaoDados is the version of the event layout in the message header. It
                    // stays 1.00 in every branch, even in the methods named for 3.10 and 4.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header must be attached before the call below, or the SOAP request goes
                    // out without it.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // This rebuilds the reply as an XElement from its outer XML. If the reply is
                    // not an XmlElement, the cast gives null and this line throws a
                    // NullReferenceException, which the catch then returns as a message.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The reply is stored only after it has parsed, so a failed parse leaves the
                    // previous reply in place.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.proCancelNFePr.nfeCabecMsg cabCancelNfe = new alleZo.proCancelNFePr.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.proCancelNFePr.RecepcaoEvento cancelNfe = new alleZo.proCancelNFePr.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF again comes from the caller and is not checked against this key's state.
                    cabCancelNfe.cUF = UF;

                    // The same fixed layout version 1.00 as in every other header-based branch.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached to the proxy before it sends.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // Throws if the reply is not an element, and the catch returns that as a
                    // message.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is replaced only when the call has succeeded.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.wsCancelNFePr.nfeCabecMsg cabCancelNfe = new alleZo.wsCancelNFePr.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.wsCancelNFePr.RecepcaoEvento cancelNfe = new alleZo.wsCancelNFePr.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.rs.pro.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.rs.pro.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.rs.pro.evento.RecepcaoEvento cancelNfe = new alleZo.svc.rs.pro.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.rs.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.rs.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.rs.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.rs.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "990107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.an.pro.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.an.pro.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.an.pro.evento.RecepcaoEvento cancelNfe = new alleZo.svc.an.pro.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "990207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.an.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.an.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.an.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.an.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                // null means no exception was thrown. It is also returned when no key matched, so
                // null alone does not prove that anything was sent.
                return null;
            }
            catch (Exception e)
            {
                // Only the message is passed back. The exception type and stack trace are lost, so
                // callers cannot tell a certificate problem from a service fault except by the
                // text.
                return e.Message;
            }
        }

        //=======================================================
        //Rotina para o cancelamento da NFe e NFC-e V3.10
        //=======================================================
        public string cancelarNfe3(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCancel)
        {
            // This is the same flow as cancelarNfe, except that most branches take their URLs from
            // _Enderecos3. Some keys have their URLs written directly in the branch, and the NFC-e
            // keys exist only here and in cancelarNfe4.
            try
            {
                //certificado
                Certificado x509cert = new Certificado();

                //endereços
                Enderecos enderecoCanc = new Enderecos();


                // A key with no matching branch returns null without sending anything.
                if (tipoEndereco == "000207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.wsCancelNFeScan.nfeCabecMsg cabCancelNfe = new alleZo.wsCancelNFeScan.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.wsCancelNFeScan.RecepcaoEvento cancelNfe = new alleZo.wsCancelNFeScan.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The header version stays at 1.00 even though this method is for 3.10.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410107")
                {
                    //informações do cabeçalho do xml de cancelamento
                    alleZo.proCancelNFEPR3.nfeCabecMsg cabCancelNfe = new alleZo.proCancelNFEPR3.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.proCancelNFEPR3.RecepcaoEvento cancelNfe = new alleZo.proCancelNFEPR3.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410207")
                {
                    //informações do cabeçalho do xml de cancelamento
                    alleZo.nfe3EventoPR.nfeCabecMsg cabCancelNfe = new alleZo.nfe3EventoPR.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.nfe3EventoPR.RecepcaoEvento cancelNfe = new alleZo.nfe3EventoPR.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.svrs.nfe.Evento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.svrs.nfe.Evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.svrs.nfe.Evento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.svrs.nfe.Evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.rs.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.rs.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.rs.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.rs.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "430107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // This branch's URL is written into the code instead of coming from Enderecos,
                    // so a change to that table does not reach it.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "430207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // The URL is written into the branch, and carHomNFCeRS uses the same one.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                
                else if (tipoEndereco == "990107")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.an.pro.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.an.pro.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.an.pro.evento.RecepcaoEvento cancelNfe = new alleZo.svc.an.pro.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "990207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.an.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.an.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.an.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.an.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carHomNFCe")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.nfceHomEvento.nfeCabecMsg cabCancelNfe = new alleZo.nfceHomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.nfceHomEvento.RecepcaoEvento cancelNfe = new alleZo.nfceHomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // The NFC-e keys take their URLs from the code, not from Enderecos. cUF still
                    // comes from the caller.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carProNFCe")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.nfceProEvento.nfeCabecMsg cabCancelNfe = new alleZo.nfceProEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.nfceProEvento.RecepcaoEvento cancelNfe = new alleZo.nfceProEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carHomNFCeRS")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // This uses the same proxy and URL as key 430207.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carProNFCeRS")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfeEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfeEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // This uses the same proxy and URL as key 430107.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                // Here too, null is returned both on success and when no key matched.
                return null;
            }
            catch (Exception e)
            {
                // Only the exception message reaches the caller.
                return e.Message;
            }
        }

        //=======================================================
        //Rotina para o cancelamento da NFe e NFC-e V4.00
        //=======================================================
        public string cancelarNfe4(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlCancel)
        {
            // This is the 4.00 flow. Some branches use the NFeRecepcaoEvento4 proxies, which take
            // no nfeCabecMsg. The remaining branches still send a header with version 1.00.
            try
            {
                //certificado
                Certificado x509cert = new Certificado();

                //endereços
                Enderecos enderecoCanc = new Enderecos();


                // This sets TLS 1.2 for the whole process through ServicePointManager, and the
                // setting stays in force after this call returns. It must be set before any proxy
                // opens a connection.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // A key with no matching branch returns null without sending anything.
                if (tipoEndereco == "000207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.wsCancelNFeScan.nfeCabecMsg cabCancelNfe = new alleZo.wsCancelNFeScan.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.wsCancelNFeScan.RecepcaoEvento cancelNfe = new alleZo.wsCancelNFeScan.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410107")
                {
                    //fazer referencia com o webservices
                    alleZo.proCancelNFEPR4.NFeRecepcaoEvento4 cancelNfe = new alleZo.proCancelNFEPR4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4?wsdl";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEventoNF(xmlCancel.ChildNodes[1]);

                    // This proxy is called through nfeRecepcaoEventoNF rather than
                    // nfeRecepcaoEvento. The reply is parsed in the same way as in the other
                    // branches.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "410207")
                {
                    //informações do cabeçalho do xml de cancelamento
                    alleZo.nfe3EventoPR.nfeCabecMsg cabCancelNfe = new alleZo.nfe3EventoPR.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.nfe3EventoPR.RecepcaoEvento cancelNfe = new alleZo.nfe3EventoPR.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420107")
                {
                    // TLS 1.2 was already set above, so this line does not change the outcome.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.svrs.nfeCancelar4.NFeRecepcaoEvento4 cancelNfe = new alleZo.br.gov.rs.svrs.nfeCancelar4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // The reply is parsed in the same way. This proxy sends no header, so cUF is
                    // not sent from here.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "420207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.rs.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.rs.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.rs.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.rs.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "430107")
                {
                    // This repeats the process-wide TLS 1.2 setting made above.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfeEvento4.NFeRecepcaoEvento4 cancelNfe = new alleZo.br.gov.rs.sefazrs.nfeEvento4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // The 4.00 proxy sends no header. A reply that is not an element makes this
                    // line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "430207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                
                else if (tipoEndereco == "990107")
                {
                    //fazer referencia com o webservices
                    alleZo.br.gov.fazenda.svc.wwwEvento4.NFeRecepcaoEvento4 cancelNfe = new alleZo.br.gov.fazenda.svc.wwwEvento4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // The 4.00 proxy here gets its URL from _Enderecos3, the same lookup that the
                    // 3.10 method uses.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "990207")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.svc.an.hom.evento.nfeCabecMsg cabCancelNfe = new alleZo.svc.an.hom.evento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.svc.an.hom.evento.RecepcaoEvento cancelNfe = new alleZo.svc.an.hom.evento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = enderecoCanc._Enderecos3(tipoEndereco);

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carHomNFCe")
                {
                    //informações do cabeçalho do xml de cancelamento
                    alleZo.nfceHomEvento.nfeCabecMsg cabCancelNfe = new alleZo.nfceHomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.nfceHomEvento.RecepcaoEvento cancelNfe = new alleZo.nfceHomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carProNFCe")
                {
                    //fazer referencia com o webservices
                    alleZo.nfceProEvento4.NFeRecepcaoEvento4 cancelNfe = new alleZo.nfceProEvento4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4?wsdl";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEventoNF(xmlCancel.ChildNodes[1]);

                    // This reply comes from nfeRecepcaoEventoNF, as in the key 410107 branch.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carHomNFCeRS")
                {

                    //informações do cabeçalho do xml de cancelamento
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg cabCancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.nfeCabecMsg();

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento cancelNfe = new alleZo.br.gov.rs.sefazrs.nfehomEvento.RecepcaoEvento();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    // cUF comes from the caller and is not checked.
                    cabCancelNfe.cUF = UF;

                    // The event layout version is fixed at 1.00.
                    cabCancelNfe.versaoDados = "1.00";

                    // The header is attached before sending.
                    cancelNfe.nfeCabecMsgValue = cabCancelNfe;

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // A reply that is not an element makes this line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                else if (tipoEndereco == "carProNFCeRS")
                {

                    //fazer referencia com o webservices
                    alleZo.br.gov.rs.sefazrs.nfceEvento4.NFeRecepcaoEvento4 cancelNfe = new alleZo.br.gov.rs.sefazrs.nfceEvento4.NFeRecepcaoEvento4();

                    //endereco para o webservices
                    cancelNfe.Url = "https://nfce.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";

                    //certificados para comunicar com o webservices
                    cancelNfe.ClientCertificates.Add(x509cert.BuscaCertificado(numeroSerial));

                    //comunicação com o webservices
                    XmlNode respostaXml = cancelNfe.nfeRecepcaoEvento(xmlCancel.ChildNodes[1]);

                    // The 4.00 proxy sends no header. A reply that is not an element makes this
                    // line throw.
                    XElement xmlResposta = XElement.Parse((respostaXml as XmlElement).OuterXml);

                    // The last reply is stored here.
                    xmlCancelNFe = xmlResposta;
                }
                // null means either success or that no key matched.
                return null;
            }
            catch (Exception e)
            {
                // Only the exception message reaches the caller.
                return e.Message;
            }
        }
    }
}
