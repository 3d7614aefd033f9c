using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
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
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString(), nano.retornarHorario());
        }

        [Fact]
        public void QrCodeDaContingenciaLevaOsHashesDoDocumentoAssinado()
        {
            string chave = "41261212345678000195650010000000159000000157";
            string xml = System.IO.File.ReadAllText("dados/nfceContingencia.xml");

            Assert.Null(nano.retornarGerarNFe4CONTINGENCIA("41", "0A1B2C3D4E5F", 2, xml, "", chave, "000001", "CSCTESTE"));

            XmlDocument assinado = nano._xmlNFeAssinado;
            string digest = assinado.GetElementsByTagName("DigestValue")[0].InnerText;
            string digVal = Hex(Encoding.UTF8.GetBytes(digest));
            string dados = chave + "|2|2|09|10.00|" + digVal + "|1";
            string hash = Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(dados + "CSCTESTE")));
            Assert.Equal("http://www.fazenda.pr.gov.br/nfce/qrcode?p=" + dados + "|" + hash,
                assinado.GetElementsByTagName("qrCode")[0].InnerText);
        }

        static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
