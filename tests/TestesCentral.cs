using System;
using alleZo;
using Xunit;

namespace Testes
{
    // Banco central (MariaDB iniciado por ambiente.sh com 002_alleZo/sql/central.sql e dados/central.sql).
    public class TestesCentral
    {
        readonly NANO_Class nano = new NANO_Class();
        readonly string senha = Environment.GetEnvironmentVariable("SENHA_CENTRAL");

        [Fact]
        public void CadastraCnpjNovoEDepoisRetornaASituacao()
        {
            Assert.Equal("1", nano.retornarSituacaoCnpj("55444333000122", "NOVA EMPRESA LTDA", senha));
            Assert.Equal("1", nano.retornarSituacaoCnpj("55444333000122", "NOVA EMPRESA LTDA", senha));
            Assert.Equal("2", nano.retornarSituacaoCnpj("11222333000181", "EMPRESA BLOQUEADA LTDA", senha));
        }

        [Fact]
        public void SenhaErradaVoltaComoMensagemDoDriver()
        {
            Assert.Contains("Access denied for user 'nano'", nano.retornarSituacaoCnpj("55444333000122", "X", "errada"));
        }
    }
}
