/*
 * Exposes invoice operations to COM clients as methods that take strings and return a string,
 * turning any exception into its message text. Most NF-e and NFC-e flows sign the caller's XML
 * with Assinatura, send it through a helper such as enviarNfe, ConsultaNfe, Cancelar, Inutilizacao
 * or Carta, and reduce the reply to "cStat - xMotivo". Signed requests, replies, keys, protocols
 * and the receipt number stay in instance fields. Calls therefore run in order: send, receipt or
 * status query, a retornarProc* builder, then the matching retornarSalvar* call through Armazenar.
 * Other methods import received invoice files, query SQL Server, send mail and call an NFS-e
 * service.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Data.SqlClient;

namespace alleZo
{
    /// <summary>
    /// The class is exposed to COM under a fixed GUID. With ClassInterfaceType.None, COM clients
    /// reach members only through NANO_Interface, and NANO_Events is declared as the interface
    /// through which the class raises events.
    /// </summary>
    [Guid("9E5E5FB2-219D-4ee7-AB27-E4DBED8E123E")]
    [ClassInterface(ClassInterfaceType.None)]
   
    [ComSourceInterfacesAttribute(typeof(NANO_Events))]
public class NANO_Class : NANO_Interface
{
    /// <summary>
    /// Set only by retornarCertificado when the selection succeeds, copied from the Certificado
    /// instance. serieCertificado is also the value that call returns.
    /// </summary>
    private string serieCertificado;
    /// <summary>
    /// Read back by retornarValidade. It is null until retornarCertificado has succeeded once on
    /// this instance.
    /// </summary>
    private string validCertificado;
    /// <summary>
    /// Shared result field written by retornarXmlCabecalho, retornarXmlProduto, retornarXmlTitulos
    /// and both retornarRenviar*CONTINGENCIA methods. Most other methods declare a local retorno
    /// that hides it, so they leave this field unchanged.
    /// </summary>
    private string retorno;

    /// <summary>
    /// Holds the DELETE text between building and running it in excluirProdutosEntrada, which is
    /// its only user.
    /// </summary>
    private string strSQL;

    //============================nfe
    //XML
    private XmlDocument xmlNFeAssinado;
    /// <summary>
    /// Holds a full server reply. It is either the situation reply from retornarStatusNFe*,
    /// retornarGerarProc or retornarProtocolo, or the authorization reply from retornarEnviarNFe3/4
    /// and the resend methods. retornarProcNFe takes infProt and nProt from it. retornarReciboNFCe
    /// reads retEnviNFe from it without a network call.
    /// </summary>
    private XmlDocument xmlNFeConsulta;
    /// <summary>
    /// The nfeProc document rebuilt by each retornarProcNFe call. retornarSalvarXmlNfe and
    /// retornarGerarProc pass it on to Armazenar.
    /// </summary>
    private XmlDocument xmlNFeProc;

    /// <summary>
    /// The signed cancellation event from retornarCancelNFe*. retornarProcCancel later overwrites
    /// it with the RemoveNS result before reading its evento elements.
    /// </summary>
    private XmlDocument xmlCancelAssinada;
    /// <summary>
    /// The parsed reply to the cancellation. The status and protocol are read from it, and it is
    /// passed to the save step beside the proc document.
    /// </summary>
    private XmlDocument xmlCancelEvento;
    /// <summary>
    /// The procEventoNFe that retornarProcCancel builds from the two documents above. It stays null
    /// until that call finds an evento element.
    /// </summary>
    private XmlDocument xmlCancelProc;

    /// <summary>
    /// The signed request from retornarInutilizacao*. retornarProcInutilizacao copies the inner
    /// markup of its inutNFe element.
    /// </summary>
    private XmlDocument xmlInutAssinada;
    /// <summary>
    /// The ProcInutNFe document built by retornarProcInutilizacao and handed to
    /// salvarXMLInutilizados.
    /// </summary>
    private XmlDocument xmlInutProc;
    /// <summary>
    /// The parsed reply to the request. The status comes from its infInut element, and its
    /// retInutNFe content is copied into the proc document.
    /// </summary>
    private XmlDocument xmlInutRetorno;

    //============================carta
    //XML
    private XmlDocument xmlCartaAssinada;
    /// <summary>
    /// The parsed reply to the event sent by retornarCarta*. retornarProcCarta pairs it with the
    /// signed event in xmlCartaAssinada, and retornarSalvarXmlCarta saves it.
    /// </summary>
    private XmlDocument xmlCartaEvento;
    /// <summary>
    /// The procEventoNFe built by retornarProcCarta. It stays null until that call finds an evento
    /// element.
    /// </summary>
    private XmlDocument xmlCartaProc;

    //============================manifestacao
    private XmlDocument xmlDestinadas;
    /// <summary>
    /// The signed manifest event and its parsed reply, both set by retornarManifesto; no proc
    /// document is ever built from them. xmlDestinadas, just above, holds the last reply of
    /// retornarSalvarDestinadas.
    /// </summary>
    private XmlDocument xmlManifAssinado;
    private XmlDocument xmlManifEvento;

    /// <summary>
    /// Access key shared by many calls. Status, receipt and letter calls clear and refill it,
    /// retornarManifesto sets it, and the save methods consume it. Whichever call ran last decides
    /// what a save stores.
    /// </summary>
    private string chav_NFe;
    /// <summary>
    /// Protocol number. Status queries fill it only when the situation code matches.
    /// retornarReciboNFCe and retornarManifesto also fill it, while the retornarReciboNFe* queries
    /// clear it and leave it "".
    /// </summary>
    private string prot_NFe;
    /// <summary>
    /// Cancellation protocol. Each retornarCancelNFe* call resets it to "", and it is set only when
    /// the event status inside the reply matches.
    /// </summary>
    private string prot_Cancel;
    /// <summary>
    /// Protocol of the Carta event. retornarSalvarXmlCarta reads it through the _prot_Carta
    /// property.
    /// </summary>
    private string prot_Carta;
    /// <summary>
    /// Receipt number from the last send by any retornarEnviarNFe* or resend method. Each
    /// retornarReciboNFe* call sends it back, so a send must come first. A reply without infRec
    /// leaves the earlier number in place.
    /// </summary>
    private string Recibo;
    /// <summary>
    /// Each getter below returns the field's current object, or null before the call that fills it.
    /// xmlNFeAssinado itself is set by every signing method and changed in place by the lerXmlNFE*
    /// QR-code writers. The resend methods and retornarGerarProc replace it, and retornarProcNFe
    /// overwrites it with a RemoveNS result.
    /// </summary>
    public XmlDocument _xmlNFeAssinado
    {
        get
        {
            return xmlNFeAssinado;
        }
    }
    public XmlDocument _xmlNFeConsulta
    {
        get
        {
            return xmlNFeConsulta;
        }
    }
    public XmlDocument _xmlNFeProc
    {
        get
        {
            return xmlNFeProc;
        }
    }
    public XmlDocument _xmlCancelAssinada
    {
        get
        {
            return xmlCancelAssinada;
        }
    }
    public XmlDocument _xmlCancelEvento
    {
        get
        {
            return xmlCancelEvento;
        }
    }
    public XmlDocument _xmlCancelProc
    {
        get
        {
            return xmlCancelProc;
        }
    }
    public XmlDocument _xmlInutAssinada
    {
        get
        {
            return xmlInutAssinada;
        }
    }
    public XmlDocument _xmlInutProc
    {
        get
        {
            return xmlInutProc;
        }
    }
    public XmlDocument _xmlInutRetorno
    {
        get
        {
            return xmlInutRetorno;
        }
    }
    public XmlDocument _xmlCartaAssinada
    {
        get
        {
            return xmlCartaAssinada;
        }
    }
    public XmlDocument _xmlCartaEvento
    {
        get
        {
            return xmlCartaEvento;
        }
    }
    public XmlDocument _xmlCartaProc
    {
        get
        {
            return xmlCartaProc;
        }
    }
    public XmlDocument _xmlDestinadas
    {
        get
        {
            return xmlDestinadas;
        }
    }
    public XmlDocument _xmlManifAssinado
    {
        get
        {
            return xmlManifAssinado;
        }
    }
    public XmlDocument _xmlManifEvento
    {
        get
        {
            return xmlManifEvento;
        }
    }
    /// <summary>
    /// These string getters report the key, the protocols and the receipt. Each reflects only the
    /// last call that wrote the field.
    /// </summary>
    public string _chav_NFe
    {
        get
        {
            return chav_NFe;
        }
    }
    public string _prot_NFe
    {
        get
        {
            return prot_NFe;
        }
    }
    public string _prot_Cancel
    {
        get
        {
            return prot_Cancel;
        }
    }
    public string _prot_Carta
    {
        get
        {
            return prot_Carta;
        }
    }
    public string _Recibo
    {
        get
        {
            return Recibo;
        }
    }

    #region metodos

    /// <summary>
    /// Looks up PESSOAS rows by PES_CODIGO through a bound parameter and returns "code - name".
    /// When several rows match, the loop keeps the last. When none match, the result is "".
    /// Connection and query errors come back as message text, so callers cannot tell an error from
    /// a name by type.
    /// </summary>
    public string retornarPessoa(string IDpessoa, string conectar) //SYSTEM.STRING
    {
        try
        {
            string pessoa = "";
            using SqlConnection conn = new SqlConnection(conectar);
            conn.Open();

            SqlCommand comm = new SqlCommand("SELECT * FROM PESSOAS WHERE PES_CODIGO=@PES_CODIGO", conn);
            comm.Parameters.AddWithValue("@PES_CODIGO", IDpessoa);
            using SqlDataReader dtr = comm.ExecuteReader();

            while (dtr.Read())
            {
                // A NULL column reads as DBNull, whose ToString is "". For example, code 5 with no
                // name gives "5 - ".
                pessoa = dtr["PES_CODIGO"]?.ToString() + " - " + dtr["PES_NOMERAZAO"]?.ToString();
            }

            // The explicit closes run before the return. The using declarations dispose the reader
            // and connection again when the method exits.
            dtr.Close();
            conn.Close();
            return pessoa;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
    /// <summary>
    /// Runs certificate selection through Certificado. A null from SelecionarCertificado counts as
    /// success: the serial and validity are then cached for retornarValidade and the serial is
    /// returned. Any other string comes back unchanged as the error text.
    /// </summary>
    public string retornarCertificado() //SYSTEM.STRING
    {
        try
        {
            Certificado oCert = new Certificado();

            string serie = oCert.SelecionarCertificado();

            if (serie == null)
            {
                serieCertificado = oCert._serieCertificado;
                validCertificado = oCert._validadeCertificado;
                return serieCertificado;
            }
            else
                return serie;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
    /// <summary>
    /// Returns the validity cached by the last successful retornarCertificado call. The field is
    /// null before that, and reading a field cannot reach the catch.
    /// </summary>
    public string retornarValidade() //SYSTEM.STRING
    {
        try
        {
            return validCertificado;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
    /// <summary>
    /// Asks the web service for its operating status through ConsultaServico. On success, the
    /// reply's retConsStatServ gives "cStat - xMotivo". A reply without that element yields " - ",
    /// because both parts stay "". As a side effect, chav_NFe and prot_NFe are cleared.
    /// </summary>
    public string retornarServico(string UF, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlConsulta2 = new XmlDocument();
            // The caller's XML is parsed before any request, so malformed input returns the
            // parser's message and nothing is sent.
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();
            ConsultaServico servico = new ConsultaServico();


            // This local retorno hides the class field of the same name. The helpers called here
            // return null on success and a message string otherwise.
            string retorno = servico.consultarServico(UF, certificado, ambiente, tipoEndereco, xmlConsulta2,xmlVersao);
            if (retorno == null)
            {
                // The reply is read from _xmlServico as a string and parsed into a local document.
                // Nothing from it is kept in a field.
                sref.LoadXml(servico._xmlServico.ToString());

                chav_NFe = "";
                prot_NFe = "";

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsStatServ");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    // GetElementsByTagName searches all descendants, and an index past the end
                    // yields null instead of throwing. A missing cStat therefore raises a
                    // NullReferenceException, and its message becomes the result.
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;
                }


                return cStat + " - " + xMotivo;
            }
            else
                return retorno;
        }//end try

        catch (Exception ex)
        {
            return ex.Message;
        }
        
        

    }//end metodo
    /// <summary>
    /// Signs the infNFe part of the caller's document, stores it in xmlNFeAssinado, and sends it
    /// with enviarNfe.autorizarNFe. The retEnviNFe status becomes the result, and nRec is kept in
    /// Recibo for retornarReciboNFe. A signing failure returns before anything is sent. This
    /// variant does not store the reply in xmlNFeConsulta.
    /// </summary>
    public string retornarEnviarNFe(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();

            // AssinarNFe is told which element to sign: "infNFe" here, "infEvento" for events,
            // "infInut" for the Inutilizacao requests. It returns null on success, and the signed
            // result is then read from XMLDocAssinado.
            string retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;

                enviarNfe nfe = new enviarNfe();
                retorno = nfe.autorizarNFe(UF, certificado, tipoEndereco, xmlNFeAssinado);

                if (retorno == null)
                {
                    XmlDocument sref = new XmlDocument();
                    sref.LoadXml(nfe._xmlAutoNFe.ToString());

                    XmlNodeList retEnviList = sref.GetElementsByTagName("retEnviNFe");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        // infRec is searched over the whole reply, not only under the current
                        // retEnviNFe. A reply without it leaves Recibo holding an earlier send's
                        // number.
                        XmlNodeList infRec = sref.GetElementsByTagName("infRec");
                        foreach (XmlNode infRe in infRec)
                        {
                            XmlElement infRece = (XmlElement)infRe;
                            Recibo = infRece.GetElementsByTagName("nRec")[0].InnerText;
                        }
                    }


                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }
            else
                return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Queries the situation of one access key through consultarNfe. chav_NFe comes from the reply.
    /// Only when cStat is "100" is infProt read, and its nProt, cStat and xMotivo then replace the
    /// outer values. Example: outer "100 - A" with infProt nProt "9", cStat "100", xMotivo "B"
    /// gives prot_NFe "9" and the result "100 - B".
    /// </summary>
    public string retornarStatusNFe(string UF, string chaveNFe, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";


            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();

            ConsultaNfe consulta = new ConsultaNfe();

            string retorno = consulta.consultarNfe(UF, chaveNFe, ambiente, certificado, tipoEndereco,xmlConsulta2,xmlVersao);
            if (retorno == null)
            {
                sref.LoadXml(consulta._xmlStatusNFe.ToString());

                chav_NFe = "";
                prot_NFe = "";


                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsSitNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    chav_NFe = retEnviEle.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    if (cStat == "100")
                    {
                        // infProt is searched over the whole reply. When there are several, the
                        // last one's values are kept.
                        XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                        foreach (XmlNode protNF in protNFe)
                        {
                            XmlElement protNF2 = (XmlElement)protNF;

                            prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                            cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                            xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                        }
                    }

                    // xmlNFeConsulta is refreshed only inside the loop. A reply without
                    // retConsSitNFe therefore leaves the earlier document in place, even though
                    // the key and protocol were already cleared.
                    xmlNFeConsulta = new XmlDocument();
                    xmlNFeConsulta.LoadXml(consulta._xmlStatusNFe.ToString());

                }

                return cStat + " - " + xMotivo;
            }//end if
            else
                return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Passes the proc document, stored reply, protocol and key from the fields to
    /// Armazenar.salvarXMLNFe. A status call and retornarProcNFe must have run on this same
    /// instance first, or null and "" values are passed.
    /// </summary>
    public string retornarSalvarXmlNfe(string Documento, int Origem, string Conectar, string forma, string tipo, string finalidade, string versao) //SYSTEM.STRING
    {

        try
        {
            Armazenar salvarXml = new Armazenar();

            string retorno = salvarXml.salvarXMLNFe(Documento, Origem, Conectar, xmlNFeProc, xmlNFeConsulta, prot_NFe, chav_NFe, forma, tipo, finalidade, versao);
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }



    } //end metodo
    /// <summary>
    /// Asks for the result of the batch named by Recibo, which the last send stored. It has no try
    /// block, so a malformed reply or a missing element is thrown to the COM caller instead of
    /// being returned as text. prot_NFe is cleared and never refilled here.
    /// </summary>
    public string retornarReciboNFe(string UF, int ambiente, string certificado, string tipoEndereco) //SYSTEM.STRING
    {
        chav_NFe = "";
        prot_NFe = "";

        string cStat = "";
        string xMotivo = "";

        XmlDocument sref = new XmlDocument();

        ConsultaNfe consulta = new ConsultaNfe();

        // A receipt query made before any send passes Recibo as null.
        string retorno = consulta.consultarRecibo(UF, ambiente, certificado, tipoEndereco, Recibo);
        if (retorno == null)
        {
            sref.LoadXml(consulta._xmlStatusNFe.ToString());

            XmlNodeList retEnviList = sref.GetElementsByTagName("retConsReciNFe");
            foreach (XmlNode retEnvi in retEnviList)
            {
                XmlElement retEnviEle = (XmlElement)retEnvi;

                cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                // Example: outer "104 - X" with one infProt holding key K, cStat "100" and xMotivo
                // "Y" gives chav_NFe K and the result "100 - Y". With several infProt elements,
                // only the last survives.
                if (cStat == "104")
                {
                    XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                    foreach (XmlNode protNF in protNFe)
                    {
                        XmlElement protNF2 = (XmlElement)protNF;


                        chav_NFe = protNF2.GetElementsByTagName("chNFe")[0].InnerText;
                        cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                    }
                }
            }

            return cStat + " - " + xMotivo;
        }
        else
        {
            return retorno;
        }

    }//end metodo
    /// <summary>
    /// Signs the infEvento of the caller's cancellation, sends it with Cancelar.cancelarNfe, and
    /// keeps both the signed event and the reply for retornarProcCancel. The result is the batch
    /// status from retEnvEvento. When that status is "128", it is replaced by the status inside
    /// each infEvento. prot_Cancel is set only when the inner status is "135".
    /// </summary>
    public string retornarCancelNFe(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCancel) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            prot_Cancel = "";

            XmlDocument xmlCancel2 = new XmlDocument();
            xmlCancel2.LoadXml(xmlCancel);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCancel2);

            if (retorno == null)
            {
                xmlCancelAssinada = oAss.XMLDocAssinado;

                Cancelar Cancel = new Cancelar();


                retorno = Cancel.cancelarNfe(UF, ambiente, certificado, tipoEndereco, xmlCancelAssinada);
                if (retorno == null)
                {
                    xmlCancelEvento = new XmlDocument();
                    // The reply is stored before its status is checked. A rejected cancellation
                    // still leaves its reply here for retornarProcCancel and the save.
                    xmlCancelEvento.LoadXml(Cancel._xmlCancelNFe.ToString());

                    XmlNodeList retEnviList = xmlCancelEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        // Example: batch "128 - L" with one event "135 - E" carrying nProt P gives
                        // the result "135 - E" and prot_Cancel P. An event with any other status,
                        // say "999 - R", gives "999 - R" and leaves prot_Cancel "".
                        if (cStat == "128")
                        {
                            // infEvento is looked up over the whole reply document, not just under
                            // this retEnvEvento.
                            XmlNodeList infEvento = xmlCancelEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {

                                    prot_Cancel = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                }
                            }




                        }

                    }


                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Wraps the signed event and the server's retEvento into one procEventoNFe. A
    /// retornarCancelNFe* call must first fill both fields on this instance. Otherwise the null
    /// field raises an exception and its message is returned. On success it returns null, matching
    /// the helper convention.
    /// </summary>
    public string retornarProcCancel() //SYSTEM.STRING
    {
        try
        {
            string autorizacao = "";
            string cancelamento = "";


            Ferramentas fer = new Ferramentas();
            // Both fields are overwritten with what RemoveNS returns, so a repeated call works on
            // those results rather than on the documents first stored.
            xmlCancelAssinada = fer.RemoveNS(xmlCancelAssinada);

            XmlNodeList cancelNFe = xmlCancelAssinada.GetElementsByTagName("evento");

            xmlCancelEvento = fer.RemoveNS(xmlCancelEvento);

            XmlNodeList retCancNFe = xmlCancelEvento.GetElementsByTagName("retEvento");

            // When the reply has several retEvento elements, only the last one's inner markup is
            // kept.
            for (int i = 0; i < retCancNFe.Count; i++)
            {
                autorizacao = retCancNFe[i].InnerXml;
            }

            for (int j = 0; j < cancelNFe.Count; j++)
            {
                XmlDocument docCanc = new XmlDocument();

                cancelamento = cancelNFe[j].InnerXml;

                // Inner markup is pasted between fixed tags as raw text. Copied elements that
                // carry no xmlns of their own inherit the namespace declared on the new evento and
                // retEvento wrappers. One proc document is built per evento, and the field keeps
                // the last.
                docCanc.LoadXml("<?xml version='1.0' encoding='UTF-8' ?>" + "<procEventoNFe versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + "<evento versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + cancelamento + "</evento>" + "<retEvento  versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + autorizacao + "</retEvento>" + "</procEventoNFe>");

                // The field gets a separate document parsed from the serialized text, so it shares
                // no nodes with docCanc.
                xmlCancelProc = new XmlDocument();
                xmlCancelProc.LoadXml(docCanc.OuterXml);
            }

            return null;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Saves the cancellation through Armazenar.salvarXMLCancel using prot_Cancel, the proc
    /// document and the reply. Call it after retornarCancelNFe* and retornarProcCancel. Only the
    /// protocol is passed, not the status, so a rejected cancellation reaches the save with
    /// prot_Cancel "".
    /// </summary>
    public string retornarSalvarXmlCancelNfe(string Documento, int Origem, string Conectar) //SYSTEM.STRING
    {

        try
        {
            Armazenar salvarXml = new Armazenar();


            string retorno = salvarXml.salvarXMLCancel(Documento, Origem, Conectar, prot_Cancel, xmlCancelProc, xmlCancelEvento);
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Signs the infInut of the caller's request, sends it with Inutilizacao.inutilizarNfe, and
    /// returns the cStat and xMotivo of the last infInut in the reply. The signed request and the
    /// reply stay in fields for retornarProcInutilizacao. No protocol is pulled out here; the save
    /// step receives the whole reply instead.
    /// </summary>
    public string retornarInutilizacao(string UF, int ambiente, string certificado, string tipoEndereco, string xmlInut) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlInut2 = new XmlDocument();
            xmlInut2.LoadXml(xmlInut);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infInut", xmlInut2);

            if (retorno == null)
            {
                xmlInutAssinada = oAss.XMLDocAssinado;

                Inutilizacao Inut = new Inutilizacao();

                retorno = Inut.inutilizarNfe(UF, ambiente, certificado, tipoEndereco, xmlInutAssinada);
                if (retorno == null)
                {
                    xmlInutRetorno = new XmlDocument();
                    // The reply is stored before its status is read, so a rejection is still
                    // available to the proc builder and the save.
                    xmlInutRetorno.LoadXml(Inut._xmlRetInutilizacao.ToString());

                    XmlNodeList retEnviList = xmlInutRetorno.GetElementsByTagName("infInut");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Builds ProcInutNFe from the signed inutNFe and the reply's retInutNFe, stamping the caller's
    /// versao on all three elements. Example: versao "4.00" gives versao='4.00' on ProcInutNFe,
    /// inutNFe and retInutNFe. The value is inserted unescaped, so a value containing an apostrophe
    /// makes LoadXml fail and the parser's message is returned.
    /// </summary>
    public string retornarProcInutilizacao(string versao) //SYSTEM.STRING
    {
        try
        {
            string retInutilizacao = "";
            string inutilizacao = "";


            Ferramentas fer = new Ferramentas();
            xmlInutAssinada = fer.RemoveNS(xmlInutAssinada);

            XmlNodeList inutNFe = xmlInutAssinada.GetElementsByTagName("inutNFe");

            xmlInutRetorno = fer.RemoveNS(xmlInutRetorno);

            XmlNodeList retInutNFe = xmlInutRetorno.GetElementsByTagName("retInutNFe");

            for (int i = 0; i < retInutNFe.Count; i++)
            {
                // When the reply has several retInutNFe elements, only the last one's inner markup
                // is used.
                retInutilizacao = retInutNFe[i].InnerXml;
            }

            // One document is built per inutNFe element. With none, xmlInutProc keeps whatever it
            // held before.
            for (int j = 0; j < inutNFe.Count; j++)
            {
                XmlDocument doc = new XmlDocument();

                inutilizacao = inutNFe[j].InnerXml;

                doc.LoadXml("<?xml version='1.0' encoding='UTF-8' ?>" + "<ProcInutNFe xmlns='http://www.portalfiscal.inf.br/nfe' versao='" + versao + "'>" + "<inutNFe versao='" + versao + "' xmlns='http://www.portalfiscal.inf.br/nfe'>" + inutilizacao + "</inutNFe>" + "<retInutNFe  versao='" + versao + "' xmlns='http://www.portalfiscal.inf.br/nfe'>" + retInutilizacao + "</retInutNFe>" + "</ProcInutNFe>");

                xmlInutProc = new XmlDocument();
                xmlInutProc.LoadXml(doc.OuterXml);
            }
            return null;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Saves the range DocumentoI to DocumentoF with the proc document and the raw reply. Both come
    /// from retornarInutilizacao* and retornarProcInutilizacao on this instance, and they are
    /// passed as null if those calls have not run.
    /// </summary>
    public string retornarSalvarXmlInutil(string DocumentoI, string DocumentoF, string Data, string Conectar) //SYSTEM.STRING
    {

        try
        {
            Armazenar salvarXml = new Armazenar();


            string retorno = salvarXml.salvarXMLInutilizados(DocumentoI, DocumentoF, Data, Conectar, xmlInutProc, xmlInutRetorno);
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Signs the infEvento of the caller's document, sends it through Carta.enviarCarta, and keeps
    /// the signed event and the reply for retornarProcCarta. The result is the batch status from
    /// retEnvEvento. When that status is "128", it is replaced by the status inside infEvento.
    /// </summary>
    public string retornarCarta(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCarta) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            // Cleared first so a rejected letter cannot leave an earlier protocol and key behind.
            prot_Carta = "";
            chav_NFe = "";

            XmlDocument xmlCarta2 = new XmlDocument();
            xmlCarta2.LoadXml(xmlCarta);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCarta2);

            if (retorno == null)
            {
                xmlCartaAssinada = oAss.XMLDocAssinado;

                Carta Carta = new Carta();


                retorno = Carta.enviarCarta(UF, ambiente, certificado, tipoEndereco, xmlCartaAssinada);
                if (retorno == null)
                {
                    xmlCartaEvento = new XmlDocument();
                    // The reply is kept before any status check, so retornarProcCarta can also
                    // wrap a rejected event.
                    xmlCartaEvento.LoadXml(Carta._xmlRetCarta.ToString());

                    XmlNodeList retEnviList = xmlCartaEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlCartaEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {

                                    prot_Carta = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                    // chav_NFe is set only for this event code; otherwise it stays
                                    // "".
                                    chav_NFe = infEvent2.GetElementsByTagName("chNFe")[0].InnerText;
                                }
                            }
                        }
                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Applies the same assembly as retornarProcCancel to the Carta fields. The signed evento and
    /// the last retEvento become one procEventoNFe with versao '1.00', kept in xmlCartaProc. A
    /// retornarCarta* call must have filled both fields first. On success it returns null.
    /// </summary>
    public string retornarProcCarta() //SYSTEM.STRING
    {
        try
        {
            string autorizacao = "";
            string carta = "";


            Ferramentas fer = new Ferramentas();
            xmlCartaAssinada = fer.RemoveNS(xmlCartaAssinada);

            XmlNodeList cartaNFe = xmlCartaAssinada.GetElementsByTagName("evento");

            xmlCartaEvento = fer.RemoveNS(xmlCartaEvento);

            XmlNodeList retCartaNFe = xmlCartaEvento.GetElementsByTagName("retEvento");

            for (int i = 0; i < retCartaNFe.Count; i++)
            {
                autorizacao = retCartaNFe[i].InnerXml;
            }

            for (int j = 0; j < cartaNFe.Count; j++)
            {
                XmlDocument docCarta = new XmlDocument();

                carta = cartaNFe[j].InnerXml;

                docCarta.LoadXml("<?xml version='1.0' encoding='UTF-8' ?>" + "<procEventoNFe versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + "<evento versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + carta + "</evento>" + "<retEvento  versao='1.00' xmlns='http://www.portalfiscal.inf.br/nfe'>" + autorizacao + "</retEvento>" + "</procEventoNFe>");

                xmlCartaProc = new XmlDocument();
                xmlCartaProc.LoadXml(docCarta.OuterXml);
            }

            return null;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Saves through Armazenar.salvarXMLCarta using the proc document from retornarProcCarta and
    /// the reply kept by retornarCarta*.
    /// </summary>
    public string retornarSalvarXmlCarta(string Documento, string Conectar) //SYSTEM.STRING
    {


        try
        {
            Armazenar salvarXml = new Armazenar();


            // prot_Carta and chav_NFe come from the last retornarCarta* call ("" when rejected).
            string retorno = salvarXml.salvarXMLCarta(Documento, _prot_Carta, chav_NFe, Conectar, xmlCartaProc, xmlCartaEvento);
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Thin wrapper that passes every argument to Armazenar.subirXMLCarta and returns its string.
    /// It touches no fields, so it can run at any time.
    /// </summary>
    public string retornarXmlCarta(string Documento, string Conectar, string endereco, int tipoRetorno, string IDTransacao, int origem) //SYSTEM.STRING
    {

        try
        {
            Armazenar retornar = new Armazenar();

            string retorno = retornar.subirXMLCarta(Documento, Conectar, endereco, tipoRetorno, IDTransacao, origem);

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Thin wrapper around Armazenar.subirProtCancel. It uses no instance state.
    /// </summary>
    public string retornarProtocoloCancel(string Documento, int Origem, string Conectar) //SYSTEM.STRING
    {

        try
        {
            Armazenar retornar = new Armazenar();

            string retorno = retornar.subirProtCancel(Documento, Origem, Conectar);

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo 
    /// <summary>
    /// Returns "" in every case. Nothing inside the try can throw.
    /// </summary>
    public string retornarShCertificado()
    {
        try
        {
            return "";

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo 
    /// <summary>
    /// Thin wrapper around Armazenar.subirXMLNFePeriodo for the given range. It reads no fields.
    /// </summary>
    public string retornarXmlNfePeriodo(string DataI, string DataF, string Conectar, string endereco) //SYSTEM.STRING
    {

        try
        {
            Armazenar retornar = new Armazenar();

            string retorno = retornar.subirXMLNFePeriodo(DataI, DataF, Conectar, endereco);

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Signs and sends a manifest event through Carta.enviarManifesto and reads the reply from the
    /// same _xmlRetCarta property that the Carta send uses. The status logic matches retornarCarta,
    /// except that inner statuses "135" and "136" both count. The key and protocol go to chav_NFe
    /// and prot_NFe. Those fields are not cleared first, so when no inner status matches they keep
    /// what an earlier call stored.
    /// </summary>
    public string retornarManifesto(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCarta) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlCarta2 = new XmlDocument();
            xmlCarta2.LoadXml(xmlCarta);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCarta2);

            if (retorno == null)
            {
                xmlManifAssinado = oAss.XMLDocAssinado;

                Carta Carta = new Carta();


                retorno = Carta.enviarManifesto(UF, ambiente, certificado, tipoEndereco, xmlManifAssinado);
                if (retorno == null)
                {
                    xmlManifEvento = new XmlDocument();
                    // The result is read from _xmlRetCarta, as in the Carta send, because both
                    // sends go through the same Carta class.
                    xmlManifEvento.LoadXml(Carta._xmlRetCarta.ToString());

                    XmlNodeList retEnviList = xmlManifEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlManifEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135" || cStat == "136")
                                {

                                    chav_NFe = infEvent2.GetElementsByTagName("chNFe")[0].InnerText;
                                    prot_NFe = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                }
                            }
                        }
                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Queries received documents with consultarNFeDest and keeps the reply in xmlDestinadas. When
    /// the reply status is "138", each resNFe key's stored row is deleted and then re-inserted with
    /// the summary fields and ultNSU, so a repeated query replaces a key instead of duplicating it.
    /// On success the answer is indCont followed directly by ultNSU: "1" and "123" give "1123".
    /// </summary>
    public string retornarSalvarDestinadas(string UF, string Certificado, int tipoAmbiente, string endereco, string xmlDest, string Conectar) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            string indCont = "";
            string UltimoNSU = "";
            string retorno = "";

            XmlDocument xmlDesti = new XmlDocument();
            xmlDesti.LoadXml(xmlDest);

            ConsultaNfe consultaDestinadas = new ConsultaNfe();
            retorno = consultaDestinadas.consultarNFeDest(UF, tipoAmbiente, Certificado, endereco, xmlDesti);

            if (retorno == null)
            {
                xmlDestinadas = new XmlDocument();
                // ConsultaNfe returns this reply through the same _xmlStatusNFe property used by
                // the situation and receipt queries.
                xmlDestinadas.LoadXml(consultaDestinadas._xmlStatusNFe.ToString());

                XmlNodeList retConsNFeDest = xmlDestinadas.GetElementsByTagName("retConsNFeDest");
                foreach (XmlNode retCon in retConsNFeDest)
                {
                    XmlElement retCons = (XmlElement)retCon;

                    cStat = retCons.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retCons.GetElementsByTagName("xMotivo")[0].InnerText;
                    // indCont and ultNSU are read unconditionally. A reply lacking either ends in
                    // an exception whose message is returned, even when cStat alone was fine.
                    indCont = retCons.GetElementsByTagName("indCont")[0].InnerText;
                    UltimoNSU = retCons.GetElementsByTagName("ultNSU")[0].InnerText;

                    if (cStat == "138")
                    {
                        XmlNodeList resNFe = xmlDestinadas.GetElementsByTagName("resNFe");
                        foreach (XmlNode resNF in resNFe)
                        {
                            XmlElement resNF2 = (XmlElement)resNF;

                            // All seven summary elements are required. A resNFe missing any of
                            // them throws and stops the remaining summaries, though rows already
                            // written stay.
                            string chNFe = resNF2.GetElementsByTagName("chNFe")[0].InnerText;
                            string CNPJ = resNF2.GetElementsByTagName("CNPJ")[0].InnerText;
                            string xNome = resNF2.GetElementsByTagName("xNome")[0].InnerText;
                            string dEmi = resNF2.GetElementsByTagName("dEmi")[0].InnerText;
                            string cSitNFe = resNF2.GetElementsByTagName("cSitNFe")[0].InnerText;
                            string cSitConf = resNF2.GetElementsByTagName("cSitConf")[0].InnerText;
                            string vNF = resNF2.GetElementsByTagName("vNF")[0].InnerText;

                            Armazenar salvarXml = new Armazenar();
                            // The delete result is overwritten by the insert, and the insert
                            // result is overwritten by the final return, so neither is reported.
                            retorno = salvarXml.excluirDestinadas(chNFe, Conectar);

                            Armazenar salvarXml2 = new Armazenar();
                            retorno = salvarXml2.salvarXMLDestinadas(Conectar, xmlDestinadas, UltimoNSU, chNFe, CNPJ, xNome, dEmi, cSitNFe, cSitConf, vNF);
                        }
                    }// end if
                }

                return indCont + UltimoNSU;
            }
            else
                return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Returns the CNPJ under the last emit element of the invoice file, or "" when the file has no
    /// emit. An emit without CNPJ makes the indexer return null, and the resulting exception's
    /// message is returned instead.
    /// </summary>
    public string retornarXmlEmitente(string xmlOrigem)
    {
        try
        {
            XmlDocument xml = new XmlDocument();
            // Load treats xmlOrigem as a file path or URI, not as XML text, unlike the LoadXml
            // calls in the sending methods.
            xml.Load(xmlOrigem);

            XmlNodeList emit = xml.GetElementsByTagName("emit");

            string retorno = "";

            foreach (XmlNode emi in emit)
            {
                XmlElement emi2 = (XmlElement)emi;
                retorno = emi2.GetElementsByTagName("CNPJ")[0].InnerText;
            }

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Returns the chNFe of the last infProt in the file at xmlOrigem. A file without infProt gives
    /// "".
    /// </summary>
    public string retornarXmlChave(string xmlOrigem)
    {
        try
        {
            string retorno = "";
            XmlDocument xml = new XmlDocument();
            xml.Load(xmlOrigem);

            XmlNodeList infProt = xml.GetElementsByTagName("infProt");

            foreach (XmlNode inf in infProt)
            {
                XmlElement inf2 = (XmlElement)inf;
                retorno = inf2.GetElementsByTagName("chNFe")[0].InnerText;
            }
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Reads an invoice file's header and stores it against Documento through
    /// Armazenar.salvarXMLNFeDados. nNF and serie are required. The date comes from dEmi, or from
    /// dhEmi when that exists, since it is read second. Every ICMSTot must carry all thirteen
    /// totals or the exception message is returned. A file without ICMSTot saves each total as "0".
    /// </summary>
    public string retornarXmlCabecalho(string xmlOrigem, string Documento, string conectar)
    {
        try
        {
            string nNF = "";
            string serie = "";
            string dEmi = "";
            string chave = "";
            string vBC = "0";
            string vICMS = "0";
            string vBCST = "0";
            string vST = "0";
            string vProd = "0";
            string vFrete = "0";
            string vSeg = "0";
            string vDesc = "0";
            string vIPI = "0";
            string vPIS = "0";
            string vCOFINS = "0";
            string vOutro = "0";
            string vNF = "0";

            XmlDocument xml = new XmlDocument();
            xml.Load(xmlOrigem);

            XmlNodeList ide = xml.GetElementsByTagName("ide");

            foreach (XmlNode ideNo in ide)
            {
                XmlElement ideEle = (XmlElement)ideNo;
                nNF = ideEle.GetElementsByTagName("nNF")[0].InnerText;
                serie = ideEle.GetElementsByTagName("serie")[0].InnerText;

                // Both checks depend on XmlNodeList returning null for a missing index instead of
                // throwing.
                if (ideEle.GetElementsByTagName("dEmi")[0] != null)
                {
                    dEmi = ideEle.GetElementsByTagName("dEmi")[0].InnerText;
                }
                if (ideEle.GetElementsByTagName("dhEmi")[0] != null)
                {
                    dEmi = ideEle.GetElementsByTagName("dhEmi")[0].InnerText;
                }

                
            }

            XmlNodeList icmsTotList = xml.GetElementsByTagName("ICMSTot");

            foreach (XmlNode icmsTot in icmsTotList)
            {
                XmlElement icmsTotEle = (XmlElement)icmsTot;

                vBC       = icmsTotEle.GetElementsByTagName("vBC")[0].InnerText;
                vICMS     = icmsTotEle.GetElementsByTagName("vICMS")[0].InnerText;
                vBCST     = icmsTotEle.GetElementsByTagName("vBCST")[0].InnerText;
                vST       = icmsTotEle.GetElementsByTagName("vST")[0].InnerText;
                vProd     = icmsTotEle.GetElementsByTagName("vProd")[0].InnerText;
                vFrete    = icmsTotEle.GetElementsByTagName("vFrete")[0].InnerText;
                vSeg      = icmsTotEle.GetElementsByTagName("vSeg")[0].InnerText;
                vDesc     = icmsTotEle.GetElementsByTagName("vDesc")[0].InnerText;
                vIPI      = icmsTotEle.GetElementsByTagName("vIPI")[0].InnerText;
                vPIS      = icmsTotEle.GetElementsByTagName("vPIS")[0].InnerText;
                vCOFINS   = icmsTotEle.GetElementsByTagName("vCOFINS")[0].InnerText;
                vOutro    = icmsTotEle.GetElementsByTagName("vOutro")[0].InnerText;
                vNF       = icmsTotEle.GetElementsByTagName("vNF")[0].InnerText;
            }

            // chave stays "" when the file has no infProt, and that empty value is saved.
            XmlNodeList infProt = xml.GetElementsByTagName("infProt");

            foreach (XmlNode inf in infProt)
            {
                XmlElement inf2 = (XmlElement)inf;
                chave = inf2.GetElementsByTagName("chNFe")[0].InnerText;
            }

            Armazenar salvarXml = new Armazenar();
            // retorno here is the class field. It ends up holding the save result, which is also
            // this method's answer.
            retorno = salvarXml.salvarXMLNFeDados(Documento, conectar, nNF, serie, dEmi, chave, vBC, vICMS, vBCST, vST, vProd, vFrete, vSeg, vDesc, vIPI, vPIS, vCOFINS, vOutro, vNF);

            return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }

    } //end metodo
    /// <summary>
    /// Deletes the inventory rows for Documento whose INV_ORIGEM is 3 and returns the affected
    /// count as text: "4" when four rows were removed, "0" when none matched. The connection is
    /// closed in finally whether or not the delete worked.
    /// </summary>
    public string excluirProdutosEntrada(string Documento, string conectar)
    {
        try
        {
            // Documento is bound as a parameter, not spliced into the SQL text.
            this.strSQL = "DELETE FROM TRANSACOES_INVENTARIO WHERE (INV_ORIGEM=3) AND INV_DOCUMENTO_FISCAL=@INV_DOCUMENTO_FISCAL";
            SqlConnection conn = new SqlConnection(conectar);
            SqlCommand comm = new SqlCommand(this.strSQL, conn);
            comm.Parameters.AddWithValue("@INV_DOCUMENTO_FISCAL", Documento);
            int rowsAffected = 0;
            try
            {
                conn.Open();


                rowsAffected = comm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // Database errors get this object's ToString appended. The class has no override,
                // so that is its full type name, giving "<message> alleZo.NANO_Class".
                return ex.Message + " " + this.ToString();
            }
            finally
            {
                conn.Close();
            }
            // Only reached when ExecuteNonQuery completed. Errors already returned from the inner
            // catch.
            return Convert.ToString(rowsAffected);

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Walks every det item of an invoice file and inserts one product row per item with
    /// salvarXMLNFeProInserir, plus lot rows with salvarXMLNFeLoteInserir. Values start from
    /// per-item defaults and are overwritten by whichever ICMS, IPI, med and rastro groups appear.
    /// The fiscal class sent is origem followed by CST: orig "0" with CST "60" gives "060". An item
    /// whose only tax group is ICMSSN101 sends "000". The answer is the last insert's result.
    /// </summary>
    public string retornarXmlProduto(string xmlOrigem, string Documento, string conectar, string CFOPentrada)
    {
        try
        {
            string nNF = "0";
            XmlDocument xml = new XmlDocument();
            xml.Load(xmlOrigem);

            XmlNodeList ide = xml.GetElementsByTagName("ide");

            foreach (XmlNode ideNo in ide)
            {
                XmlElement ideEle = (XmlElement)ideNo;
                // Only the last ide's nNF is kept, and it is sent with every row.
                nNF = ideEle.GetElementsByTagName("nNF")[0].InnerText;
            }

            // det is matched by name anywhere in the document, so one call covers every item. A
            // file with no det returns whatever the shared retorno field already held.
            XmlNodeList det = xml.GetElementsByTagName("det");


            foreach (XmlNode detNo in det)
            {
                string cProd = "";
                string cDesc = "";
                string qCom = "0";
                string vUnCom = "0";
                string cstA = "1";
                string baseA = "0";
                string aliqA = "0";
                string vlrICMS = "0";
                string clasFiscal = "00";
                string vBCST = "0";
                string vSTR = "0";
                string pMVAST = "0";
                string vIPI = "0";
                string especifica = "";
                string lote = "";
                string volume = "0";
                string dFab = "01/01/1900";
                string dVal = "01/01/1900";
                string aliqRed = "0";
                string pICMSST = "0";
                string unidade = "";
                string predBC = "0";
                string vDesc = "0";
                string origem = "0";
                string Codbarra = "";
                string outras = "0";
                string codAnvisa = "";
                string CFOP = "";
                string CEST2 = "";

                XmlElement detEle = (XmlElement)detNo;

                // These six elements are required on every item. A missing one throws and aborts
                // the remaining items, while rows already inserted stay.
                cDesc = detEle.GetElementsByTagName("xProd")[0].InnerText;
                cProd = detEle.GetElementsByTagName("cProd")[0].InnerText;
                cDesc = detEle.GetElementsByTagName("xProd")[0].InnerText;
                qCom = detEle.GetElementsByTagName("qCom")[0].InnerText;
                vUnCom = detEle.GetElementsByTagName("vUnCom")[0].InnerText;
                especifica = detEle.GetElementsByTagName("NCM")[0].InnerText;
                CFOP = detEle.GetElementsByTagName("CFOP")[0].InnerText;

                // Optional elements are tested by indexing [0], which yields null for an empty
                // list.
                if (detEle.GetElementsByTagName("CEST")[0] != null)
                {
                    CEST2 = detEle.GetElementsByTagName("CEST")[0].InnerText;
                }
                if (detEle.GetElementsByTagName("uCom")[0] != null)
                {
                    unidade = detEle.GetElementsByTagName("uCom")[0].InnerText;
                }
                if (detEle.GetElementsByTagName("cEAN")[0] != null)
                {
                    Codbarra = detEle.GetElementsByTagName("cEAN")[0].InnerText;
                }
                if (detEle.GetElementsByTagName("vDesc")[0] != null)
                {
                    vDesc = detEle.GetElementsByTagName("vDesc")[0].InnerText;
                }
                if (detEle.GetElementsByTagName("vOutro")[0] != null)
                {
                    outras = detEle.GetElementsByTagName("vOutro")[0].InnerText;
                }

                XmlNodeList prod = detEle.GetElementsByTagName("prod");

                foreach (XmlNode prodNo in prod)
                {
                    XmlElement prodEle = (XmlElement)prodNo;

                    // med and rastro feed the same lot variables. When an item has both, the
                    // rastro values, read later, are the ones sent with the product row.
                    XmlNodeList medList = prodEle.GetElementsByTagName("med");
                    foreach (XmlNode medNo in medList)
                    {
                        XmlElement medEle = (XmlElement)medNo;

                        if (medEle.GetElementsByTagName("nLote")[0] != null)
                        {
                            lote = medEle.GetElementsByTagName("nLote")[0].InnerText;
                        }
                        if (medEle.GetElementsByTagName("qLote")[0] != null)
                        {
                            volume = medEle.GetElementsByTagName("qLote")[0].InnerText;
                        }
                        if (medEle.GetElementsByTagName("dFab")[0] != null)
                        {
                            dFab = medEle.GetElementsByTagName("dFab")[0].InnerText;
                        }
                        if (medEle.GetElementsByTagName("dVal")[0] != null)
                        {
                            dVal = medEle.GetElementsByTagName("dVal")[0].InnerText;
                        }
                        if (medEle.GetElementsByTagName("cProdANVISA")[0] != null)
                        {
                            codAnvisa = medEle.GetElementsByTagName("cProdANVISA")[0].InnerText;
                        }
                    }

                    XmlNodeList rastroList = prodEle.GetElementsByTagName("rastro");
                    foreach (XmlNode rastroNo in rastroList)
                    {
                        XmlElement rastroEle = (XmlElement)rastroNo;

                        if (rastroEle.GetElementsByTagName("nLote")[0] != null)
                        {
                            lote = rastroEle.GetElementsByTagName("nLote")[0].InnerText;
                        }
                        if (rastroEle.GetElementsByTagName("qLote")[0] != null)
                        {
                            volume = rastroEle.GetElementsByTagName("qLote")[0].InnerText;
                        }
                        if (rastroEle.GetElementsByTagName("dFab")[0] != null)
                        {
                            dFab = rastroEle.GetElementsByTagName("dFab")[0].InnerText;
                        }
                        if (rastroEle.GetElementsByTagName("dVal")[0] != null)
                        {
                            dVal = rastroEle.GetElementsByTagName("dVal")[0].InnerText;
                        }
                        // One lot row is written per rastro with the values gathered so far.
                        // Because the variables live per item, a second rastro without dFab reuses
                        // the first one's dFab.
                        Armazenar salvarXml2 = new Armazenar();
                        retorno = salvarXml2.salvarXMLNFeLoteInserir(nNF, conectar, Documento, cProd, cDesc, lote, volume, dFab, dVal);

                    }
                    // When no lot number was found, one row is written with an empty lot. A lot
                    // set only under med makes lote non-empty, so no lot row is written for it in
                    // this branch or in the rastro loop.
                    if (lote == "")
                    {
                        Armazenar salvarXml2 = new Armazenar();
                        retorno = salvarXml2.salvarXMLNFeLoteInserir(nNF, conectar, Documento, cProd, cDesc, "", volume, dFab, dVal);
                    }
                }

                XmlNodeList imposto = detEle.GetElementsByTagName("imposto");

                foreach (XmlNode imp in imposto)
                {
                    XmlElement impostoEle = (XmlElement)imp;
                    // Every tax group handled below sets origem and clasFiscal where it reads
                    // them. If several groups are present, the one handled later in this sequence
                    // wins.
                    XmlNodeList ICMS = impostoEle.GetElementsByTagName("ICMS");

                    foreach (XmlNode icmsNo in ICMS)
                    {
                        XmlElement icmsEle = (XmlElement)icmsNo;

                        XmlNodeList ICMS00 = icmsEle.GetElementsByTagName("ICMS00");

                        foreach (XmlNode ic00 in ICMS00)
                        {
                            XmlElement iCMS00 = (XmlElement)ic00;

                            origem = iCMS00.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS00.GetElementsByTagName("CST")[0].InnerText;
                            vlrICMS = iCMS00.GetElementsByTagName("vICMS")[0].InnerText;
                            aliqA = iCMS00.GetElementsByTagName("pICMS")[0].InnerText;
                            baseA = iCMS00.GetElementsByTagName("vBC")[0].InnerText;
                        }

                        XmlNodeList ICMS10 = icmsEle.GetElementsByTagName("ICMS10");
                        foreach (XmlNode ic10 in ICMS10)
                        {
                            XmlElement iCMS10 = (XmlElement)ic10;

                            origem = iCMS10.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS10.GetElementsByTagName("CST")[0].InnerText;
                            vlrICMS = iCMS10.GetElementsByTagName("vICMS")[0].InnerText;
                            aliqA = iCMS10.GetElementsByTagName("pICMS")[0].InnerText;
                            baseA = iCMS10.GetElementsByTagName("vBC")[0].InnerText;
                            vBCST = iCMS10.GetElementsByTagName("vBCST")[0].InnerText;
                            pICMSST = iCMS10.GetElementsByTagName("pICMSST")[0].InnerText;
                            vSTR = iCMS10.GetElementsByTagName("vICMSST")[0].InnerText;

                            if (iCMS10.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                // The test is on the ICMS10 group, but the value read is the first
                                // pMVAST anywhere in the item. The same applies to the detEle
                                // reads in the ICMS30, ICMS40, ICMS70 and ICMS90 branches below.
                                pMVAST = detEle.GetElementsByTagName("pMVAST")[0].InnerText;
                            }

                        }

                        XmlNodeList ICMS20 = icmsEle.GetElementsByTagName("ICMS20");
                        foreach (XmlNode ic20 in ICMS20)
                        {
                            XmlElement iCMS20 = (XmlElement)ic20;

                            origem = iCMS20.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS20.GetElementsByTagName("CST")[0].InnerText;
                            vlrICMS = iCMS20.GetElementsByTagName("vICMS")[0].InnerText;
                            aliqA = iCMS20.GetElementsByTagName("pICMS")[0].InnerText;
                            baseA = iCMS20.GetElementsByTagName("vBC")[0].InnerText;
                        }

                        XmlNodeList ICMS30 = icmsEle.GetElementsByTagName("ICMS30");
                        foreach (XmlNode ic30 in ICMS30)
                        {
                            XmlElement iCMS30 = (XmlElement)ic30;

                            origem = iCMS30.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS30.GetElementsByTagName("CST")[0].InnerText;

                            if (iCMS30.GetElementsByTagName("vBCST")[0] != null)
                            {
                                vBCST = detEle.GetElementsByTagName("vBCST")[0].InnerText;
                            }
                            if (iCMS30.GetElementsByTagName("pICMSST")[0] != null)
                            {
                                pICMSST = detEle.GetElementsByTagName("pICMSST")[0].InnerText;
                            }
                            if (iCMS30.GetElementsByTagName("vICMSST")[0] != null)
                            {
                                vSTR = detEle.GetElementsByTagName("vICMSST")[0].InnerText;
                            }
                            if (iCMS30.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                pMVAST = detEle.GetElementsByTagName("pMVAST")[0].InnerText;
                            }
                        }

                        XmlNodeList ICMS40 = icmsEle.GetElementsByTagName("ICMS40");
                        foreach (XmlNode ic40 in ICMS40)
                        {
                            XmlElement iCMS40 = (XmlElement)ic40;

                            origem = iCMS40.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS40.GetElementsByTagName("CST")[0].InnerText;

                            if (iCMS40.GetElementsByTagName("vBCST")[0] != null)
                            {
                                vBCST = detEle.GetElementsByTagName("vBCST")[0].InnerText;
                            }
                            if (iCMS40.GetElementsByTagName("pICMSST")[0] != null)
                            {
                                pICMSST = detEle.GetElementsByTagName("pICMSST")[0].InnerText;
                            }
                            if (iCMS40.GetElementsByTagName("vICMSST")[0] != null)
                            {
                                vSTR = detEle.GetElementsByTagName("vICMSST")[0].InnerText;
                            }
                            if (iCMS40.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                pMVAST = detEle.GetElementsByTagName("pMVAST")[0].InnerText;
                            }
                        }

                        XmlNodeList ICMS51 = icmsEle.GetElementsByTagName("ICMS51");
                        foreach (XmlNode ic51 in ICMS51)
                        {
                            XmlElement iCMS51 = (XmlElement)ic51;

                            origem = iCMS51.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS51.GetElementsByTagName("CST")[0].InnerText;

                            // ICMS51 stores vICMSOp as the ICMS value, and each of its three
                            // values is optional.
                            if (iCMS51.GetElementsByTagName("vICMSOp")[0] != null)
                            {
                                vlrICMS = iCMS51.GetElementsByTagName("vICMSOp")[0].InnerText;
                            }
                            if (iCMS51.GetElementsByTagName("pICMS")[0] != null)
                            {
                                aliqA = iCMS51.GetElementsByTagName("pICMS")[0].InnerText;
                            }
                            if (iCMS51.GetElementsByTagName("vBC")[0] != null)
                            {
                                baseA = iCMS51.GetElementsByTagName("vBC")[0].InnerText;
                            }
                        }

                        // Only orig and CST are read from ICMS60, so the item's ICMS amounts stay
                        // "0".
                        XmlNodeList ICMS60 = icmsEle.GetElementsByTagName("ICMS60");
                        foreach (XmlNode ic60 in ICMS60)
                        {
                            XmlElement iCMS60 = (XmlElement)ic60;

                            origem = iCMS60.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS60.GetElementsByTagName("CST")[0].InnerText;
                        }

                        XmlNodeList ICMS70 = icmsEle.GetElementsByTagName("ICMS70");
                        foreach (XmlNode ic70 in ICMS70)
                        {
                            XmlElement iCMS70 = (XmlElement)ic70;

                            origem = iCMS70.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS70.GetElementsByTagName("CST")[0].InnerText;

                            if (iCMS70.GetElementsByTagName("vICMS")[0] != null)
                            {
                                vlrICMS = detEle.GetElementsByTagName("vICMS")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("pICMS")[0] != null)
                            {
                                aliqA = detEle.GetElementsByTagName("pICMS")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("vBC")[0] != null)
                            {
                                baseA = detEle.GetElementsByTagName("vBC")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("vBCST")[0] != null)
                            {
                                vBCST = detEle.GetElementsByTagName("vBCST")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("pICMSST")[0] != null)
                            {
                                pICMSST = detEle.GetElementsByTagName("pICMSST")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("vICMSST")[0] != null)
                            {
                                vSTR = detEle.GetElementsByTagName("vICMSST")[0].InnerText;
                            }
                            if (iCMS70.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                pMVAST = detEle.GetElementsByTagName("pMVAST")[0].InnerText;
                            }
                        }

                        XmlNodeList ICMS90 = icmsEle.GetElementsByTagName("ICMS90");
                        foreach (XmlNode ic90 in ICMS90)
                        {
                            XmlElement iCMS90 = (XmlElement)ic90;

                            origem = iCMS90.GetElementsByTagName("orig")[0].InnerText;
                            clasFiscal = iCMS90.GetElementsByTagName("CST")[0].InnerText;

                            if (iCMS90.GetElementsByTagName("vICMS")[0] != null)
                            {
                                vlrICMS = iCMS90.GetElementsByTagName("vICMS")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("pICMS")[0] != null)
                            {
                                aliqA = iCMS90.GetElementsByTagName("pICMS")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("vBC")[0] != null)
                            {
                                baseA = iCMS90.GetElementsByTagName("vBC")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("vBCST")[0] != null)
                            {
                                vBCST = iCMS90.GetElementsByTagName("vBCST")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("pICMSST")[0] != null)
                            {
                                pICMSST = iCMS90.GetElementsByTagName("pICMSST")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("vICMSST")[0] != null)
                            {
                                vSTR = iCMS90.GetElementsByTagName("vICMSST")[0].InnerText;
                            }
                            if (iCMS90.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                pMVAST = detEle.GetElementsByTagName("pMVAST")[0].InnerText;
                            }
                        }

                        //CSOSN Simples Nacional

                        XmlNodeList ICMSSN101 = icmsEle.GetElementsByTagName("ICMSSN101");
                        foreach (XmlNode icsn in ICMSSN101)
                        {
                            XmlElement iCMSSN = (XmlElement)icsn;
                            aliqRed = iCMSSN.GetElementsByTagName("vCredICMSSN")[0].InnerText;
                        }

                        // ICMSSN201 and ICMSSN202 supply only vICMSST. origem and clasFiscal keep
                        // their defaults unless another group sets them.
                        XmlNodeList ICMSSN201 = icmsEle.GetElementsByTagName("ICMSSN201");
                        foreach (XmlNode icsn in ICMSSN201)
                        {
                            XmlElement iCMSSN = (XmlElement)icsn;
                            vSTR = iCMSSN.GetElementsByTagName("vICMSST")[0].InnerText;
                        }

                        XmlNodeList ICMSSN202 = icmsEle.GetElementsByTagName("ICMSSN202");
                        foreach (XmlNode icsn in ICMSSN202)
                        {
                            XmlElement iCMSSN = (XmlElement)icsn;
                            vSTR = iCMSSN.GetElementsByTagName("vICMSST")[0].InnerText;
                        }

                        XmlNodeList ICMSSN900 = icmsEle.GetElementsByTagName("ICMSSN900");
                        foreach (XmlNode icsn in ICMSSN900)
                        {
                            XmlElement iCMSSN = (XmlElement)icsn;
                            // ICMSSN900 requires orig and treats every other value as optional,
                            // reading each from its own group.
                            origem = iCMSSN.GetElementsByTagName("orig")[0].InnerText;

                            if (iCMSSN.GetElementsByTagName("CST")[0] != null)
                            {
                                clasFiscal = iCMSSN.GetElementsByTagName("CST")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("vICMS")[0] != null)
                            {
                                vlrICMS = iCMSSN.GetElementsByTagName("vICMS")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("pICMS")[0] != null)
                            {
                                aliqA = iCMSSN.GetElementsByTagName("pICMS")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("vBC")[0] != null)
                            {
                                baseA = iCMSSN.GetElementsByTagName("vBC")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("vBCST")[0] != null)
                            {
                                vBCST = iCMSSN.GetElementsByTagName("vBCST")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("pICMSST")[0] != null)
                            {
                                pICMSST = iCMSSN.GetElementsByTagName("pICMSST")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("vICMSST")[0] != null)
                            {
                                vSTR = iCMSSN.GetElementsByTagName("vICMSST")[0].InnerText;
                            }
                            if (iCMSSN.GetElementsByTagName("pMVAST")[0] != null)
                            {
                                pMVAST = iCMSSN.GetElementsByTagName("pMVAST")[0].InnerText;
                            }
                        }

                    }

                    // Only IPITrib provides vIPI. An IPI group without it leaves "0".
                    XmlNodeList IPI = impostoEle.GetElementsByTagName("IPI");

                    foreach (XmlNode ipiNo in IPI)
                    {
                        XmlElement ipi = (XmlElement)ipiNo;
                        XmlNodeList IPITrib = ipi.GetElementsByTagName("IPITrib");

                        foreach (XmlNode ipiTribNo in IPITrib)
                        {
                            XmlElement ipiTribEle = (XmlElement)ipiTribNo;
                            vIPI = ipiTribEle.GetElementsByTagName("vIPI")[0].InnerText;
                        }
                    }
                }

                Armazenar salvarXml = new Armazenar();
                // cstA and predBC are passed with their initial values. The caller's CFOPentrada
                // travels beside the item's own CFOP.
                retorno = salvarXml.salvarXMLNFeProInserir(nNF, conectar, cProd, cDesc, qCom, vUnCom, cstA, 
                    origem + clasFiscal, baseA, aliqA, vlrICMS, especifica, vIPI, unidade, lote, volume, dFab, dVal, pMVAST, 
                    predBC, vBCST, pICMSST, vSTR, vDesc, CFOPentrada, Codbarra, Documento, outras, CFOP, CEST2);
            }
            return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }

    } //end metodo
    /// <summary>
    /// Inserts one row per dup under each cobr through salvarXMLNFeDupInserir. nDup, dVenc and vDup
    /// are all required, and a missing one stops the loop with its exception message. The value
    /// returned is the last insert's result.
    /// </summary>
    public string retornarXmlTitulos(string xmlOrigem, string Documento, string conectar)
    {
        try
        {
            string nDup = "";
            string dVenc = "";
            string vValor = "0";
            // No dup saved gives "0", not what an earlier call left in the shared field.
            retorno = "0";

            XmlDocument xml = new XmlDocument();
            xml.Load(xmlOrigem);

            XmlNodeList cobr = xml.GetElementsByTagName("cobr");

            foreach (XmlNode cobrNo in cobr)
            {
                XmlElement cobrEle = (XmlElement)cobrNo;

                XmlNodeList dup = cobrEle.GetElementsByTagName("dup");

                foreach (XmlNode dupNo in dup)
                {
                    XmlElement dupEle = (XmlElement)dupNo;



                    nDup = dupEle.GetElementsByTagName("nDup")[0].InnerText;
                    dVenc = dupEle.GetElementsByTagName("dVenc")[0].InnerText;
                    vValor = dupEle.GetElementsByTagName("vDup")[0].InnerText;

                    Armazenar salvarXml = new Armazenar();
                    // Each dup gets its own Armazenar, and its result replaces the previous one in
                    // the shared field.
                    retorno = salvarXml.salvarXMLNFeDupInserir(Documento, conectar, nDup, dVenc, vValor);
                }
            }
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Returns the last ide's nNF from the file, or "" when the file has no ide.
    /// </summary>
    public string retornarXmlNumero(string xmlOrigem)
    {
        try
        {
            string nNF = "";
            XmlDocument xml = new XmlDocument();
            xml.Load(xmlOrigem);

            XmlNodeList ide = xml.GetElementsByTagName("ide");

            foreach (XmlNode ideNo in ide)
            {
                XmlElement ideEle = (XmlElement)ideNo;
                nNF = ideEle.GetElementsByTagName("nNF")[0].InnerText;
            }

            return nNF;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo

    //nfce
    public string retornarEnviarNFe3(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC, string mod) //SYSTEM.STRING
    {
        // Signs the document and sends it through autorizarNFe3. When mod is "65", lerXmlNFE first
        // writes the QR-code address into the signed document, and an error there aborts before
        // the send. Besides Recibo, the whole authorization reply is kept in xmlNFeConsulta, so
        // retornarReciboNFCe can read the protocol later without another request.
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;

                if (mod == "65")
                {
                    // SH arrives in lerXmlNFE as its chaveNFCe parameter. Its first two characters
                    // pick the address base.
                    lerXmlNFE(xmlNFeAssinado, SH, IDTOKEN, IDCSC);
                }

                enviarNfe nfe = new enviarNfe();
                retorno = nfe.autorizarNFe3(UF, certificado, tipoEndereco, xmlNFeAssinado);

                if (retorno == null)
                {
                    XmlDocument sref = new XmlDocument();
                    sref.LoadXml(nfe._xmlAutoNFe.ToString());

                    XmlNodeList retEnviList = sref.GetElementsByTagName("retEnviNFe");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        XmlNodeList infRec = sref.GetElementsByTagName("infRec");
                        foreach (XmlNode infRe in infRec)
                        {
                            XmlElement infRece = (XmlElement)infRe;
                            Recibo = infRece.GetElementsByTagName("nRec")[0].InnerText;
                        }
                    }

                    // The authorization reply is stored whatever its status, replacing any earlier
                    // situation reply.
                    xmlNFeConsulta = new XmlDocument();
                    xmlNFeConsulta.LoadXml(nfe._xmlAutoNFe.ToString());


                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }
            else
                return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }



    }//end metodo
    /// <summary>
    /// Works like retornarReciboNFe but queries through consultarRecibo3. It also has no try block,
    /// so reply errors reach the COM caller as exceptions.
    /// </summary>
    public string retornarReciboNFe3(string UF, int ambiente, string certificado, string tipoEndereco) //SYSTEM.STRING
    {
        chav_NFe = "";
        prot_NFe = "";

        string cStat = "";
        string xMotivo = "";

        XmlDocument sref = new XmlDocument();

        ConsultaNfe consulta = new ConsultaNfe();

        string retorno = consulta.consultarRecibo3(UF, ambiente, certificado, tipoEndereco, Recibo);
        if (retorno == null)
        {
            sref.LoadXml(consulta._xmlStatusNFe.ToString());

            XmlNodeList retEnviList = sref.GetElementsByTagName("retConsReciNFe");
            foreach (XmlNode retEnvi in retEnviList)
            {
                XmlElement retEnviEle = (XmlElement)retEnvi;

                cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                if (cStat == "104")
                {
                    XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                    foreach (XmlNode protNF in protNFe)
                    {
                        XmlElement protNF2 = (XmlElement)protNF;


                        chav_NFe = protNF2.GetElementsByTagName("chNFe")[0].InnerText;
                        cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                    }
                }
            }

            return cStat + " - " + xMotivo;
        }
        else
        {
            return retorno;
        }

    }//end metodo
    /// <summary>
    /// Works like retornarStatusNFe but calls consultarNfe3. The status handling and the fields it
    /// fills are the same.
    /// </summary>
    public string retornarStatusNFe3(string UF, string chaveNFe, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();

            ConsultaNfe consulta = new ConsultaNfe();

            string retorno = consulta.consultarNfe3(UF, chaveNFe, ambiente, certificado, tipoEndereco, xmlConsulta2,xmlVersao);
            if (retorno == null)
            {
                sref.LoadXml(consulta._xmlStatusNFe.ToString());

                chav_NFe = "";
                prot_NFe = "";


                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsSitNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    chav_NFe = retEnviEle.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    if (cStat == "100")
                    {
                        XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                        foreach (XmlNode protNF in protNFe)
                        {
                            XmlElement protNF2 = (XmlElement)protNF;

                            prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                            cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                            xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                        }
                    }

                    xmlNFeConsulta = new XmlDocument();
                    xmlNFeConsulta.LoadXml(consulta._xmlStatusNFe.ToString());

                }

                return cStat + " - " + xMotivo;
            }//end if
            else
                return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarInutilizacao but sends through inutilizarNfe3. The results and fields
    /// match.
    /// </summary>
    public string retornarInutilizacao3(string UF, int ambiente, string certificado, string tipoEndereco, string xmlInut) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlInut2 = new XmlDocument();
            xmlInut2.LoadXml(xmlInut);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infInut", xmlInut2);

            if (retorno == null)
            {
                xmlInutAssinada = oAss.XMLDocAssinado;

                Inutilizacao Inut = new Inutilizacao();

                retorno = Inut.inutilizarNfe3(UF, ambiente, certificado, tipoEndereco, xmlInutAssinada);
                if (retorno == null)
                {
                    xmlInutRetorno = new XmlDocument();
                    xmlInutRetorno.LoadXml(Inut._xmlRetInutilizacao.ToString());

                    XmlNodeList retEnviList = xmlInutRetorno.GetElementsByTagName("infInut");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarCancelNFe but sends through cancelarNfe3. It uses the same two-level
    /// status reading and sets prot_Cancel under the same rule.
    /// </summary>
    public string retornarCancelNFe3(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCancel) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            prot_Cancel = "";

            XmlDocument xmlCancel2 = new XmlDocument();
            xmlCancel2.LoadXml(xmlCancel);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCancel2);

            if (retorno == null)
            {
                xmlCancelAssinada = oAss.XMLDocAssinado;

                Cancelar Cancel = new Cancelar();


                retorno = Cancel.cancelarNfe3(UF, ambiente, certificado, tipoEndereco, xmlCancelAssinada);
                if (retorno == null)
                {
                    xmlCancelEvento = new XmlDocument();
                    xmlCancelEvento.LoadXml(Cancel._xmlCancelNFe.ToString());

                    XmlNodeList retEnviList = xmlCancelEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlCancelEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {

                                    prot_Cancel = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                }
                            }




                        }

                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarServico but calls consultarServico3. It also clears chav_NFe and
    /// prot_NFe.
    /// </summary>
    public string retornarServico3(string UF, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";


            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();
            ConsultaServico servico = new ConsultaServico();


            string retorno = servico.consultarServico3(UF, certificado, ambiente, tipoEndereco, xmlConsulta2,xmlVersao);
            if (retorno == null)
            {
                sref.LoadXml(servico._xmlServico.ToString());

                chav_NFe = "";
                prot_NFe = "";

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsStatServ");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;
                }


                return cStat + " - " + xMotivo;
            }
            else
                return retorno;
        }//end try

        catch (Exception ex)
        {
            return ex.Message;
        }



    }//end metodo
    /// <summary>
    /// Works like retornarCarta but sends through enviarCarta3. It fills the same fields under the
    /// same status rules.
    /// </summary>
    public string retornarCarta3(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCarta) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            // Cleared first so a rejected letter cannot leave an earlier protocol and key behind.
            prot_Carta = "";
            chav_NFe = "";

            XmlDocument xmlCarta2 = new XmlDocument();
            xmlCarta2.LoadXml(xmlCarta);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCarta2);

            if (retorno == null)
            {
                xmlCartaAssinada = oAss.XMLDocAssinado;

                Carta Carta = new Carta();


                retorno = Carta.enviarCarta3(UF, ambiente, certificado, tipoEndereco, xmlCartaAssinada);
                if (retorno == null)
                {
                    xmlCartaEvento = new XmlDocument();
                    xmlCartaEvento.LoadXml(Carta._xmlRetCarta.ToString());

                    XmlNodeList retEnviList = xmlCartaEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlCartaEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {

                                    prot_Carta = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                    chav_NFe = infEvent2.GetElementsByTagName("chNFe")[0].InnerText;
                                }
                            }
                        }
                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    //método para capturar o horário padrão do computador
    public string retornarHorario() //SYSTEM.STRING
    {
        try
        {
            // Returns the local UTC offset for this moment as TimeSpan.ToString renders it. Three
            // hours behind UTC gives "-03:00:00", and one hour ahead gives "01:00:00", with no
            // plus sign. The offset reflects daylight saving in force when the call is made.
            TimeZone localZone = TimeZone.CurrentTimeZone;
            TimeSpan currentOffset = localZone.GetUtcOffset(DateTime.Now);


            return currentOffset.ToString();
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    //método para definir a impressora qeu estará ativa
    [DllImport("Winspool.drv")]
    private static extern bool SetDefaultPrinter(string printerName);
    /// <summary>
    /// Sets the Windows default printer through SetDefaultPrinter in Winspool.drv. The bool result
    /// is not examined, so "" comes back whether or not the name was accepted; only interop-level
    /// exceptions reach the catch.
    /// </summary>
    public string retornarImpressoraPadrao(string Impressora) //SYSTEM.STRING
    {
        try
        {
            SetDefaultPrinter(Impressora);
            return "";
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo padrão impressora
    //método que lê parâmetros no xml da NFCe
    private void lerXmlNFE(XmlDocument xmlNFce, string chaveNFCe, string IDToken, string IDCSC)
    {
        // Builds the QR-code query string for the document and writes it into infNFeSupl/qrCode of
        // xmlNFeAssinado. It reads that field, not the xmlNFce parameter; every caller passes the
        // same field. The hash input appends IDCSC straight after cIdToken. The written address
        // carries cIdToken and the hash but never IDCSC. Errors are rethrown to the calling
        // method, whose catch returns their message.
        try
        {

            //converter Hash para Hexadecimal
            HexConverter hex = new HexConverter();

            //gerar o SHA1
            Hash sha1 = new Hash();


            string dhEmi = "";
            string chNFe = chaveNFCe; //permanece
            string tpAmb = "";
            string cDest = ""; //CPF
            string dhEmiHex = "";
            string vNF = "";
            string vICMS = "";
            string digVal = "";
            string cIdToken = IDToken; //permanece
            string CdigVal = "";
            string QRCode = "";
            string Endereco = "";
            // These are the first two characters of the caller's SH value. A value shorter than
            // two characters throws ArgumentOutOfRangeException. A value starting with 43, for
            // example, selects the second address base below.
            string UF = chaveNFCe.Substring(0, 2);
            string Url = "";


            XmlNodeList ideList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode ide in ideList)
            {
                XmlElement ideEle = (XmlElement)ide;

                tpAmb = ideEle.GetElementsByTagName("tpAmb")[0].InnerText;
            }

            // dhEmi is hex-encoded with HexConverter before it enters the query. The same
            // conversion is applied to DigestValue below.
            XmlNodeList emiList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode emi in emiList)
            {
                XmlElement emiEle = (XmlElement)emi;

                dhEmi = emiEle.GetElementsByTagName("dhEmi")[0].InnerText;
                dhEmiHex = hex.StringToHexadecimal(dhEmi);
            }

            XmlNodeList vNFList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vList in vNFList)
            {
                XmlElement vNFEle = (XmlElement)vList;

                vNF = vNFEle.GetElementsByTagName("vNF")[0].InnerText;
            }

            XmlNodeList vICMSList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vICMSE in vICMSList)
            {
                XmlElement vICMSEle = (XmlElement)vICMSE;

                vICMS = vICMSEle.GetElementsByTagName("vICMS")[0].InnerText;
            }

            XmlNodeList sigList = xmlNFeAssinado.GetElementsByTagName("SignedInfo");
            foreach (XmlNode sigE in sigList)
            {
                XmlElement sigLEle = (XmlElement)sigE;

                // dhEmi is reused here to hold DigestValue. Its hex form becomes the digVal=
                // parameter, while the computed hash goes into cHashQRCode.
                dhEmi = sigLEle.GetElementsByTagName("DigestValue")[0].InnerText;
                CdigVal = hex.StringToHexadecimal(dhEmi);
            }
            XmlNodeList destList = xmlNFeAssinado.GetElementsByTagName("dest");
            foreach (XmlNode dest in destList)
            {
                XmlElement destEle = (XmlElement)dest;

                // When dest has both CPF and CNPJ, the CNPJ check runs second and wins. With no
                // dest, cDest stays "" and the parameter is left out.
                if (destEle.GetElementsByTagName("CPF")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CPF")[0].InnerText + "&";
                }

                if (destEle.GetElementsByTagName("CNPJ")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CNPJ")[0].InnerText + "&";
                }


            }

            // Shape with key K:
            // chNFe=K&nVersao=100&tpAmb=T&[cDest=C&]dhEmi=H&vNF=V&vICMS=I&digVal=D&cIdToken=TK
            // followed by the CSC with no separator. vNF and vICMS are copied exactly as written
            // in the document.
            QRCode = "chNFe=" + chNFe + "&nVersao=100&tpAmb=" + tpAmb + "&" + cDest + "dhEmi=" + dhEmiHex + "&vNF=" + vNF + "&vICMS=" + vICMS + "&digVal=" + CdigVal + "&cIdToken=" + cIdToken + IDCSC;
            digVal = sha1.SHA1Hash(QRCode);


            // UF codes other than the two tested leave Url empty, so the written address starts
            // directly with "chNFe=".
            if (UF == "41") //PARANÁ
            {
                Url = "https://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
            }

            if (UF == "43") //RS
            {
                Url = "https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx?";
            }


            Endereco = Url + "chNFe=" + chNFe + "&nVersao=100&tpAmb=" + tpAmb + "&" + cDest + "dhEmi=" + dhEmiHex + "&vNF=" + vNF + "&vICMS=" + vICMS + "&digVal=" + CdigVal + "&cIdToken=" + cIdToken + "&cHashQRCode=" + digVal;

            XmlNodeList infNFeSuplList = xmlNFeAssinado.GetElementsByTagName("infNFeSupl");
            foreach (XmlNode infNF in infNFeSuplList)
            {
                XmlElement infNFE = (XmlElement)infNF;

                // Setting InnerXml with a CDATA section keeps characters such as & literal inside
                // qrCode. A document without infNFeSupl skips the write; one whose infNFeSupl
                // lacks qrCode throws.
                infNFE.GetElementsByTagName("qrCode")[0].InnerXml = ("<![CDATA[" + Endereco + "]]>").Trim();

            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }//end metodo lerXmlNFE
    /// <summary>
    /// Looks the CNPJ up through a DBConnect built from senhaBD. When consultarCadastro answers 0,
    /// inserirCnpj is called with the name and CNPJ, and its number is returned instead. Any other
    /// lookup result is returned as text, so 1 becomes "1".
    /// </summary>
    public string retornarSituacaoCnpj(string consultaCnpj, string razaoSocial, string senhaBD) //SYSTEM.STRING
    {
        try
        {

            int retorno;
            DBConnect banco = new DBConnect(senhaBD);

            retorno = banco.consultarCadastro(consultaCnpj);

            if (retorno == 0)
            {
                retorno = banco.inserirCnpj(razaoSocial, consultaCnpj);
            }

            return Convert.ToString(retorno);

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Prepares the document without sending it: signs infNFe, stores it in xmlNFeAssinado and
    /// writes the QR code with lerXmlNFE. On success it returns null. The caller can then save it
    /// with retornarSalvarXmlNfeCONTINGENCIA and later send the saved text with
    /// retornarRenviarNFe3CONTINGENCIA.
    /// </summary>
    public string retornarGerarNFe3CONTINGENCIA(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC) //SYSTEM.STRING
    {
        try
        {

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();


            string retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;
                lerXmlNFE(xmlNFeAssinado, SH, IDTOKEN, IDCSC);
            }
            else
            {
                return retorno;
            }


            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }


    }//end metodo
    /// <summary>
    /// Sends the caller's XML exactly as given through autorizarNFe3, with no signing or QR-code
    /// step. On success the authorization reply goes to xmlNFeConsulta, and xmlNFeAssinado is
    /// replaced by a fresh parse of the sent text. retornarReciboNFCe and retornarProcNFe then work
    /// on this document.
    /// </summary>
    public string retornarRenviarNFe3CONTINGENCIA(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);


            enviarNfe nfe = new enviarNfe();
            // retorno here is the class field, not a local, so its value stays after the call.
            retorno = nfe.autorizarNFe3(UF, certificado, tipoEndereco, xmlNFe2);

            if (retorno == null)
            {
                XmlDocument sref = new XmlDocument();
                sref.LoadXml(nfe._xmlAutoNFe.ToString());

                XmlNodeList retEnviList = sref.GetElementsByTagName("retEnviNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    XmlNodeList infRec = sref.GetElementsByTagName("infRec");
                    foreach (XmlNode infRe in infRec)
                    {
                        XmlElement infRece = (XmlElement)infRe;
                        Recibo = infRece.GetElementsByTagName("nRec")[0].InnerText;
                    }
                }

                xmlNFeConsulta = new XmlDocument();
                xmlNFeConsulta.LoadXml(nfe._xmlAutoNFe.ToString());

                xmlNFeAssinado = new XmlDocument();
                xmlNFeAssinado.LoadXml(xmlNFe);

                return cStat + " - " + xMotivo;
            }
            else
                return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }



    }//end metodo
    #endregion

    /// <summary>
    /// Thin wrapper that builds DBConnect from senhaBD and returns carregarIBPT's answer for the
    /// given connection string.
    /// </summary>
    public string retornarInserirIBPT(string senhaBD, string conexao) //SYSTEM.STRING
    {
        try
        {
            string retorno;
            
            DBConnect banco = new DBConnect(senhaBD);

            retorno = banco.carregarIBPT(conexao);
            
            return retorno;
            
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Thin wrapper that builds DBConnect from senhaBD and returns carregarCEST's answer for the
    /// given connection string.
    /// </summary>
    public string retornarInserirCEST(string senhaBD, string conexao) //SYSTEM.STRING
    {
        try
        {
            string retorno;

            DBConnect banco = new DBConnect(senhaBD);

            retorno = banco.carregarCEST(conexao);

            return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Returns one of two fixed strings, chosen by whether senha equals a fixed literal. Nothing
    /// else is read or changed.
    /// </summary>
    public string retornarTeste(string senha) //SYSTEM.STRING
    {
        try
        {
           if(senha == "eu")
                {
                return "Marcos Almeida Rocha";
            }

            return "Helena Duarte Campos";
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end met
    /// <summary>
    /// Thin wrapper around Armazenar.subirXMLNFe. It reads no instance fields.
    /// </summary>
    public string retornarXmlNfe(string Documento, int Origem, string Conectar, string endereco) //SYSTEM.STRING
    {

        try
        {
            Armazenar salvarXml = new Armazenar();

            string retorno = salvarXml.subirXMLNFe(Documento, Origem, Conectar, endereco);

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }


    }//end metodo
    /// <summary>
    /// Reads the protocol from the authorization reply already in xmlNFeConsulta instead of
    /// querying again. It must follow retornarEnviarNFe3, retornarEnviarNFe4 or a resend. There is
    /// no try block, so a null xmlNFeConsulta or a missing element throws to the caller.
    /// </summary>
    public string retornarReciboNFCe() //SYSTEM.STRING
    {
        chav_NFe = "";
        prot_NFe = "";

        string cStat = "";
        string xMotivo = "";

        XmlNodeList retEnviList = xmlNFeConsulta.GetElementsByTagName("retEnviNFe");
        foreach (XmlNode retEnvi in retEnviList)
        {
            XmlElement retEnviEle = (XmlElement)retEnvi;

            cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
            xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

            // Only when the outer status is "104" are both chav_NFe and prot_NFe taken from the
            // last infProt. Its cStat and xMotivo then form the result.
            if (cStat == "104")
            {
                XmlNodeList protNFe = xmlNFeConsulta.GetElementsByTagName("infProt");
                foreach (XmlNode protNF in protNFe)
                {
                    XmlElement protNF2 = (XmlElement)protNF;

                    prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                    chav_NFe = protNF2.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                }
            }

        }

        return cStat + " - " + xMotivo;
    }//end metodo
    /// <summary>
    /// Joins the signed NFe and the reply's protocol into an nfeProc stamped with versao, after
    /// replacing both fields with RemoveNS results. The infProt Id is "ID" plus the last nProt
    /// found, so nProt "123" gives Id "ID123". A reply without infProt yields an empty infProt with
    /// Id "ID". On success it returns null.
    /// </summary>
    public string retornarProcNFe(string versao) //SYSTEM.STRING
    {
        try
        {
            string autorizacao = "";
            string notaFiscal = "";
            string ID = "";

            Ferramentas fer = new Ferramentas();
            xmlNFeAssinado = fer.RemoveNS(xmlNFeAssinado);

            XmlNodeList NFe = xmlNFeAssinado.GetElementsByTagName("NFe");

            xmlNFeConsulta = fer.RemoveNS(xmlNFeConsulta);

            XmlNodeList prot = xmlNFeConsulta.GetElementsByTagName("infProt");

            // DocumentElement is the reply's root, so this search covers the same tree as
            // searching the document.
            XmlElement doc = xmlNFeConsulta.DocumentElement;

            XmlNodeList prot2 = doc.GetElementsByTagName("nProt");

            // When several nProt elements appear, only the last shapes the Id.
            for (int r = 0; r < prot2.Count; r++)
            {
                ID = "ID" + prot2[r].InnerXml;
            }

            for (int i = 0; i < prot.Count; i++)
            {
                autorizacao = prot[i].InnerXml;
            }

            for (int j = 0; j < NFe.Count; j++)
            {
                XmlDocument doc2 = new XmlDocument();

                notaFiscal = NFe[j].InnerXml;

                // protNFe and infProt carry no xmlns of their own and inherit the default
                // namespace declared on nfeProc.
                doc2.LoadXml("<?xml version='1.0' encoding='UTF-8' ?>" + "<nfeProc xmlns='http://www.portalfiscal.inf.br/nfe' versao='" + versao + "'>" + "<NFe xmlns='http://www.portalfiscal.inf.br/nfe'>" + notaFiscal + "</NFe>" + "<protNFe versao='" + versao + "'>" + "<infProt Id='" + ID + "'>" + autorizacao + "</infProt>" + "</protNFe>" + "</nfeProc>");

                xmlNFeProc = new XmlDocument();
                xmlNFeProc.LoadXml(doc2.OuterXml);
            }

            return null;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Signs infNFe. When mod is "65", it also writes the short QR code with lerXmlNFE4 and stores
    /// a copy through salvarXMLNFCeCOPIA with origin "2". It then sends through autorizarNFe4. On
    /// success, the status, Recibo and xmlNFeConsulta are set as in retornarEnviarNFe3.
    /// </summary>
    public string retornarEnviarNFe4(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC, string mod, string Documento, string conexao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";


            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;

                if (mod == "65")
                {
                    lerXmlNFE4(xmlNFeAssinado, SH, IDTOKEN, IDCSC);

                    Armazenar armazenarCopia = new Armazenar();

                    // This result is overwritten by the send result on the next statement, so the
                    // copy save's outcome is never reported.
                    retorno = armazenarCopia.salvarXMLNFCeCOPIA(Documento, "2", conexao, xmlNFeAssinado);
                }

                enviarNfe nfe = new enviarNfe();
                retorno = nfe.autorizarNFe4(UF, certificado, tipoEndereco, xmlNFeAssinado);

                if (retorno == null)
                {
                    XmlDocument sref = new XmlDocument();
                    sref.LoadXml(nfe._xmlAutoNFe.ToString());

                    XmlNodeList retEnviList = sref.GetElementsByTagName("retEnviNFe");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        XmlNodeList infRec = sref.GetElementsByTagName("infRec");
                        foreach (XmlNode infRe in infRec)
                        {
                            XmlElement infRece = (XmlElement)infRe;
                            Recibo = infRece.GetElementsByTagName("nRec")[0].InnerText;
                        }
                    }
                    // Writes the signed document to a fixed local file after a successful send,
                    // making the folder when it is missing.
                    System.IO.Directory.CreateDirectory("C:\\Prisarix");
                    xmlNFeAssinado.Save("C:\\Prisarix\\XMLRetorno.xml");

                    xmlNFeConsulta = new XmlDocument();
                    xmlNFeConsulta.LoadXml(nfe._xmlAutoNFe.ToString());


                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }
            else
                return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Works like retornarReciboNFe but queries through consultarRecibo4, and an outer status of
    /// "110" also leads into infProt. With no try block, reply errors are thrown to the caller.
    /// </summary>
    public string retornarReciboNFe4(string UF, int ambiente, string certificado, string tipoEndereco) //SYSTEM.STRING
    {
        chav_NFe = "";
        prot_NFe = "";

        string cStat = "";
        string xMotivo = "";

        XmlDocument sref = new XmlDocument();

        ConsultaNfe consulta = new ConsultaNfe();

        string retorno = consulta.consultarRecibo4(UF, ambiente, certificado, tipoEndereco, Recibo);
        if (retorno == null)
        {
            sref.LoadXml(consulta._xmlStatusNFe.ToString());

            XmlNodeList retEnviList = sref.GetElementsByTagName("retConsReciNFe");
            foreach (XmlNode retEnvi in retEnviList)
            {
                XmlElement retEnviEle = (XmlElement)retEnvi;

                cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                if (cStat == "104" || cStat == "110")
                {
                    XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                    foreach (XmlNode protNF in protNFe)
                    {
                        XmlElement protNF2 = (XmlElement)protNF;


                        chav_NFe = protNF2.GetElementsByTagName("chNFe")[0].InnerText;
                        cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                    }
                }
            }

            return cStat + " - " + xMotivo;
        }
        else
        {
            return retorno;
        }

    } //end metodo
    /// <summary>
    /// Works like retornarStatusNFe but calls consultarNfe4. infProt is also read when the outer
    /// status is "110", so prot_NFe is filled for either code.
    /// </summary>
    public string retornarStatusNFe4(string UF, string chaveNFe, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";


            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();

            ConsultaNfe consulta = new ConsultaNfe();

            string retorno = consulta.consultarNfe4(UF, chaveNFe, ambiente, certificado, tipoEndereco, xmlConsulta2, xmlVersao);
            if (retorno == null)
            {
                sref.LoadXml(consulta._xmlStatusNFe.ToString());

                chav_NFe = "";
                prot_NFe = "";

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsSitNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    chav_NFe = retEnviEle.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    if (cStat == "100" || cStat == "110")
                    {
                        XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                        foreach (XmlNode protNF in protNFe)
                        {
                            XmlElement protNF2 = (XmlElement)protNF;

                            prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                            cStat = protNF2.GetElementsByTagName("cStat")[0].InnerText;
                            xMotivo = protNF2.GetElementsByTagName("xMotivo")[0].InnerText;
                        }
                    }

                    xmlNFeConsulta = new XmlDocument();
                    xmlNFeConsulta.LoadXml(consulta._xmlStatusNFe.ToString());

                }//end foreach
                return cStat + " - " + xMotivo;
            }//end if
            else
                return retorno;
        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Works like retornarInutilizacao but sends through inutilizarNfe4. It fills the same fields
    /// for the proc builder.
    /// </summary>
    public string retornarInutilizacao4(string UF, int ambiente, string certificado, string tipoEndereco, string xmlInut) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlInut2 = new XmlDocument();
            xmlInut2.LoadXml(xmlInut);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infInut", xmlInut2);

            if (retorno == null)
            {
                xmlInutAssinada = oAss.XMLDocAssinado;

                Inutilizacao Inut = new Inutilizacao();

                retorno = Inut.inutilizarNfe4(UF, ambiente, certificado, tipoEndereco, xmlInutAssinada);
                if (retorno == null)
                {
                    xmlInutRetorno = new XmlDocument();
                    xmlInutRetorno.LoadXml(Inut._xmlRetInutilizacao.ToString());

                    XmlNodeList retEnviList = xmlInutRetorno.GetElementsByTagName("infInut");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarCancelNFe but sends through cancelarNfe4. The status levels and the
    /// prot_Cancel rule are unchanged.
    /// </summary>
    public string retornarCancelNFe4(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCancel) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            prot_Cancel = "";

            XmlDocument xmlCancel2 = new XmlDocument();
            xmlCancel2.LoadXml(xmlCancel);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCancel2);

            if (retorno == null)
            {
                xmlCancelAssinada = oAss.XMLDocAssinado;

                Cancelar Cancel = new Cancelar();


                retorno = Cancel.cancelarNfe4(UF, ambiente, certificado, tipoEndereco, xmlCancelAssinada);
                if (retorno == null)
                {
                    xmlCancelEvento = new XmlDocument();
                    xmlCancelEvento.LoadXml(Cancel._xmlCancelNFe.ToString());

                    XmlNodeList retEnviList = xmlCancelEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlCancelEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {
                                    prot_Cancel = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                }
                            }
                        }
                    }
                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarServico but calls consultarServico4. It also clears chav_NFe and
    /// prot_NFe.
    /// </summary>
    public string retornarServico4(string UF, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";


            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            XmlDocument sref = new XmlDocument();
            ConsultaServico servico = new ConsultaServico();


            string retorno = servico.consultarServico4(UF, certificado, ambiente, tipoEndereco, xmlConsulta2, xmlVersao);
            if (retorno == null)
            {
                sref.LoadXml(servico._xmlServico.ToString());

                chav_NFe = "";
                prot_NFe = "";

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsStatServ");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;
                }


                return cStat + " - " + xMotivo;
            }
            else
                return retorno;
        }//end try

        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Works like retornarCarta but sends through enviarCarta4. The status rules and fields are the
    /// same.
    /// </summary>
    public string retornarCarta4(string UF, int ambiente, string certificado, string tipoEndereco, string xmlCarta) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";
            // Cleared first so a rejected letter cannot leave an earlier protocol and key behind.
            prot_Carta = "";
            chav_NFe = "";

            XmlDocument xmlCarta2 = new XmlDocument();
            xmlCarta2.LoadXml(xmlCarta);

            Assinatura oAss = new Assinatura();

            string retorno = oAss.AssinarNFe(certificado, "infEvento", xmlCarta2);

            if (retorno == null)
            {
                xmlCartaAssinada = oAss.XMLDocAssinado;

                Carta Carta = new Carta();


                retorno = Carta.enviarCarta4(UF, ambiente, certificado, tipoEndereco, xmlCartaAssinada);
                if (retorno == null)
                {
                    xmlCartaEvento = new XmlDocument();
                    xmlCartaEvento.LoadXml(Carta._xmlRetCarta.ToString());

                    XmlNodeList retEnviList = xmlCartaEvento.GetElementsByTagName("retEnvEvento");
                    foreach (XmlNode retEnvi in retEnviList)
                    {
                        XmlElement retEnviEle = (XmlElement)retEnvi;

                        cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                        xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                        if (cStat == "128")
                        {
                            XmlNodeList infEvento = xmlCartaEvento.GetElementsByTagName("infEvento");
                            foreach (XmlNode infEvent in infEvento)
                            {
                                XmlElement infEvent2 = (XmlElement)infEvent;

                                cStat = infEvent2.GetElementsByTagName("cStat")[0].InnerText;
                                xMotivo = infEvent2.GetElementsByTagName("xMotivo")[0].InnerText;

                                if (cStat == "135")
                                {

                                    prot_Carta = infEvent2.GetElementsByTagName("nProt")[0].InnerText;
                                    chav_NFe = infEvent2.GetElementsByTagName("chNFe")[0].InnerText;
                                }
                            }
                        }
                    }

                    return cStat + " - " + xMotivo;
                }
                else
                    return retorno;
            }//end if
            else
                return retorno;

        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Signs infNFe and writes the longer QR code through lerXmlNFE4CONTINGENCIA; nothing is sent.
    /// On success it returns null, and the signed document stays in xmlNFeAssinado for
    /// retornarSalvarXmlNfeCONTINGENCIA.
    /// </summary>
    public string retornarGerarNFe4CONTINGENCIA(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC) //SYSTEM.STRING
    {
        try
        {

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();


            string retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;
                lerXmlNFE4CONTINGENCIA(xmlNFeAssinado, SH, IDTOKEN, IDCSC);
            }
            else
            {
                return retorno;
            }


            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }


    }//end metodo
    /// <summary>
    /// Sends the caller's XML as given through autorizarNFe4. Like the v3 resend, on success it
    /// stores the reply in xmlNFeConsulta, replaces xmlNFeAssinado with the sent text, and keeps
    /// the send result in the shared retorno field.
    /// </summary>
    public string retornarRenviarNFe4CONTINGENCIA(string UF, string certificado, int ambiente, string xmlNFe, string tipoEndereco, string SH, string IDTOKEN, string IDCSC) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            string xMotivo = "";

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);


            enviarNfe nfe = new enviarNfe();
            retorno = nfe.autorizarNFe4(UF, certificado, tipoEndereco, xmlNFe2);

            if (retorno == null)
            {
                XmlDocument sref = new XmlDocument();
                sref.LoadXml(nfe._xmlAutoNFe.ToString());

                XmlNodeList retEnviList = sref.GetElementsByTagName("retEnviNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    xMotivo = retEnviEle.GetElementsByTagName("xMotivo")[0].InnerText;

                    XmlNodeList infRec = sref.GetElementsByTagName("infRec");
                    foreach (XmlNode infRe in infRec)
                    {
                        XmlElement infRece = (XmlElement)infRe;
                        Recibo = infRece.GetElementsByTagName("nRec")[0].InnerText;
                    }
                }

                xmlNFeConsulta = new XmlDocument();
                xmlNFeConsulta.LoadXml(nfe._xmlAutoNFe.ToString());

                xmlNFeAssinado = new XmlDocument();
                xmlNFeAssinado.LoadXml(xmlNFe);

                return cStat + " - " + xMotivo;
            }
            else
                return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }



    }//end metodo
    /// <summary>
    /// Saves the signed document held in xmlNFeAssinado with the caller's chave through
    /// salvarXMLNFCe. Call it after a retornarGerarNFe*CONTINGENCIA call; without one, a null or
    /// stale document is passed.
    /// </summary>
    public string retornarSalvarXmlNfeCONTINGENCIA(string Documento, string Conectar, string forma, string tipo, string finalidade, string versao, string chave) //SYSTEM.STRING
    {

        try
        {
            Armazenar salvarXml = new Armazenar();

            string retorno = salvarXml.salvarXMLNFCe(Documento, Conectar, xmlNFeAssinado, chave, forma, tipo, finalidade, versao);
            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }



    } //end metodo
    //método que lê parâmetros no xml da NFCe
    private void lerXmlNFE4CONTINGENCIA(XmlDocument xmlNFce, string chaveNFCe, string IDToken, string IDCSC)
    {
        // Writes a pipe-separated QR-code address into infNFeSupl/qrCode of xmlNFeAssinado. The
        // fields, in order, are: key, version "2", tpAmb, two characters of dhEmi, vNF, hex
        // DigestValue and the numeric token. The hash input ends with IDCSC glued to the token.
        // The address instead ends with "|" and the hash.
        try
        {

            //converter Hash para Hexadecimal
            HexConverter hex = new HexConverter();

            //gerar o SHA1
            Hash sha1 = new Hash();


            string dhEmi = "";
            string chNFe = chaveNFCe; //permanece
            string nVersao = "2"; //permanece
            string tpAmb = "";
            string cDest = ""; //CPF
            string dhEmiDia = "";
            string vNF = "";
            string vICMS = "";
            string digVal = "";
            // Convert.ToInt16 drops leading zeros, so "000001" becomes "1". A non-numeric token,
            // or one above 32767, throws, and the calling method returns that message.
            string cIdToken = Convert.ToInt16(IDToken).ToString();
            string CdigVal = "";
            string QRCode = "";
            string Endereco = "";
            string UF = chaveNFCe.Substring(0, 2);
            string Url = "";


            XmlNodeList ideList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode ide in ideList)
            {
                XmlElement ideEle = (XmlElement)ide;

                tpAmb = ideEle.GetElementsByTagName("tpAmb")[0].InnerText;
            }

            XmlNodeList emiList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode emi in emiList)
            {
                XmlElement emiEle = (XmlElement)emi;

                dhEmi = emiEle.GetElementsByTagName("dhEmi")[0].InnerText;
                // Takes the two characters at index 8, which is the day in a yyyy-MM-dd value.
                // dhEmi needs at least ten characters, or this throws.
                dhEmiDia = dhEmi.Substring(8, 2);
            }

            XmlNodeList vNFList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vList in vNFList)
            {
                XmlElement vNFEle = (XmlElement)vList;

                vNF = vNFEle.GetElementsByTagName("vNF")[0].InnerText;
            }

            XmlNodeList vICMSList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vICMSE in vICMSList)
            {
                XmlElement vICMSEle = (XmlElement)vICMSE;

                vICMS = vICMSEle.GetElementsByTagName("vICMS")[0].InnerText;
            }

            XmlNodeList sigList = xmlNFeAssinado.GetElementsByTagName("SignedInfo");
            foreach (XmlNode sigE in sigList)
            {
                XmlElement sigLEle = (XmlElement)sigE;

                dhEmi = sigLEle.GetElementsByTagName("DigestValue")[0].InnerText;
                CdigVal = hex.StringToHexadecimal(dhEmi);
            }
            XmlNodeList destList = xmlNFeAssinado.GetElementsByTagName("dest");
            foreach (XmlNode dest in destList)
            {
                XmlElement destEle = (XmlElement)dest;

                if (destEle.GetElementsByTagName("CPF")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CPF")[0].InnerText + "&";
                }

                if (destEle.GetElementsByTagName("CNPJ")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CNPJ")[0].InnerText + "&";
                }


            }

            // Example with key K, tpAmb "2", day "15", vNF "10.00", digest hex D, token "1" and
            // CSC C. The hash input is "K|2|2|15|10.00|D|1C", and the address is Url +
            // "K|2|2|15|10.00|D|1|" + hash.
            QRCode = chNFe + "|" + nVersao + "|" + tpAmb + "|" + dhEmiDia + "|" + vNF + "|" + CdigVal + "|" + cIdToken + IDCSC;
            digVal = sha1.SHA1Hash(QRCode);


            // As in lerXmlNFE, any UF other than the two tested leaves Url empty and the address
            // starts with the key.
            if (UF == "41") //PARANÁ
            {
                Url = "http://www.fazenda.pr.gov.br/nfce/qrcode?p=";
            }

            if (UF == "43") //RS
            {
                Url = "https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx?p=";
            }


            Endereco = Url + chNFe + "|" + nVersao + "|" + tpAmb + "|" + dhEmiDia + "|" + vNF + "|" + CdigVal + "|" + cIdToken + "|" + digVal;

            XmlNodeList infNFeSuplList = xmlNFeAssinado.GetElementsByTagName("infNFeSupl");
            foreach (XmlNode infNF in infNFeSuplList)
            {
                XmlElement infNFE = (XmlElement)infNF;

                infNFE.GetElementsByTagName("qrCode")[0].InnerXml = ("<![CDATA[" + Endereco + "]]>").Trim();

            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }//end metodo lerXmlNFE
    //método que lê parâmetros no xml da NFC4
    private void lerXmlNFE4(XmlDocument xmlNFce, string chaveNFCe, string IDToken, string IDCSC)
    {
        // Writes the short QR-code address used by retornarEnviarNFe4 and retornarAssinarSalvar.
        // The address holds only key, version "2", tpAmb and the numeric token, followed by the
        // hash. It edits xmlNFeAssinado in place and rethrows any error to its caller.
        try
        {

            //converter Hash para Hexadecimal
            HexConverter hex = new HexConverter();

            //gerar o SHA1
            Hash sha1 = new Hash();


            string dhEmi = "";
            string chNFe = chaveNFCe; //permanece
            string nVersao = "2"; //permanece
            string tpAmb = "";
            string cDest = ""; //CPF
            string dhEmiHex = "";
            string vNF = "";
            string vICMS = "";
            string digVal = "";
            string cIdToken = Convert.ToInt16(IDToken).ToString();
            string CdigVal = "";
            string QRCode = "";
            string Endereco = "";
            string UF = chaveNFCe.Substring(0, 2);
            string Url = "";


            XmlNodeList ideList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode ide in ideList)
            {
                XmlElement ideEle = (XmlElement)ide;

                tpAmb = ideEle.GetElementsByTagName("tpAmb")[0].InnerText;
            }

            XmlNodeList emiList = xmlNFeAssinado.GetElementsByTagName("ide");
            foreach (XmlNode emi in emiList)
            {
                XmlElement emiEle = (XmlElement)emi;

                dhEmi = emiEle.GetElementsByTagName("dhEmi")[0].InnerText;
                dhEmiHex = hex.StringToHexadecimal(dhEmi);
            }

            XmlNodeList vNFList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vList in vNFList)
            {
                XmlElement vNFEle = (XmlElement)vList;

                vNF = vNFEle.GetElementsByTagName("vNF")[0].InnerText;
            }

            XmlNodeList vICMSList = xmlNFeAssinado.GetElementsByTagName("ICMSTot");
            foreach (XmlNode vICMSE in vICMSList)
            {
                XmlElement vICMSEle = (XmlElement)vICMSE;

                vICMS = vICMSEle.GetElementsByTagName("vICMS")[0].InnerText;
            }

            XmlNodeList sigList = xmlNFeAssinado.GetElementsByTagName("SignedInfo");
            foreach (XmlNode sigE in sigList)
            {
                XmlElement sigLEle = (XmlElement)sigE;

                dhEmi = sigLEle.GetElementsByTagName("DigestValue")[0].InnerText;
                CdigVal = hex.StringToHexadecimal(dhEmi);
            }
            XmlNodeList destList = xmlNFeAssinado.GetElementsByTagName("dest");
            foreach (XmlNode dest in destList)
            {
                XmlElement destEle = (XmlElement)dest;

                if (destEle.GetElementsByTagName("CPF")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CPF")[0].InnerText + "&";
                }

                if (destEle.GetElementsByTagName("CNPJ")[0] != null)
                {
                    cDest = "cDest=" + destEle.GetElementsByTagName("CNPJ")[0].InnerText + "&";
                }


            }

            // Example: key K, tpAmb T, token "1" and CSC C give the hash input "K|2|T|1C". The
            // address then ends "K|2|T|1|" followed by that hash.
            QRCode = chNFe + "|" + nVersao + "|" + tpAmb + "|" + cIdToken + IDCSC;
            digVal = sha1.SHA1Hash(QRCode);


            if (UF == "41") //PARANÁ
            {
                Url = "http://www.fazenda.pr.gov.br/nfce/qrcode?p=";
            }

            if (UF == "43") //RS
            {
                Url = "https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx?p=";
            }


            Endereco = Url + chNFe + "|" + nVersao + "|" + tpAmb + "|" + cIdToken + "|" + digVal;

            XmlNodeList infNFeSuplList = xmlNFeAssinado.GetElementsByTagName("infNFeSupl");
            foreach (XmlNode infNF in infNFeSuplList)
            {
                XmlElement infNFE = (XmlElement)infNF;

                infNFE.GetElementsByTagName("qrCode")[0].InnerXml = ("<![CDATA[" + Endereco + "]]>").Trim();

            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }//end metodo lerXmlNFE
    /// <summary>
    /// Rebuilds and stores the nfeProc for a document already sent. It queries the key through
    /// consultarNfe4 and keeps the reply in xmlNFeConsulta. It loads the stored signed XML with
    /// puxarXMLNFe, runs retornarProcNFe, and saves with salvarXMLProc. chav_NFe comes from the
    /// reply, but prot_NFe only when the status is "100"; otherwise "" is saved.
    /// </summary>
    public string retornarGerarProc(string Documento, string origem, string conexao, string UF, string chaveNFe, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            chav_NFe = "";
            prot_NFe = "";

            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            ConsultaNfe consulta = new ConsultaNfe();

            XmlDocument sref = new XmlDocument();

            string retorno = consulta.consultarNfe4(UF, chaveNFe, ambiente, certificado, tipoEndereco, xmlConsulta2, xmlVersao);
            if (retorno == null)
            {
                xmlNFeConsulta = new XmlDocument();
                xmlNFeConsulta.LoadXml(consulta._xmlStatusNFe.ToString());

                sref.LoadXml(consulta._xmlStatusNFe.ToString());

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsSitNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    chav_NFe = retEnviEle.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;
                    

                    if (cStat == "100")
                    {
                        XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                        foreach (XmlNode protNF in protNFe)
                        {
                            XmlElement protNF2 = (XmlElement)protNF;

                            prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                        }
                    }
                    
                }

                Armazenar puxarXml = new Armazenar();
                // The string returned here is parsed directly. It must be well-formed XML, or
                // LoadXml throws and the parser's message is returned.
                string xmlOrigem = puxarXml.puxarXMLNFe(Documento, origem, conexao);

                xmlNFeAssinado = new XmlDocument();
                xmlNFeAssinado.LoadXml(xmlOrigem);


                // retornarProcNFe reads xmlNFeAssinado and xmlNFeConsulta, so both must be set
                // just above before this call.
                retornarProcNFe(xmlVersao);
                retorno = puxarXml.salvarXMLProc(Documento, origem, conexao, xmlNFeProc, prot_NFe, chav_NFe);
            }
            else
            {
                return retorno;
            }

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Runs the same query as retornarGerarProc but stores only the protocol and key through
    /// salvarProtocolo, without loading or rebuilding any XML. prot_NFe is "" unless the status is
    /// "100".
    /// </summary>
    public string retornarProtocolo(string Documento, string origem, string conexao, string UF, string chaveNFe, int ambiente, string certificado, string tipoEndereco, string xmlConsulta, string xmlVersao) //SYSTEM.STRING
    {
        try
        {
            string cStat = "";
            chav_NFe = "";
            prot_NFe = "";

            XmlDocument xmlConsulta2 = new XmlDocument();
            xmlConsulta2.LoadXml(xmlConsulta);

            ConsultaNfe consulta = new ConsultaNfe();

            XmlDocument sref = new XmlDocument();

            string retorno = consulta.consultarNfe4(UF, chaveNFe, ambiente, certificado, tipoEndereco, xmlConsulta2, xmlVersao);
            if (retorno == null)
            {
                xmlNFeConsulta = new XmlDocument();
                xmlNFeConsulta.LoadXml(consulta._xmlStatusNFe.ToString());

                sref.LoadXml(consulta._xmlStatusNFe.ToString());

                XmlNodeList retEnviList = sref.GetElementsByTagName("retConsSitNFe");
                foreach (XmlNode retEnvi in retEnviList)
                {
                    XmlElement retEnviEle = (XmlElement)retEnvi;

                    chav_NFe = retEnviEle.GetElementsByTagName("chNFe")[0].InnerText;
                    cStat = retEnviEle.GetElementsByTagName("cStat")[0].InnerText;


                    if (cStat == "100")
                    {
                        XmlNodeList protNFe = sref.GetElementsByTagName("infProt");
                        foreach (XmlNode protNF in protNFe)
                        {
                            XmlElement protNF2 = (XmlElement)protNF;

                            prot_NFe = protNF2.GetElementsByTagName("nProt")[0].InnerText;
                        }
                    }

                }

                Armazenar puxarXml = new Armazenar();
                retorno = puxarXml.salvarProtocolo(Documento, origem, conexao, prot_NFe, chav_NFe);
            }
            else
            {
                return retorno;
            }

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
    /// <summary>
    /// Signs infNFe, adds the short QR code when modelo is "65", and stores the signed document
    /// with salvarXMLNFCeCOPIA under the caller's Origem. Nothing is sent. It returns either the
    /// signing error or the save result.
    /// </summary>
    public string retornarAssinarSalvar(string Documento, string Origem, string conexao, string modelo, string certificado, int ambiente, string xmlNFe, string SH, string IDTOKEN, string IDCSC) //SYSTEM.STRING
    {
        try
        {
            string retorno = "";

            XmlDocument xmlNFe2 = new XmlDocument();
            xmlNFe2.LoadXml(xmlNFe);

            Assinatura oAss = new Assinatura();


            retorno = oAss.AssinarNFe(certificado, "infNFe", xmlNFe2);

            if (retorno == null)
            {
                xmlNFeAssinado = oAss.XMLDocAssinado;
                if (modelo == "65")
                {
                    lerXmlNFE4(xmlNFeAssinado, SH, IDTOKEN, IDCSC);
                }

                Armazenar armazenarCopia = new Armazenar();
                retorno = armazenarCopia.salvarXMLNFCeCOPIA(Documento, Origem, conexao, xmlNFeAssinado);

                return retorno;
            }   
            else
            {
                return retorno;
            }

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    }//end metodo
    /// <summary>
    /// Sends the RPS batch in Documento to the NFS-e generation service through RecepcionarLoteRps,
    /// with a header declaring data version "2.03". The reply is saved to a fixed local file whose
    /// folder is not created here, so a missing folder ends the call with that I/O message. The
    /// result is the last Protocolo under EnviarLoteRpsResposta, or "" when that element is absent.
    /// </summary>
    public string retornarEnviarNFSe(string Documento) //SYSTEM.STRING
    {
        try
        {
            string retorno = "";

            XmlDocument doc = new XmlDocument();
            // Parsing first means malformed input fails before any request. doc.InnerXml then
            // sends the re-serialized text.
            doc.LoadXml(Documento);

            alleZo.patobranco.nfse2_3.BasicHttpBinding_INFSEGeracao oInstNFESE2 = new alleZo.patobranco.nfse2_3.BasicHttpBinding_INFSEGeracao();

            alleZo.patobranco.nfse2_3.Cabecalho oCabecalho = new alleZo.patobranco.nfse2_3.Cabecalho();
            oCabecalho.versaoDados = "2.03";
            oInstNFESE2.cabecalho = oCabecalho;


            XmlDocument retEnv = new XmlDocument();
            retEnv.LoadXml(oInstNFESE2.RecepcionarLoteRps(doc.InnerXml));

            // The reply is saved before it is read, so the file also holds rejections.
            retEnv.Save("C:\\prisarix\\rpsEnvio.xml");


            XmlNodeList retEnviList = retEnv.GetElementsByTagName("EnviarLoteRpsResposta");
            foreach (XmlNode retEnvi in retEnviList)
            {
                XmlElement retEnviEle = (XmlElement)retEnvi;

                retorno = retEnviEle.GetElementsByTagName("Protocolo")[0].InnerText;
            }

            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Asks the NFS-e query service for a batch's Situacao and maps it. "2" becomes "Em
    /// Processamento!", "4" becomes "Processado com Sucesso!", "3" becomes the collected messages,
    /// and any other value is returned as is. Messages are appended without separators, so codes E1
    /// and E2 give "E1 - aE2 - b". With no response element, "" is returned.
    /// </summary>
    public string retornarConsultarNFSe(string Documento) //SYSTEM.STRING
    {
        try
        {
            string retorno = "";
            string cStat = "";
            string xMotivo = "";
            string codigo = "";


            alleZo.patobranco.nfse2_3.BasicHttpBinding_INFSEConsultas oInstNFESE2 = new alleZo.patobranco.nfse2_3.BasicHttpBinding_INFSEConsultas();
            XmlDocument consProt = new XmlDocument();
            consProt.LoadXml(Documento);


            XmlDocument situacaoLote = new XmlDocument();
            situacaoLote.LoadXml(oInstNFESE2.ConsultarSituacaoLoteRps(consProt.InnerXml));



            XmlNodeList retEnviList = situacaoLote.GetElementsByTagName("ConsultarSituacaoLoteRpsResposta");
            foreach (XmlNode retEnvi in retEnviList)
            {
                XmlElement retEnviEle = (XmlElement)retEnvi;

                cStat = retEnviEle.GetElementsByTagName("Situacao")[0].InnerText;

                // MensagemRetorno is searched over the whole reply once per response element, so a
                // reply with several response elements repeats the messages.
                XmlNodeList retEnviList2 = situacaoLote.GetElementsByTagName("MensagemRetorno");
                foreach (XmlNode retEnvi2 in retEnviList2)
                {
                    XmlElement retEnviEle2 = (XmlElement)retEnvi2;

                    codigo = retEnviEle2.GetElementsByTagName("Codigo")[0].InnerText;
                    xMotivo = retEnviEle2.GetElementsByTagName("Mensagem")[0].InnerText;

                    retorno = retorno + codigo + " - " + xMotivo;
                }
            }

            // The messages are collected whatever the Situacao, but they are returned only for
            // "3".
            if (cStat == "2")
            {
                return "Em Processamento!";
            }
            if (cStat == "3")
            {
                return retorno;
            }
            if (cStat == "4")
            {
                return "Processado com Sucesso!";
            }
            return cStat;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Loads the invoice file at Endereco, takes chNFe and nProt from its last infProt, and passes
    /// the whole document with them to salvarImpNFe. A file without infProt is saved with both
    /// values "".
    /// </summary>
    public string retornarSalvarImportar(string Documento, int Origem, string Conectar, string Endereco) //SYSTEM.STRING
    {

        try
        {
            string chNFe = "";
            string nProt = "";

            XmlDocument doc2 = new XmlDocument();
            doc2.Load(Endereco);

            XmlNodeList infProt = doc2.GetElementsByTagName("infProt");

            foreach (XmlNode inf in infProt)
            {
                XmlElement inf2 = (XmlElement)inf;
                chNFe = inf2.GetElementsByTagName("chNFe")[0].InnerText;
                nProt = inf2.GetElementsByTagName("nProt")[0].InnerText;
            }

            Armazenar salvarXml = new Armazenar();

            string retorno = salvarXml.salvarImpNFe(Documento, Origem, Conectar, doc2, chNFe, nProt);


            return retorno;

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo
    /// <summary>
    /// Sends an HTML mail from emailOrigem, shown under the empresa name, to the addresses in
    /// emailDestino. Subject and body are encoded as ISO-8859-1. emailOrigem is also the SMTP user
    /// name. It returns "" on success and the exception message otherwise.
    /// </summary>
    public string retornarEnviarEmail(string emailOrigem, string senha, string emailDestino, string assunto, string mensagem, string smtp, string porta, string anexos, bool smtpAut, string empresa) //SYSTEM.STRING
    {
        try
        {
            // configurando o MailMessage
            using MailMessage mMailMessage = new MailMessage();
            mMailMessage.From = new MailAddress(emailOrigem, empresa);
            mMailMessage.To.Add(emailDestino);
            mMailMessage.Priority = MailPriority.Normal;
            mMailMessage.IsBodyHtml = true;

            mMailMessage.Subject = assunto;
            mMailMessage.Body = mensagem;
            mMailMessage.SubjectEncoding = Encoding.GetEncoding("ISO-8859-1");
            mMailMessage.BodyEncoding = Encoding.GetEncoding("ISO-8859-1");

            // anexos is a comma-separated list of paths, so "a.pdf,b.xml" gives two attachments.
            // Spaces around names are kept. A null value passes this test and then fails in Split,
            // returning that message.
            if (anexos != string.Empty)
            {
                // QUEBRANDO O CAMINHO DO ARQUIVO
                List<string> listaDeArquivos = new List<string>();

                foreach (string arquivo in anexos.Split(','))
                    listaDeArquivos.Add(arquivo);

                // ADICIONA O ARQUIVO NO E-MAIL
                foreach (string arquivo in listaDeArquivos)
                {
                    Attachment data = new Attachment(arquivo);
                    mMailMessage.Attachments.Add(data);
                }
            }

            //CONFIGURACOES DO SMTP
            using SmtpClient mSmtpClient = new SmtpClient();
            mSmtpClient.Host = smtp;
            // smtpAut switches SSL on or off. Credentials are set in either case.
            mSmtpClient.EnableSsl = smtpAut;
            // porta must parse as an integer, such as "587". Otherwise the FormatException message
            // is returned before any send.
            mSmtpClient.Port = Convert.ToInt32(porta);
            mSmtpClient.Credentials = new NetworkCredential(emailOrigem, senha);

            mSmtpClient.Send(mMailMessage);
            mMailMessage.Dispose();
            mSmtpClient.Dispose();

            return "";

        }//end try
        catch (Exception ex)
        {
            return ex.Message;
        }
    } //end metodo

}//end class NANO_Class

} //end namespace
