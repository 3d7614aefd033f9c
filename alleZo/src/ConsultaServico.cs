/*
 * Sends a status query to one of several web service endpoints and keeps the parsed reply. Each of
 * the three public methods compares an endpoint code against fixed literals and picks a matching
 * proxy class. It sets the proxy's Url and client certificate and, for proxies that take one, a
 * header built from uf and xmlVersao. Each matching branch sends the second child node of the
 * caller's XmlDocument, re-parses the returned XmlElement into an XElement, stores it in the one
 * field all three methods share, and returns null. The methods differ in which Enderecos lookup or
 * fixed URL each code gets and which proxy class it calls, and consultarServico4 also sets the
 * process-wide TLS protocol before any branch runs.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace alleZo
{
    /// <summary>
    /// Calls on one instance share only xmlServico. The proxy, header, Certificado and Enderecos
    /// objects are created inside each branch on every call, so the reply read through _xmlServico
    /// belongs to whichever call on this instance stored last.
    /// </summary>
    class ConsultaServico
    {
        /// <summary>
        /// Holds the reply from the last call that succeeded. A call that fails, or that gets an
        /// address code with no matching branch, leaves the earlier reply in place and returns a
        /// message. Callers must rely on the return value, not on this field changing.
        /// </summary>
        private XElement xmlServico;
        /// <summary>
        /// Read-only view of the stored reply. It is null until some call on this instance
        /// succeeds, and it hands out the same XElement object, so changes a caller makes to the
        /// returned element change the stored reply too.
        /// </summary>
        public XElement _xmlServico { get { return xmlServico; } }
        /// <summary>
        /// Legacy status query whose endpoints come from Enderecos._Enderecos. A null return means
        /// the reply was stored. A non-null return is the message of the exception that stopped
        /// the call, or of a code that matched no branch. tipoEndereco must match one of the
        /// literal codes exactly, since comparison is ordinal and case-sensitive. xmlConsulta must
        /// hold the request element as its second child node, normally right after an XML
        /// declaration.
        /// </summary>
        public string consultarServico(string uf, string numeroSerial, int tipoAmbiente, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            // The try covers the certificate lookup, the Enderecos lookup, the network call and
            // the parsing, so a failure in any of them reaches the caller as the returned message
            // instead of an exception.
            try
            {
                //Verificando Sefaz de origem, criando transmissor e recebendo o xml retornado
                if (tipoEndereco == "000205") // Sefaz Virtual do Rio Grande do Sul
                {
                    // Each branch declares its own header and proxy variables because the classes
                    // of different proxy namespaces are distinct types, even where they share a
                    // name such as nfeCabecMsg.
                    alleZo.wsServicoScan.nfeCabecMsg cabec = new alleZo.wsServicoScan.nfeCabecMsg();
                    alleZo.wsServicoScan.NfeStatusServico2 status = new alleZo.wsServicoScan.NfeStatusServico2();

                    // Nothing is cached between calls: each call builds a new Certificado and
                    // Enderecos and repeats the certificate lookup by serial number.
                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    // The address is looked up with the same code that chose this branch, so the
                    // proxy class and the URL it calls stay paired through tipoEndereco; whatever
                    // _Enderecos returns for the code is assigned directly.
                    status.Url = enderecos._Enderecos(tipoEndereco);
                    // The certificate found for numeroSerial goes into the proxy's client
                    // certificate list for the HTTPS connection. Because the proxy is new on every
                    // call, certificates never pile up across calls.
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;
                    // The proxy sends whatever header object nfeCabecMsgValue holds when the call
                    // is made, so the header has to be assigned before the call below for uf and
                    // xmlVersao to reach the request.
                    status.nfeCabecMsgValue = cabec;


                    // Index 1 skips the first node of the document. Any extra node ahead of the
                    // request element, such as a comment or a second processing instruction,
                    // shifts the index so that the wrong node is sent.
                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    // The as cast yields null when the reply node is not an element, and reading
                    // OuterXml then throws; the catch turns that into the returned message.
                    // Parsing the outer XML gives an XElement that is independent of the proxy's
                    // own XmlDocument.
                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    // The field is assigned only after the parse has succeeded, so a call that
                    // fails at any earlier step leaves the previous reply untouched.
                    xmlServico = xmlRetorno;

                    // Success is signalled by null.
                    return null;
                }
                else if (tipoEndereco == "410105") //Sefaz Paraná Produção
                {
                    // Same sequence as the first branch, but with the proServicoPr proxy types and
                    // the address _Enderecos gives for 410105.
                    alleZo.proServicoPr.nfeCabecMsg cabec = new alleZo.proServicoPr.nfeCabecMsg();
                    alleZo.proServicoPr.NfeStatusServico2 status = new alleZo.proServicoPr.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "410205") //Sefaz Paraná Homologação
                {
                    // Code 410205 uses the wsServicoPr proxy while 410105 above uses proServicoPr;
                    // the steps are otherwise identical.
                    alleZo.wsServicoPr.nfeCabecMsg cabec = new alleZo.wsServicoPr.nfeCabecMsg();
                    alleZo.wsServicoPr.NfeStatusServico2 status = new alleZo.wsServicoPr.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420105") //Sefaz Rio Grande do Sul Produção
                {
                    // In this method 420105 is served by the svc.rs.pro.servico proxy;
                    // consultarServico3 uses a different proxy namespace for the same code.
                    alleZo.svc.rs.pro.servico.nfeCabecMsg cabec = new alleZo.svc.rs.pro.servico.nfeCabecMsg();
                    alleZo.svc.rs.pro.servico.NfeStatusServico2 status = new alleZo.svc.rs.pro.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420205") //Sefaz Rio Grande do Sul Homologação
                {
                    // The svc.rs.hom.servico proxy used here for 420205 is also what
                    // consultarServico3 and consultarServico4 use for this code, though they take
                    // the address from _Enderecos3.
                    alleZo.svc.rs.hom.servico.nfeCabecMsg cabec = new alleZo.svc.rs.hom.servico.nfeCabecMsg();
                    alleZo.svc.rs.hom.servico.NfeStatusServico2 status = new alleZo.svc.rs.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "990105") //Sefaz Ambiente Nacional Produção
                {
                    // The 990105 and 990205 branches pair the svc.an.pro and svc.an.hom proxies
                    // with the addresses _Enderecos returns for those codes.
                    alleZo.svc.an.pro.servico.nfeCabecMsg cabec = new alleZo.svc.an.pro.servico.nfeCabecMsg();
                    alleZo.svc.an.pro.servico.NfeStatusServico2 status = new alleZo.svc.an.pro.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "990205") //Sefaz Ambiente Nacional Homologação
                {
                    alleZo.svc.an.hom.servico.nfeCabecMsg cabec = new alleZo.svc.an.hom.servico.nfeCabecMsg();
                    alleZo.svc.an.hom.servico.NfeStatusServico2 status = new alleZo.svc.an.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else
                {
                    // An unknown code makes no request and returns this message.
                    return "Código de endereço não atendido: " + tipoEndereco;
                }

            }
            catch (Exception ex)
            {
                // Only the message text survives. The exception type and stack are dropped, so a
                // caller cannot tell a network failure from a certificate or parse failure except
                // by the wording.
                return ex.Message;
            }
        }

        /// <summary>
        /// Same contract as consultarServico, with null on success and a message on failure or an
        /// unmatched code, but addresses come from _Enderecos3 and more codes are served. 410105
        /// and 410205 use NfeStatusServico3 proxies through nfeStatusServicoNF. 420105 uses a
        /// br.gov.rs.svrs proxy. 430105 and 430205 use fixed URLs, and the text codes serHomNFCe
        /// and serProNFCe reach further fixed URLs. Codes 000205, 420205, 990105 and 990205 reuse
        /// the proxies of consultarServico.
        /// </summary>
        public string consultarServico3(string uf, string numeroSerial, int tipoAmbiente, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            // As in consultarServico, the try covers the lookups, the call and the parse, so no
            // exception leaves this method.
            try
            {
                //Verificando Sefaz de origem, criando transmissor e recebendo o xml retornado
                if (tipoEndereco == "000205") // Sefaz Virtual do Rio Grande do Sul
                {
                    alleZo.wsServicoScan.nfeCabecMsg cabec = new alleZo.wsServicoScan.nfeCabecMsg();
                    alleZo.wsServicoScan.NfeStatusServico2 status = new alleZo.wsServicoScan.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    // The address comes from _Enderecos3, a separate lookup from the one
                    // consultarServico uses, so changing where this method sends a code means
                    // changing _Enderecos3, not _Enderecos.
                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;
                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "410105") //Sefaz Paraná Produção
                {
                    alleZo.proServicoPr3.nfeCabecMsg cabec = new alleZo.proServicoPr3.nfeCabecMsg();
                    // This proxy is NfeStatusServico3 and its operation is nfeStatusServicoNF
                    // rather than nfeStatusServicoNF2; the header and body are prepared the same
                    // way as in the NfeStatusServico2 branches.
                    alleZo.proServicoPr3.NfeStatusServico3 status = new alleZo.proServicoPr3.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "410205") //Sefaz Paraná Homologação
                {
                    // For 410205 this method uses the nfe3ServicoPR namespace, unlike
                    // proServicoPr3 for 410105 above, with the same NfeStatusServico3 call.
                    alleZo.nfe3ServicoPR.nfeCabecMsg cabec = new alleZo.nfe3ServicoPR.nfeCabecMsg();
                    alleZo.nfe3ServicoPR.NfeStatusServico3 status = new alleZo.nfe3ServicoPR.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco); 
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420105") //Sefaz Rio Grande do Sul Produção
                {
                    // 420105 goes through the br.gov.rs.svrs.nfe.Servico proxy here instead of the
                    // svc.rs.pro.servico proxy consultarServico uses, while keeping the
                    // nfeStatusServicoNF2 operation.
                    alleZo.br.gov.rs.svrs.nfe.Servico.nfeCabecMsg cabec = new alleZo.br.gov.rs.svrs.nfe.Servico.nfeCabecMsg();
                    alleZo.br.gov.rs.svrs.nfe.Servico.NfeStatusServico2 status = new alleZo.br.gov.rs.svrs.nfe.Servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420205") //Sefaz Rio Grande do Sul Homologação
                {
                    // Identical to the 420205 branch of consultarServico except that the URL comes
                    // from _Enderecos3.
                    alleZo.svc.rs.hom.servico.nfeCabecMsg cabec = new alleZo.svc.rs.hom.servico.nfeCabecMsg();
                    alleZo.svc.rs.hom.servico.NfeStatusServico2 status = new alleZo.svc.rs.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "430105") //Sefaz Rio Grande do Sul Produção
                {
                    // 430105 is served only by this method and consultarServico4. Its URL is a
                    // fixed string, so moving this endpoint means editing the assignment below
                    // rather than an Enderecos table.
                    alleZo.br.gov.rs.sefazrs.nfeServico.nfeCabecMsg cabec = new alleZo.br.gov.rs.sefazrs.nfeServico.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfeServico.NfeStatusServico2 status = new alleZo.br.gov.rs.sefazrs.nfeServico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "430205") //Sefaz Rio Grande do Sul Homologação
                {
                    // 430205 also uses a fixed URL, with the nfehomServico proxy namespace in
                    // place of nfeServico used for 430105.
                    alleZo.br.gov.rs.sefazrs.nfehomServico.nfeCabecMsg cabec = new alleZo.br.gov.rs.sefazrs.nfehomServico.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfehomServico.NfeStatusServico2 status = new alleZo.br.gov.rs.sefazrs.nfehomServico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "990105") //Sefaz Ambiente Nacional Produção
                {
                    // 990105 and 990205 reuse the proxies of consultarServico but take their
                    // addresses from _Enderecos3.
                    alleZo.svc.an.pro.servico.nfeCabecMsg cabec = new alleZo.svc.an.pro.servico.nfeCabecMsg();
                    alleZo.svc.an.pro.servico.NfeStatusServico2 status = new alleZo.svc.an.pro.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "990205") //Sefaz Ambiente Nacional Homologação
                {
                    alleZo.svc.an.hom.servico.nfeCabecMsg cabec = new alleZo.svc.an.hom.servico.nfeCabecMsg();
                    alleZo.svc.an.hom.servico.NfeStatusServico2 status = new alleZo.svc.an.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "serHomNFCe") //Sefaz Paraná NFCe Homologação
                {
                    // Text codes are compared the same ordinal, case-sensitive way as the numeric
                    // ones, so "serhomnfce" or "serHomNFCe " with a trailing space falls through
                    // to the final else.
                    alleZo.nfceHomServico.nfeCabecMsg cabec = new alleZo.nfceHomServico.nfeCabecMsg();
                    alleZo.nfceHomServico.NfeStatusServico3 status = new alleZo.nfceHomServico.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    // Both NFCe branches here set fixed URLs, so neither _Enderecos3 nor the
                    // Enderecos object affects where they connect.
                    status.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeStatusServico3";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    // The NFCe proxies are NfeStatusServico3 types and use nfeStatusServicoNF, as
                    // the 410105 and 410205 branches of this method do.
                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "serProNFCe") //Sefaz Paraná NFCe Produção
                {
                    alleZo.nfceProServico.nfeCabecMsg cabec = new alleZo.nfceProServico.nfeCabecMsg();
                    alleZo.nfceProServico.NfeStatusServico3 status = new alleZo.nfceProServico.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeStatusServico3";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else
                {
                    // Reached for any code not listed above, including serHomNFCeRS, which
                    // consultarServico4 accepts. No request is made and xmlServico keeps its
                    // earlier value.
                    return "Código de endereço não atendido: " + tipoEndereco;
                }

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }


        /// <summary>
        /// Same contract again, with newer proxies for several codes. Codes 410105, 420105, 430105,
        /// 990105, serHomNFCeRS and serProNFCe use NFeStatusServico4 or NfeStatusServico4 proxies
        /// at fixed URLs and build no header, so for them uf and xmlVersao never reach the request.
        /// The other codes are handled as in consultarServico3.
        /// </summary>
        public string consultarServico4(string uf, string numeroSerial, int tipoAmbiente, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            try
            {

                // ServicePointManager.SecurityProtocol is process-wide, and this assignment
                // replaces the enabled protocol set instead of adding to it. From here on,
                // connections opened anywhere in the process, including by consultarServico and
                // consultarServico3, offer only TLS 1.2. It runs before the code test, so even an
                // unmatched code changes the setting.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;


                //Verificando Sefaz de origem, criando transmissor e recebendo o xml retornado
                if (tipoEndereco == "000205") // Sefaz Virtual do Rio Grande do Sul
                {
                    alleZo.wsServicoScan.nfeCabecMsg cabec = new alleZo.wsServicoScan.nfeCabecMsg();
                    alleZo.wsServicoScan.NfeStatusServico2 status = new alleZo.wsServicoScan.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    // 000205 keeps the wsServicoScan proxy with the NfeStatusServico2 operation,
                    // taking its address from _Enderecos3 as consultarServico3 does.
                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;
                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "410105") //Sefaz Paraná Produção
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // The NFeStatusServico4 proxy gets no nfeCabecMsgValue, so everything the
                    // request carries beyond the certificate comes from the node taken out of
                    // xmlConsulta.
                    alleZo.proServicoPr4.NFeStatusServico4 status = new alleZo.proServicoPr4.NFeStatusServico4();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeStatusServico4?wsdl";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    // The NFeStatusServico4 operation is nfeStatusServicoNF. It returns an XmlNode
                    // that is cast, parsed and stored exactly as in the older branches.
                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "410205") //Sefaz Paraná Homologação
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // 410205 stays on the nfe3ServicoPR NfeStatusServico3 proxy with a header and
                    // an _Enderecos3 address, unlike 410105 above.
                    alleZo.nfe3ServicoPR.nfeCabecMsg cabec = new alleZo.nfe3ServicoPR.nfeCabecMsg();
                    alleZo.nfe3ServicoPR.NfeStatusServico3 status = new alleZo.nfe3ServicoPR.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420105") //Sefaz Rio Grande do Sul Produção
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // 420105 uses the nfeServico4 proxy at a fixed URL with no header, where
                    // consultarServico3 used a header-bearing proxy and _Enderecos3.
                    alleZo.br.gov.rs.svrs.nfeServico4.NfeStatusServico4 status = new alleZo.br.gov.rs.svrs.nfeServico4.NfeStatusServico4();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();
                    
                    status.Url = "https://nfe.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "420205") //Sefaz Rio Grande do Sul Homologação
                {
                    // Same as 420205 in consultarServico3. The TLS setting made at the top of the
                    // method also governs this connection.
                    alleZo.svc.rs.hom.servico.nfeCabecMsg cabec = new alleZo.svc.rs.hom.servico.nfeCabecMsg();
                    alleZo.svc.rs.hom.servico.NfeStatusServico2 status = new alleZo.svc.rs.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();
                    

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "430105") //Sefaz Rio Grande do Sul Produção
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // 430105 uses the nfeServico4 proxy with no header, while 430205 below still
                    // uses the nfehomServico NfeStatusServico2 proxy with a header.
                    alleZo.br.gov.rs.sefazrs.nfeServico4.NfeStatusServico4 status = new alleZo.br.gov.rs.sefazrs.nfeServico4.NfeStatusServico4();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "430205") //Sefaz Rio Grande do Sul Homologação
                {
                    alleZo.br.gov.rs.sefazrs.nfehomServico.nfeCabecMsg cabec = new alleZo.br.gov.rs.sefazrs.nfehomServico.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfehomServico.NfeStatusServico2 status = new alleZo.br.gov.rs.sefazrs.nfehomServico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;

                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);
                    xmlServico = xmlRetorno;
                    return null;
                }
                else if (tipoEndereco == "990105") //Sefaz Ambiente Nacional Produção
                {
                    // 990105 uses the wwwServico4 proxy at a fixed URL, while 990205 below still
                    // uses the svc.an.hom proxy with an _Enderecos3 address and a header.
                    alleZo.br.gov.fazenda.svc.wwwServico4.NFeStatusServico4 status = new alleZo.br.gov.fazenda.svc.wwwServico4.NFeStatusServico4();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://www.svc.fazenda.gov.br/NFeStatusServico4/NFeStatusServico4.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "990205") //Sefaz Ambiente Nacional Homologação
                {
                    alleZo.svc.an.hom.servico.nfeCabecMsg cabec = new alleZo.svc.an.hom.servico.nfeCabecMsg();
                    alleZo.svc.an.hom.servico.NfeStatusServico2 status = new alleZo.svc.an.hom.servico.NfeStatusServico2();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = enderecos._Enderecos3(tipoEndereco);
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF2(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "serHomNFCe") //Sefaz Paraná NFCe Homologação
                {
                    // serHomNFCe is handled exactly as in consultarServico3, with the
                    // NfeStatusServico3 proxy, a header and a fixed URL.
                    alleZo.nfceHomServico.nfeCabecMsg cabec = new alleZo.nfceHomServico.nfeCabecMsg();
                    alleZo.nfceHomServico.NfeStatusServico3 status = new alleZo.nfceHomServico.NfeStatusServico3();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeStatusServico3";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    cabec.cUF = uf;
                    cabec.versaoDados = xmlVersao;

                    status.nfeCabecMsgValue = cabec;


                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "serHomNFCeRS") //Sefaz RS NFCe Homologação
                {
                    // serHomNFCeRS is accepted only by this method; passing it to
                    // consultarServico3 or consultarServico returns the unmatched-code message.
                    alleZo.nfceHomServico4.NFeStatusServico4 status = new alleZo.nfceHomServico4.NFeStatusServico4();

                    Certificado cert = new Certificado();
                    Enderecos enderecos = new Enderecos();

                    status.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }
                else if (tipoEndereco == "serProNFCe") //Sefaz Paraná NFCe Produção
                {
                    // serProNFCe switches to the nfceProServico4 proxy here with no header, while
                    // serHomNFCe above stays on the NfeStatusServico3 proxy with a header.
                    alleZo.nfceProServico4.NFeStatusServico4 status = new alleZo.nfceProServico4.NFeStatusServico4();

                    Certificado cert = new Certificado();

                    status.Url = "https://nfce.sefa.pr.gov.br/nfce/NFeStatusServico4?wsdl";
                    status.ClientCertificates.Add(cert.BuscaCertificado(numeroSerial));

                    XmlNode nodeRetorno = status.nfeStatusServicoNF(xmlConsulta.ChildNodes[1]);

                    XElement xmlRetorno = XElement.Parse((nodeRetorno as System.Xml.XmlElement).OuterXml);

                    xmlServico = xmlRetorno;

                    return null;
                }

                else
                {
                    // An unmatched code makes no request and returns this message.
                    return "Código de endereço não atendido: " + tipoEndereco;
                }

            }
            catch (Exception ex)
            {
                // The TLS assignment made at the top of the try is not undone here or on success,
                // so it stays in force for the rest of the process whatever this call returns.
                return ex.Message;
            }
        }


    }
}
