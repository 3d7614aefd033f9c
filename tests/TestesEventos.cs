/*
 * Drives NANO_Class's NF-e events (cancellation, correction letter, recipient manifest), number
 * voiding, the download of invoices addressed to the company and NFS-e batches against the tax
 * service. Each test checks the status text and the XML or fields nano keeps. Most flows chain
 * calls on one nano: a send fills fields such as _prot_Cancel or _xmlCartaProc. A retornarProc…
 * call then builds the proc XML from those fields and returns null. A retornarSalvar… call writes
 * that XML into a fresh ERP catalog.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using alleZo;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Events (cancellation, correction letter, recipient manifest), voided numbers, invoices
    /// addressed to the company and NFS-e, through NANO_Class against the tax authority stand-in.
    /// Every test that needs an authorized NF-e authorizes the sample one again first (its own key).
    /// </summary>
    public class TestesEventos
    {
        /// <summary>
        /// Passed unchanged as the second argument of every NF-e call below.
        /// </summary>
        const string serie = "0A1B2C3D4E5F";
        /// <summary>
        /// The key of the nfeEventos.xml sample, which the tests expect back in _chav_NFe, in
        /// signatures and in file names.
        /// </summary>
        const string chave = "41261212345678000195550010000009011100009014";
        readonly NANO_Class nano = new NANO_Class();

        static string Dados(string arquivo) => File.ReadAllText(Path.Combine("dados", arquivo));

        /// <summary>Authorizes the sample NF-e and returns its authorization protocol.</summary>
        string Autorizar()
        {
            // The send must report the batch as processed; nProt is then read from the first nProt
            // in _xmlNFeConsulta, which the send has filled.
            Assert.Equal("104 - Lote processado", nano.retornarEnviarNFe3("41", serie, 2, Dados("nfeEventos.xml"), "410201", "", "", "", "55"));
            return nano._xmlNFeConsulta.GetElementsByTagName("nProt")[0].InnerText;
        }

        /// <summary>
        /// Takes the first parent element and its first child; if either is missing, indexing null
        /// throws and the test fails.
        /// </summary>
        static string Texto(XmlDocument xml, string pai, string campo) =>
            ((XmlElement)xml.GetElementsByTagName(pai)[0]).GetElementsByTagName(campo)[0].InnerText;

        /// <summary>
        /// The sample carries an all-zero protocol. Without this replacement it is rejected, as
        /// CancelamentoComOutroProtocoloEhRejeitado shows.
        /// </summary>
        static string Cancelamento(string nProt) => Dados("cancelamento.xml").Replace("<nProt>000000000000000</nProt>", "<nProt>" + nProt + "</nProt>");

        /// <summary>
        /// Plain string replacement, so it relies on the sample holding exactly this text with no
        /// whitespace between the two elements.
        /// </summary>
        static string Inutilizacao(int inicio, int fim) =>
            Dados("inutilizacao.xml").Replace("<nNFIni>1</nNFIni><nNFFin>2</nNFFin>", "<nNFIni>" + inicio + "</nNFIni><nNFFin>" + fim + "</nNFFin>");

        [Fact]
        public void CancelaNFeAutorizadaEGuardaOCancelamento()
        {
            string conexao = BancoErp.NovoCatalogo("eventos_cancelamento");
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (801)");
            // Autorizar runs inside the loop, so each cancellation version cancels a freshly
            // authorized NF-e with its own protocol.
            foreach (Func<string, string> cancelar in new Func<string, string>[] {
                x => nano.retornarCancelNFe("41", 2, serie, "410207", x),
                x => nano.retornarCancelNFe3("41", 2, serie, "410207", x),
                x => nano.retornarCancelNFe4("41", 2, serie, "410207", x) })
            {
                string nProt = Autorizar();
                Assert.Equal("135 - Evento registrado e vinculado a NF-e", cancelar(Cancelamento(nProt)));
                // The cancellation protocol is 15 digits beginning with 41.
                Assert.Matches("^41[0-9]{13}$", nano._prot_Cancel);
            }
            // The proc is built from the last cancellation, the one sent through
            // retornarCancelNFe4.
            Assert.Null(nano.retornarProcCancel());
            XmlDocument proc = nano._xmlCancelProc;
            // The signature's Reference URI must point at the event Id built from the key, which
            // ties the signed event to this NF-e.
            Assert.Equal("#ID110111" + chave + "01", ((XmlElement)proc.GetElementsByTagName("Reference")[0]).GetAttribute("URI"));
            Assert.Equal(nano._prot_Cancel, Texto(proc, "retEvento", "nProt"));
            // Stores the cancellation proc on sale 801 (origin 1); retornarProtocoloCancel then
            // reads the protocol back from the same row.
            Assert.Equal("1", nano.retornarSalvarXmlCancelNfe("801", 1, conexao));
            Assert.Equal(nano._prot_Cancel, nano.retornarProtocoloCancel("801", 1, conexao));
            // After the cancellation, the status query reports the NF-e as cancelled.
            Assert.Equal("101 - Cancelamento de NF-e homologado",
                nano.retornarStatusNFe4("41", chave, 2, serie, "410204", Dados("consSitEventos.xml"), "4.00"));
        }

        [Fact]
        public void CancelamentoComOutroProtocoloEhRejeitado()
        {
            Autorizar();
            // The sample's zero protocol differs from the real one, so the event is rejected and
            // _prot_Cancel is cleared to an empty string.
            Assert.Equal("222 - Rejeição: Protocolo de Autorização de Uso difere do cadastrado", nano.retornarCancelNFe4("41", 2, serie, "410207", Dados("cancelamento.xml")));
            Assert.Equal("", nano._prot_Cancel);
        }

        [Fact]
        public void InutilizaFaixasEGuardaOProc()
        {
            string conexao = BancoErp.NovoCatalogo("eventos_inutilizacao");
            // The three versions void disjoint ranges, because each range can be voided only once.
            Assert.Equal("102 - Inutilização de número homologado", nano.retornarInutilizacao("41", 2, serie, "410203", Inutilizacao(101, 102)));
            Assert.Equal("102 - Inutilização de número homologado", nano.retornarInutilizacao3("41", 2, serie, "410203", Inutilizacao(103, 104)));
            Assert.Equal("102 - Inutilização de número homologado", nano.retornarInutilizacao4("41", 2, serie, "410203", Inutilizacao(105, 106)));
            // The proc is built from the last voiding, so it carries the 105–106 range.
            Assert.Null(nano.retornarProcInutilizacao("4.00"));
            XmlDocument proc = nano._xmlInutProc;
            Assert.Equal("ProcInutNFe", proc.DocumentElement.Name);
            Assert.Equal("105", Texto(proc, "retInutNFe", "nNFIni"));
            // Start, end and date are passed as text; the saved row's INU_FISCAL_FIN is read back
            // as 106.
            Assert.Equal("1", nano.retornarSalvarXmlInutil("105", "106", "2026-12-01", conexao));
            DataRow linha = BancoErp.Consultar(conexao, "SELECT * FROM INUTILIZACOES").Rows[0];
            Assert.Equal(106, Convert.ToInt32(linha["INU_FISCAL_FIN"]));
            // The stored proc equals the InnerXml of the document nano kept.
            Assert.Equal(proc.InnerXml, linha["INU_XML_PROC"]);
        }

        [Fact]
        public void CartaDeCorrecaoEhRegistradaGuardadaEExportada()
        {
            string conexao = BancoErp.NovoCatalogo("eventos_carta");
            // Correction letter code 1 is linked to transaction 801, origin 1, sequence 1;
            // retornarSalvarXmlCarta and retornarXmlCarta look it up by that code.
            BancoErp.Executar(conexao, "INSERT INTO CARTA_CORRECAO (CAR_CODIGO, CAR_TRANSACAO, CAR_ORIGEM, CAR_SEQUENCIA) VALUES (1, 801, 1, 1)");
            string pasta = Directory.CreateDirectory("cartas").FullName + "/";
            Autorizar();
            Assert.Equal("135 - Evento registrado e vinculado a NF-e", nano.retornarCarta("41", 2, serie, "410207", Dados("carta.xml")));
            Assert.Equal("135 - Evento registrado e vinculado a NF-e", nano.retornarCarta3("41", 2, serie, "410207", Dados("carta.xml")));
            Assert.Equal("135 - Evento registrado e vinculado a NF-e", nano.retornarCarta4("41", 2, serie, "410207", Dados("carta.xml")));
            Assert.Equal(chave, nano._chav_NFe);
            Assert.Null(nano.retornarProcCarta());
            Assert.Equal(nano._prot_Carta, Texto(nano._xmlCartaProc, "retEvento", "nProt"));
            Assert.Equal("1", nano.retornarSalvarXmlCarta("1", conexao));
            // Returns the written file name, key plus "_01-procEventoNFe.xml", and writes the
            // letter's proc XML into that file.
            Assert.Equal(chave + "_01-procEventoNFe.xml", nano.retornarXmlCarta("1", conexao, pasta, 1, "", 1));
            Assert.Equal(nano._xmlCartaProc.InnerXml, File.ReadAllText(pasta + chave + "_01-procEventoNFe.xml"));
        }

        [Fact]
        public void ManifestoVinculaAChaveConhecidaENaoADesconhecida()
        {
            Autorizar();
            // A well-formed key that was never authorized.
            string desconhecida = "41260112345678000195550019999999991999999990";
            // The first argument is "91" here rather than "41".
            Assert.Equal("135 - Evento registrado e vinculado a NF-e", nano.retornarManifesto("91", 2, serie, "", Dados("manifesto.xml")));
            Assert.Equal(chave, nano._chav_NFe);
            // The manifest's protocol is copied into _prot_NFe.
            Assert.Equal(Texto(nano._xmlManifEvento, "infEvento", "nProt"), nano._prot_NFe);
            // The same manifest for the unknown key is registered, but not linked to any NF-e.
            Assert.Equal("136 - Evento registrado, mas não vinculado a NF-e", nano.retornarManifesto("91", 2, serie, "", Dados("manifesto.xml").Replace(chave, desconhecida)));
        }

        [Fact]
        public void GuardaAsNFeDestinadasAoCnpj()
        {
            string conexao = BancoErp.NovoCatalogo("eventos_destinadas");
            Autorizar();
            // Autorizar runs first so the service has an invoice addressed to the company's CNPJ
            // to return.
            string resposta = nano.retornarSalvarDestinadas("41", serie, 2, "", Dados("consNFeDest.xml"), conexao);
            DataRow linha = BancoErp.Consultar(conexao, "SELECT * FROM NFDESTINADAS WHERE chNFe = @p0", chave).Rows[0];
            // The response is the stored ultNSU with a leading "0".
            Assert.Equal("0" + linha["ultNSU"], resposta);
            Assert.Equal("12345678000195", linha["CNPJ"]);
            // vNF is converted because the column type may not come back as decimal.
            Assert.Equal(100m, Convert.ToDecimal(linha["vNF"]));
        }

        [Fact]
        public void EnviaLoteNFSeEConsultaOProcessamento()
        {
            string protocolo = nano.retornarEnviarNFSe(Dados("nfseLote.xml"));
            // On acceptance the batch returns a 15-digit protocol.
            Assert.Matches("^[0-9]{15}$", protocolo);
            // The consultation sample has protocol 0, which is replaced with the one just
            // received.
            Assert.Equal("Processado com Sucesso!", nano.retornarConsultarNFSe(Dados("nfseConsulta.xml").Replace("<Protocolo>0<", "<Protocolo>" + protocolo + "<")));
        }

        [Fact]
        public void LoteNFSeSemRpsNemCnpjDoPrestadorVoltaComAsMensagens()
        {
            string protocolo = nano.retornarEnviarNFSe(Dados("nfseLoteVazio.xml"));
            // The error messages are concatenated as code, " - ", text, with nothing between
            // consecutive messages.
            Assert.Equal("E13 - Lote sem RPS.E46 - CNPJ do prestador não informado.",
                nano.retornarConsultarNFSe(Dados("nfseConsulta.xml").Replace("<Protocolo>0<", "<Protocolo>" + protocolo + "<")));
        }

        [Fact]
        public void XmlMalFormadoDevolveAMensagemDoErro()
        {
            // The expected text comes from XmlDocument itself, so the comparison holds in any
            // runtime language; the method returns that message instead of throwing.
            string esperada = Assert.Throws<XmlException>(() => new XmlDocument().LoadXml("<EnviarLoteRpsEnvio>")).Message;
            Assert.Equal(esperada, nano.retornarEnviarNFSe("<EnviarLoteRpsEnvio>"));
        }
    }
}
