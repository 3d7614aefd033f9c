// Stand-in for the tax authorities' event, voiding and recipient-query web services (NF-e
// RecepcaoEvento, NfeInutilizacao, NFeConsultaDest) and for the municipal NFS-e service
// (RecepcionarLoteRps, ConsultarSituacaoLoteRps), for development and tests only. It works on the
// NF-e held in ServicoNFe.notas and answers with the NF-e manual's codes and texts; the NFS-e
// batch situation is ABRASF's (1 not received, 3 processed with errors, 4 processed), its
// MensagemRetorno codes are this stand-in's own.
using System.Collections.Concurrent;
using System.Xml.Linq;

namespace Servidores;

static partial class ServicoNFe
{
    static readonly XNamespace abrasf = "http://www.abrasf.org.br/nfse.xsd";
    static readonly XNamespace nsAssinatura = "http://www.w3.org/2000/09/xmldsig#";
    const string aplicacao = "Servidores-1.0";
    static readonly object travaEventos = new();

    /// <summary>Voided ranges: emitter CNPJ|model|series, first and last number.</summary>
    static readonly List<(string Serie, long Ini, long Fin)> inutilizadas = new();
    /// <summary>The recipient's latest manifest per key, as cSitConf (1 confirmed, 2 unknown, 3 not done, 4 aware).</summary>
    static readonly ConcurrentDictionary<string, string> manifestacoes = new();
    /// <summary>NFS-e batches (LoteRps) received, by protocol.</summary>
    static readonly ConcurrentDictionary<string, XElement> lotesRps = new();

    static partial void RegistrarEventos()
    {
        servicos["envEvento"] = EnvEvento;
        servicos["inutNFe"] = InutNFe;
        servicos["consNFeDest"] = ConsNFeDest;
        servicosNFSe["RecepcionarLoteRps"] = RecepcionarLoteRps;
        servicosNFSe["ConsultarSituacaoLoteRps"] = ConsultarSituacaoLoteRps;
    }

    static XElement Campo(string nome, object valor) => valor == null ? null : new XElement(nfe + nome, valor);

    static XElement EnvEvento(XElement env)
    {
        XElement primeiro = env.Elements(nfe + "evento").FirstOrDefault()?.Element(nfe + "infEvento");
        return new XElement(nfe + "retEnvEvento", new XAttribute("versao", "1.00"),
            Campo("idLote", (string)env.Element(nfe + "idLote")), Campo("tpAmb", (string)primeiro?.Element(nfe + "tpAmb")),
            Campo("verAplic", aplicacao), Campo("cOrgao", (string)primeiro?.Element(nfe + "cOrgao")),
            Campo("cStat", "128"), Campo("xMotivo", "Lote de Evento Processado"),
            env.Elements(nfe + "evento").Select(Evento));
    }

