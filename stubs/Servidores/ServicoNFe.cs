// Stand-in for the tax authorities' SOAP web services (NF-e and NFC-e of every state, and the
// municipal NFS-e service), for development and tests only. Whatever the path, it reads the SOAP
// body: the XML inside nfeDadosMsg is dispatched on its root element (consStatServ, enviNFe, ...),
// an NFS-e call on its operation; each handler answers with the NF-e manual's codes and texts.
// The authorization handlers are in ServicoNFeAutorizacao.cs, the events, voided numbers,
// received invoices and NFS-e in ServicoNFeEventos.cs. State lives in memory while it runs.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Servidores;

static partial class ServicoNFe
{
    static readonly XNamespace soap12 = "http://www.w3.org/2003/05/soap-envelope";
    static readonly XNamespace soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";

    /// <summary>Handlers of the NF-e messages, by the root element of nfeDadosMsg.</summary>
    static readonly Dictionary<string, Func<XElement, XElement>> servicos = new();
    /// <summary>Handlers of the NFS-e operations: the message text in, the answer text out.</summary>
    static readonly Dictionary<string, Func<string, string>> servicosNFSe = new();

    /// <summary>Every NF-e received, by its 44-digit key.</summary>
    public static readonly ConcurrentDictionary<string, Nota> notas = new();
    static long sequencia;

    public class Nota
    {
        public string Chave;
        public XElement NFe;
        public string Recibo;
        public string Protocolo;
        public string Status = "100";
        public string CnpjDestinatario;
        public long Nsu;
        /// <summary>The authorization's protNFe as answered to enviNFe.</summary>
        public XElement ProtNFe;
    }

    /// <summary>A new 15-digit number (protocol or receipt) starting with the state's code.</summary>
    public static string NovoNumero(string cUF) =>
        (cUF ?? "41").PadLeft(2, '0') + DateTime.Now.ToString("yy") + Interlocked.Increment(ref sequencia).ToString("D11");

    public static long NovoNsu() => Interlocked.Increment(ref sequencia);

    public static string Agora() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

    static partial void RegistrarAutorizacao();
    static partial void RegistrarEventos();

    public static async Task Iniciar(int porta)
    {
        RegistrarAutorizacao();
        RegistrarEventos();
        await Ouvinte.Iniciar(porta, Atender);
    }

    static void Atender(HttpListenerContext contexto)
    {
        string resposta;
        bool versao12 = (contexto.Request.ContentType ?? "").Contains("soap+xml");
        try
        {
            string texto = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
            resposta = Responder(XDocument.Parse(texto));
        }
        catch (Exception ex)
        {
            contexto.Response.StatusCode = 500;
            resposta = Falha(ex.Message, versao12);
        }
        byte[] dados = Encoding.UTF8.GetBytes(resposta);
        contexto.Response.ContentType = (versao12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
        contexto.Response.OutputStream.Write(dados);
        contexto.Response.Close();
    }

    static string Responder(XDocument envelope)
    {
        XNamespace s = envelope.Root.Name.Namespace;
        XElement corpo = envelope.Root.Element(s + "Body")?.Elements().FirstOrDefault()
            ?? throw new InvalidOperationException("Envelope SOAP sem Body.");
        XElement resultado;
        if (corpo.Name.LocalName == "nfeDadosMsg")
        {
            XElement dados = corpo.Elements().FirstOrDefault() ?? throw new InvalidOperationException("nfeDadosMsg vazio.");
            if (!servicos.TryGetValue(dados.Name.LocalName, out var servico))
                throw new InvalidOperationException("Mensagem não atendida: " + dados.Name.LocalName);
            resultado = new XElement(corpo.Name.Namespace + "nfeResultMsg", servico(dados));
        }
        else
        {
            if (!servicosNFSe.TryGetValue(corpo.Name.LocalName, out var servico))
                throw new InvalidOperationException("Operação não atendida: " + corpo.Name.LocalName);
            string xml = corpo.Elements().FirstOrDefault()?.Value ?? "";
            XNamespace ns = corpo.Name.Namespace;
            resultado = new XElement(ns + (corpo.Name.LocalName + "Response"),
                new XElement(ns + (corpo.Name.LocalName + "Result"), servico(xml)));
        }
        return new XDocument(new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s.NamespaceName),
            new XElement(s + "Body", resultado))).ToString(SaveOptions.DisableFormatting);
    }

    static string Falha(string motivo, bool versao12)
    {
        XElement falha = versao12
            ? new XElement(soap12 + "Fault",
                new XElement(soap12 + "Code", new XElement(soap12 + "Value", "soap:Receiver")),
                new XElement(soap12 + "Reason", new XElement(soap12 + "Text", motivo)))
            : new XElement(soap11 + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", motivo));
        XNamespace s = versao12 ? soap12 : soap11;
        return new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s.NamespaceName),
            new XElement(s + "Body", falha)).ToString(SaveOptions.DisableFormatting);
    }
}
