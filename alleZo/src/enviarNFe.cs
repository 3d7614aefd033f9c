/*
 * Sends an XML batch document to one of several remote web service proxies and keeps the service's
 * reply as an XElement on the instance. All three public methods follow the same path. Each
 * creates a fresh certificate helper and address helper and picks a proxy class by comparing
 * tipoEndereco against fixed string codes. It then sets the proxy URL, attaches a client
 * certificate found by serial number, calls the batch operation with the document's second
 * top-level node, and stores the re-parsed reply in xmlAutoNFe. The methods differ in the header
 * version they send ("2.00", "3.10" or none), in their proxy classes and in where their addresses
 * come from. Each returns null when nothing threw and the exception message otherwise, so callers
 * should check that string before reading _xmlAutoNFe.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using alleZo;

namespace alleZo
{
    /// <summary>
    /// The only state is the last stored reply, which survives between calls on the same instance.
    /// A matched send replaces it. A call that matches no code, or that throws before its
    /// assignment step, leaves the earlier reply in place.
    /// </summary>
    class enviarNfe
    {
        /// <summary>
        /// Null until the first successful send. It holds the root element of the service's reply,
        /// rebuilt as LINQ to XML from the returned node's OuterXml, so it does not share nodes
        /// with the proxy's XmlNode.
        /// </summary>
        private XElement xmlAutoNFe;
        /// <summary>
        /// Read-only access to the stored reply. Read it only after a method returned null, and
        /// only if the code passed was one the method recognises; otherwise it may still hold a
        /// reply from an earlier call.
        /// </summary>
        public XElement _xmlAutoNFe
        {
            get { return xmlAutoNFe; }
        }

        /// <summary>
        /// Sends with header version "2.00". Every branch takes its URL from Enderecos._Enderecos
        /// keyed by the same code, so that lookup must have an entry for each code tested here. A
        /// code outside the listed ones sends nothing and still returns null, the same result as a
        /// successful send, with xmlAutoNFe left as it was.
        /// </summary>
        public string autorizarNFe(string UF, string numeroSerial, string tipoEndereco, XmlDocument xmlNFe)
        {
            // The address lookup, certificate search, network call, cast and parse all sit inside
            // this try. A failure in any of them becomes a returned message rather than a thrown
            // exception.
            try
            {
                // Both helpers are created anew on every call; nothing is cached between sends, so
                // each call repeats the certificate search.
                Certificado cert = new Certificado();
                Enderecos lerEndereco = new Enderecos();
                // The branches are separate if statements rather than else-if, but the codes are
                // distinct literals, so at most one block runs per call. Example: "410201" fails
                // the first two tests, runs the wsEnvioNfePr block, fails the remaining tests and
                // reaches return null.
                if (tipoEndereco == "000201")
                {
                    // Header and client types come from the same generated namespace in each
                    // branch, because nfeCabecMsgValue is typed to that namespace's header class
                    // and will not accept another's.
                    alleZo.wsEnvioNfeScan.nfeCabecMsg cabecMsg = new wsEnvioNfeScan.nfeCabecMsg();
                    alleZo.wsEnvioNfeScan.NfeRecepcao2 autorizacao = new wsEnvioNfeScan.NfeRecepcao2();
                    // The code selects both the proxy class and the address. If one of these is
                    // changed without the other, requests go to an endpoint the proxy was not
                    // generated for.
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    // The certificate is searched for by the caller's serial on every call and
                    // added to this proxy's own certificate collection, so it applies only to this
                    // request.
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    // cUF is copied unchanged from the caller; no check of its content is made
                    // here.
                    cabecMsg.cUF = UF;
                    // Every branch of this method advertises layout version "2.00" in the header;
                    // autorizarNFe3 sends "3.10" with otherwise matching steps.
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    // ChildNodes[1] is the second top-level node of the document. The payload
                    // element must therefore sit there with exactly one node before it. A document
                    // whose root element is its first child would not have its root sent.
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    // The reply is cast with as. If it is not an XmlElement, the cast yields null,
                    // reading OuterXml throws NullReferenceException, and the catch turns that
                    // into a returned message.
                    XElement resultadoAutorizacao = XElement.Parse((xmlRetornoAutorizacao as XmlElement).OuterXml);
                    // Assignment is the last step, so an exception anywhere above leaves the
                    // previously stored reply untouched.
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Same steps as the block above, with only the proxy namespace changed; the
                // remaining blocks in this method follow the same shape.
                if (tipoEndereco == "410101")
                {
                    alleZo.proEnvioNfePr.nfeCabecMsg cabecMsg = new proEnvioNfePr.nfeCabecMsg();
                    alleZo.proEnvioNfePr.NfeRecepcao2 autorizacao = new proEnvioNfePr.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Paired with the proxy namespace wsEnvioNfePr, while "410101" above uses
                // proEnvioNfePr; the address comes from the same lookup in both cases.
                if (tipoEndereco == "410201")
                {
                    alleZo.wsEnvioNfePr.nfeCabecMsg cabecMsg = new wsEnvioNfePr.nfeCabecMsg();
                    alleZo.wsEnvioNfePr.NfeRecepcao2 autorizacao = new wsEnvioNfePr.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // These four blocks take their proxies from the svc namespaces, each with its own
                // generated classes, and otherwise repeat the steps unchanged.
                if (tipoEndereco == "420101")
                {
                    alleZo.svc.rs.pro.enviar.nfeCabecMsg cabecMsg = new svc.rs.pro.enviar.nfeCabecMsg();
                    alleZo.svc.rs.pro.enviar.NfeRecepcao2 autorizacao = new svc.rs.pro.enviar.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "420201")
                {
                    alleZo.svc.rs.hom.enviar.nfeCabecMsg cabecMsg = new svc.rs.hom.enviar.nfeCabecMsg();
                    alleZo.svc.rs.hom.enviar.NfeRecepcao2 autorizacao = new svc.rs.hom.enviar.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "990101")
                {
                    alleZo.svc.an.pro.enviar.nfeCabecMsg cabecMsg = new svc.an.pro.enviar.nfeCabecMsg();
                    alleZo.svc.an.pro.enviar.NfeRecepcao2 autorizacao = new svc.an.pro.enviar.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "990201")
                {
                    alleZo.svc.an.hom.enviar.nfeCabecMsg cabecMsg = new svc.an.hom.enviar.nfeCabecMsg();
                    alleZo.svc.an.hom.enviar.NfeRecepcao2 autorizacao = new svc.an.hom.enviar.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "2.00";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Reached both after a matched send and when no code matched. A null return means
                // nothing threw, not that a request was made.
                return null;
            }
            catch(Exception ex)
            {
                // The caller gets the exception text as the method's result. In this method, any
                // non-null return means the stored reply was not updated by this call.
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends with header version "3.10". It adds codes 430101 and 430201 and four text codes
        /// whose branches use their own proxies. Most branches call nfeAutorizacaoLote; "000201"
        /// keeps the older proxy and nfeRecepcaoLote2 with the newer header. Seven codes get their
        /// URL from Enderecos._Enderecos3, and the rest carry it as a literal in the code.
        /// </summary>
        public string autorizarNFe3(string UF, string numeroSerial, string tipoEndereco, XmlDocument xmlNFe)
        {
            try
            {
                Certificado cert = new Certificado();
                Enderecos lerEndereco = new Enderecos();
                // This block matches the "000201" block of autorizarNFe except for the header
                // version and the address lookup it calls.
                if (tipoEndereco == "000201")
                {
                    alleZo.wsEnvioNfeScan.nfeCabecMsg cabecMsg = new wsEnvioNfeScan.nfeCabecMsg();
                    alleZo.wsEnvioNfeScan.NfeRecepcao2 autorizacao = new wsEnvioNfeScan.NfeRecepcao2();
                    // _Enderecos3, not _Enderecos, so this method depends on that lookup holding
                    // entries for 000201, 410101, 410201, 420101, 420201, 990101 and 990201.
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // From here on the branches call nfeAutorizacaoLote instead of nfeRecepcaoLote2.
                // Payload selection, cast and reply parsing stay the same.
                if (tipoEndereco == "410101")
                {
                    alleZo.proEnvioNfePr3.nfeCabecMsg cabecMsg = new proEnvioNfePr3.nfeCabecMsg();
                    alleZo.proEnvioNfePr3.NfeAutorizacao3 autorizacao = new proEnvioNfePr3.NfeAutorizacao3();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    // Same payload node as the older operation, so one document shape serves both
                    // operations.
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "410201")
                {
                    alleZo.nfe3homologacaoPR.nfeCabecMsg cabecMsg = new nfe3homologacaoPR.nfeCabecMsg();
                    alleZo.nfe3homologacaoPR.NfeAutorizacao3 autorizacao = new nfe3homologacaoPR.NfeAutorizacao3();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "420101")
                {
                    // The client is created before the header here. The order has no effect,
                    // because the header is only attached once both objects exist.
                    alleZo.br.gov.rs.svrs.nfe.Enviar.NfeAutorizacao autorizacao = new br.gov.rs.svrs.nfe.Enviar.NfeAutorizacao();
                    alleZo.br.gov.rs.svrs.nfe.Enviar.nfeCabecMsg cabecMsg = new br.gov.rs.svrs.nfe.Enviar.nfeCabecMsg();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "420201")
                {
                    alleZo.svrsHomNFeAutorizacao3.nfeCabecMsg cabecMsg = new svrsHomNFeAutorizacao3.nfeCabecMsg();
                    alleZo.svrsHomNFeAutorizacao3.NfeAutorizacao autorizacao = new svrsHomNFeAutorizacao3.NfeAutorizacao();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "430101")
                {
                    alleZo.br.gov.rs.sefazrs.nfePro.nfeCabecMsg cabecMsg = new br.gov.rs.sefazrs.nfePro.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfePro.NfeAutorizacao autorizacao = new br.gov.rs.sefazrs.nfePro.NfeAutorizacao();
                    // The address is a literal in this branch, not taken from Enderecos. Changing
                    // it means editing this line; the same holds for 430201 and the four text-code
                    // branches below.
                    autorizacao.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "430201")
                {
                    alleZo.br.gov.rs.sefazrs.nfehom.nfeCabecMsg cabecMsg = new br.gov.rs.sefazrs.nfehom.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfehom.NfeAutorizacao autorizacao = new br.gov.rs.sefazrs.nfehom.NfeAutorizacao();
                    autorizacao.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // 990101 and 990201 use the same proxy namespace, so only the address returned by
                // _Enderecos3 for each code tells them apart.
                if (tipoEndereco == "990101")
                {
                    alleZo.svcanNFeAutorizacao3.nfeCabecMsg cabecMsg = new svcanNFeAutorizacao3.nfeCabecMsg();
                    alleZo.svcanNFeAutorizacao3.NfeAutorizacao autorizacao = new svcanNFeAutorizacao3.NfeAutorizacao();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Identical to the block above apart from the code handed to _Enderecos3, so the
                // endpoint chosen rests entirely on that lookup.
                if (tipoEndereco == "990201")
                {
                    alleZo.svcanNFeAutorizacao3.nfeCabecMsg cabecMsg = new svcanNFeAutorizacao3.nfeCabecMsg();
                    alleZo.svcanNFeAutorizacao3.NfeAutorizacao autorizacao = new svcanNFeAutorizacao3.NfeAutorizacao();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Codes from here on are text keys rather than six-digit strings. Each has its own
                // proxy namespace and a literal URL, and the remaining steps are unchanged.
                if (tipoEndereco == "envHomNFCe")
                {
                    alleZo.nfceHomEnviar.nfeCabecMsg cabecMsg = new nfceHomEnviar.nfeCabecMsg();
                    alleZo.nfceHomEnviar.NfeAutorizacao3 autorizacao = new nfceHomEnviar.NfeAutorizacao3();
                    autorizacao.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "envProNFCe")
                {
                    alleZo.nfceProEnviar.nfeCabecMsg cabecMsg = new nfceProEnviar.nfeCabecMsg();
                    alleZo.nfceProEnviar.NfeAutorizacao3 autorizacao = new nfceProEnviar.NfeAutorizacao3();
                    autorizacao.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // The two text codes ending in RS use proxies whose client class is NfeAutorizacao
                // rather than NfeAutorizacao3, with the same call and reply handling.
                if (tipoEndereco == "envHomNFCeRS")
                {
                    alleZo.nfceHomEnviarRS.nfeCabecMsg cabecMsg = new nfceHomEnviarRS.nfeCabecMsg();
                    alleZo.nfceHomEnviarRS.NfeAutorizacao autorizacao = new nfceHomEnviarRS.NfeAutorizacao();
                    autorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "envProNFCeRS")
                {
                    alleZo.nfceProEnviarRS.nfeCabecMsg cabecMsg = new nfceProEnviarRS.nfeCabecMsg();
                    alleZo.nfceProEnviarRS.NfeAutorizacao autorizacao = new nfceProEnviarRS.NfeAutorizacao();
                    autorizacao.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // As in autorizarNFe, null covers both a completed send and a code that matched no
                // branch.
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Forces TLS 1.2 and then, for every code except "000201", uses version-4 proxies that
        /// take no header object, so UF is ignored in those branches. Every version-4 address is a
        /// literal. Only "000201" goes through _Enderecos3, with the older proxy and header "3.10".
        /// Two branches also write the reply to a file after storing it.
        /// </summary>
        public string autorizarNFe4(string UF, string numeroSerial, string tipoEndereco, XmlDocument xmlNFe)
        {
            try
            {
                Certificado cert = new Certificado();
                Enderecos lerEndereco = new Enderecos();
                // ServicePointManager.SecurityProtocol is a process-wide static. After this runs,
                // later connections that rely on it, including those made by autorizarNFe and
                // autorizarNFe3, offer only TLS 1.2, because the assignment replaces the whole
                // setting rather than adding to it.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // Repeats autorizarNFe3's "000201" block, including header "3.10" and the
                // nfeRecepcaoLote2 operation.
                if (tipoEndereco == "000201")
                {
                    alleZo.wsEnvioNfeScan.nfeCabecMsg cabecMsg = new wsEnvioNfeScan.nfeCabecMsg();
                    alleZo.wsEnvioNfeScan.NfeRecepcao2 autorizacao = new wsEnvioNfeScan.NfeRecepcao2();
                    autorizacao.Url = lerEndereco._Enderecos3(tipoEndereco);
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    cabecMsg.cUF = UF;
                    cabecMsg.versaoDados = "3.10";
                    autorizacao.nfeCabecMsgValue = cabecMsg;
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeRecepcaoLote2(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "410101")
                {
                    // No header is built or attached for the version-4 proxies, which is why UF
                    // goes unused in this branch and every one below it.
                    alleZo.proEnvioNfePr4.NFeAutorizacao4 autorizacao = new proEnvioNfePr4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4?wsdl";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    // Payload selection through ChildNodes[1] and reply parsing match the older
                    // methods, so callers can pass the same document to all three.
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "410201")
                {
                    alleZo.nfe4homologacaoPR.NFeAutorizacao4 autorizacao = new nfe4homologacaoPR.NFeAutorizacao4();
                    autorizacao.Url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4?wsdl";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "420101")
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    alleZo.br.gov.rs.svrs.nfe4.NFeAutorizacao4 autorizacao = new br.gov.rs.svrs.nfe4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "420201")
                {
                    // Uses the same proxy class as 420101; only the literal URL differs, so the
                    // code alone decides which endpoint receives the batch.
                    alleZo.br.gov.rs.svrs.nfe4.NFeAutorizacao4 autorizacao = new br.gov.rs.svrs.nfe4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "430101")
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    alleZo.br.gov.rs.sefazrs.nfeEnviar4.NFeAutorizacao4 autorizacao = new br.gov.rs.sefazrs.nfeEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    // The reply is stored before the file is written. If the save below throws,
                    // the property already holds the new reply even though the method returns an
                    // error message.
                    this.xmlAutoNFe = resultadoAutorizacao;
                    // Writes the reply to a fixed path, making the folder when it is missing, and
                    // overwrites it on every call.
                    System.IO.Directory.CreateDirectory("C:\\Prisarix");
                    this.xmlAutoNFe.Save("C:\\Prisarix\\XMLenvio.xml");
                }
                // Uses its own proxy namespace, separate from the 430101 branch, and does not
                // write the reply to disk.
                if (tipoEndereco == "430201")
                {
                    alleZo.enviarNFeHomRS4.NFeAutorizacao4 autorizacao = new enviarNFeHomRS4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // 990101 and 990201 share one proxy class, with the literal URL as the only
                // difference between them.
                if (tipoEndereco == "990101")
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    alleZo.br.gov.fazenda.svc.wwwEnviar4.NFeAutorizacao4 autorizacao = new br.gov.fazenda.svc.wwwEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://www.svc.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "990201")
                {
                    alleZo.br.gov.fazenda.svc.wwwEnviar4.NFeAutorizacao4 autorizacao = new br.gov.fazenda.svc.wwwEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://hom.svc.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // The two PR-style text codes use separate version-4 proxy namespaces and literal
                // URLs. They call the same nfeAutorizacaoLote operation as the numeric codes
                // above.
                if (tipoEndereco == "envHomNFCe")
                {
                    alleZo.nfceHomEnviar4.NFeAutorizacao4 autorizacao = new nfceHomEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4?wsdl";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "envProNFCe")
                {
                    alleZo.nfceProEnviar4.NFeAutorizacao4 autorizacao = new nfceProEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4?wsdl";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                if (tipoEndereco == "envHomNFCeRS")
                {
                    alleZo.nfceHomEnviarRS4.NFeAutorizacao4 autorizacao = new nfceHomEnviarRS4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                }
                // Unlike the homologation RS code above, this branch uses a proxy from a different
                // namespace and also saves the reply to disk after storing it.
                if (tipoEndereco == "envProNFCeRS")
                {
                    alleZo.br.gov.rs.sefazrs.nfceEnviar4.NFeAutorizacao4 autorizacao = new br.gov.rs.sefazrs.nfceEnviar4.NFeAutorizacao4();
                    autorizacao.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
                    autorizacao.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xmlRetornoAutorizacao = autorizacao.nfeAutorizacaoLote(xmlNFe.ChildNodes[1]);
                    System.Xml.Linq.XElement resultadoAutorizacao = System.Xml.Linq.XElement.Parse((xmlRetornoAutorizacao as System.Xml.XmlElement).OuterXml);
                    this.xmlAutoNFe = resultadoAutorizacao;
                    // Same fixed-path save as above.
                    System.IO.Directory.CreateDirectory("C:\\Prisarix");
                    this.xmlAutoNFe.Save("C:\\Prisarix\\XMLenvio.xml");
                }
                // Also returned for unknown codes. In the two branches that save to disk, a
                // non-null return from the catch can follow a successful send, because the reply
                // is stored before the write is attempted.
                return null;
            }
            catch (Exception ex)
            {
                // Only the message text is passed back.
                return ex.Message;
            }
        }
    }
}
