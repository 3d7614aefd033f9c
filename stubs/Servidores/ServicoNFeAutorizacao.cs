// Stand-in for the authorization side of the tax authorities' NF-e/NFC-e web services, for
// development and tests only: service status (consStatServ), batch authorization (enviNFe, with
// the XML signature of each NF-e checked against the certificate it carries), batch receipt
// (consReciNFe) and status by key (consSitNFe), answered in the NF-e manual's layouts and codes.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace Servidores;

static partial class ServicoNFe
{
    const string verAplic = "SERVIDORES-1.0";

    /// <summary>A batch received asynchronously: its state and one protNFe per NF-e, by nRec.</summary>
    record Lote(string CUF, string TpAmb, string DhRecbto, List<XElement> Protocolos);
    static readonly ConcurrentDictionary<string, Lote> lotes = new();

    static readonly Dictionary<string, string> motivos = new()
    {
        ["100"] = "Autorizado o uso da NF-e",
        ["101"] = "Cancelamento de NF-e homologado",
        ["103"] = "Lote recebido com sucesso",
        ["104"] = "Lote processado",
        ["106"] = "Lote não localizado",
        ["107"] = "Servico em Operacao",
        ["217"] = "Rejeição: NF-e não consta na base de dados da SEFAZ",
        ["297"] = "Rejeição: Assinatura difere do calculado",
    };

    static partial void RegistrarAutorizacao()
    {
        servicos["consStatServ"] = ConsultarStatus;
        servicos["enviNFe"] = AutorizarLote;
        servicos["consReciNFe"] = ConsultarRecibo;
        servicos["consSitNFe"] = ConsultarSituacao;
    }

    static string Valor(XElement e, string nome) => (string)e.Descendants(nfe + nome).FirstOrDefault();

    /// <summary>The answer's root with versao as asked, then tpAmb, verAplic, then the rest.</summary>
    static XElement Retorno(string nome, XElement pedido, string tpAmb, params object[] resto) =>
        new(nfe + nome, new XAttribute("versao", (string)pedido.Attribute("versao") ?? "4.00"),
            new XElement(nfe + "tpAmb", tpAmb), new XElement(nfe + "verAplic", verAplic), resto);

    static object[] Status(string cStat) => [new XElement(nfe + "cStat", cStat), new XElement(nfe + "xMotivo", motivos.GetValueOrDefault(cStat, ""))];

    static XElement ConsultarStatus(XElement pedido) =>
        Retorno("retConsStatServ", pedido, Valor(pedido, "tpAmb"), Status("107"),
            new XElement(nfe + "cUF", Valor(pedido, "cUF")), new XElement(nfe + "dhRecbto", Agora()),
            new XElement(nfe + "tMed", 1));