    static XElement Evento(XElement evento)
    {
        XElement inf = evento.Element(nfe + "infEvento");
        string V(string nome) => (string)inf.Element(nfe + nome);
        string chave = V("chNFe"), tipo = V("tpEvento");
        notas.TryGetValue(chave ?? "", out Nota nota);
        string cStat, xMotivo;
        lock (travaEventos)
        {
            if (!AssinaturaValida(evento, inf))
                (cStat, xMotivo) = ("297", motivos["297"]);
            else if (tipo == "110111" || tipo == "110110")
            {
                // nSeqEvento is not compared with earlier events, so a repeated event is
                // registered again, whereas the real service rejects a duplicate event.
                if (nota?.Status == "101")
                    (cStat, xMotivo) = ("218", "Rejeição: NF-e já está cancelada na base de dados da SEFAZ");
                else if (nota?.Status != "100")
                    (cStat, xMotivo) = ("494", "Rejeição: Chave de Acesso inexistente");
                else if (tipo == "110111" && (string)inf.Element(nfe + "detEvento")?.Element(nfe + "nProt") != nota.Protocolo)
                    (cStat, xMotivo) = ("222", "Rejeição: Protocolo de Autorização de Uso difere do cadastrado");
                else
                    (cStat, xMotivo) = ("135", "Evento registrado e vinculado a NF-e");
                // No deadline is checked before the cancellation takes effect, whereas the real
                // service refuses cancellations past its time limit.
                if (cStat == "135" && tipo == "110111")
                    nota.Status = "101";
            }
            else if (tipo is "210200" or "210210" or "210220" or "210240")
            {
                (cStat, xMotivo) = nota != null ? ("135", "Evento registrado e vinculado a NF-e") : ("136", "Evento registrado, mas não vinculado a NF-e");
                manifestacoes[chave] = tipo switch { "210200" => "1", "210220" => "2", "210240" => "3", _ => "4" };
            }
            else
                (cStat, xMotivo) = ("491", "Rejeição: O tpEvento informado inválido");
        }
        bool registrado = cStat is "135" or "136";
        return new XElement(nfe + "retEvento", new XAttribute("versao", "1.00"),
            new XElement(nfe + "infEvento",
                Campo("tpAmb", V("tpAmb")), Campo("verAplic", aplicacao), Campo("cOrgao", V("cOrgao")),
                Campo("cStat", cStat), Campo("xMotivo", xMotivo), Campo("chNFe", chave), Campo("tpEvento", tipo),
                Campo("xEvento", (string)inf.Element(nfe + "detEvento")?.Element(nfe + "descEvento")),
                Campo("nSeqEvento", V("nSeqEvento")), Campo("dhRegEvento", Agora()),
                Campo("nProt", registrado ? NovoNumero(V("cOrgao")) : null)));
    }

    static XElement InutNFe(XElement inut)
    {
        XElement inf = inut.Element(nfe + "infInut");
        string V(string nome) => (string)inf.Element(nfe + nome);
        string serie = V("CNPJ") + "|" + V("mod") + "|" + V("serie");
        // A missing or non-numeric nNFIni or nNFFin makes long.Parse throw, which Atender turns
        // into a SOAP Fault with status 500, whereas the real service answers with a rejection
        // code.
        long ini = long.Parse(V("nNFIni")), fin = long.Parse(V("nNFFin"));
        string cStat = AssinaturaValida(inut, inf) ? "102" : "297";
        lock (travaEventos)
        {
            // Only earlier voided ranges are checked, and numbers already used by an authorized
            // NF-e are not looked for, whereas the real service rejects a range that contains
            // them.
            if (cStat == "102" && inutilizadas.Any(f => f.Serie == serie && f.Ini <= fin && ini <= f.Fin))
                cStat = "256";
            if (cStat == "102")
                inutilizadas.Add((serie, ini, fin));
        }
        string nProt = cStat == "102" ? NovoNumero(V("cUF")) : null;
        return new XElement(nfe + "retInutNFe", new XAttribute("versao", (string)inut.Attribute("versao") ?? "4.00"),
            new XElement(nfe + "infInut", nProt == null ? null : new XAttribute("Id", "ID" + nProt),
                Campo("tpAmb", V("tpAmb")), Campo("verAplic", aplicacao),
                Campo("cStat", cStat), Campo("xMotivo", cStat switch
                {
                    "102" => "Inutilização de número homologado",
                    "256" => "Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ",
                    _ => motivos["297"]
                }),
                Campo("cUF", V("cUF")), Campo("ano", V("ano")), Campo("CNPJ", V("CNPJ")), Campo("mod", V("mod")), Campo("serie", V("serie")),
                Campo("nNFIni", V("nNFIni")), Campo("nNFFin", V("nNFFin")), Campo("dhRecbto", Agora()), Campo("nProt", nProt)));
    }

    static XElement ConsNFeDest(XElement cons)
    {
        string cnpj = (string)cons.Element(nfe + "CNPJ");
        long ultNSU = long.TryParse((string)cons.Element(nfe + "ultNSU"), out long n) ? n : 0;
        List<Nota> achadas = notas.Values.Where(x => x.CnpjDestinatario == cnpj && x.Nsu > ultNSU).OrderBy(x => x.Nsu).ToList();
        List<Nota> lote = achadas.Take(50).ToList();
        return new XElement(nfe + "retConsNFeDest", new XAttribute("versao", "1.01"),
            Campo("tpAmb", (string)cons.Element(nfe + "tpAmb")), Campo("verAplic", aplicacao),
            Campo("cStat", lote.Count > 0 ? "138" : "137"),
            Campo("xMotivo", lote.Count > 0 ? "Documento localizado para o Destinatário" : "Nenhum documento localizado para o Destinatário"),
            Campo("dhResp", Agora()), Campo("indCont", achadas.Count > lote.Count ? "1" : "0"),
            Campo("ultNSU", lote.Count > 0 ? lote[^1].Nsu : ultNSU),
            lote.Select(ResumoNFe));
    }

