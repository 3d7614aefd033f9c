/*
 * Runs NANO_Class calls against the central database through MySqlConnector, using the password in
 * SENHA_CENTRAL. One call checks and registers a CNPJ; others copy IBPT and CEST rows into a fresh
 * ERP catalog. Results come back as text: a status code, a row count, or the message from the
 * driver or parser when something fails.
 */
using System;
using alleZo;
using MySqlConnector;
using Xunit;

namespace Testes
{
    // Banco central (MariaDB iniciado por ambiente.sh com alleZo/sql/central.sql e dados/central.sql).
    public class TestesCentral
    {
        readonly NANO_Class nano = new NANO_Class();
        /// <summary>
        /// Null when the variable is unset; it is passed through unchanged to every nano call and
        /// to Central.
        /// </summary>
        readonly string senha = Environment.GetEnvironmentVariable("SENHA_CENTRAL");

        /// <summary>
        /// Runs the CNPJ lookup twice, because the first call must register the new CNPJ and the
        /// second must find it.
        /// </summary>
        [Fact]
        public void CadastraCnpjNovoEDepoisRetornaASituacao()
        {
            // A new CNPJ is inserted and reported as "1"; repeating the call with the same CNPJ
            // still gives "1", not a duplicate error.
            Assert.Equal("1", nano.retornarSituacaoCnpj("55444333000122", "NOVA EMPRESA LTDA", senha));
            Assert.Equal("1", nano.retornarSituacaoCnpj("55444333000122", "NOVA EMPRESA LTDA", senha));
            // A CNPJ that the seeded central data marks as blocked returns "2".
            Assert.Equal("2", nano.retornarSituacaoCnpj("11222333000181", "EMPRESA BLOQUEADA LTDA", senha));
        }

        [Fact]
        public void SenhaErradaVoltaComoMensagemDoDriver()
        {
            // A failed login is not thrown: the driver's access-denied message comes back as the
            // result.
            Assert.Contains("Access denied for user 'nano'", nano.retornarSituacaoCnpj("55444333000122", "X", "errada"));
        }

        [Fact]
        public void CopiaAsTabelasIbptECestParaOBancoDoErp()
        {
            string conexao = BancoErp.NovoCatalogo("central_copia");

            // The results are the number of rows copied: three IBPT rows and two CEST rows from
            // the seeded central tables.
            Assert.Equal("3", nano.retornarInserirIBPT(senha, conexao));
            Assert.Equal("2", nano.retornarInserirCEST(senha, conexao));

            var ncm = BancoErp.Consultar(conexao, "SELECT NACIONAL, VIGENCIAFIM FROM NCM WHERE NCM=@p0", "22021000");
            // Compared to 2 decimal places, because the column is read back as a floating value.
            Assert.Equal(22.30, Convert.ToDouble(ncm.Rows[0]["NACIONAL"]), 2);
            Assert.Equal(new DateTime(2026, 12, 31), Convert.ToDateTime(ncm.Rows[0]["VIGENCIAFIM"]));
            Assert.Equal(1, BancoErp.Consultar(conexao, "SELECT * FROM CEST WHERE CEST=@p0 AND NCM=@p1", "2104400", "84713012").Rows.Count);
        }

        [Fact]
        public void LinhaCentralComValorQueNaoConverteParaACargaComAMensagemDoInsert()
        {
            string conexao = BancoErp.NovoCatalogo("central_invalida");
            // The fifth value, 'treze', cannot be parsed as a number, so the copy must fail on
            // this row.
            Central("INSERT INTO IBPT VALUES ('99999999', '', '0', 'Valor inválido', 'treze', '1', '1', '0', '2026-01-01', '2026-12-31', 'X', 'IBPT')");
            // The finally block deletes the row so that CopiaAsTabelasIbptECestParaOBancoDoErp
            // still counts three IBPT rows whatever the test order.
            try
            {
                // The expected text is the FormatException message from .NET number parsing,
                // returned as the result.
                Assert.Equal("Input string was not in a correct format.", nano.retornarInserirIBPT(senha, conexao));
            }
            finally
            {
                Central("DELETE FROM IBPT WHERE NCM='99999999'");
            }
        }

        /// <summary>
        /// Opens its own connection with the same password to seed or remove central rows; the
        /// using block closes it even if the command throws.
        /// </summary>
        void Central(string sql)
        {
            using (var banco = new MySqlConnection("Server=localhost;Database=nanocentral;User ID=nano;Password=" + senha))
            {
                banco.Open();
                new MySqlCommand(sql, banco).ExecuteNonQuery();
            }
        }
    }
}