    static XElement AutorizarLote(XElement pedido)
    {
        string versao = (string)pedido.Attribute("versao") ?? "4.00";
        XElement primeira = pedido.Element(nfe + "NFe")?.Element(nfe + "infNFe");
        string cUF = primeira == null ? "41" : Valor(primeira, "cUF");
        string tpAmb = primeira == null ? "2" : Valor(primeira, "tpAmb");
        string dhRecbto = Agora();
        bool sincrono = Valor(pedido, "indSinc") == "1";
        string nRec = sincrono ? null : NovoNumero(cUF);

        var protocolos = new List<XElement>();
        foreach (XElement nota in pedido.Elements(nfe + "NFe"))
        {
            XElement infNFe = nota.Element(nfe + "infNFe");
            string chave = ((string)infNFe?.Attribute("Id") ?? "").Replace("NFe", "");
            // Only the signature decides between 100 and 297 here, whereas the real services also
            // validate the schema, the access key and the emitter's registration before they
            // authorize.
            bool valida = AssinaturaValida(nota, infNFe);
            string nProt = valida ? NovoNumero(cUF) : null;
            XElement protNFe = new(nfe + "protNFe", new XAttribute("versao", versao),
                new XElement(nfe + "infProt", nProt == null ? null : new XAttribute("Id", "ID" + nProt),
                    new XElement(nfe + "tpAmb", tpAmb), new XElement(nfe + "verAplic", verAplic),
                    new XElement(nfe + "chNFe", chave), new XElement(nfe + "dhRecbto", dhRecbto),
                    nProt == null ? null : new XElement(nfe + "nProt", nProt),
                    new XElement(nfe + "digVal", (string)nota.Descendants().FirstOrDefault(e => e.Name.LocalName == "DigestValue")),
                    Status(valida ? "100" : "297")));
            protocolos.Add(protNFe);
            if (valida)
                notas[chave] = new Nota
                {
                    Chave = chave, NFe = nota, Recibo = nRec, Protocolo = nProt, ProtNFe = protNFe,
                    CnpjDestinatario = (string)infNFe.Element(nfe + "dest")?.Element(nfe + "CNPJ"), Nsu = NovoNsu()
                };
        }

        if (sincrono)
            return Retorno("retEnviNFe", pedido, tpAmb, Status("104"), new XElement(nfe + "cUF", cUF),
                new XElement(nfe + "dhRecbto", dhRecbto), protocolos);
        lotes[nRec] = new Lote(cUF, tpAmb, dhRecbto, protocolos);
        return Retorno("retEnviNFe", pedido, tpAmb, Status("103"), new XElement(nfe + "cUF", cUF),
            new XElement(nfe + "dhRecbto", dhRecbto),
            new XElement(nfe + "infRec", new XElement(nfe + "nRec", nRec), new XElement(nfe + "tMed", 1)));
    }

    /// <summary>
    /// True when the NF-e's Signature references its infNFe and verifies with the X509 certificate
    /// in its own KeyInfo.
    /// </summary>
    static bool AssinaturaValida(XElement nota, XElement infNFe)
    {
        try
        {
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(nota.ToString(SaveOptions.DisableFormatting));
            XmlNodeList assinaturas = documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinaturas.Count != 1)
                return false;
            var assinada = new SignedXml(documento);
            assinada.LoadXml((XmlElement)assinaturas[0]);
            X509Certificate2 certificado = assinada.KeyInfo.OfType<KeyInfoX509Data>()
                .SelectMany(d => d.Certificates.OfType<X509Certificate2>()).FirstOrDefault();
            // CheckSignature with true verifies the signature alone, so the certificate's chain,
            // validity and owner are not checked, whereas the real services require a valid
            // ICP-Brasil certificate of the emitter.
            return certificado != null && assinada.SignedInfo.References.Count == 1
                && ((Reference)assinada.SignedInfo.References[0]).Uri == "#" + (string)infNFe.Attribute("Id")
                && assinada.CheckSignature(certificado, true);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }

    static XElement ConsultarRecibo(XElement pedido)
    {
        string nRec = Valor(pedido, "nRec") ?? "";
        if (!lotes.TryGetValue(nRec, out Lote lote))
            return Retorno("retConsReciNFe", pedido, Valor(pedido, "tpAmb"), new XElement(nfe + "nRec", nRec), Status("106"),
                new XElement(nfe + "cUF", nRec.Length >= 2 ? nRec[..2] : ""), new XElement(nfe + "dhRecbto", Agora()));
        return Retorno("retConsReciNFe", pedido, lote.TpAmb, new XElement(nfe + "nRec", nRec), Status("104"),
            new XElement(nfe + "cUF", lote.CUF), new XElement(nfe + "dhRecbto", lote.DhRecbto), lote.Protocolos);
    }

    static XElement ConsultarSituacao(XElement pedido)
    {
        string chave = Valor(pedido, "chNFe") ?? "";
        notas.TryGetValue(chave, out Nota nota);
        // Only the authorization's protNFe is returned, whereas the real service also returns the
        // NF-e's registered events, such as a cancellation, as procEventoNFe.
        return Retorno("retConsSitNFe", pedido, Valor(pedido, "tpAmb"), Status(nota?.Status ?? "217"),
            new XElement(nfe + "cUF", chave.Length >= 2 ? chave[..2] : ""), new XElement(nfe + "dhRecbto", Agora()),
            new XElement(nfe + "chNFe", chave), nota?.ProtNFe);
    }
}
