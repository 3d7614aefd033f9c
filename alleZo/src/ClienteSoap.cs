using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

namespace alleZo
{
    /// <summary>
    /// Cabeçalho nfeCabecMsg das referências web da NF-e (layouts até 3.10).
    /// </summary>
    public class CabecalhoNFe
    {
        public string cUF;
        public string versaoDados;
    }

    /// <summary>
    /// Código SOAP comum a todas as referências web: cada classe de serviço só declara a sua
    /// operação e chama Invocar.
    /// </summary>
    [System.Web.Services.WebServiceBinding]
    public class ClienteSoap : SoapHttpClientProtocol
    {
        const string soap12 = "http://www.w3.org/2003/05/soap-envelope";
        const string soap11 = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// NFE_WS_URL (scheme://host:porta) troca o servidor de Url, mantendo caminho e consulta.
        /// </summary>
        protected Uri Endereco()
        {
            Uri destino = new Uri(Url);
            string servidor = Environment.GetEnvironmentVariable("NFE_WS_URL");
            if (!String.IsNullOrEmpty(servidor))
                destino = new Uri(new Uri(servidor), destino.PathAndQuery);
            return destino;
        }

        /// <summary>
        /// Envia o envelope SOAP (1.2, ou 1.1 com acao) e devolve o primeiro elemento do Body.
        /// </summary>
        protected XmlElement Enviar(string cabecalho, string corpo, string acao, bool versao12)
        {
            StringBuilder envelope = new StringBuilder();
            envelope.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + (versao12 ? soap12 : soap11) + "\">");
            if (cabecalho != null)
                envelope.Append("<soap:Header>" + cabecalho + "</soap:Header>");
            envelope.Append("<soap:Body>" + corpo + "</soap:Body></soap:Envelope>");
            byte[] dados = Encoding.UTF8.GetBytes(envelope.ToString());

            // GetWebRequest aplica ClientCertificates, Timeout e Proxy desta instância.
            HttpWebRequest requisicao = (HttpWebRequest)GetWebRequest(Endereco());
            requisicao.Method = "POST";
            if (versao12)
                requisicao.ContentType = "application/soap+xml; charset=utf-8; action=\"" + acao + "\"";
            else
            {
                requisicao.ContentType = "text/xml; charset=utf-8";
                requisicao.Headers.Add("SOAPAction", "\"" + acao + "\"");
            }
            requisicao.ContentLength = dados.Length;
            using (Stream saida = requisicao.GetRequestStream())
                saida.Write(dados, 0, dados.Length);

            HttpWebResponse resposta;
            try
            {
                resposta = (HttpWebResponse)requisicao.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                resposta = (HttpWebResponse)ex.Response;
            }

            XmlDocument retorno = new XmlDocument();
            using (resposta)
            {
                string texto = new StreamReader(resposta.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                try
                {
                    retorno.LoadXml(texto);
                }
                catch (XmlException)
                {
                    throw new WebException("O servidor remoto retornou um erro: (" + (int)resposta.StatusCode + ") " + resposta.StatusDescription + ".");
                }
            }

            XmlNamespaceManager nsm = new XmlNamespaceManager(retorno.NameTable);
            nsm.AddNamespace("s", versao12 ? soap12 : soap11);
            XmlElement falha = (XmlElement)retorno.SelectSingleNode("/s:Envelope/s:Body/s:Fault", nsm);
            if (falha != null)
            {
                XmlNode motivo = falha.SelectSingleNode(versao12 ? "s:Reason/s:Text" : "faultstring", nsm);
                throw new SoapException(motivo != null ? motivo.InnerText : falha.InnerText, SoapException.ServerFaultCode);
            }
            XmlNode corpoRetorno = retorno.SelectSingleNode("/s:Envelope/s:Body/*", nsm);
            if (corpoRetorno == null)
                throw new SoapException("Resposta sem corpo SOAP.", SoapException.ServerFaultCode);
            return (XmlElement)corpoRetorno;
        }
    }

    /// <summary>
    /// Serviço da NF-e: namespace WSDL http://www.portalfiscal.inf.br/nfe/wsdl/ + nome do serviço
    /// (o nome da classe), o XML vai em nfeDadosMsg e volta o conteúdo de nfeResultMsg (retEnviNFe,
    /// retConsSitNFe...), como no XmlNode do proxy gerado.
    /// </summary>
    public class ClienteNFe : ClienteSoap
    {
        protected XmlNode Invocar(XmlNode nfeDadosMsg, [CallerMemberName] string operacao = null)
        {
            string ns = "http://www.portalfiscal.inf.br/nfe/wsdl/" + GetType().Name;
            string cabecalho = null;
            CabecalhoNFe cabec = Cabecalho();
            if (cabec != null)
                cabecalho = "<nfeCabecMsg xmlns=\"" + ns + "\"><cUF>" + Escapar(cabec.cUF) + "</cUF><versaoDados>" + Escapar(cabec.versaoDados) + "</versaoDados></nfeCabecMsg>";
            XmlNode dados = nfeDadosMsg is XmlDocument ? ((XmlDocument)nfeDadosMsg).DocumentElement : nfeDadosMsg;
            string corpo = "<nfeDadosMsg xmlns=\"" + ns + "\">" + dados.OuterXml + "</nfeDadosMsg>";
            return Enviar(cabecalho, corpo, ns + "/" + operacao, true).FirstChild;
        }

        protected virtual CabecalhoNFe Cabecalho()
        {
            return null;
        }

        static string Escapar(string texto)
        {
            return System.Security.SecurityElement.Escape(texto ?? "");
        }
    }

    /// <summary>
    /// Serviço da NF-e cujo WSDL traz o cabeçalho nfeCabecMsg.
    /// </summary>
    public class ClienteNFeCabec : ClienteNFe
    {
        public CabecalhoNFe nfeCabecMsgValue;

        protected override CabecalhoNFe Cabecalho()
        {
            return nfeCabecMsgValue;
        }
    }
}
