/*
 * Sends a caller-built XML request to one service client picked by an address code and keeps the
 * parsed reply in a shared field that callers read through _xmlRetInutilizacao. The three public
 * methods follow one path: clear the reply, build a client, set its URL, attach the certificate
 * found by serial number, fill a header with UF and a data version where the client has one, post
 * the document's second child node, and convert the returned element to an XElement. They differ
 * in URL lookup, version text and which client classes serve each code. Every outcome is a string:
 * null on success, otherwise a message.
 */
using System;
using System.Xml.Linq;

namespace alleZo
{
    /// <summary>
    /// All three methods write the same reply field, so calls made at the same time on one instance
    /// overwrite each other's replies.
    /// </summary>
    class Inutilizacao
    {
        /// <summary>
        /// Cleared at the start of each call and set only when a request gets an answer.
        /// </summary>
        private XElement xmlRetInutilizacao;

        /// <summary>
        /// The methods return only a status string, so this property is the one way to reach the
        /// service's reply.
        /// </summary>
        public XElement _xmlRetInutilizacao
        {
            get { return xmlRetInutilizacao; }
        }

        /// <summary>
        /// Uses the 2.00 data layout. Returns null when a call succeeds; a code that matches no
        /// branch, or any exception, comes back as a message text instead.
        /// </summary>
        public string inutilizarNfe(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, System.Xml.XmlDocument xmlInut)
        {
            // Every failure inside is turned into a returned message, including certificate
            // lookup, the network call and a reply that is not an XmlElement; in that last case
            // the "as" cast yields null and reading OuterXml throws.
            try
            {
                Certificado certificado = new Certificado();
                Enderecos enderecos = new Enderecos();
                // The final null check depends on this reset; without it a reply left by an
                // earlier call would hide an unknown code and report success.
                xmlRetInutilizacao = null;
                // Codes are matched by exact, case-sensitive string equality. The branches are
                // separate ifs rather than else-ifs, but every code tested here is distinct, so at
                // most one branch runs per call.
                if (tipoEndereco == "000203") //SVSP
                {
                    wsInutilizacaoScan.NfeInutilizacao2 serv = new wsInutilizacaoScan.NfeInutilizacao2();
                    // The 2.00 method takes its URL from _Enderecos, keyed by the same code; the
                    // other two methods use _Enderecos3.
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    // The certificate is added before the request is sent so that the connection
                    // can present it; a lookup failure throws and ends up as the returned message.
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    // The header carries UF and the data version and must be assigned to
                    // nfeCabecMsgValue before the call for the client to send it.
                    wsInutilizacaoScan.nfeCabecMsg cabecalho = new wsInutilizacaoScan.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    // Index 1 is the second child of the document. For a document that begins with
                    // an XML declaration, index 0 is the declaration and index 1 is the root
                    // element, so the request is the root rather than the whole document.
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    // Round-tripping through OuterXml turns the XmlNode reply into a LINQ to XML
                    // element; the field is set only after parsing succeeds.
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                // Codes 410103 and 410203 each use a different client namespace; the request flow
                // is the same as in the first branch.
                if (tipoEndereco == "410103")
                {
                    proInutilizacaoPr.NfeInutilizacao2 serv = new proInutilizacaoPr.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    proInutilizacaoPr.nfeCabecMsg cabecalho = new proInutilizacaoPr.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "410203")
                {
                    wsInutilizacaoPr.NfeInutilizacao2 serv = new wsInutilizacaoPr.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    wsInutilizacaoPr.nfeCabecMsg cabecalho = new wsInutilizacaoPr.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                // 420103 and 420203 differ only in client namespace, svc.rs.pro versus svc.rs.hom,
                // and in the URL the lookup returns for each code.
                if (tipoEndereco == "420103") //SVRS
                {
                    svc.rs.pro.inutilizacao.NfeInutilizacao2 serv = new svc.rs.pro.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.rs.pro.inutilizacao.nfeCabecMsg cabecalho = new svc.rs.pro.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "420203") //SVRS
                {
                    svc.rs.hom.inutilizacao.NfeInutilizacao2 serv = new svc.rs.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.rs.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.rs.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                // The 990103 and 990203 pair follows the same pattern, using svc.an.pro and
                // svc.an.hom.
                if (tipoEndereco == "990103") //SVAN
                {
                    svc.an.pro.inutilizacao.NfeInutilizacao2 serv = new svc.an.pro.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.pro.inutilizacao.nfeCabecMsg cabecalho = new svc.an.pro.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "990203") //SVAN
                {
                    svc.an.hom.inutilizacao.NfeInutilizacao2 serv = new svc.an.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.an.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "2.00";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }
                // A matched branch either sets the field or throws, so null here means no code
                // matched. For example, tipoEndereco "999999" returns the message with "999999"
                // appended.
                if (xmlRetInutilizacao == null)
                    return "Código de endereço não atendido: " + tipoEndereco;
                return null;
            }
            catch (Exception myerr)
            {
                // Only the exception's Message is kept; the exception type, inner exceptions and
                // stack trace are not passed on.
                string erro = myerr.Message;
                return erro;
            }
        }

        /// <summary>
        /// Same flow as inutilizarNfe, but URLs come from _Enderecos3, the header declares version
        /// 3.10, and the method also handles 430103, 430203 and inuProNFCe. Some codes map to
        /// different client classes than in the 2.00 method.
        /// </summary>
        public string inutilizarNfe3(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, System.Xml.XmlDocument xmlInut)
        {
            try
            {
                Certificado certificado = new Certificado();
                Enderecos enderecos = new Enderecos();
                // Reset before any branch for the same reason as in the 2.00 method: the closing
                // null check relies on it.
                xmlRetInutilizacao = null;
                if (tipoEndereco == "000203") //SVSP
                {
                    wsInutilizacaoScan.NfeInutilizacao2 serv = new wsInutilizacaoScan.NfeInutilizacao2();
                    // The URL comes from _Enderecos3, so the same code can resolve to a different
                    // address than in the 2.00 method.
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    wsInutilizacaoScan.nfeCabecMsg cabecalho = new wsInutilizacaoScan.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    // The client class keeps its older name, but the header declares 3.10; the
                    // version text comes from this assignment, not from the class.
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "410103")
                {
                    // The classes whose names end in 3 expose nfeInutilizacaoNF instead of
                    // nfeInutilizacaoNF2, so the method called depends on which client a branch
                    // builds.
                    proInutilizacaoPr3.NfeInutilizacao3 serv = new proInutilizacaoPr3.NfeInutilizacao3();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    proInutilizacaoPr3.nfeCabecMsg cabecalho = new proInutilizacaoPr3.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "410203")
                {
                    // For 410203 the client comes from nfe3InutilizacaoPR, where the 2.00 method
                    // used wsInutilizacaoPr.
                    nfe3InutilizacaoPR.NfeInutilizacao3 serv = new nfe3InutilizacaoPR.NfeInutilizacao3();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    nfe3InutilizacaoPR.nfeCabecMsg cabecalho = new nfe3InutilizacaoPR.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "420103") //SVRS
                {
                    // For 420103 this method uses the br.gov.rs.svrs client, while the 2.00 method
                    // used svc.rs.pro for the same code.
                    br.gov.rs.svrs.nfe.Inutilizacao.NfeInutilizacao2 serv = new br.gov.rs.svrs.nfe.Inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    br.gov.rs.svrs.nfe.Inutilizacao.nfeCabecMsg cabecalho = new br.gov.rs.svrs.nfe.Inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "420203") //SVRS
                {
                    // 420203 still uses the same svc.rs.hom client as in the 2.00 method; only the
                    // URL lookup and the version text change.
                    svc.rs.hom.inutilizacao.NfeInutilizacao2 serv = new svc.rs.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.rs.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.rs.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "430103") //SEFAZ-RS
                {
                    br.gov.rs.sefazrs.nfeInutilizacao.NfeInutilizacao2 serv = new br.gov.rs.sefazrs.nfeInutilizacao.NfeInutilizacao2();
                    // The URL is a fixed literal rather than a lookup, so changes to the address
                    // table do not reach this branch.
                    serv.Url = "https://nfe.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";  //endereco da sefaz-rs
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    br.gov.rs.sefazrs.nfeInutilizacao.nfeCabecMsg cabecalho = new br.gov.rs.sefazrs.nfeInutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "430203") //SEFAZ-RS
                {
                    br.gov.rs.sefazrs.nfehomInutilizacao.NfeInutilizacao2 serv = new br.gov.rs.sefazrs.nfehomInutilizacao.NfeInutilizacao2();
                    // The 430203 branch also uses a fixed URL and its own client namespace,
                    // separate from the 430103 client.
                    serv.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";  //endereco da sefaz-rs
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    br.gov.rs.sefazrs.nfehomInutilizacao.nfeCabecMsg cabecalho = new br.gov.rs.sefazrs.nfehomInutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "990103") //SVAN
                {
                    // The SVAN branches match the 2.00 method apart from the URL lookup and the
                    // 3.10 header.
                    svc.an.pro.inutilizacao.NfeInutilizacao2 serv = new svc.an.pro.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.pro.inutilizacao.nfeCabecMsg cabecalho = new svc.an.pro.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "990203") //SVAN
                {
                    svc.an.hom.inutilizacao.NfeInutilizacao2 serv = new svc.an.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.an.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                // inuProNFCe is the only non-numeric code. Its client exposes nfeInutilizacaoNF3,
                // another operation name.
                if (tipoEndereco == "inuProNFCe") //Producao inutilizacao
                {
                    nfceProInutil.NfeInutilizacao3 serv = new nfceProInutil.NfeInutilizacao3();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    nfceProInutil.nfeCabecMsg cabecalho = new nfceProInutil.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF3(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }
                // As in the 2.00 method, null stands for success.
                if (xmlRetInutilizacao == null)
                    return "Código de endereço não atendido: " + tipoEndereco;
                // Reached only when a branch stored a reply.
                return null;
            }
            catch (Exception myerr)
            {
                // As in the 2.00 method, only the message text is returned, so callers must treat
                // any non-null result as an error.
                string erro = myerr.Message;
                return erro;
            }
        }

        /// <summary>
        /// Extends the 3.10 flow: it forces TLS 1.2 first, and for codes 410103, 410203, 420103 and
        /// 430103 it builds clients whose class names end in 4. Those clients use fixed URLs and
        /// get no header. The other codes reuse the 3.10 clients, lookups and header.
        /// </summary>
        public string inutilizarNfe4(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, System.Xml.XmlDocument xmlInut)
        {
            try
            {
                Certificado certificado = new Certificado();
                Enderecos enderecos = new Enderecos();
                // The reply is cleared before the protocol change and any branch, so the
                // unmatched-code check below stays valid.
                xmlRetInutilizacao = null;
                // ServicePointManager.SecurityProtocol is process-wide. This assignment allows
                // only TLS 1.2 for every later connection in the process, including calls made
                // later through inutilizarNfe and inutilizarNfe3.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12; //TLS 1.2
                if (tipoEndereco == "000203") //SVSP
                {
                    wsInutilizacaoScan.NfeInutilizacao2 serv = new wsInutilizacaoScan.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    wsInutilizacaoScan.nfeCabecMsg cabecalho = new wsInutilizacaoScan.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "410103")
                {
                    // No header is built in this branch: the version-4 client call takes only the
                    // request node, and the address is a literal rather than a lookup.
                    proInutilizacaoPr4.NFeInutilizacao4 serv = new proInutilizacaoPr4.NFeInutilizacao4();
                    serv.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4?wsdl";
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "410203")
                {
                    // 410203 uses the same proxyInutilizacaoPr4 class as 410103; only the URL
                    // differs.
                    proInutilizacaoPr4.NFeInutilizacao4 serv = new proInutilizacaoPr4.NFeInutilizacao4();
                    serv.Url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeInutilizacao4?wsdl";
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "420103") //SVRS
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12; //SVRS TLS 1.2
                    // Like the Paraná branches, this version-4 client gets a literal URL and no
                    // header.
                    br.gov.rs.svrs.nfeInut4.NFeInutilizacao4 serv = new br.gov.rs.svrs.nfeInut4.NFeInutilizacao4();
                    serv.Url = "https://nfe.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "420203") //SVRS
                {
                    // 420203 has no version-4 client here. It keeps the svc.rs.hom client, the
                    // _Enderecos3 lookup and a 3.10 header, so the two SVRS codes reach services
                    // of different versions.
                    svc.rs.hom.inutilizacao.NfeInutilizacao2 serv = new svc.rs.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.rs.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.rs.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "430103") //SEFAZ-RS
                {
                    // 430103 uses the version-4 client with a fixed URL, while 430203 below keeps
                    // the older client, as in the 3.10 method.
                    br.gov.rs.sefazrs.nfeInut4.NFeInutilizacao4 serv = new br.gov.rs.sefazrs.nfeInut4.NFeInutilizacao4();
                    serv.Url = "https://nfe.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao4.asmx";  //endereco da sefaz-rs
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "430203") //SEFAZ-RS
                {
                    // The address and header here match the 3.10 method's 430203 branch.
                    br.gov.rs.sefazrs.nfehomInutilizacao.NfeInutilizacao2 serv = new br.gov.rs.sefazrs.nfehomInutilizacao.NfeInutilizacao2();
                    serv.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";  //endereco da sefaz-rs
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    br.gov.rs.sefazrs.nfehomInutilizacao.nfeCabecMsg cabecalho = new br.gov.rs.sefazrs.nfehomInutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "990103") //SVAN
                {
                    // The SVAN codes and inuProNFCe below are unchanged from the 3.10 method apart
                    // from the TLS 1.2 setting above.
                    svc.an.pro.inutilizacao.NfeInutilizacao2 serv = new svc.an.pro.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.pro.inutilizacao.nfeCabecMsg cabecalho = new svc.an.pro.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "990203") //SVAN
                {
                    svc.an.hom.inutilizacao.NfeInutilizacao2 serv = new svc.an.hom.inutilizacao.NfeInutilizacao2();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    svc.an.hom.inutilizacao.nfeCabecMsg cabecalho = new svc.an.hom.inutilizacao.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF2(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }

                if (tipoEndereco == "inuProNFCe") //Producao inutilizacao
                {
                    // Calls nfeInutilizacaoNF3, the operation this client exposes.
                    nfceProInutil.NfeInutilizacao3 serv = new nfceProInutil.NfeInutilizacao3();
                    serv.Url = enderecos._Enderecos3(tipoEndereco);
                    serv.ClientCertificates.Add(certificado.BuscaCertificado(numeroSerial));
                    nfceProInutil.nfeCabecMsg cabecalho = new nfceProInutil.nfeCabecMsg();
                    cabecalho.cUF = UF;
                    cabecalho.versaoDados = "3.10";
                    serv.nfeCabecMsgValue = cabecalho;
                    System.Xml.XmlNode xRetorno = serv.nfeInutilizacaoNF3(xmlInut.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((xRetorno as System.Xml.XmlElement).OuterXml);
                    xmlRetInutilizacao = xmlRetorno;
                }
                // Null stands for success.
                if (xmlRetInutilizacao == null)
                    return "Código de endereço não atendido: " + tipoEndereco;
                // Only a branch that stored a reply gets here.
                return null;
            }
            catch (Exception myerr)
            {
                // Errors from the TLS-only setting, such as a failed handshake, also end up here
                // as message text.
                string erro = myerr.Message;
                return erro;
            }
        }
    }
}