    /// <summary>The resNFe summary of an NF-e held, in a ret element.</summary>
    static XElement ResumoNFe(Nota nota)
    {
        XElement inf = nota.NFe.DescendantsAndSelf(nfe + "infNFe").First();
        XElement ide = inf.Element(nfe + "ide"), emit = inf.Element(nfe + "emit");
        string emissao = (string)ide.Element(nfe + "dhEmi") ?? (string)ide.Element(nfe + "dEmi") ?? "";
        return new XElement(nfe + "ret", new XElement(nfe + "resNFe", new XAttribute("NSU", nota.Nsu),
            Campo("chNFe", nota.Chave), Campo("CNPJ", (string)emit.Element(nfe + "CNPJ")), Campo("xNome", (string)emit.Element(nfe + "xNome")),
            Campo("IE", (string)emit.Element(nfe + "IE")), Campo("dEmi", emissao.Length >= 10 ? emissao[..10] : emissao),
            Campo("tpNF", (string)ide.Element(nfe + "tpNF")), Campo("vNF", (string)inf.Descendants(nfe + "vNF").FirstOrDefault()),
            Campo("digVal", (string)nota.NFe.Descendants(nsAssinatura + "DigestValue").FirstOrDefault()),
            Campo("cSitNFe", nota.Status switch { "100" => "1", "101" => "3", _ => "2" }),
            Campo("cSitConf", manifestacoes.TryGetValue(nota.Chave, out string conf) ? conf : "0")));
    }

    static string RecepcionarLoteRps(string texto)
    {
        XElement lote = XDocument.Parse(texto).Root.Element(abrasf + "LoteRps")
            ?? throw new InvalidOperationException("EnviarLoteRpsEnvio sem LoteRps.");
        string protocolo = NovoNumero("41");
        lotesRps[protocolo] = lote;
        return new XElement(abrasf + "EnviarLoteRpsResposta",
            new XElement(abrasf + "NumeroLote", (string)lote.Element(abrasf + "NumeroLote")),
            new XElement(abrasf + "DataRecebimento", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
            new XElement(abrasf + "Protocolo", protocolo)).ToString(SaveOptions.DisableFormatting);
    }

    static string ConsultarSituacaoLoteRps(string texto)
    {
        string protocolo = (string)XDocument.Parse(texto).Root.Element(abrasf + "Protocolo") ?? "";
        var erros = new List<XElement>();
        if (lotesRps.TryGetValue(protocolo, out XElement lote))
        {
            // Only these two checks are made, whereas the real services validate the whole batch
            // against the ABRASF schema.
            if (!lote.Descendants(abrasf + "Rps").Any())
                erros.Add(Mensagem("E13", "Lote sem RPS."));
            if (string.IsNullOrWhiteSpace((string)lote.Element(abrasf + "Prestador")?.Element(abrasf + "CpfCnpj")?.Element(abrasf + "Cnpj")))
                erros.Add(Mensagem("E46", "CNPJ do prestador não informado."));
        }
        return new XElement(abrasf + "ConsultarSituacaoLoteRpsResposta",
            new XElement(abrasf + "NumeroLote", (string)lote?.Element(abrasf + "NumeroLote")),
            new XElement(abrasf + "Situacao", lote == null ? "1" : erros.Count > 0 ? "3" : "4"),
            erros.Count > 0 ? new XElement(abrasf + "ListaMensagemRetorno", erros) : null).ToString(SaveOptions.DisableFormatting);
    }

    static XElement Mensagem(string codigo, string texto) =>
        new XElement(abrasf + "MensagemRetorno", new XElement(abrasf + "Codigo", codigo), new XElement(abrasf + "Mensagem", texto));
}
