/*
 * Runs the settled-by-day query with the token and API key passed in rather than _TOKEN, and asks
 * for JSON via the Accept header. A 2xx body becomes a ResponseBoletos through TratarJsonBoletos,
 * and failures are written to the console.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace seltaVik
{
    public class Retorno
    {
        /// <summary>
        /// Never throws. An HTTP error, an exception or a body that is not JSON gives null, so callers
        /// can tell failure from a day with no payments (an empty list).
        /// </summary>
        public async Task<ResponseBoletos> ConsultarBoletosLiquidadosAsync(string beneficiario, string data, string cooperativa, string posto, string token, string apiKey)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // Only data is percent-escaped; beneficiario is placed in the query as given. The
                // host comes from Cobranca._URLAPI, so both settlement queries follow the same
                // environment override.
                string url = $"{Cobranca._URLAPI}/cobranca/boleto/v1/boletos/liquidados/dia?" +
                             $"codigoBeneficiario={beneficiario}" +
                             $"&dia={Uri.EscapeDataString(data)}";

                using (var http = new HttpClient())
                {
                    http.DefaultRequestHeaders.Add("cooperativa", cooperativa);
                    http.DefaultRequestHeaders.Add("posto", posto);
                    http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    http.DefaultRequestHeaders.Add("x-api-key", apiKey);
                    http.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await http.GetAsync(url);
                    var jsonResponse = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        return TratarJsonBoletos(jsonResponse);
                    }
                    else
                    {
                        Console.WriteLine($"Erro na API: {response.StatusCode}");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exceção na requisição: " + ex.Message);


                return null;
            }
        }

        /// <summary>
        /// A body that parses to null, such as the literal null, becomes an empty last-page result,
        /// while a JSON object without an items property still leaves Items null. Malformed JSON,
        /// or a value that cannot be converted such as null for DataPagamento, is logged and yields
        /// null.
        /// </summary>
        private ResponseBoletos TratarJsonBoletos(string json)
        {
            try
            {
                var resultado = JsonConvert.DeserializeObject<ResponseBoletos>(json);

                if (resultado == null)
                {
                    resultado = new ResponseBoletos
                    {
                        Items = new List<BoletoItem>(),
                        HasNext = false
                    };
                }


                return resultado;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro na desserialização: " + ex.Message);


                return null;
            }
        }

    }
}
