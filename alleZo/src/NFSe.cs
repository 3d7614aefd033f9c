/*
 * Wraps two SOAP 1.1 operations of a municipal NFS-e service around ClienteSoap.Enviar.
 * ClienteNFSe builds the endpoint from a service name. Invocar escapes the caller's XML into an
 * xml element, posts it and returns the reply element's text. Each binding subclass picks one
 * service and forwards one operation.
 */
using System;
using System.Security;
using System.Xml;

// Referências web da NFS-e municipal (ABRASF 2.03): a mensagem vai como texto e a resposta
// volta como texto.
namespace alleZo.patobranco.nfse2_3
{
    public class Cabecalho
    {
        public string versaoDados;
    }

    public class ClienteNFSe : ClienteSoap
    {
        const string ns = "http://tempuri.org/";

        public ClienteNFSe(string servico)
        {
            // Only the service segment varies: "NFSEGeracao" makes the path end in
            // NFSEGeracao.svc, and Endereco may still swap scheme, host and port.
            Url = "https://pbnfse.patobranco.pr.gov.br/nfse2_3/" + servico + ".svc";
        }

        protected string Invocar(string xml, Cabecalho cabecalho, string operacao)
        {
            string cabec = cabecalho == null ? null : "<cabecalho xmlns=\"" + ns + "\"><versaoDados>" + SecurityElement.Escape(cabecalho.versaoDados) + "</versaoDados></cabecalho>";
            string corpo = "<" + operacao + " xmlns=\"" + ns + "\"><xml>" + SecurityElement.Escape(xml) + "</xml></" + operacao + ">";
            // The action drops the binding prefix, so BasicHttpBinding_INFSEGeracao with
            // RecepcionarLoteRps yields ns + "INFSEGeracao/RecepcionarLoteRps".
            XmlElement resposta = Enviar(cabec, corpo, ns + GetType().Name.Replace("BasicHttpBinding_", "") + "/" + operacao, false);
            // InnerText unescapes the reply, so the caller gets the returned XML back as plain
            // text.
            return resposta.InnerText;
        }
    }

    public class BasicHttpBinding_INFSEGeracao : ClienteNFSe
    {
        public Cabecalho cabecalho;

        public BasicHttpBinding_INFSEGeracao() : base("NFSEGeracao") { }

        public string RecepcionarLoteRps(string xml) { return Invocar(xml, cabecalho, "RecepcionarLoteRps"); }
    }

    public class BasicHttpBinding_INFSEConsultas : ClienteNFSe
    {
        public BasicHttpBinding_INFSEConsultas() : base("NFSEConsultas") { }

        public string ConsultarSituacaoLoteRps(string xml) { return Invocar(xml, null, "ConsultarSituacaoLoteRps"); }
    }
}
