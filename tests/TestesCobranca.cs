/*
 * Drives the bank-slip calls of NanoServicos and of the static Cobranca against the API whose base
 * URL comes from the environment. Token obtains an access token, and Cobranca keeps it in a static
 * field that later calls read, so Registrar always fetches a token before posting
 * dados/boleto.json. RegistrarPago then asks the API's /simulador/liquidar endpoint to settle the
 * slip, and the settled-slip queries must list it. Tests check both the JSON text returned and the
 * static fields Cobranca fills from the last response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using seltaVik;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Slip jobs against the bank's stand-in (SICREDI_API_URL, port 8081). Cobranca keeps the token
    /// and the last slip in static fields, so every test that touches them is in this one class.
    /// </summary>
    public class TestesCobranca
    {
        /// <summary>
        /// Credentials the service accepts; SenhaErradaDaErroHttp swaps in a wrong password to get
        /// a 401.
        /// </summary>
        const string Chave = "chave-api-teste", Usuario = "usuario-teste", Senha = "senha-teste";
        const string Cooperativa = "0100", Posto = "01", Beneficiario = "12345", Dia = "15/01/2026";
        /// <summary>
        /// PDFs must be written directly in this folder, which the PDF tests create first.
        /// </summary>
        const string Pasta = @"C:\Prisarix\Cobranca";
        /// <summary>
        /// Read once per test run; every endpoint URL is built from it.
        /// </summary>
        static readonly string Api = Environment.GetEnvironmentVariable("SICREDI_API_URL");
        readonly NanoServicos nano = new NanoServicos();

        /// <summary>
        /// Parses the returned text as JSON, so an error string would make this throw instead of
        /// returning.
        /// </summary>
        JObject Token() => JObject.Parse(nano.retornarSicrediToken(Chave, Usuario, Senha, Api + "/auth/openapi/token"));

        JObject Registrar()
        {
            // The result is discarded; the call matters only because it stores a fresh token in
            // Cobranca.
            Token();
            return JObject.Parse(nano.retornarSicrediBoleto(Chave, Cooperativa, Posto, File.ReadAllText("dados/boleto.json"), ""));
        }

        /// <summary>Registers a slip and has the stand-in mark it paid on Dia; gives its nossoNumero.</summary>
        string RegistrarPago()
        {
            JObject boleto = Registrar();
            using (var http = new HttpClient())
            {
                // The form fields name the slip by its linhaDigitavel and set the settlement day
                // and value; 150.75 is checked later as ValorLiquidado.
                var pagamento = new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["linhaDigitavel"] = (string)boleto["linhaDigitavel"], ["dia"] = Dia, ["valor"] = "150.75" });
                // .Result blocks on the request, and EnsureSuccessStatusCode throws on a
                // non-success status, so a failed settlement stops the test here.
                http.PostAsync(Api + "/simulador/liquidar", pagamento).Result.EnsureSuccessStatusCode();
            }
            return (string)boleto["nossoNumero"];
        }

        [Fact]
        public void TokenPorSenhaFicaGuardado()
        {
            JObject token = Token();
            Assert.NotEmpty(Cobranca._TOKEN);
            // The stored token equals the access_token field of the response.
            Assert.Equal((string)token["access_token"], Cobranca._TOKEN);
        }

        [Fact]
        public void RefreshTokenTrocaOToken()
        {
            JObject token = Token();
            JObject novo = JObject.Parse(nano.retornarSicrediRefreshToken(Chave, (string)token["refresh_token"]));
            // After a refresh the stored token is replaced by the new one, not kept.
            Assert.NotEqual((string)token["access_token"], Cobranca._TOKEN);
            Assert.Equal((string)novo["access_token"], Cobranca._TOKEN);
        }

        [Fact]
        public void RegistroGuardaOsDadosDoBoleto()
        {
            JObject boleto = Registrar();
            // 47 characters is the length of a typed slip line.
            Assert.Equal(47, Cobranca._LINHADIGITAVEL.Length);
            Assert.Equal((string)boleto["linhaDigitavel"], Cobranca._LINHADIGITAVEL);
            Assert.Equal((string)boleto["codigoBarras"], Cobranca._CODIGOBARRAS);
            Assert.NotEmpty(Cobranca._TXID);
            Assert.Equal((string)boleto["txid"], Cobranca._TXID);
            Assert.Equal((string)boleto["qrCode"], Cobranca._QRCODE);
        }

        [Fact]
        public void PdfGravadoNaPastaDeCobranca()
        {
            Directory.CreateDirectory(Pasta);
            Registrar();
            string arquivo = nano.retornarSicrediPDF(Chave, Cobranca._LINHADIGITAVEL, "MARIA DA SILVA");
            // The returned path is a file directly inside Pasta; GetFullPath normalizes both sides
            // before comparing.
            Assert.Equal(Path.GetFullPath(Pasta), Path.GetDirectoryName(arquivo));
            // "%PDF-" is the header every PDF file starts with.
            Assert.StartsWith("%PDF-", File.ReadAllText(arquivo));
        }

        [Fact]
        public void LiquidadosDoDiaEmJson()
        {
            string nossoNumero = RegistrarPago();
            JObject lista = JObject.Parse(nano.retornarLiquidados(Chave, Beneficiario, Dia, Cooperativa, Posto));
            Assert.Contains(lista["items"], item => (string)item["nossoNumero"] == nossoNumero);
        }

        [Fact]
        public void LiquidadosDoDiaTipadosPeloRetorno()
        {
            string nossoNumero = RegistrarPago();
            // The same query as above, but typed: Retorno takes the stored token and the key
            // explicitly instead of reading Cobranca itself.
            ResponseBoletos lista = new Retorno().ConsultarBoletosLiquidadosAsync(Beneficiario, Dia, Cooperativa, Posto, Cobranca._TOKEN, Chave).Result;
            BoletoItem item = Assert.Single(lista.Items, i => i.NossoNumero == nossoNumero);
            Assert.Equal(new DateTime(2026, 1, 15), item.DataPagamento);
            Assert.Equal(150.75m, item.ValorLiquidado);
            // An invalid token yields null rather than an exception.
            Assert.Null(new Retorno().ConsultarBoletosLiquidadosAsync(Beneficiario, Dia, Cooperativa, Posto, "token-invalido", Chave).Result);
        }

        [Fact]
        public void ConexaoComAApiDaOStatus()
        {
            Assert.Equal("Status: OK", Cobranca.TestarConexaoAPI());
        }

        [Fact]
        public void BibliotecaCarregaERespondeSincronoEAssincrono()
        {
            // RetornoAcessoDLL returns a Task, so .Result waits for it; the other method answers
            // synchronously.
            Assert.Equal("Retorno de dentro do método RetornoAcessoDLL!", Cobranca.RetornoAcessoDLL().Result);
            Assert.Equal("Retorno síncrono direto!", Cobranca.RetornoAcessoDLLPuro());
        }

        [Fact]
        public void SenhaErradaDaErroHttp()
        {
            Assert.StartsWith("Erro HTTP: 401", nano.retornarSicrediToken(Chave, Usuario, "errada", Api + "/auth/openapi/token"));
        }

        [Fact]
        public void BoletoSemVencimentoEhRecusado()
        {
            JObject boleto = JObject.Parse(File.ReadAllText("dados/boleto.json"));
            // Removing the due date makes the registration fail.
            boleto.Remove("dataVencimento");
            Token();
            Assert.StartsWith("Erro na requisição", nano.retornarSicrediBoleto(Chave, Cooperativa, Posto, boleto.ToString(), ""));
            // A failed registration leaves the stored line empty.
            Assert.Equal("", Cobranca._LINHADIGITAVEL);
        }

        [Fact]
        public void PdfDeLinhaDesconhecidaFalhaComALinhaGuardada()
        {
            Registrar();
            // A 47-character line that was never registered, so the PDF request returns NotFound.
            string resposta = nano.retornarSicrediPDF(Chave, "7489" + new string('0', 43), "MARIA DA SILVA");
            Assert.StartsWith("Falha: NotFound", resposta);
            // The message ends with the line stored from the last registration, not with the line
            // requested.
            Assert.EndsWith(" Linha: " + Cobranca._LINHADIGITAVEL, resposta);
        }

        [Fact]
        public void PagadorQueSaiDaPastaEhRecusado()
        {
            Directory.CreateDirectory(Pasta);
            Registrar();
            // The payer name climbs out of the folder through "..", so the method returns an error
            // message before writing anything.
            string resposta = nano.retornarSicrediPDF(Chave, Cobranca._LINHADIGITAVEL, Path.Combine("x", "..", "..", "fora"));
            Assert.Equal("Erro inesperado: nome de arquivo inválido para o boleto.", resposta);
            // Relative to the working directory, where a payer name climbing out of Pasta could
            // end up.
            Assert.False(File.Exists("fora_" + Cobranca._LINHADIGITAVEL + ".pdf"));
        }
    }
}
