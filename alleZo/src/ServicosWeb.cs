/*
 * Each operation method hands its XmlNode to ClienteNFe.Invocar. Invocar builds the SOAP namespace
 * from the class's simple name and the action from the calling method's name through
 * CallerMemberName, so these names form the wire contract and renaming one changes what is sent.
 * Classes deriving from ClienteNFeCabec send an nfeCabecMsg header read from nfeCabecMsgValue on
 * each call, while ClienteNFe subclasses send no header. Two classes that share both class and
 * method name build identical requests and differ only in the Url given to the instance.
 */
using System.Xml;

// Referências web dos serviços da NF-e e NFC-e: uma classe por serviço, com a sua operação;
// o código SOAP comum está em ClienteSoap.cs.
namespace alleZo.br.gov.fazenda.svc.wwwConsulta4
{
    /// <summary>
    /// The class sets no Url, and Endereco parses the inherited Url with new Uri(Url), so an
    /// address must be assigned on the instance before the first call.
    /// </summary>
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        /// <summary>
        /// The namespace becomes the wsdl base plus "NFeConsultaProtocolo4", and CallerMemberName
        /// supplies "nfeConsultaNF", so the action ends in "NFeConsultaProtocolo4/nfeConsultaNF".
        /// </summary>
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.fazenda.svc.wwwEnviar4
{
    /// <summary>
    /// Derives from ClienteNFe, whose Cabecalho returns null, so Enviar writes the envelope with no
    /// soap:Header element at all.
    /// </summary>
    public class NFeAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// The batch XML is wrapped in nfeDadosMsg under the "NFeAutorizacao4" namespace, and the
        /// action ends in "NFeAutorizacao4/nfeAutorizacaoLote".
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.fazenda.svc.wwwEvento4
{
    /// <summary>
    /// The C# namespace plays no part in the message: every class named NFeRecepcaoEvento4 gets the
    /// same SOAP namespace from GetType().Name.
    /// </summary>
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        /// <summary>
        /// Passing an XmlDocument sends only its DocumentElement, so a declaration or comments
        /// outside the root never reach the Body. The action ends in
        /// "NFeRecepcaoEvento4/nfeRecepcaoEvento".
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.fazenda.svc.wwwRetorno4
{
    /// <summary>
    /// Like the other version-4 clients, it inherits the parameterless Cabecalho, so no state on
    /// the instance affects the request except Url and the inherited transport settings.
    /// </summary>
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// The result is the FirstChild of the first element inside the SOAP Body. The action ends
        /// in "NFeRetAutorizacao4/nfeRetAutorizacaoLote".
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.fazenda.svc.wwwServico4
{
    /// <summary>
    /// Certificates, timeout and proxy set on this instance reach the request because Enviar
    /// obtains it through GetWebRequest.
    /// </summary>
    public class NFeStatusServico4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeStatusServico4/nfeStatusServicoNF". A SOAP Fault in the reply is
        /// thrown as a SoapException carrying the Reason text, and nothing is returned.
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfceConsulta4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        /// <summary>
        /// Same class and method name as the other NFeConsultaProtocolo4 clients, so the request
        /// body and action are identical and only the address on the instance tells them apart.
        /// </summary>
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfceEnviar4
{
    /// <summary>
    /// An HTTP error status with a response body is still parsed as SOAP, so a Fault sent with a
    /// 500 status surfaces as a SoapException rather than a WebException.
    /// </summary>
    public class NFeAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// If the server answers with a body that is not XML, Enviar throws a WebException with the
        /// numeric status code and status description instead of returning.
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfceEvento4
{
    /// <summary>
    /// SOAP 1.2 is always used here, so the action travels inside the Content-Type as
    /// action="...NFeRecepcaoEvento4/nfeRecepcaoEvento" and no SOAPAction header is added.
    /// </summary>
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfceRetorno4
{
    /// <summary>
    /// The response is decoded as UTF-8 and read to the end before parsing, regardless of the
    /// charset the server declares.
    /// </summary>
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// If the first Body element has no child nodes, FirstChild is null and this method returns
        /// null instead of throwing.
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeConsulta
{
    /// <summary>
    /// As a ClienteNFeCabec subclass, the header is sent only while nfeCabecMsgValue is non-null;
    /// with it null the request carries no nfeCabecMsg.
    /// </summary>
    public class NfeConsulta2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeConsulta2/nfeConsultaNF2", and the nfeCabecMsg header is declared
        /// in the same "NfeConsulta2" namespace as nfeDadosMsg.
        /// </summary>
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    /// <summary>
    /// Adds no members to CabecalhoNFe. An instance can be assigned to nfeCabecMsgValue because it
    /// is a CabecalhoNFe, and Invocar reads only cUF and versaoDados.
    /// </summary>
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfeConsulta4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeConsultaProtocolo4/nfeConsultaNF", the same action the other
        /// consultation clients of this version send.
        /// </summary>
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeEnviar4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// A null nfeDadosMsg fails when Invocar reads OuterXml, before any request is made.
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeEvento
{
    /// <summary>
    /// cUF and versaoDados pass through SecurityElement.Escape, and a null field becomes an empty
    /// element; for example, a null cUF is written as &lt;cUF&gt;&lt;/cUF&gt;.
    /// </summary>
    public class RecepcaoEvento : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "RecepcaoEvento/nfeRecepcaoEvento", and the header and body both use
        /// the "RecepcaoEvento" namespace.
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    /// <summary>
    /// Every namespace declares its own nfeCabecMsg, but they are interchangeable for Invocar
    /// because it reads only the two inherited fields.
    /// </summary>
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfeEvento4
{
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        /// <summary>
        /// The event XML is inserted through OuterXml without re-escaping, so the element's markup
        /// reaches the Body exactly as the node serializes it.
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeInut4
{
    /// <summary>
    /// With no header, the only per-call input is the XmlNode, so reusing one instance for several
    /// calls sends nothing left over from earlier calls.
    /// </summary>
    public class NFeInutilizacao4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeInutilizacao4/nfeInutilizacaoNF".
        /// </summary>
        public XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeInutilizacao
{
    /// <summary>
    /// The header and body share the "NfeInutilizacao2" namespace because Invocar computes ns once
    /// and uses it in both strings.
    /// </summary>
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeInutilizacao2/nfeInutilizacaoNF2"; the version suffix in the
        /// method name is sent as part of the operation.
        /// </summary>
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    /// <summary>
    /// Exists so the header type can be named alongside this namespace's client; it behaves the
    /// same as CabecalhoNFe.
    /// </summary>
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfePro
{
    /// <summary>
    /// nfeCabecMsgValue is a public field read on every call, so changing it between two calls
    /// changes the header of the next request.
    /// </summary>
    public class NfeAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeAutorizacao/nfeAutorizacaoLote", with no version digit in the
        /// namespace because the class name has none.
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfeRecibo
{
    /// <summary>
    /// NfeRetAutorizacao sends a header, while NFeRetAutorizacao4 sends none; both return the node
    /// inside the reply's first Body element.
    /// </summary>
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRetAutorizacao/nfeRetAutorizacaoLote".
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfeRecibo4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        /// <summary>
        /// Like every ClienteNFe call, the request is written with an explicit ContentLength
        /// computed from the UTF-8 bytes, so characters outside ASCII count as more than one byte.
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfeServico
{
    /// <summary>
    /// Uses SOAP 1.2 like every NF-e client here, even though it also sends the nfeCabecMsg header.
    /// </summary>
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeStatusServico2/nfeStatusServicoNF2".
        /// </summary>
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfeServico4
{
    /// <summary>
    /// The class name starts with "Nfe", so the namespace and action use "NfeStatusServico4", which
    /// differs in case from the NFeStatusServico4 clients; renaming the class changes the namespace
    /// that is sent.
    /// </summary>
    public class NfeStatusServico4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NfeStatusServico4/nfeStatusServicoNF".
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.sefazrs.nfehom
{
    public class NfeAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// Same contract as the other NfeAutorizacao clients; only the address set on the instance
        /// selects the server.
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfehomConsulta
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeConsulta2/nfeConsultaNF2", exactly as for the other NfeConsulta2
        /// clients.
        /// </summary>
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfehomEvento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        /// <summary>
        /// A Fault without a Reason/Text element is reported with the whole Fault's InnerText as
        /// the SoapException message.
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfehomInutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfehomRecibo
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// A reply whose Body has no element throws a SoapException ("Resposta sem corpo SOAP.")
        /// rather than returning null.
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.sefazrs.nfehomServico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        /// <summary>
        /// NFE_WS_URL, when set, replaces scheme, host and port of the Url but keeps its path and
        /// query.
        /// </summary>
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Consulta
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Enviar
{
    public class NfeAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Evento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Inutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Recepcao
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe.Servico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.br.gov.rs.svrs.nfe4
{
    /// <summary>
    /// The C# namespace name carries no version for the server; the "4" reaches the wire only
    /// through the class name NFeAutorizacao4.
    /// </summary>
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.svrs.nfeCancelar4
{
    /// <summary>
    /// Although its namespace differs, this client sends the same request as any other
    /// NFeRecepcaoEvento4 whose method is nfeRecepcaoEvento.
    /// </summary>
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeRecepcaoEvento4/nfeRecepcaoEvento".
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.svrs.nfeConsulta4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.svrs.nfeInut4
{
    public class NFeInutilizacao4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeInutilizacao4/nfeInutilizacaoNF".
        /// </summary>
        public XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.svrs.nfeRecibo4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.br.gov.rs.svrs.nfeServico4
{
    public class NfeStatusServico4 : ClienteNFe
    {
        /// <summary>
        /// Like 511's class, the "Nfe" casing goes into the namespace "NfeStatusServico4" as
        /// written.
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.consultaDestAN
{
    /// <summary>
    /// Sends a header, so nfeCabecMsgValue should be filled before calling if the server expects
    /// cUF and versaoDados.
    /// </summary>
    public class NFeConsultaDest : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NFeConsultaDest/nfeConsultaNFDest", and the body goes in nfeDadosMsg
        /// under the "NFeConsultaDest" namespace.
        /// </summary>
        public XmlNode nfeConsultaNFDest(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.enviarNFeHomRS4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.manifestoAN
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "RecepcaoEvento/nfeRecepcaoEvento", identical to the other
        /// RecepcaoEvento clients.
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomChave
{
    /// <summary>
    /// The version appears in the class name, so the namespace is "NfeConsulta3" while the
    /// operation name carries no suffix.
    /// </summary>
    public class NfeConsulta3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeConsulta3/nfeConsultaNF", unlike NfeConsulta2, whose operation is
        /// "nfeConsultaNF2".
        /// </summary>
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomChaveRS
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeConsulta2/nfeConsultaNF2".
        /// </summary>
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomChaveRS4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceHomEnviar
{
    /// <summary>
    /// NfeAutorizacao3 keeps the version in the namespace "NfeAutorizacao3" while the operation
    /// stays "nfeAutorizacaoLote".
    /// </summary>
    public class NfeAutorizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeAutorizacao3/nfeAutorizacaoLote".
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomEnviar4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceHomEnviarRS
{
    public class NfeAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomEnviarRS4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceHomEvento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomRecibo
{
    /// <summary>
    /// The class and operation names differ from NfeRetAutorizacao: the namespace is
    /// "NfeRetAutorizacao3" and the operation has no "Lote".
    /// </summary>
    public class NfeRetAutorizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRetAutorizacao3/nfeRetAutorizacao".
        /// </summary>
        public XmlNode nfeRetAutorizacao(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomReciboRS
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomReciboRS4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceHomServico
{
    /// <summary>
    /// The namespace is "NfeStatusServico3", and the header is sent when nfeCabecMsgValue is set.
    /// </summary>
    public class NfeStatusServico3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeStatusServico3/nfeStatusServicoNF".
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceHomServico4
{
    public class NFeStatusServico4 : ClienteNFe
    {
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceProChave
{
    public class NfeConsulta3 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProChaveRS
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProEnviar
{
    public class NfeAutorizacao3 : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProEnviar4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceProEnviarRS
{
    public class NfeAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProEvento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProEvento4
{
    /// <summary>
    /// The method name differs from the other NFeRecepcaoEvento4 clients, and CallerMemberName
    /// sends that name as the operation.
    /// </summary>
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeRecepcaoEvento4/nfeRecepcaoEventoNF", not
        /// ".../nfeRecepcaoEvento"; renaming this method to match the others would change the
        /// action sent.
        /// </summary>
        public XmlNode nfeRecepcaoEventoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceProInutil
{
    /// <summary>
    /// Here the version suffix is in both names, giving namespace "NfeInutilizacao3".
    /// </summary>
    public class NfeInutilizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeInutilizacao3/nfeInutilizacaoNF3", unlike the NfeInutilizacao3
        /// clients whose method is nfeInutilizacaoNF.
        /// </summary>
        public XmlNode nfeInutilizacaoNF3(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProRecibo
{
    public class NfeRetAutorizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRetAutorizacao3/nfeRetAutorizacao".
        /// </summary>
        public XmlNode nfeRetAutorizacao(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProRecibo4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfceProReciboRS
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProServico
{
    public class NfeStatusServico3 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfceProServico4
{
    public class NFeStatusServico4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeStatusServico4/nfeStatusServicoNF".
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfe3ConsultaPR
{
    public class NfeConsulta3 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe3EventoPR
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe3InutilizacaoPR
{
    public class NfeInutilizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeInutilizacao3/nfeInutilizacaoNF", with no suffix on the
        /// operation.
        /// </summary>
        public XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe3ReciboPR
{
    public class NfeRetAutorizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// Same action as the other NfeRetAutorizacao3 clients:
        /// "NfeRetAutorizacao3/nfeRetAutorizacao".
        /// </summary>
        public XmlNode nfeRetAutorizacao(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe3ServicoPR
{
    public class NfeStatusServico3 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe3homologacaoPR
{
    public class NfeAutorizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeAutorizacao3/nfeAutorizacaoLote".
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.nfe4ConsultaPR
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfe4ReciboPR
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfe4homologacaoPR
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfeConsHomRS41
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        /// <summary>
        /// The C# namespace name is irrelevant on the wire; the action ends in
        /// "NFeConsultaProtocolo4/nfeConsultaNF".
        /// </summary>
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.nfeRecHomRS4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proCancelNFEPR3
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proCancelNFEPR4
{
    public class NFeRecepcaoEvento4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeRecepcaoEvento4/nfeRecepcaoEventoNF", following the method name.
        /// </summary>
        public XmlNode nfeRecepcaoEventoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proCancelNFePr
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proConsultaNfePr
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proConsultaNfePr3
{
    public class NfeConsulta3 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proConsultaNfePr4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proConsultaRetPr
{
    /// <summary>
    /// The namespace is "NfeRetRecepcao2", and the operation repeats the version as
    /// "nfeRetRecepcao2".
    /// </summary>
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRetRecepcao2/nfeRetRecepcao2".
        /// </summary>
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proConsultaRetPr3
{
    public class NfeRetAutorizacao3 : ClienteNFeCabec
    {
        public XmlNode nfeRetAutorizacao(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proConsultaRetPr4
{
    public class NFeRetAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proConsultarNFCe4
{
    public class NFeConsultaProtocolo4 : ClienteNFe
    {
        public XmlNode nfeConsultaNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proEnvioNfePr
{
    /// <summary>
    /// The namespace is "NfeRecepcao2", while the operation adds "Lote" before the version.
    /// </summary>
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRecepcao2/nfeRecepcaoLote2".
        /// </summary>
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proEnvioNfePr3
{
    public class NfeAutorizacao3 : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proEnvioNfePr4
{
    public class NFeAutorizacao4 : ClienteNFe
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proInutilizacaoPr
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeInutilizacao2/nfeInutilizacaoNF2".
        /// </summary>
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proInutilizacaoPr3
{
    public class NfeInutilizacao3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeInutilizacao3/nfeInutilizacaoNF".
        /// </summary>
        public XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proInutilizacaoPr4
{
    public class NFeInutilizacao4 : ClienteNFe
    {
        public XmlNode nfeInutilizacaoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.proServicoPr
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeStatusServico2/nfeStatusServicoNF2".
        /// </summary>
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proServicoPr3
{
    public class NfeStatusServico3 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeStatusServico3/nfeStatusServicoNF".
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.proServicoPr4
{
    public class NFeStatusServico4 : ClienteNFe
    {
        /// <summary>
        /// The action ends in "NFeStatusServico4/nfeStatusServicoNF", with "NFe" casing, unlike the
        /// "Nfe" clients of the same service.
        /// </summary>
        public XmlNode nfeStatusServicoNF(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
}
namespace alleZo.svc.an.hom.consultaNFe
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.hom.enviar
{
    /// <summary>
    /// Sends the nfeCabecMsg header when nfeCabecMsgValue is set; the request shape matches every
    /// other NfeRecepcao2 client.
    /// </summary>
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.hom.evento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.hom.inutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.hom.recepcao
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.hom.servico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.consultaNFe
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.enviar
{
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.evento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.inutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.recepcao
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.an.pro.servico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.consultaNFe
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.enviar
{
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.evento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.inutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.recepcao
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.hom.servico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.consultaNFe
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.enviar
{
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.evento
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.inutilizacao
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.recepcao
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svc.rs.pro.servico
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svcanNFeAutorizacao3
{
    /// <summary>
    /// The class name has no version, so the namespace is "NfeAutorizacao" although the C#
    /// namespace mentions one.
    /// </summary>
    public class NfeAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeAutorizacao/nfeAutorizacaoLote".
        /// </summary>
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svcanNFeRetAutorizacao3
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeRetAutorizacao/nfeRetAutorizacaoLote".
        /// </summary>
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svrsHomNFeAutorizacao3
{
    public class NfeAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.svrsHomNFeRetAutorizacao3
{
    public class NfeRetAutorizacao : ClienteNFeCabec
    {
        public XmlNode nfeRetAutorizacaoLote(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsCancelNFePr
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsCancelNFeScan
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsConsultaNfePr
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsConsultaNfeScan
{
    public class NfeConsulta2 : ClienteNFeCabec
    {
        public XmlNode nfeConsultaNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsConsultaRetPr
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsConsultaRetScan
{
    public class NfeRetRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRetRecepcao2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsEnvioNfePr
{
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsEnvioNfeScan
{
    /// <summary>
    /// The action ends in "NfeRecepcao2/nfeRecepcaoLote2", the same as the other NfeRecepcao2
    /// clients.
    /// </summary>
    public class NfeRecepcao2 : ClienteNFeCabec
    {
        public XmlNode nfeRecepcaoLote2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsInutilizacaoPr
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsInutilizacaoScan
{
    public class NfeInutilizacao2 : ClienteNFeCabec
    {
        public XmlNode nfeInutilizacaoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsManifestoAN
{
    public class RecepcaoEvento : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "RecepcaoEvento/nfeRecepcaoEvento", and the header shares the
        /// "RecepcaoEvento" namespace.
        /// </summary>
        public XmlNode nfeRecepcaoEvento(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsServicoPr
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
namespace alleZo.wsServicoScan
{
    public class NfeStatusServico2 : ClienteNFeCabec
    {
        /// <summary>
        /// The action ends in "NfeStatusServico2/nfeStatusServicoNF2"; with nfeCabecMsgValue null,
        /// the request goes out without a header.
        /// </summary>
        public XmlNode nfeStatusServicoNF2(XmlNode nfeDadosMsg) { return Invocar(nfeDadosMsg); }
    }
    public class nfeCabecMsg : CabecalhoNFe { }
}
