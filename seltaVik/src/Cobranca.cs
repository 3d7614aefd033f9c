/*
 * Wraps the bank's boleto collection REST API in static methods that answer with strings.
 * RetornaToken or RefreshToken must succeed first, because each stores the bearer token in _TOKEN.
 * The registration, PDF and settlement-query calls then send that token. RegistrarCobrancaAsync
 * copies txid, QR code, barcode and digitable line from its response into static fields.
 * EmiteBoletoAsync saves the PDF under a fixed base folder and returns its path. Errors from the
 * requests come back as message strings rather than exceptions, so callers must inspect the text,
 * and the static fields are shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace seltaVik
{
    public class Cobranca
    {

        /// <summary>
        /// Bearer token, replaced by each successful RetornaToken or RefreshToken and read by the
        /// registration, PDF and settlement calls; it stays empty until a token call succeeds.
        /// </summary>
        public static string _TOKEN = string.Empty;
        /// <summary>
        /// _TXID, _QRCODE and _CODIGOBARRAS are set only when a registration response deserializes
        /// to a non-null object, so a later failed registration leaves them holding the previous
        /// boleto's values.
        /// </summary>
        public static string _TXID = string.Empty;
        public static string _QRCODE = string.Empty;
        /// <summary>
        /// Cleared at the start of every registration, unlike the fields around it, so it is empty
        /// after a failed one; EmiteBoletoAsync appends it to its error text.
        /// </summary>
        public static string _LINHADIGITAVEL = string.Empty;
        public static string _CODIGOBARRAS = string.Empty;

        /// <summary>
        /// Host of every call but RetornaToken: SICREDI_API_URL when set (read once), else the bank's.
        /// </summary>
        internal static readonly string _URLAPI = Environment.GetEnvironmentVariable("SICREDI_API_URL") ?? "https://api-parceiro.sicredi.com.br";

        /// <summary>
        /// Shared client used only by the two token methods; the other methods create and dispose
        /// their own client per call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Blocks on a GET to _URLAPI and reports any HTTP status, error statuses included, as
        /// "Status: X"; only a failure to get a response reaches the catch blocks.
        /// </summary>
        public static string TestarConexaoAPI()
        {
            // Assigning the ServicePointManager protocol replaces the process-wide setting with
            // TLS 1.2 alone; each request method here repeats it before sending.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var response = httpClient.GetAsync(_URLAPI).Result;
                    return $"Status: {response.StatusCode}";
                }
            }
            catch (AggregateException ae)
            {
                // .Result wraps failures in AggregateException, so each inner exception is listed
                // as "Type: message" plus one level of its own inner exception, joined with " | ".
                var detalhesInternos = string.Join(" | ", ae.InnerExceptions.Select(ex =>
                    $"{ex.GetType().Name}: {ex.Message}" +
                    (ex.InnerException != null ? $" → {ex.InnerException.GetType().Name}: {ex.InnerException.Message}" : "")
                ));

                return $"Erro: {ae.Message} | Detalhes: {detalhesInternos}";
            }
            catch (Exception ex)
            {
                var innerMessage = ex.InnerException != null ? $" → {ex.InnerException.GetType().Name}: {ex.InnerException.Message}" : "";
                return $"Erro: {ex.GetType().Name}: {ex.Message}{innerMessage}";
            }
        }

        public static async Task<string> RetornoAcessoDLL()
        {
            await Task.Delay(100);
            return "Retorno de dentro do método RetornoAcessoDLL!";
        }

        public static string RetornoAcessoDLLPuro()
        {
            return "Retorno síncrono direto!";
        }

        /// <summary>
        /// Shape of the token response; both token methods read only access_token from it.
        /// </summary>
        class AcessoToken
        {
            public string access_token { get; set; }
            public string expires_in { get; set; }
            public string refresh_expires_in { get; set; }
        }

        /// <summary>
        /// Sends a password-grant form with scope cobranca to the caller-given UrlServico, not to
        /// _URLAPI. A 2xx stores access_token in _TOKEN and returns the whole raw JSON body. Any
        /// other status returns text like "Erro HTTP: 401 - Unauthorized" followed by the body,
        /// leaving _TOKEN unchanged.
        /// </summary>
        public static async Task<string> RetornaToken(string apiToken, string userName, string userPassword, string UrlServico)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            var request = new HttpRequestMessage(HttpMethod.Post, UrlServico);

            request.Headers.Add("x-api-key", apiToken);
            request.Headers.Add("context", "COBRANCA");

            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("username", userName),
                new KeyValuePair<string, string>("password", userPassword),
                new KeyValuePair<string, string>("scope", "cobranca"),
                new KeyValuePair<string, string>("grant_type", "password")
            });

            request.Content = content;
            request.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            try
            {
                var response = await client.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    return $"Erro HTTP: {(int)response.StatusCode} - {response.ReasonPhrase}\n{responseBody}";
                }

                // A body that is not JSON throws here, and the literal null makes dados null so
                // the next line throws. Either way the catch returns "Erro ao enviar requisição"
                // text and _TOKEN keeps its old value.
                AcessoToken dados = Newtonsoft.Json.JsonConvert.DeserializeObject<AcessoToken>(responseBody);

                _TOKEN = dados.access_token;

                return responseBody;
            }
            catch (Exception ex)
            {
                return $"Erro ao enviar requisição: {ex.Message}";
            }
        }

        /// <summary>
        /// Follows the same flow as RetornaToken with a refresh_token grant, sending Token as the
        /// refresh_token field to a fixed path under _URLAPI. A success overwrites _TOKEN and
        /// returns the raw body.
        /// </summary>
        public static async Task<string> RefreshToken(string apiToken, string Token)
        {

            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string UrlServico = _URLAPI + "/auth/openapi/token";

            var request = new HttpRequestMessage(HttpMethod.Post, UrlServico);

            request.Headers.Add("x-api-key", apiToken);
            request.Headers.Add("context", "COBRANCA");

            var content = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string, string>("refresh_token", Token),
                new KeyValuePair<string, string>("scope", "cobranca"),
                new KeyValuePair<string, string>("grant_type", "refresh_token")
            });

            request.Content = content;
            request.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            try
            {
                var response = await client.SendAsync(request);

                var responseBody = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    return $"Erro HTTP: {(int)response.StatusCode} - {response.ReasonPhrase}\n{responseBody}";
                }

                AcessoToken dados = Newtonsoft.Json.JsonConvert.DeserializeObject<AcessoToken>(responseBody);

                _TOKEN = dados.access_token;

                return responseBody;
            }
            catch (Exception ex)
            {
                return $"Erro ao enviar requisição: {ex.Message}";
            }
        }

        /// <summary>
        /// A property absent from the registration JSON stays empty here. One sent as JSON null
        /// becomes null and is copied as null into the static fields.
        /// </summary>
        public class BoletoPost
        {
            public string txid { get; set; } = string.Empty;
            public string qrCode { get; set; } = string.Empty;
            public string linhaDigitavel { get; set; } = string.Empty;
            public string codigoBarras { get; set; } = string.Empty;
        }

        /// <summary>
        /// Posts dadosBoleto unchanged as the JSON body, with _TOKEN, cooperativa, posto and the
        /// API key as headers. A 2xx copies four fields to the statics and returns the raw JSON,
        /// unless the body fails to parse, in which case it returns the parse error text. Any other
        /// status returns only "Erro na requisição: " plus the status name, without the body.
        /// </summary>
        public static async Task<string> RegistrarCobrancaAsync(string apiToken, string cooperativa, string posto, string dadosBoleto)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                _LINHADIGITAVEL = "";

                string UrlServico = _URLAPI + "/cobranca/boleto/v1/boletos";

                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + _TOKEN);
                    client.DefaultRequestHeaders.Add("cooperativa", cooperativa);
                    client.DefaultRequestHeaders.Add("posto", posto);
                    client.DefaultRequestHeaders.Add("x-api-key", apiToken);

                    var content = new StringContent(dadosBoleto, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(UrlServico, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonString = await response.Content.ReadAsStringAsync();

                        try
                        {
                            using (var reader = new JsonTextReader(new StringReader(jsonString)))
                            {
                                var serializer = new JsonSerializer();
                                var boleto = serializer.Deserialize<BoletoPost>(reader);

                                // A body that parses to null, such as the literal null, leaves all
                                // four statics untouched while the raw text is still returned.
                                if (boleto != null)
                                {
                                    _TXID = boleto.txid;
                                    _QRCODE = boleto.qrCode;
                                    _CODIGOBARRAS = boleto.codigoBarras;
                                    _LINHADIGITAVEL = boleto.linhaDigitavel;
                                }
                            }
                        }
                        catch (Exception exJson)
                        {
                            return "Erro ao desserializar o JSON: " + exJson.Message;
                        }

                        return jsonString;
                    }
                    else
                    {
                        return $"Erro na requisição: {response.StatusCode}";
                    }
                }
            }
            catch (Exception ex)
            {
                return "Falha na comunicação: " + ex.Message;
            }
        }

        public static async Task<string> EmiteBoletoAsync(string apiToken, string linhaDigitavel, string pagador)
        {

            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                using (HttpClient client = new HttpClient())
                {
                    string url = $"{_URLAPI}/cobranca/boleto/v1/boletos/pdf?linhaDigitavel={linhaDigitavel}";

                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _TOKEN);

                    client.DefaultRequestHeaders.Add("x-api-key", apiToken);

                    var response = await client.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        byte[] pdfBytes = await response.Content.ReadAsByteArrayAsync();

                        string pastaBase = Path.GetFullPath(@"C:\Prisarix\Cobranca");
                        string filePath = Path.GetFullPath(Path.Combine(pastaBase, $"Boleto_{pagador}_{linhaDigitavel}" + ".pdf"));
                        // The trailing separator makes the check match whole folder names, so a
                        // path inside a sibling folder such as Cobranca2 fails the StartsWith
                        // test.
                        string prefixoBase = pastaBase.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                        // Refuses any resolved path that leaves the base folder. For example,
                        // pagador "..\x" resolves outside C:\Prisarix\Cobranca and is rejected.
                        if (!filePath.StartsWith(prefixoBase, StringComparison.OrdinalIgnoreCase))
                        {
                            return "Erro inesperado: nome de arquivo inválido para o boleto.";
                        }

                        using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 4096, useAsync: true))
                        {
                            await stream.WriteAsync(pdfBytes, 0, pdfBytes.Length);
                        }

                        return filePath;
                    }
                    else
                    {
                        string errorDetails = await response.Content.ReadAsStringAsync();
                        // The text ends with _LINHADIGITAVEL from the last registration, not the
                        // linhaDigitavel argument, so the two can differ.
                        return $"Falha: {response.StatusCode}\nDetalhes: {errorDetails}" + $" Linha: {_LINHADIGITAVEL}";
                    }
                }
            }
            catch (Exception ex)
            {
                return $"Erro inesperado: {ex.Message}";
            }
        }

        /// <summary>
        /// Returns the settled-by-day query as raw text: the body on a 2xx, or "Erro
        /// &lt;status&gt;: &lt;body&gt;" otherwise. Only dia is escaped, while codigoBeneficiario
        /// goes into the query as given. Retorno.ConsultarBoletosLiquidadosAsync calls the same
        /// endpoint but returns parsed objects.
        /// </summary>
        public static async Task<string> ConsultarLiquidadosAsync(string apiToken, string codigoBeneficiario, string dia, string cooperativa, string posto)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                string baseUrl = _URLAPI + "/cobranca/boleto/v1/boletos/liquidados/dia";
                string query = $"?codigoBeneficiario={codigoBeneficiario}&dia={Uri.EscapeDataString(dia)}";
                string requestUrl = baseUrl + query;

                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("cooperativa", cooperativa);
                    client.DefaultRequestHeaders.Add("posto", posto);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + _TOKEN);
                    client.DefaultRequestHeaders.Add("x-api-key", apiToken);

                    // Content-Type is a content header, which Add rejects on request headers by
                    // throwing; TryAddWithoutValidation does not throw, and its bool result is
                    // ignored.
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

                    var response = await client.GetAsync(requestUrl);
                    string responseBody = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {

                        return responseBody;
                    }
                    else
                    {
                        return $"Erro {response.StatusCode}: {responseBody}";
                    }
                }
            }
            catch (Exception ex)
            {
                return "Falha na comunicação: " + ex.Message;
            }
        }
    }
}
