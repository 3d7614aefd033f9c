/*
 * Checks that NANO_Class reads the number, issuer and access key out of a supplier NF-e XML file,
 * and reports the machine's current offset from UTC.
 */
using System;
using alleZo;
using Xunit;

namespace Testes
{
    public class TestesLeitura
    {
        readonly NANO_Class nano = new NANO_Class();

        [Fact]
        public void LeNumeroEmitenteEChaveDaNFeDoFornecedor()
        {
            Assert.Equal("1234", nano.retornarXmlNumero("dados/nfeFornecedor.xml"));
            Assert.Equal("12345678000195", nano.retornarXmlEmitente("dados/nfeFornecedor.xml"));
            Assert.Equal("41260112345678000195550010000012341000012340", nano.retornarXmlChave("dados/nfeFornecedor.xml"));
        }

        [Fact]
        public void HorarioEhODeslocamentoLocalEmRelacaoAoUtc()
        {
            // The expected text is TimeSpan.ToString of the offset, so a zone three hours behind
            // UTC must yield "-03:00:00", seconds included.
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString(), nano.retornarHorario());
        }
    }
}
