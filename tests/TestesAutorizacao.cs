/*
 * Drives alleZo's NANO_Class through its authorization calls and checks both the status texts it
 * returns and the state it keeps in public fields such as _Recibo, _chav_NFe, _prot_NFe and
 * _xmlNFeAssinado. Within a test, the order of calls matters: a send or a generation leaves the
 * receipt, key or signed XML that the following receipt, status or save call reads or that the
 * asserts compare. Tests that store documents first rebuild an ERP catalog with
 * BancoErp.NovoCatalogo, insert bare rows by TRA_DOCUMENTO and read them back through Linha.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using alleZo;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Authorization jobs of alleZo against the tax authority stand-in (port 8082): service status,
    /// send, receipt, status by key, the authorized document and NFC-e contingency, signed with the
    /// installed test certificate.
    /// </summary>
    public class TestesAutorizacao
    {
        const string UF = "41";
        const int ambiente = 2;
        /// <summary>
        /// The expected document keys, compared as whole strings against _chav_NFe and against the
        /// keys built into the QR code URLs.
        /// </summary>
        const string chave55 = "41261212345678000195550010000001011100001010";
        const string chave65 = "41261212345678000195650010000002011100002014";
        const string token = "000001";
        const string csc = "CSCDETESTE123";
        const string autorizado = "100 - Autorizado o uso da NF-e";
        const string recebido = "103 - Lote recebido com sucesso";
        const string processado = "104 - Lote processado";

        /// <summary>
        /// The certificate serial can be set through the CERTIFICADO_SERIE environment variable;
        /// the literal is used only when that variable is unset.
        /// </summary>
        static readonly string certificado = Environment.GetEnvironmentVariable("CERTIFICADO_SERIE") ?? "0A1B2C3D4E5F";
        static readonly string nfe55 = File.ReadAllText("dados/enviNFe55.xml");
        static readonly string nfce65 = File.ReadAllText("dados/enviNFCe65.xml");
        static readonly string consStatServ = File.ReadAllText("dados/consStatServ.xml");
        static readonly string consSit55 = File.ReadAllText("dados/consSitNFe55.xml");

        /// <summary>
        /// xUnit builds a new TestesAutorizacao for every test, so each test gets its own
        /// NANO_Class and never sees the receipt or XML left by another test.
        /// </summary>
        readonly NANO_Class nano = new NANO_Class();

        static string Sha1(string texto)
        {
            using (SHA1 sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(texto))).Replace("-", "").ToLower();
        }

        static DataRow Linha(string conexao, string tabela, int documento)
        {
            // Rows[0] throws when no row has that TRA_DOCUMENTO, so a missing insert fails the
            // test here rather than at the assert.
            return BancoErp.Consultar(conexao, "SELECT * FROM " + tabela + " WHERE TRA_DOCUMENTO = @p0", documento).Rows[0];
        }

        string QrCode()
        {
            return nano._xmlNFeAssinado.GetElementsByTagName("qrCode")[0].InnerText;
        }

        [Fact]
        public void StatusDoServicoEm107()
        {
            // The three service-status variants must give the same text for the same input.
            Assert.Equal("107 - Servico em Operacao", nano.retornarServico(UF, ambiente, certificado, "410205", consStatServ, "4.00"));
            Assert.Equal("107 - Servico em Operacao", nano.retornarServico3(UF, ambiente, certificado, "410205", consStatServ, "4.00"));
            Assert.Equal("107 - Servico em Operacao", nano.retornarServico4(UF, ambiente, certificado, "410205", consStatServ, "4.00"));
            // An address code with no service comes back as a message text, not as an exception.
            Assert.Equal("Código de endereço não atendido: 999999", nano.retornarServico(UF, ambiente, certificado, "999999", consStatServ, "4.00"));
        }

        [Fact]
        public void EnviaNFeAssinadaEOReciboTrazAAutorizacao()
        {
            Assert.Equal(recebido, nano.retornarEnviarNFe(UF, certificado, ambiente, nfe55, "410201"));
            Assert.Equal(autorizado, nano.retornarReciboNFe(UF, ambiente, certificado, "410202"));
            Assert.Equal(chave55, nano._chav_NFe);

            string recibo = nano._Recibo;
            Assert.Equal(recebido, nano.retornarEnviarNFe3(UF, certificado, ambiente, nfe55, "410201", "", "", "", "55"));
            // Each send must leave a new receipt in _Recibo, so the receipt query that follows
            // reads this send's receipt and not the previous one.
            Assert.NotEqual(recibo, nano._Recibo);
            Assert.Equal(autorizado, nano.retornarReciboNFe3(UF, ambiente, certificado, "410202"));

            recibo = nano._Recibo;
            Assert.Equal(recebido, nano.retornarEnviarNFe4(UF, certificado, ambiente, nfe55, "410201", "", "", "", "55", "", ""));
            Assert.NotEqual(recibo, nano._Recibo);
            Assert.Equal(autorizado, nano.retornarReciboNFe4(UF, ambiente, certificado, "410202"));
            Assert.Equal(chave55, nano._chav_NFe);
            // The signature's Reference must point at the signed element's Id, which is "NFe"
            // followed by the key.
            Assert.Equal("#NFe" + chave55, ((XmlElement)nano._xmlNFeAssinado.GetElementsByTagName("Reference")[0]).GetAttribute("URI"));
        }

        [Fact]
        public void EnviaNFCeComQrCodeEORetornoSincronoTrazOProtocolo()
        {
            Assert.Equal(processado, nano.retornarEnviarNFe3(UF, certificado, ambiente, nfce65, "envHomNFCe", chave65, token, csc, "65"));
            string url = "https://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
            string qrCode = QrCode();
            int hash = qrCode.IndexOf("&cHashQRCode=");
            Assert.StartsWith(url + "chNFe=" + chave65 + "&nVersao=100&tpAmb=2&cDest=12345678909&dhEmi=", qrCode);
            // The hash is the SHA-1 of the query text between the URL and "&cHashQRCode=", plus
            // the CSC. The offset of 13 is the length of "&cHashQRCode=", so the substring after
            // it is the hash alone.
            Assert.Equal(Sha1(qrCode.Substring(url.Length, hash - url.Length) + csc), qrCode.Substring(hash + 13));

            Assert.Equal(autorizado, nano.retornarReciboNFCe());
            Assert.Equal(chave65, nano._chav_NFe);
            Assert.Matches("^41[0-9]{13}$", nano._prot_NFe);
        }

        [Fact]
        public void NFCe4GuardaACopiaAssinadaComQrCodeSemEnviarOuAntesDeEnviar()
        {
            // NovoCatalogo drops and recreates the catalog, so rows 701 and 702 are the only ones
            // and earlier runs leave nothing behind.
            string conexao = BancoErp.NovoCatalogo("autorizacao_copia");
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_OS (TRA_DOCUMENTO) VALUES (701); INSERT INTO TRANSACOES_OS (TRA_DOCUMENTO) VALUES (702)");
            string dados = chave65 + "|2|2|1";
            string qrCode = "http://www.fazenda.pr.gov.br/nfce/qrcode?p=" + dados + "|" + Sha1(dados + csc);

            Assert.Equal("1", nano.retornarAssinarSalvar("701", "2", conexao, "65", certificado, ambiente, nfce65, chave65, token, csc));
            Assert.Equal(qrCode, QrCode());
            // Signing and saving does not send, so no receipt is set.
            Assert.Null(nano._Recibo);
            Assert.Equal(nano._xmlNFeAssinado.InnerXml, Linha(conexao, "TRANSACOES_OS", 701)["TRA_NFE_XML_ASSINADO"]);

            // Given a document number and a connection, the v4 send stores the signed copy with
            // its QR code in row 702 as well as sending it. The QR code must equal the one built
            // by the save-only call.
            Assert.Equal(processado, nano.retornarEnviarNFe4(UF, certificado, ambiente, nfce65, "envHomNFCe", chave65, token, csc, "65", "702", conexao));
            Assert.Equal(qrCode, QrCode());
            Assert.Equal(nano._xmlNFeAssinado.InnerXml, Linha(conexao, "TRANSACOES_OS", 702)["TRA_NFE_XML_ASSINADO"]);
            Assert.Equal(autorizado, nano.retornarReciboNFCe());
        }

        [Fact]
        public void DocumentoAutorizadoViraNfeProcEVaiParaOBanco()
        {
            string conexao = BancoErp.NovoCatalogo("autorizacao_proc");
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (601); INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (602); INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (603)");
            // Row 602 is given the signed NFe in TRA_NFE_XML_PROC beforehand; retornarGerarProc
            // later must turn that column into an nfeProc carrying the protocol.
            nano.retornarEnviarNFe4(UF, certificado, ambiente, nfe55, "410201", "", "", "", "55", "", "");
            BancoErp.Executar(conexao, "UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_PROC = @p0 WHERE TRA_DOCUMENTO = 602", nano._xmlNFeAssinado.InnerXml);
            // The status query fills _prot_NFe. Every later assert in this test expects that
            // protocol.
            nano.retornarStatusNFe4(UF, chave55, ambiente, certificado, "410204", consSit55, "4.00");
            string protocolo = nano._prot_NFe;

            // retornarProcNFe gives null when it builds the nfeProc, and leaves it in _xmlNFeProc.
            Assert.Null(nano.retornarProcNFe("4.00"));
            XmlElement infProt = (XmlElement)nano._xmlNFeProc.GetElementsByTagName("infProt")[0];
            // infProt's Id is "ID" followed by the protocol number.
            Assert.Equal("ID" + protocolo, infProt.GetAttribute("Id"));
            Assert.Equal(protocolo, infProt["nProt"].InnerText);
            Assert.Equal("1", nano.retornarSalvarXmlNfe("601", 1, conexao, "1", "1", "1", "4.00"));
            DataRow venda = Linha(conexao, "TRANSACOES_VENDAS", 601);
            Assert.Equal(nano._xmlNFeProc.InnerXml, venda["TRA_NFE_XML_PROC"]);
            Assert.Equal(protocolo, venda["TRA_NFE_PROT_AUTO"]);
            Assert.Equal(chave55, venda["TRA_NFE_CHAVE"]);

            // retornarGerarProc queries the status itself and rewrites the stored column as an
            // nfeProc holding the NFe and the protocol. Row 603 then checks that retornarProtocolo
            // stores only the protocol and the key.
            Assert.Equal("1", nano.retornarGerarProc("602", "1", conexao, UF, chave55, ambiente, certificado, "410204", consSit55, "4.00"));
            venda = Linha(conexao, "TRANSACOES_VENDAS", 602);
            Assert.Contains("<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe", (string)venda["TRA_NFE_XML_PROC"]);
            Assert.Contains("<nProt>" + protocolo + "</nProt>", (string)venda["TRA_NFE_XML_PROC"]);
            Assert.Equal(protocolo, venda["TRA_NFE_PROT_AUTO"]);

            Assert.Equal("1", nano.retornarProtocolo("603", "1", conexao, UF, chave55, ambiente, certificado, "410204", consSit55, "4.00"));
            venda = Linha(conexao, "TRANSACOES_VENDAS", 603);
            Assert.Equal(protocolo, venda["TRA_NFE_PROT_AUTO"]);
            Assert.Equal(chave55, venda["TRA_NFE_CHAVE"]);
        }

        [Fact]
        public void StatusPelaChaveDaNFeAutorizada()
        {
            nano.retornarEnviarNFe4(UF, certificado, ambiente, nfe55, "410201", "", "", "", "55", "", "");

            Assert.Equal(autorizado, nano.retornarStatusNFe(UF, chave55, ambiente, certificado, "410204", consSit55, "4.00"));
            string protocolo = nano._prot_NFe;
            Assert.Matches("^41[0-9]{13}$", protocolo);
            Assert.Equal(autorizado, nano.retornarStatusNFe3(UF, chave55, ambiente, certificado, "410204", consSit55, "4.00"));
            Assert.Equal(protocolo, nano._prot_NFe);
            Assert.Equal(autorizado, nano.retornarStatusNFe4(UF, chave55, ambiente, certificado, "410204", consSit55, "4.00"));
            Assert.Equal(protocolo, nano._prot_NFe);
            Assert.Equal(chave55, nano._chav_NFe);
        }

        [Fact]
        public void ContingenciaNFCeGeraComQrCodeSemEnviarEDepoisReenviaComoEsta()
        {
            // Contingency generation signs and builds the QR code without sending, and returns
            // null when it succeeds.
            Assert.Null(nano.retornarGerarNFe3CONTINGENCIA(UF, certificado, ambiente, nfce65, "envHomNFCe", chave65, token, csc));
            Assert.StartsWith("https://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?chNFe=" + chave65, QrCode());
            string gerada3 = nano._xmlNFeAssinado.OuterXml;

            Assert.Null(nano.retornarGerarNFe4CONTINGENCIA(UF, certificado, ambiente, nfce65, "envHomNFCe", chave65, token, csc));
            string digest = nano._xmlNFeAssinado.GetElementsByTagName("DigestValue")[0].InnerText;
            // The v4 contingency QR data is the key, the fixed fields seen here, the value 100.00
            // and the lowercase hex of the UTF-8 bytes of the signature's DigestValue, separated
            // by bars. The URL ends with the SHA-1 of that data plus the CSC.
            string dados = chave65 + "|2|2|01|100.00|" + BitConverter.ToString(Encoding.UTF8.GetBytes(digest)).Replace("-", "").ToLower() + "|1";
            Assert.Equal("http://www.fazenda.pr.gov.br/nfce/qrcode?p=" + dados + "|" + Sha1(dados + csc), QrCode());
            string gerada4 = nano._xmlNFeAssinado.OuterXml;
            Assert.Null(nano._Recibo);
            string conexao = BancoErp.NovoCatalogo("autorizacao_contingencia");
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_OS (TRA_DOCUMENTO) VALUES (801)");
            // The contingency save stores the signed XML and the key in the order row. Row 801
            // must have been inserted first, because the save only fills an existing row.
            Assert.Equal("1", nano.retornarSalvarXmlNfeCONTINGENCIA("801", conexao, "9", "1", "1", "4.00", chave65));
            DataRow os = Linha(conexao, "TRANSACOES_OS", 801);
            Assert.Equal(nano._xmlNFeAssinado.InnerXml, os["TRA_NFE_XML_ASSINADO"]);
            Assert.Equal(chave65, os["TRA_NFE_CHAVE"]);

            // The XML generated earlier is resent as it stands. After the v4 resend,
            // _xmlNFeAssinado must still equal what was generated, not a re-signed copy.
            Assert.Equal(processado, nano.retornarRenviarNFe3CONTINGENCIA(UF, certificado, ambiente, gerada3, "envHomNFCe", chave65, token, csc));
            Assert.Equal(autorizado, nano.retornarReciboNFCe());
            Assert.Equal(processado, nano.retornarRenviarNFe4CONTINGENCIA(UF, certificado, ambiente, gerada4, "envHomNFCe", chave65, token, csc));
            Assert.Equal(autorizado, nano.retornarReciboNFCe());
            Assert.Equal(gerada4, nano._xmlNFeAssinado.OuterXml);
        }

        [Fact]
        public void NFeAssinadaAlteradaDepoisEhRejeitada()
        {
            Assert.Null(nano.retornarGerarNFe4CONTINGENCIA(UF, certificado, ambiente, nfe55, "410201", chave55, token, csc));
            // The total is changed after signing, so the digest no longer matches the content.
            string alterada = nano._xmlNFeAssinado.OuterXml.Replace("<vNF>100.00</vNF>", "<vNF>10.00</vNF>");

            // The tampered send is still accepted with 103; the signature rejection (297) only
            // shows up in the receipt.
            Assert.Equal(recebido, nano.retornarRenviarNFe4CONTINGENCIA(UF, certificado, ambiente, alterada, "410201", chave55, token, csc));
            Assert.Equal("297 - Rejeição: Assinatura difere do calculado", nano.retornarReciboNFe4(UF, ambiente, certificado, "410202"));
        }

        [Fact]
        public void CodigoDeEnderecoSemServicoNaoEnviaEAChaveNaoConsta()
        {
            string chave = "41261212345678000195550010000001991100001996";
            string envio = nfe55.Replace(chave55, chave);

            // With an address code that has no service, the v4 send returns the text of a
            // null-reference exception and sets no receipt. The status query then reports the key
            // as unknown (217), with _chav_NFe set to that key and _prot_NFe empty.
            Assert.StartsWith("Object reference not set to an instance of an object", nano.retornarEnviarNFe4(UF, certificado, ambiente, envio, "999999", "", "", "", "55", "", ""));
            Assert.Null(nano._Recibo);
            Assert.Equal("217 - Rejeição: NF-e não consta na base de dados da SEFAZ",
                nano.retornarStatusNFe4(UF, chave, ambiente, certificado, "410204", consSit55.Replace(chave55, chave), "4.00"));
            Assert.Equal(chave, nano._chav_NFe);
            Assert.Equal("", nano._prot_NFe);
        }

        [Fact]
        public void EnvioSincronoMantemOReciboDoEnvioAnterior()
        {
            Assert.Equal(recebido, nano.retornarEnviarNFe4(UF, certificado, ambiente, nfe55, "410201", "", "", "", "55", "", ""));
            string recibo = nano._Recibo;
            // The synchronous NFC-e send must not overwrite _Recibo, so the receipt query that
            // follows still answers for the earlier NF-e.
            Assert.Equal(processado, nano.retornarEnviarNFe3(UF, certificado, ambiente, nfce65, "envHomNFCe", chave65, token, csc, "65"));
            Assert.Equal(recibo, nano._Recibo);

            Assert.Equal(autorizado, nano.retornarReciboNFe4(UF, ambiente, certificado, "410202"));
            Assert.Equal(chave55, nano._chav_NFe);
        }

        [Fact]
        public void CertificadoNaoInstaladoDaSuaMensagem()
        {
            // A certificate serial that is not installed gives this fixed message instead of an
            // exception, and nothing is sent.
            Assert.Equal("Verifique se o Seu Certificado Digital Esta Corretamente Instalado no Windows.",
                nano.retornarEnviarNFe4(UF, "FFFFFFFFFFFF", ambiente, nfe55, "410201", "", "", "", "55", "", ""));
            Assert.Null(nano._Recibo);
        }
    }
}
