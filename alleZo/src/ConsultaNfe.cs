/*
 * Queries the NF-e and NFC-e web services for one invoice's protocol, for a submitted batch's
 * receipt, and for the NFeConsultaDest recipient query, across the 2.00, 3.10 and 4.00 schema
 * generations. Each public method compares tipoEndereco (or tipoAmbiente) against fixed codes to
 * pick a generated SOAP proxy. It then sets the proxy's URL, attaches the client certificate found
 * by serial number, sends one request element and parses the reply into an XElement. The reply is
 * stored in the private field rather than returned. The string result is null on success and the
 * exception text on failure, so callers check it before reading _xmlStatusNFe.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using System.Text;

namespace alleZo
{
    /// <summary>
    /// Stateful wrapper: every query method writes its parsed reply into xmlStatusNFe instead of
    /// returning it, so one instance serves one query at a time and the property reflects only the
    /// latest branch that completed. Nothing resets the field between calls, so a call that matches
    /// no code, or that throws before the assignment, leaves the previous reply in place;
    /// concurrent calls on one instance would overwrite each other's result.
    /// </summary>
    class ConsultaNfe
    {
        /// <summary>
        /// Last parsed service reply, null until some branch completes. It holds the reply's root
        /// element exactly as parsed, with no check of its status codes, so interpreting acceptance
        /// or rejection is left to whoever reads the property.
        /// </summary>
        private XElement xmlStatusNFe;

        /// <summary>
        /// Read-only view of the last reply. It is only meaningful right after a call that returned
        /// null and actually matched a code, because an unmatched or failed call does not clear the
        /// value left by an earlier one.
        /// </summary>
        public XElement _xmlStatusNFe
        {
            get
            {
                return this.xmlStatusNFe;
            }
        }

        /// <summary>
        /// Schema 2.00 protocol query. xmlConsulta must already be the complete request document,
        /// with its declaration as the first child, and xmlVersao goes into the SOAP header. One of
        /// seven fixed codes selects the proxy, and Enderecos._Enderecos supplies the URL. Returns
        /// null when a branch completes and also when no code matched, in which case no request is
        /// sent and the field is untouched. Returns ex.Message when anything throws.
        /// </summary>
        public string consultarNfe(string UF, string chaveDeAcesso, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            try
            {
                // Both helpers are created anew on every call and never kept on the class, so the
                // certificate lookup and the code-to-URL lookup run again for each query.
                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();
                // Ordinal string equality: a code must match exactly, including leading zeros and
                // with no surrounding spaces. A value such as "204" falls through every branch and
                // the method returns null without contacting any service.
                if (tipoEndereco == "000204") // SCAN homologacao
                {
                    // Each endpoint has its own generated namespace; classes generated from
                    // different service descriptions are distinct types even when their members
                    // look identical, so a header from one namespace cannot be assigned to a proxy
                    // from another.
                    alleZo.wsConsultaNfeScan.nfeCabecMsg Header = new alleZo.wsConsultaNfeScan.nfeCabecMsg();
                    alleZo.wsConsultaNfeScan.NfeConsulta2 wsNFe = new alleZo.wsConsultaNfeScan.NfeConsulta2();
                    // The same tipoEndereco string that chose this branch is passed to _Enderecos,
                    // keeping the proxy class and its endpoint paired; adding or renaming a code
                    // means changing both this comparison and that lookup.
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    // The certificate returned for numeroSerial is attached as the TLS client
                    // certificate of the HTTPS request. Any exception from the lookup or from the
                    // handshake is caught below and becomes the returned string, with the field
                    // left unchanged.
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    // cUF and versaoDados travel in the nfeCabecMsg SOAP header, apart from the
                    // body, so they come from the UF and xmlVersao arguments and are not read out
                    // of xmlConsulta.
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    // The header object only reaches the request once it is assigned to
                    // nfeCabecMsgValue, so this assignment has to come before the service call.
                    wsNFe.nfeCabecMsgValue = Header;
                    // Index 1 skips the document's first child, expected to be the XML
                    // declaration, and sends the request root. For a document loaded without a
                    // declaration, index 1 would be a node after the root, or nothing at all.
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    // The reply node is serialised and reparsed so the field holds a LINQ to XML
                    // tree of its own. If the reply is null or not an XmlElement, the as cast
                    // yields null and reading OuterXml throws NullReferenceException. The catch
                    // then returns its message and the field stays as it was.
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    // Assigned only after parsing succeeds, so a failed call never leaves a
                    // partial reply in the field.
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410104") // Parana producao
                {
                    // Paraná production and homologation come from separate generated namespaces,
                    // so each can be regenerated without touching the other; the sequence of URL,
                    // certificate, header and call is the same as in the branch above.
                    alleZo.proConsultaNfePr.nfeCabecMsg Header = new alleZo.proConsultaNfePr.nfeCabecMsg();
                    alleZo.proConsultaNfePr.NfeConsulta2 wsNFe = new alleZo.proConsultaNfePr.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410204") // Parana homologacao
                {
                    alleZo.wsConsultaNfePr.nfeCabecMsg Header = new alleZo.wsConsultaNfePr.nfeCabecMsg();
                    alleZo.wsConsultaNfePr.NfeConsulta2 wsNFe = new alleZo.wsConsultaNfePr.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420104") // Rio Grande do Sul Pro
                {
                    // The Rio Grande do Sul and AN proxies are grouped under svc namespaces split
                    // by environment, so the choice between production and homologation is made
                    // purely by the code string.
                    alleZo.svc.rs.pro.consultaNFe.nfeCabecMsg Header = new alleZo.svc.rs.pro.consultaNFe.nfeCabecMsg();
                    alleZo.svc.rs.pro.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.rs.pro.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420204") // Rio Grande do Sul homologacao
                {
                    alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.rs.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.rs.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990104") // AN producao
                {
                    alleZo.svc.an.pro.consultaNFe.nfeCabecMsg Header = new alleZo.svc.an.pro.consultaNFe.nfeCabecMsg();
                    alleZo.svc.an.pro.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.an.pro.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990204") // AN homologacao
                {
                    alleZo.svc.an.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.an.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.an.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.an.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }

                // Reached both after a completed branch and when no code matched, so a null result
                // alone does not prove a request was sent.
                return null;
            }
            catch (Exception ex)
            {
                // Only the message text survives; the exception type, stack and inner exceptions
                // are dropped, so callers can tell success from failure only by null versus
                // non-null.
                return ex.Message;
            }
        }

        /// <summary>
        /// Schema 2.00 receipt query. Unlike the protocol query, it builds the request itself from
        /// tipoAmbiente and Recibo and parses it into a throwaway element. It sends that to one of
        /// seven NfeRetRecepcao2 endpoints chosen by tipoEndereco, with URLs from _Enderecos. The
        /// header version is fixed at "2.00". Returns null after a matching branch or when no code
        /// matches, and otherwise the exception message followed by " resposta da Web".
        /// </summary>
        public string consultarRecibo(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, string Recibo)
        {
            //Consulta de recibo do lote de envio de NFe
            try
            {
                // tipoAmbiente is written with its decimal ToString, and Recibo is concatenated as
                // raw text, so it must contain only characters that are legal as XML text. For
                // tipoAmbiente 2 and Recibo "12345" the body is a consReciNFe element with versao
                // 2.00 containing tpAmb 2 and nRec 12345.
                StringBuilder Construcao = new StringBuilder();
                Construcao.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // The default namespace declared on consReciNFe also applies to tpAmb and nRec,
                // because they are nested without a prefix.
                Construcao.Append("<consReciNFe versao=\"2.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                Construcao.Append("<tpAmb>" + tipoAmbiente.ToString() + "</tpAmb>");
                Construcao.Append("<nRec>" + Recibo + "</nRec>");
                Construcao.Append("</consReciNFe>");

                // The string is parsed as the inner content of an element owned by a new document.
                // The calls below read elemento.ChildNodes[1], expecting the declaration at index
                // 0 and the consReciNFe element at index 1. The element is never appended to
                // documento; only the child node is handed to the proxy.
                XmlDocument documento = new XmlDocument();
                XmlElement elemento = documento.CreateElement("Xml"); //Cria um novo elemento devido a deficiencia do sistema de envio de XML para a SEFAZ.
                elemento.InnerXml = Construcao.ToString();


                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();

                // Seven receipt codes are recognised here, each pairing one generated
                // NfeRetRecepcao2 proxy with the URL _Enderecos returns for the same code.
                if (tipoEndereco == "000202") // SCAN Homologacao
                {
                    alleZo.wsConsultaRetScan.nfeCabecMsg Header = new alleZo.wsConsultaRetScan.nfeCabecMsg();
                    alleZo.wsConsultaRetScan.NfeRetRecepcao2 wsNFe = new alleZo.wsConsultaRetScan.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    // Fixed at "2.00", the same value as the versao attribute written into the
                    // body above; the two are set independently, so changing the schema version
                    // means editing both places.
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    // ChildNodes[1] here is the consReciNFe element built from Construcao, not a
                    // caller-supplied document as in the protocol queries.
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410102") // Parana producao
                {
                    // Paraná production, like homologation below, has its own generated namespace
                    // distinct from the protocol-query proxies, because receipt and protocol
                    // queries are separate services with separate proxies.
                    alleZo.proConsultaRetPr.nfeCabecMsg Header = new alleZo.proConsultaRetPr.nfeCabecMsg();
                    alleZo.proConsultaRetPr.NfeRetRecepcao2 wsNFe = new alleZo.proConsultaRetPr.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410202") // Parana homologacao
                {
                    alleZo.wsConsultaRetPr.nfeCabecMsg Header = new alleZo.wsConsultaRetPr.nfeCabecMsg();
                    alleZo.wsConsultaRetPr.NfeRetRecepcao2 wsNFe = new alleZo.wsConsultaRetPr.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420102") // Rio Grande do Sul Pro
                {
                    // The recepcao namespaces under svc.rs and svc.an hold the receipt proxies for
                    // those authorisers, in parallel with the consultaNFe namespaces used by
                    // consultarNfe.
                    alleZo.svc.rs.pro.recepcao.nfeCabecMsg Header = new alleZo.svc.rs.pro.recepcao.nfeCabecMsg();
                    alleZo.svc.rs.pro.recepcao.NfeRetRecepcao2 wsNFe = new alleZo.svc.rs.pro.recepcao.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420202") // Rio Grande do Sul homologacao
                {
                    alleZo.svc.rs.hom.recepcao.nfeCabecMsg Header = new alleZo.svc.rs.hom.recepcao.nfeCabecMsg();
                    alleZo.svc.rs.hom.recepcao.NfeRetRecepcao2 wsNFe = new alleZo.svc.rs.hom.recepcao.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990102") // AN producao
                {
                    alleZo.svc.an.pro.recepcao.nfeCabecMsg Header = new alleZo.svc.an.pro.recepcao.nfeCabecMsg();
                    alleZo.svc.an.pro.recepcao.NfeRetRecepcao2 wsNFe = new alleZo.svc.an.pro.recepcao.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990202") // AN homologacao
                {
                    alleZo.svc.an.hom.recepcao.nfeCabecMsg Header = new alleZo.svc.an.hom.recepcao.nfeCabecMsg();
                    alleZo.svc.an.hom.recepcao.NfeRetRecepcao2 wsNFe = new alleZo.svc.an.hom.recepcao.NfeRetRecepcao2();
                    wsNFe.Url = enderecos._Enderecos(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "2.00";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
            }
            catch (Exception ex)
            {
                // This catch covers the whole method body, including the XML building. A Recibo
                // that makes the string unparsable therefore ends here as well, with the suffix
                // appended to the parser's message.
                return ex.Message + " resposta da Web"; 
            }

            // Returned after a matched branch and equally when tipoEndereco matched none of the
            // seven codes; in the latter case the field still holds the previous reply.
            return null;
        }

        /// <summary>
        /// NFeConsultaDest recipient query. The endpoint is chosen by tipoAmbiente, 1 for
        /// production and 2 for homologation, using literal URLs, and one generated proxy class
        /// serves both. xmlDest must already be the complete request with its declaration at index
        /// 0. Any other tipoAmbiente value sends nothing and returns null. Failures return the
        /// exception message with " resposta da Web" appended.
        /// </summary>
        public string consultarNFeDest(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlDest)
        {
            //Consulta destinada a NFe
            try
            {
                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();

                // Integer comparison on tipoAmbiente, unlike the string codes used elsewhere; a
                // value of 0 or 3 matches neither branch.
                if (tipoAmbiente == 1) //ambiente de producao
                {
                    alleZo.consultaDestAN.nfeCabecMsg Header = new alleZo.consultaDestAN.nfeCabecMsg();
                    alleZo.consultaDestAN.NFeConsultaDest wsNFe = new alleZo.consultaDestAN.NFeConsultaDest();
                    wsNFe.Url = "https://www.nfe.fazenda.gov.br/NFeConsultaDest/NFeConsultaDest.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    // Header version "1.01" is fixed here, independent of any version written
                    // inside xmlDest.
                    Header.versaoDados = "1.01";
                    wsNFe.nfeCabecMsgValue = Header;
                    // The request root is taken from index 1 of xmlDest, following the same
                    // declaration-first assumption as the other caller-supplied documents.
                    XmlNode retorno = wsNFe.nfeConsultaNFDest(xmlDest.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoAmbiente == 2) //ambiente de homologacao
                {
                    // The production and homologation branches differ only in the Url; the proxy
                    // type, the header version and the call are identical.
                    alleZo.consultaDestAN.nfeCabecMsg Header = new alleZo.consultaDestAN.nfeCabecMsg();
                    alleZo.consultaDestAN.NFeConsultaDest wsNFe = new alleZo.consultaDestAN.NFeConsultaDest();
                    wsNFe.Url = "https://hom.nfe.fazenda.gov.br/NFeConsultaDest/NFeConsultaDest.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "1.01";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNFDest(xmlDest.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }

                // Null covers both a completed query and a tipoAmbiente outside 1 and 2.
                return null;
            }
            catch (Exception ex)
            {
                // Same suffix convention as the receipt queries, unlike the protocol queries that
                // return the bare message.
                return ex.Message + " resposta da Web";
            }
        }

        /// <summary>
        /// Schema 3.10 receipt query. It builds the consReciNFe body with versao 3.10 and
        /// dispatches over thirteen codes: nine numeric ones and four NFC-e codes spelled as words.
        /// Seven numeric codes get their URL from _Enderecos3. The two 43-prefixed codes and all
        /// NFC-e codes use literal URLs. The operation name differs per proxy (nfeRetRecepcao2,
        /// nfeRetAutorizacao or nfeRetAutorizacaoLote), so each branch must call the one its proxy
        /// exposes.
        /// </summary>
        public string consultarRecibo3(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, string Recibo)
        {
            //Consulta de recibo do lote de envio de NFe
            try
            {
                StringBuilder Construcao = new StringBuilder();
                Construcao.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // Only the versao attribute differs from the 2.00 body: tipoAmbiente 1 and Recibo
                // "12345" give a consReciNFe with versao 3.10 containing tpAmb 1 and nRec 12345.
                Construcao.Append("<consReciNFe versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                Construcao.Append("<tpAmb>" + tipoAmbiente.ToString() + "</tpAmb>");
                Construcao.Append("<nRec>" + Recibo + "</nRec>");
                Construcao.Append("</consReciNFe>");

                XmlDocument documento = new XmlDocument();
                XmlElement elemento = documento.CreateElement("Xml"); //Cria um novo elemento devido a deficiencia do sistema de envio de XML para a SEFAZ.
                elemento.InnerXml = Construcao.ToString();

                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();

                // The SCAN code reuses the proxy class of consultarRecibo; only the URL lookup and
                // the header version change.
                if (tipoEndereco == "000202") // SCAN Homologacao
                {
                    alleZo.wsConsultaRetScan.nfeCabecMsg Header = new alleZo.wsConsultaRetScan.nfeCabecMsg();
                    alleZo.wsConsultaRetScan.NfeRetRecepcao2 wsNFe = new alleZo.wsConsultaRetScan.NfeRetRecepcao2();
                    // _Enderecos3 is a separate lookup from _Enderecos, so the same code string
                    // can resolve to a different URL here than in consultarRecibo.
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    // The request node is the consReciNFe element built above, the same for every
                    // branch of this method.
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410102") // Parana producao
                {
                    // The Paraná proxies in this method are NfeRetAutorizacao3 classes whose
                    // operation is nfeRetAutorizacao rather than nfeRetRecepcao2.
                    alleZo.proConsultaRetPr3.nfeCabecMsg Header = new alleZo.proConsultaRetPr3.nfeCabecMsg();
                    alleZo.proConsultaRetPr3.NfeRetAutorizacao3 wsNFe = new alleZo.proConsultaRetPr3.NfeRetAutorizacao3();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacao(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410202") // Parana homologacao
                {
                    alleZo.nfe3ReciboPR.nfeCabecMsg Header = new alleZo.nfe3ReciboPR.nfeCabecMsg();
                    alleZo.nfe3ReciboPR.NfeRetAutorizacao3 wsNFe = new alleZo.nfe3ReciboPR.NfeRetAutorizacao3();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacao(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420102") // Rio Grande do Sul Pro
                {
                    // The SVRS proxies from here on expose nfeRetAutorizacaoLote, a third
                    // operation name for the same receipt request.
                    alleZo.br.gov.rs.svrs.nfe.Recepcao.nfeCabecMsg Header = new alleZo.br.gov.rs.svrs.nfe.Recepcao.nfeCabecMsg();
                    alleZo.br.gov.rs.svrs.nfe.Recepcao.NfeRetAutorizacao wsNFe = new alleZo.br.gov.rs.svrs.nfe.Recepcao.NfeRetAutorizacao();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420202") // Rio Grande do Sul homologacao
                {
                    alleZo.svrsHomNFeRetAutorizacao3.nfeCabecMsg Header = new alleZo.svrsHomNFeRetAutorizacao3.nfeCabecMsg();
                    alleZo.svrsHomNFeRetAutorizacao3.NfeRetAutorizacao wsNFe = new alleZo.svrsHomNFeRetAutorizacao3.NfeRetAutorizacao();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430102") // RS 
                {
                    // This code and the next bypass Enderecos and hard-code the endpoint, so
                    // moving them to another URL means editing these literals rather than a lookup
                    // table.
                    alleZo.br.gov.rs.sefazrs.nfeRecibo.nfeCabecMsg Header = new alleZo.br.gov.rs.sefazrs.nfeRecibo.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfeRecibo.NfeRetAutorizacao wsNFe = new alleZo.br.gov.rs.sefazrs.nfeRecibo.NfeRetAutorizacao();
                    wsNFe.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430202") // RS 
                {
                    // Homologation for this pair has its own generated namespace, nfehomRecibo,
                    // beside the production one.
                    alleZo.br.gov.rs.sefazrs.nfehomRecibo.nfeCabecMsg Header = new alleZo.br.gov.rs.sefazrs.nfehomRecibo.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfehomRecibo.NfeRetAutorizacao wsNFe = new alleZo.br.gov.rs.sefazrs.nfehomRecibo.NfeRetAutorizacao();
                    wsNFe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990102") // AN producao
                {
                    // The AN production and homologation codes share one generated proxy class
                    // here; only the URL that _Enderecos3 returns for each code tells them apart.
                    alleZo.svcanNFeRetAutorizacao3.nfeCabecMsg Header = new alleZo.svcanNFeRetAutorizacao3.nfeCabecMsg();
                    alleZo.svcanNFeRetAutorizacao3.NfeRetAutorizacao wsNFe = new alleZo.svcanNFeRetAutorizacao3.NfeRetAutorizacao();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990202") // AN homologacao
                {
                    alleZo.svcanNFeRetAutorizacao3.nfeCabecMsg Header = new alleZo.svcanNFeRetAutorizacao3.nfeCabecMsg();
                    alleZo.svcanNFeRetAutorizacao3.NfeRetAutorizacao wsNFe = new alleZo.svcanNFeRetAutorizacao3.NfeRetAutorizacao();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recHomNFCe") // homologacao
                {
                    // NFC-e codes are words instead of numbers and always come with literal URLs;
                    // in this class they appear only in the 3.10 and 4.00 methods.
                    alleZo.nfceHomRecibo.nfeCabecMsg Header = new alleZo.nfceHomRecibo.nfeCabecMsg();
                    alleZo.nfceHomRecibo.NfeRetAutorizacao3 wsNFe = new alleZo.nfceHomRecibo.NfeRetAutorizacao3();
                    wsNFe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRetAutorizacao3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacao(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recProNFCe") // producao
                {
                    alleZo.nfceProRecibo.nfeCabecMsg Header = new alleZo.nfceProRecibo.nfeCabecMsg();
                    alleZo.nfceProRecibo.NfeRetAutorizacao3 wsNFe = new alleZo.nfceProRecibo.NfeRetAutorizacao3();
                    wsNFe.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeRetAutorizacao3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacao(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recHomNFCeRS") // homologacao RS
                {
                    // The RS NFC-e proxies are NfeRetAutorizacao classes calling
                    // nfeRetAutorizacaoLote, whereas the two NFC-e branches above use
                    // nfeRetAutorizacao.
                    alleZo.nfceHomReciboRS.nfeCabecMsg Header = new alleZo.nfceHomReciboRS.nfeCabecMsg();
                    alleZo.nfceHomReciboRS.NfeRetAutorizacao wsNFe = new alleZo.nfceHomReciboRS.NfeRetAutorizacao();
                    wsNFe.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recProNFCeRS") // producao RS
                {
                    alleZo.nfceProReciboRS.nfeCabecMsg Header = new alleZo.nfceProReciboRS.nfeCabecMsg();
                    alleZo.nfceProReciboRS.NfeRetAutorizacao wsNFe = new alleZo.nfceProReciboRS.NfeRetAutorizacao();
                    wsNFe.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the XML building, the certificate lookup, the service call or
                // the reply parsing all end here with the suffix appended.
                return ex.Message + " resposta da Web";
            }

            // As in the 2.00 receipt query, null is returned both after a matched branch and for
            // an unknown code.
            return null;
        }

        /// <summary>
        /// Schema 3.10 protocol query. The caller supplies the complete request in xmlConsulta and
        /// the header version in xmlVersao. It dispatches over thirteen codes: nine numeric and
        /// four NFC-e codes starting with "con". The two Paraná codes and conHomNFCe/conProNFCe use
        /// NfeConsulta3 proxies calling nfeConsultaNF, the others NfeConsulta2-style proxies
        /// calling nfeConsultaNF2. Returns null or the bare exception message, like consultarNfe.
        /// </summary>
        public string consultarNfe3(string UF, string chaveDeAcesso, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            try
            {
                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();
                if (tipoEndereco == "000204") // SCAN homologacao
                {
                    alleZo.wsConsultaNfeScan.nfeCabecMsg Header = new alleZo.wsConsultaNfeScan.nfeCabecMsg();
                    alleZo.wsConsultaNfeScan.NfeConsulta2 wsNFe = new alleZo.wsConsultaNfeScan.NfeConsulta2();
                    // Same proxy class as the SCAN branch of consultarNfe, but the URL now comes
                    // from _Enderecos3.
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410104") // Parana producao
                {
                    // The NfeConsulta3 proxies expose nfeConsultaNF, so the call below differs
                    // from the 2.00-style branches even though the request node is taken the same
                    // way.
                    alleZo.proConsultaNfePr3.nfeCabecMsg Header = new alleZo.proConsultaNfePr3.nfeCabecMsg();
                    alleZo.proConsultaNfePr3.NfeConsulta3 wsNFe = new alleZo.proConsultaNfePr3.NfeConsulta3();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410204") // Parana homologacao
                {
                    alleZo.nfe3ConsultaPR.nfeCabecMsg Header = new alleZo.nfe3ConsultaPR.nfeCabecMsg();
                    alleZo.nfe3ConsultaPR.NfeConsulta3 wsNFe = new alleZo.nfe3ConsultaPR.NfeConsulta3();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420104") // Rio Grande do Sul Pro
                {
                    // RS production here uses a proxy from the br.gov.rs.svrs namespace, while RS
                    // homologation below reuses the svc.rs.hom proxy from consultarNfe.
                    alleZo.br.gov.rs.svrs.nfe.Consulta.nfeCabecMsg Header = new alleZo.br.gov.rs.svrs.nfe.Consulta.nfeCabecMsg();
                    alleZo.br.gov.rs.svrs.nfe.Consulta.NfeConsulta2 wsNFe = new alleZo.br.gov.rs.svrs.nfe.Consulta.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420204") // Rio Grande do Sul homologacao
                {
                    alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.rs.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.rs.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430104") // RS 
                {
                    // The 430104 and 430204 codes hard-code their endpoints instead of going
                    // through _Enderecos3, and each has its own generated namespace.
                    alleZo.br.gov.rs.sefazrs.nfeConsulta.nfeCabecMsg Header = new alleZo.br.gov.rs.sefazrs.nfeConsulta.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfeConsulta.NfeConsulta2 wsNFe = new alleZo.br.gov.rs.sefazrs.nfeConsulta.NfeConsulta2();
                    wsNFe.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430204") // RS 
                {
                    alleZo.br.gov.rs.sefazrs.nfehomConsulta.nfeCabecMsg Header = new alleZo.br.gov.rs.sefazrs.nfehomConsulta.nfeCabecMsg();
                    alleZo.br.gov.rs.sefazrs.nfehomConsulta.NfeConsulta2 wsNFe = new alleZo.br.gov.rs.sefazrs.nfehomConsulta.NfeConsulta2();
                    wsNFe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990104") // AN producao
                {
                    // The AN branches reuse the consultarNfe proxies unchanged; only the URL
                    // source switches to _Enderecos3.
                    alleZo.svc.an.pro.consultaNFe.nfeCabecMsg Header = new alleZo.svc.an.pro.consultaNFe.nfeCabecMsg();
                    alleZo.svc.an.pro.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.an.pro.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990204") // AN homologacao
                {
                    alleZo.svc.an.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.an.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.an.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.an.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conHomNFCe") // homologacao
                {
                    // conHomNFCe and conProNFCe use separate generated NfeConsulta3 classes with
                    // literal URLs and the nfeConsultaNF operation.
                    alleZo.nfceHomChave.nfeCabecMsg Header = new alleZo.nfceHomChave.nfeCabecMsg();
                    alleZo.nfceHomChave.NfeConsulta3 wsNFe = new alleZo.nfceHomChave.NfeConsulta3();
                    wsNFe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeConsulta3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conProNFCe") // producao
                {
                    alleZo.nfceProChave.nfeCabecMsg Header = new alleZo.nfceProChave.nfeCabecMsg();
                    alleZo.nfceProChave.NfeConsulta3 wsNFe = new alleZo.nfceProChave.NfeConsulta3();
                    wsNFe.Url = "https://nfce.fazenda.pr.gov.br/nfce/NFeConsulta3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conHomNFCeRS") // homologacao RS
                {
                    // The RS NFC-e branches use NfeConsulta2 proxies with nfeConsultaNF2, unlike
                    // the pair just above, while still taking the header version from xmlVersao.
                    alleZo.nfceHomChaveRS.nfeCabecMsg Header = new alleZo.nfceHomChaveRS.nfeCabecMsg();
                    alleZo.nfceHomChaveRS.NfeConsulta2 wsNFe = new alleZo.nfceHomChaveRS.NfeConsulta2();
                    wsNFe.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conProNFCeRS") // producao RS
                {
                    alleZo.nfceProChaveRS.nfeCabecMsg Header = new alleZo.nfceProChaveRS.nfeCabecMsg();
                    alleZo.nfceProChaveRS.NfeConsulta2 wsNFe = new alleZo.nfceProChaveRS.NfeConsulta2();
                    wsNFe.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }


                // Null both after a completed branch and for an unknown code, with the field
                // unchanged in the second case.
                return null;
            }
            catch (Exception ex)
            {
                // Bare message without the suffix used by the receipt methods, matching
                // consultarNfe.
                return ex.Message;
            }
        }

        /// <summary>
        /// Schema 4.00 receipt query. It forces TLS 1.2, builds consReciNFe with versao 4.00 and
        /// dispatches over the same thirteen codes as consultarRecibo3. Eleven branches use
        /// NFeRetAutorizacao4 proxies with literal URLs and no nfeCabecMsg header, so only the URL,
        /// certificate and body are set. The 000202 and recHomNFCe branches keep the earlier
        /// header-based proxies. The two production NFC-e branches also write the reply to a file.
        /// </summary>
        public string consultarRecibo4(string UF, int tipoAmbiente, string numeroSerial, string tipoEndereco, string Recibo)
        {
            //Consulta de recibo do lote de envio de NFe
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide. From here on, every HTTPS
                // connection made through HttpWebRequest, which the generated SOAP proxies use, is
                // limited to TLS 1.2, including later calls through the older methods of this
                // class. It is set before any proxy is created, so the first connection already
                // uses it.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                StringBuilder Construcao = new StringBuilder();
                Construcao.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // versao 4.00 in the body: tipoAmbiente 2 and Recibo "12345" give a consReciNFe
                // with versao 4.00 containing tpAmb 2 and nRec 12345.
                Construcao.Append("<consReciNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">");
                Construcao.Append("<tpAmb>" + tipoAmbiente.ToString() + "</tpAmb>");
                Construcao.Append("<nRec>" + Recibo + "</nRec>");
                Construcao.Append("</consReciNFe>");

                XmlDocument documento = new XmlDocument();
                XmlElement elemento = documento.CreateElement("Xml"); //Cria um novo elemento devido a deficiencia do sistema de envio de XML para a SEFAZ.
                elemento.InnerXml = Construcao.ToString();

                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();

                if (tipoEndereco == "000202") // SCAN Homologacao
                {
                    alleZo.wsConsultaRetScan.nfeCabecMsg Header = new alleZo.wsConsultaRetScan.nfeCabecMsg();
                    alleZo.wsConsultaRetScan.NfeRetRecepcao2 wsNFe = new alleZo.wsConsultaRetScan.NfeRetRecepcao2();
                    // The SCAN branch keeps the proxy class and URL lookup used by
                    // consultarRecibo3, header included.
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetRecepcao2(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410102") // Parana Pro
                {
                    // Version-4 proxies are used without a header here: the request body alone
                    // carries the schema version, and the endpoint is a literal instead of an
                    // Enderecos lookup.
                    alleZo.proConsultaRetPr4.NFeRetAutorizacao4 wsNFe = new alleZo.proConsultaRetPr4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    // The version-4 operation is nfeRetAutorizacaoLote, taking the same
                    // consReciNFe element that every branch of this method sends.
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410202") // Parana homologaçao
                {
                    alleZo.nfe4ReciboPR.NFeRetAutorizacao4 wsNFe = new alleZo.nfe4ReciboPR.NFeRetAutorizacao4();
                    wsNFe.Url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420102") // Rio Grande do Sul Pro
                {
                    // This branch and the next share one generated class, NFeRetAutorizacao4 under
                    // svrs.nfeRecibo4, and differ only in the literal Url.
                    alleZo.br.gov.rs.svrs.nfeRecibo4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.rs.svrs.nfeRecibo4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420202") // Rio Grande do Sul homologacao
                {
                    alleZo.br.gov.rs.svrs.nfeRecibo4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.rs.svrs.nfeRecibo4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430102") // RS 
                {
                    // The sefazrs production endpoint uses a proxy from the br.gov.rs namespace,
                    // while homologation below uses the separately generated nfeRecHomRS4 class.
                    alleZo.br.gov.rs.sefazrs.nfeRecibo4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.rs.sefazrs.nfeRecibo4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx"; //versão 4.00
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430202") // RS 
                {
                    alleZo.nfeRecHomRS4.NFeRetAutorizacao4 wsNFe = new alleZo.nfeRecHomRS4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx"; //versão 4.00
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990102") // AN producao
                {
                    // AN production and homologation share the wwwRetorno4 proxy class; only the
                    // literal Url differs between the two branches.
                    alleZo.br.gov.fazenda.svc.wwwRetorno4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.fazenda.svc.wwwRetorno4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://www.svc.fazenda.gov.br/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990202") // AN homologacao
                {
                    alleZo.br.gov.fazenda.svc.wwwRetorno4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.fazenda.svc.wwwRetorno4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://hom.svc.fazenda.gov.br/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recHomNFCe") // homologacao
                {
                    // recHomNFCe still goes through the 3.10 proxy, its literal endpoint and
                    // header version "3.10", while recProNFCe below uses a version-4 proxy.
                    alleZo.nfceHomRecibo.nfeCabecMsg Header = new alleZo.nfceHomRecibo.nfeCabecMsg();
                    alleZo.nfceHomRecibo.NfeRetAutorizacao3 wsNFe = new alleZo.nfceHomRecibo.NfeRetAutorizacao3();
                    wsNFe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRetAutorizacao3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = "3.10";
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeRetAutorizacao(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recProNFCe") // producao PR
                {
                    // Paraná NFC-e production uses a version-4 proxy and, after storing the reply,
                    // also persists it to disk.
                    alleZo.nfceProRecibo4.NFeRetAutorizacao4 wsNFe = new alleZo.nfceProRecibo4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                    // CreateDirectory succeeds when the folder already exists, so it can run on
                    // every call without a prior existence check.
                    System.IO.Directory.CreateDirectory(@"C:\Prisarix");
                    // Each call overwrites the same fixed file on drive C, so only the latest
                    // production NFC-e receipt reply is kept. The field is assigned before the
                    // save, so if creating the folder or saving throws, the method returns the
                    // exception text while _xmlStatusNFe already holds the new reply.
                    xmlStatusNFe.Save(@"C:\Prisarix\NFCeRecibo.xml");
                }
                else if (tipoEndereco == "recHomNFCeRS") // homologacao RS
                {
                    // RS NFC-e homologation uses a version-4 proxy with no disk copy, unlike the
                    // production branch below.
                    alleZo.nfceHomReciboRS4.NFeRetAutorizacao4 wsNFe = new alleZo.nfceHomReciboRS4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx"; //versao 4.00
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "recProNFCeRS") // producao RS
                {
                    alleZo.br.gov.rs.sefazrs.nfceRetorno4.NFeRetAutorizacao4 wsNFe = new alleZo.br.gov.rs.sefazrs.nfceRetorno4.NFeRetAutorizacao4();
                    wsNFe.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx"; //versao 4.00
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeRetAutorizacaoLote(elemento.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                    // Same file as the Paraná production NFC-e branch; whichever of the two ran
                    // last determines its content.
                    System.IO.Directory.CreateDirectory(@"C:\Prisarix");
                    xmlStatusNFe.Save(@"C:\Prisarix\NFCeRecibo.xml");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the save above also arrive here, so a non-null result does not
                // always mean the field was left unchanged.
                return ex.Message + " resposta da Web";
            }

            // Null after a matched branch or for an unknown code, as in the other receipt methods.
            return null;
        }

        /// <summary>
        /// Schema 4.00 protocol query. It forces TLS 1.2 process-wide, then dispatches over the
        /// same thirteen codes as consultarNfe3. Nine branches use NFeConsultaProtocolo4 proxies
        /// with literal URLs and send only the body, with no header. The 000204, 420204, 990204 and
        /// conHomNFCe branches keep the earlier header-based proxies, with versaoDados from
        /// xmlVersao. Returns null or the bare exception message, like the other protocol queries.
        /// </summary>
        public string consultarNfe4(string UF, string chaveDeAcesso, int tipoAmbiente, string numeroSerial, string tipoEndereco, XmlDocument xmlConsulta, string xmlVersao)
        {
            try
            {
                Certificado Certificado = new Certificado();
                Enderecos enderecos = new Enderecos();

                // Set before dispatch, so every branch, including the header-based ones, connects
                // with TLS 1.2.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                if (tipoEndereco == "000204") // SCAN homologacao
                {
                    alleZo.wsConsultaNfeScan.nfeCabecMsg Header = new alleZo.wsConsultaNfeScan.nfeCabecMsg();
                    alleZo.wsConsultaNfeScan.NfeConsulta2 wsNFe = new alleZo.wsConsultaNfeScan.NfeConsulta2();
                    // The SCAN branch is unchanged from consultarNfe3: the 2.00-style proxy, the
                    // _Enderecos3 URL and a header carrying xmlVersao.
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410104") // Parana producao
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // NFeConsultaProtocolo4 proxies expose nfeConsultaNF and take no header, so UF
                    // and xmlVersao are not attached to this request.
                    alleZo.proConsultaNfePr4.NFeConsultaProtocolo4 wsNFe = new alleZo.proConsultaNfePr4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "410204") // Parana homologacao
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // Homologation for Paraná comes from the nfe4ConsultaPR namespace and differs
                    // from production only in its generated class and literal Url.
                    alleZo.nfe4ConsultaPR.NFeConsultaProtocolo4 wsNFe = new alleZo.nfe4ConsultaPR.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeConsultaProtocolo4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420104") // Rio Grande do Sul Pro
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // RS production moves to a version-4 proxy with a literal URL, while RS
                    // homologation below keeps the svc.rs.hom proxy and the _Enderecos3 lookup.
                    alleZo.br.gov.rs.svrs.nfeConsulta4.NFeConsultaProtocolo4 wsNFe = new alleZo.br.gov.rs.svrs.nfeConsulta4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfe.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx"; //versao 4.00
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "420204") // Rio Grande do Sul homologacao
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // Header-based branch: versaoDados comes from xmlVersao, so the caller decides
                    // which version this older proxy announces.
                    alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.rs.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.rs.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.rs.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430104") // RS 
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // The sefazrs pair follows the version-4 pattern, with production and
                    // homologation in separately generated namespaces.
                    alleZo.br.gov.rs.sefazrs.nfeConsulta4.NFeConsultaProtocolo4 wsNFe = new alleZo.br.gov.rs.sefazrs.nfeConsulta4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfe.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "430204") // RS 
                {
                    // The homologation class nfeConsHomRS41 exposes the same nfeConsultaNF
                    // operation as the production class above.
                    alleZo.nfeConsHomRS41.NFeConsultaProtocolo4 wsNFe = new alleZo.nfeConsHomRS41.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990104") // AN producao
                {
                    // AN production uses a version-4 proxy with a literal URL, while AN
                    // homologation below keeps the _Enderecos3 lookup and a header.
                    alleZo.br.gov.fazenda.svc.wwwConsulta4.NFeConsultaProtocolo4 wsNFe = new alleZo.br.gov.fazenda.svc.wwwConsulta4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://www.svc.fazenda.gov.br/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "990204") // AN homologacao
                {
                    alleZo.svc.an.hom.consultaNFe.nfeCabecMsg Header = new alleZo.svc.an.hom.consultaNFe.nfeCabecMsg();
                    alleZo.svc.an.hom.consultaNFe.NfeConsulta2 wsNFe = new alleZo.svc.an.hom.consultaNFe.NfeConsulta2();
                    wsNFe.Url = enderecos._Enderecos3(tipoEndereco);
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF2(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conHomNFCe") // homologacao
                {
                    // conHomNFCe keeps the 3.10 NfeConsulta3 proxy with a header, whereas
                    // conProNFCe below moves to a version-4 proxy.
                    alleZo.nfceHomChave.nfeCabecMsg Header = new alleZo.nfceHomChave.nfeCabecMsg();
                    alleZo.nfceHomChave.NfeConsulta3 wsNFe = new alleZo.nfceHomChave.NfeConsulta3();
                    wsNFe.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeConsulta3";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    Header.cUF = UF;
                    Header.versaoDados = xmlVersao;
                    wsNFe.nfeCabecMsgValue = Header;
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conProNFCe") // producao -- PR
                {
                    // The request root from xmlConsulta goes straight to the version-4 operation;
                    // no header is involved.
                    alleZo.proConsultarNFCe4.NFeConsultaProtocolo4 wsNFe = new alleZo.proConsultarNFCe4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4?wsdl";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conHomNFCeRS") // homologacao RS
                {
                    // Both RS NFC-e codes use NFeConsultaProtocolo4 proxies from different
                    // namespaces, each with its own literal Url.
                    alleZo.nfceHomChaveRS4.NFeConsultaProtocolo4 wsNFe = new alleZo.nfceHomChaveRS4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                else if (tipoEndereco == "conProNFCeRS") // producao RS
                {
                    alleZo.br.gov.rs.sefazrs.nfceConsulta4.NFeConsultaProtocolo4 wsNFe = new alleZo.br.gov.rs.sefazrs.nfceConsulta4.NFeConsultaProtocolo4();
                    wsNFe.Url = "https://nfce.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    wsNFe.ClientCertificates.Add(Certificado.BuscaCertificado(numeroSerial));
                    XmlNode retorno = wsNFe.nfeConsultaNF(xmlConsulta.ChildNodes[1]);

                    // Parsing follows the same null and non-element behaviour as every other
                    // branch: a missing reply throws here and is caught below.
                    XElement xmlRetorno = XElement.Parse((retorno as System.Xml.XmlElement).OuterXml);
                    xmlStatusNFe = xmlRetorno;
                }
                // Null both after a completed branch and when tipoEndereco matched none of the
                // thirteen codes.
                return null;
            }
            catch (Exception ex)
            {
                // Bare message with no suffix, consistent with consultarNfe and consultarNfe3.
                return ex.Message;
            }
        }
    }
}
