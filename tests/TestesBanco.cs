using alleZo;
using Xunit;

namespace Testes
{
    public class TestesBanco
    {
        readonly NANO_Class nano = new NANO_Class();

        [Fact]
        public void PessoaVemComoCodigoENome()
        {
            string conexao = BancoErp.NovoCatalogo("banco_pessoa");
            BancoErp.Executar(conexao, "INSERT INTO PESSOAS (PES_CODIGO, PES_NOMERAZAO) VALUES (@p0, @p1)", 7, "Fornecedora Exemplo Ltda");

            Assert.Equal("7 - Fornecedora Exemplo Ltda", nano.retornarPessoa("7", conexao));
            Assert.Equal("", nano.retornarPessoa("8", conexao));
        }
    }
}
