/*
 * Exposes the Cobranca calls to COM clients through a dual interface. Each method blocks on the
 * matching async call with GetAwaiter().GetResult(), stores the resulting string in retorno and
 * returns it. If an exception escapes, the method returns that exception's message instead.
 */
using System;
using System.Runtime.InteropServices;
using seltaVik;

namespace seltaVik
{
    [ComVisible(true)]
    [Guid("6907df72-7114-4044-a33f-a5e008a0a605")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INANOClasse
    {

        /// <summary>
        /// DispIds are the numbers late-bound COM callers use to invoke these methods, so changing
        /// one breaks clients already bound to it.
        /// </summary>
        [DispId(1)]
        string retornarSicrediToken(string apiToken,string username, string password, string Url);

        [DispId(2)]
        string retornarSicrediBoleto(string apiToken, string cooperativa, string posto, string Boleto, string conectar);

        [DispId(3)]
        string retornarSicrediRefreshToken(string apiToken, string Token);

        [DispId(4)]
        string retornarSicrediPDF(string apiToken, string linhaDigitavel, string pagador);

        [DispId(5)]
        string retornarLiquidados(string apiToken, string codigoBeneficiario, string dia, string cooperativa, string posto);
    }

    /// <summary>
    /// ClassInterfaceType.None means COM sees only INANOClasse; the Guid is the class identity COM
    /// clients create instances by.
    /// </summary>
    [ComVisible(true)]
    [Guid("71ac93b7-800a-4356-b579-eee26d6a5185")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NanoServicos : INANOClasse
    {
        /// <summary>
        /// Holds the last result of any method on this instance; each call overwrites it before
        /// returning.
        /// </summary>
        private string retorno;

        public string retornarSicrediToken(string apiToken,string username, string password, string Url)
        {
            try
            {
                // GetResult rethrows the original exception rather than an AggregateException, so
                // e.Message is that exception's own message. The Cobranca methods already turn
                // their request errors into strings, so this catch sees what escapes their own
                // handling.
                retorno = Cobranca.RetornaToken(apiToken,username, password, Url).GetAwaiter().GetResult();
                return retorno;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string retornarSicrediBoleto(string apiToken,string cooperativa, string posto, string Boleto, string conectar)
        {
            try
            {
                retorno = Cobranca.RegistrarCobrancaAsync(apiToken,cooperativa, posto, Boleto).GetAwaiter().GetResult();
                return retorno;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string retornarSicrediPDF(string apiToken,string linhaDigitavel, string pagador)
        {
            try
            {
                retorno = Cobranca.EmiteBoletoAsync(apiToken,linhaDigitavel, pagador).GetAwaiter().GetResult();
                return retorno;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string retornarSicrediRefreshToken(string apiToken,string Token)
        {
            try
            {
                retorno = Cobranca.RefreshToken(apiToken,Token).GetAwaiter().GetResult();
                return retorno;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string retornarLiquidados(string apiToken,string codigoBeneficiario, string dia, string cooperativa, string posto)
        {
            try
            {
                retorno = Cobranca.ConsultarLiquidadosAsync(apiToken, codigoBeneficiario, dia, cooperativa, posto).GetAwaiter().GetResult();
                return retorno;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

    }
}
