/*
 * Exercises the NANO_Class methods that read and write the ERP tables. Each database test gets its
 * own catalog from BancoErp.NovoCatalogo. It seeds rows with BancoErp.Executar, whose @p0, @p1…
 * placeholders take the extra arguments in order. It then calls one nano method with that
 * connection string and reads the tables back through Linhas to compare column values. Most tests
 * feed the same supplier XML (Fornecedor) and check where its key, totals, items, lots and
 * duplicates land. The nano methods report results as text: "1" or "0", a row count, a key, a
 * message, or null on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using alleZo;
using Xunit;

namespace Testes
{
    /// <summary>Os trabalhos de alleZo no banco do ERP (SQL Server; aqui o substituto da porta 14330),
    /// cada teste no seu catálogo novo.</summary>
    public class TestesBanco
    {
        /// <summary>
        /// The access key the tests expect every method to read from the Fornecedor XML; it is also
        /// the prefix of the file names written by retornarXmlNfe.
        /// </summary>
        const string Chave = "41260112345678000195550010000012341000012340";
        /// <summary>
        /// Relative path, so it resolves against the working directory of the test run; also read
        /// directly with File.ReadAllText to compare the stored and written XML.
        /// </summary>
        const string Fornecedor = "dados/nfeFornecedor.xml";
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own nano and no
        /// state carries over through this field.
        /// </summary>
        readonly NANO_Class nano = new NANO_Class();

        /// <summary>
        /// Runs a parametrized query and copies the rows into an array, so the tests can index
        /// them, use Single and project columns with LINQ; the Cast is needed because
        /// DataRowCollection is not generic.
        /// </summary>
        static DataRow[] Linhas(string conexao, string sql, params object[] valores)
        {
            return BancoErp.Consultar(conexao, sql, valores).Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void PessoaVemComoCodigoENome()
        {
            string conexao = BancoErp.NovoCatalogo("banco_pessoa");
            // Only person 7 exists, so the second lookup below exercises the not-found path.
            BancoErp.Executar(conexao, "INSERT INTO PESSOAS (PES_CODIGO, PES_NOMERAZAO) VALUES (@p0, @p1)", 7, "Fornecedora Exemplo Ltda");

            // A hit is formatted as code, " - ", name; an unknown code returns an empty string
            // rather than null or an exception.
            Assert.Equal("7 - Fornecedora Exemplo Ltda", nano.retornarPessoa("7", conexao));
            Assert.Equal("", nano.retornarPessoa("8", conexao));
        }

        [Fact]
        public void ImportarGuardaXmlChaveEProtocoloNaVenda()
        {
            string conexao = BancoErp.NovoCatalogo("banco_importar");
            // The sale row must exist beforehand: the method fills columns of an existing
            // document, and DocumentoDesconhecidoDaZero shows that a missing row returns "0".
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (@p0)", 101);

            // Origin 1 selects TRANSACOES_VENDAS, as OrigemEscolheATabela checks for all three
            // origins.
            Assert.Equal("1", nano.retornarSalvarImportar("101", 1, conexao, Fornecedor));

            DataRow venda = Linhas(conexao, "SELECT * FROM TRANSACOES_VENDAS WHERE TRA_DOCUMENTO = @p0", 101).Single();
            Assert.Equal(Chave, venda["TRA_NFE_CHAVE"]);
            // The protocol is stored as the string from the XML, not as a number.
            Assert.Equal("141260000000001", venda["TRA_NFE_PROT_AUTO"]);
            Assert.Contains("<nNF>1234</nNF>", (string)venda["TRA_NFE_XML_PROC"]);
        }

        [Fact]
        public void XmlDeUmDocumentoVaiParaArquivo()
        {
            string conexao = BancoErp.NovoCatalogo("banco_xmlnfe");
            // Document 401 holds both the authorized XML and a cancellation XML; document 402
            // holds neither, for the not-found case.
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO, TRA_NFE_CHAVE, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC) VALUES (@p0, @p1, @p2, @p3)",
                401, Chave, File.ReadAllText(Fornecedor), "<procEventoNFe/>");
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO) VALUES (@p0)", 402);
            // The trailing "/" is needed because the method appends the file name straight onto
            // the folder, as the expected paths below show.
            string pasta = Directory.CreateDirectory("banco_xmlnfe").FullName + "/";

            // Origin 3 reads TRANSACOES_COMPRAS. On success the key is returned and two files are
            // written: key-procNFe.xml and, because TRA_NFE_XML_CANC is set,
            // key_01-procCancelNFe.xml.
            Assert.Equal(Chave, nano.retornarXmlNfe("401", 3, conexao, pasta));
            Assert.Equal(File.ReadAllText(Fornecedor), File.ReadAllText(pasta + Chave + "-procNFe.xml"));
            Assert.Equal("<procEventoNFe/>", File.ReadAllText(pasta + Chave + "_01-procCancelNFe.xml"));
            // A row without XML gives this message instead of an exception or an empty file.
            Assert.Equal("XML da NFe não Encontrado!", nano.retornarXmlNfe("402", 3, conexao, pasta));
        }

        [Fact]
        public void XmlDoPeriodoSaiDasTresTabelas()
        {
            string conexao = BancoErp.NovoCatalogo("banco_periodo");
            // Four distinct 44-character keys, so each output file name traces back to exactly one
            // seeded row.
            string k1 = new string('1', 44), k2 = new string('2', 44), k3 = new string('3', 44), k4 = new string('4', 44);
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO, TRA_DATA_DOCUMENTO, TRA_NFE_CHAVE, TRA_NFE_XML_PROC) VALUES (@p0, @p1, @p2, @p3)", 1, new DateTime(2026, 1, 15), k1, "<venda/>");
            // Dated after the period, so k4 must produce no file; checked at the end.
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO, TRA_DATA_DOCUMENTO, TRA_NFE_CHAVE, TRA_NFE_XML_PROC) VALUES (@p0, @p1, @p2, @p3)", 2, new DateTime(2026, 2, 5), k4, "<fora/>");
            // The OS table is filtered by TRA_DATA_NOTAFISCAL. Model "65" makes its file get the
            // NFCe_ prefix instead of NFe_.
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_OS (TRA_DOCUMENTO, TRA_DATA_NOTAFISCAL, TRA_NFE_CHAVE, TRA_NFE_XML_PROC, TRA_NFE_MODELO) VALUES (@p0, @p1, @p2, @p3, @p4)", 1, new DateTime(2026, 1, 20), k2, "<nfce/>", "65");
            // Purchases are filtered by TRA_DATA_ENTRADA. This row sits on the last day of the
            // period at midnight, so the end bound must include it.
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO, TRA_DATA_ENTRADA, TRA_NFE_CHAVE, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC) VALUES (@p0, @p1, @p2, @p3, @p4)", 1, new DateTime(2026, 1, 31), k3, "<compra/>", "<cancelada/>");
            string pasta = Directory.CreateDirectory("banco_periodo").FullName + "/";

            // Null is the success result.
            Assert.Null(nano.retornarXmlNfePeriodo("2026-01-01", "2026-01-31", conexao, pasta));

            // Sales and OS files go under XmlSaida with an NFe_ or NFCe_ prefix; purchases go
            // under XmlEntrada with no prefix. Their cancellation XML gets its own
            // _01-procCancelNFe file.
            Assert.Equal("<venda/>", File.ReadAllText(pasta + "XmlSaida\\NFe_" + k1 + "-procNFe.xml"));
            Assert.Equal("<nfce/>", File.ReadAllText(pasta + "XmlSaida\\NFCe_" + k2 + "-procNFe.xml"));
            Assert.Equal("<compra/>", File.ReadAllText(pasta + "XmlEntrada\\" + k3 + "-procNFe.xml"));
            Assert.Equal("<cancelada/>", File.ReadAllText(pasta + "XmlEntrada\\" + k3 + "_01-procCancelNFe.xml"));
            Assert.False(File.Exists(pasta + "XmlSaida\\NFe_" + k4 + "-procNFe.xml"));
        }

        [Fact]
        public void CabecalhoDaNFeDoFornecedorVaiParaACompra()
        {
            string conexao = BancoErp.NovoCatalogo("banco_cabecalho");
            // Document 501 must already exist for the header values to be written into it.
            BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO) VALUES (@p0)", 501);

            Assert.Equal("1", nano.retornarXmlCabecalho(Fornecedor, "501", conexao));

            DataRow compra = Linhas(conexao, "SELECT * FROM TRANSACOES_COMPRAS WHERE TRA_DOCUMENTO = @p0", 501).Single();
            // Number and series are stored as integers parsed from the XML.
            Assert.Equal(1234, compra["TRA_DOCUMENTO_NUMERO"]);
            Assert.Equal(1, compra["TRA_DOCUMENTO_SERIE"]);
            // Convert.ToDateTime applies the -03:00 offset and yields local time, so the stored
            // value matches only if the method converts the XML date the same way.
            Assert.Equal(Convert.ToDateTime("2026-01-10T10:30:00-03:00"), compra["TRA_DATA_NOTAFISCAL"]);
            Assert.Equal(Chave, compra["TRA_NFE_CHAVE"]);
            // Invoice total 217.01; DuplicatasViramTitulos checks that the two installments from
            // the same XML add up to it: 108.50 + 108.51.
            Assert.Equal(217.01m, compra["TRA_DOCUMENTO_TOTAL"]);
            Assert.Equal(205.00m, compra["TRA_DOCUMENTO_TOTAL_PRODUTOS"]);
            Assert.Equal(205.00m, compra["TRA_TOTAL_CALCULO_ICMS"]);
            Assert.Equal(36.90m, compra["TRA_VALOR_ICMS"]);
            Assert.Equal(112.00m, compra["TRA_TOTAL_CALCULO_SUBSTITUICAO"]);
            Assert.Equal(5.76m, compra["TRA_VALOR_SUBSTITUICAO"]);
            Assert.Equal(6.25m, compra["TRA_VALOR_IPI"]);
            // Absent freight is stored as 0, not NULL.
            Assert.Equal(0m, compra["TRA_VALOR_FRETE"]);
        }

        [Fact]
        public void ItensDaNFeDoFornecedorEntramNoEstoqueComLotes()
        {
            // No purchase row is seeded: items are inserted into TRANSACOES_INVENTARIO directly,
            // tagged with the document passed in.
            string conexao = BancoErp.NovoCatalogo("banco_produto");

            // The "1102" argument becomes INV_CFOP for every item, while the CFOP read from the
            // XML goes to INV_CFOP_XML.
            Assert.Equal("1", nano.retornarXmlProduto(Fornecedor, "501", conexao, "1102"));

            // INV_OBSERVACAO holds "1001" and "1002", so ordering by it puts the items in a known
            // order.
            DataRow[] itens = Linhas(conexao, "SELECT * FROM TRANSACOES_INVENTARIO ORDER BY INV_OBSERVACAO");
            Assert.Equal(new[] { "1001", "1002" }, itens.Select(i => (string)i["INV_OBSERVACAO"]));
            // Every item carries the transaction 501 passed in, the invoice number 1234 from the
            // XML, origin 3 and the CFOP argument.
            Assert.All(itens, i => Assert.Equal(new object[] { 501, 1234, 3, "1102" }, new[] { i["INV_TRANSACOES"], i["INV_DOCUMENTO_FISCAL"], i["INV_ORIGEM"], i["INV_CFOP"] }));
            // Item 1 has a rastro, so its lot number, lot quantity, manufacturing date and expiry
            // date are copied onto the item row.
            Assert.Equal(new object[] { "PARAFUSO SEXTAVADO 10MM ZINCADO", "CX", 10m, 12.5m, "73181500", "5102", "7891234567895", "000", 6.25m, "LT2511A", 10m, new DateTime(2025, 11, 3), new DateTime(2028, 11, 3) },
                new[] { "INV_DESCRICAO_PRODUTO", "INV_UNIDADE", "INV_PRODUTO_UNIDADES", "INV_UNITARIO_VALOR", "INV_CODIGO_NCM", "INV_CFOP_XML", "INV_FOR_BARRA", "INV_SITUACAOTRIBUTARIA", "INV_UNITARIO_IPI", "INV_LOTE", "INV_LOTE_QDE", "INV_PRODUTO_DATAFAB", "INV_PRODUTO_DATAVCTO" }.Select(c => itens[0][c]));
            // Item 2 keeps "SEM GTIN" as is, has a CEST, gets IPI 0 and an empty lot string rather
            // than NULL.
            Assert.Equal(new object[] { "5401", "1009900", "SEM GTIN", "010", 0m, "" }, new[] { "INV_CFOP_XML", "INV_CEST_XML", "INV_FOR_BARRA", "INV_SITUACAOTRIBUTARIA", "INV_UNITARIO_IPI", "INV_LOTE" }.Select(c => itens[1][c]));

            // One lot row for the rastro of item 1, an empty-lot row for item 2, which has none.
            DataRow[] lotes = Linhas(conexao, "SELECT * FROM TRANSACOES_LOTE ORDER BY INV_OBSERVACAO");
            // The lot row repeats the item key (observation, transaction, origin) so it can be
            // matched back to its item.
            Assert.Equal(new object[] { "1001", "LT2511A", 10m, new DateTime(2028, 11, 3), 501, 3 }, new[] { "INV_OBSERVACAO", "INV_LOTE", "INV_LOTE_QDE", "INV_PRODUTO_DATAVCTO", "INV_TRANSACOES", "INV_ORIGEM" }.Select(c => lotes[0][c]));
            Assert.Equal(new object[] { "1002", "" }, new[] { "INV_OBSERVACAO", "INV_LOTE" }.Select(c => lotes[1][c]));
            // Exactly one lot row per item, including the item with no lot.
            Assert.Equal(2, lotes.Length);
        }

        [Fact]
        public void DuplicatasViramTitulos()
        {
            string conexao = BancoErp.NovoCatalogo("banco_titulos");

            Assert.Equal("1", nano.retornarXmlTitulos(Fornecedor, "501", conexao));

            DataRow[] titulos = Linhas(conexao, "SELECT * FROM TRANSACOES_FINANCEIRO ORDER BY FIN_NUMEROTITULO");
            // Installment numbers are stored as text, so ordering is by string.
            Assert.Equal(new[] { "001", "002" }, titulos.Select(t => (string)t["FIN_NUMEROTITULO"]));
            Assert.Equal(new object[] { new DateTime(2026, 2, 9), new DateTime(2026, 3, 11) }, titulos.Select(t => t["FIN_DATAVCTO"]));
            Assert.Equal(new object[] { 108.50m, 108.51m }, titulos.Select(t => t["FIN_VALORTITULO"]));
            // FIN_VALORTOTAL repeats each installment's own value, not the invoice total; origin
            // 3, level 1 and status 1 are set on all.
            Assert.All(titulos, t => Assert.Equal(new object[] { 501, t["FIN_VALORTITULO"], 3, 1, 1 },
                new[] { t["FIN_TRANSACOES"], t["FIN_VALORTOTAL"], t["FIN_ORIGEM"], t["FIN_NIVEL"], t["FIN_SITUACAO_LANCAMENTO"] }));
        }

        [Fact]
        public void ExcluirProdutosApagaSoOsDeOrigem3DoDocumento()
        {
            string conexao = BancoErp.NovoCatalogo("banco_excluir");
            // Two rows match document 1234 with origin 3; one row has 1234 with origin 1 and one
            // has 999 with origin 3, and neither may be deleted.
            foreach (object[] item in new[] { new object[] { 1234, 3 }, new object[] { 1234, 3 }, new object[] { 1234, 1 }, new object[] { 999, 3 } })
                BancoErp.Executar(conexao, "INSERT INTO TRANSACOES_INVENTARIO (INV_DOCUMENTO_FISCAL, INV_ORIGEM) VALUES (@p0, @p1)", item);

            // The result is the number of rows deleted, as text.
            Assert.Equal("2", nano.excluirProdutosEntrada("1234", conexao));

            // The survivors are the origin-1 row for 1234 and the origin-3 row for 999.
            Assert.Equal(new object[] { 1, 3 }, Linhas(conexao, "SELECT INV_ORIGEM FROM TRANSACOES_INVENTARIO ORDER BY INV_ORIGEM").Select(l => l[0]));
        }

        [Fact]
        public void OrigemEscolheATabela()
        {
            string conexao = BancoErp.NovoCatalogo("banco_origem");
            string[] tabelas = { "TRANSACOES_VENDAS", "TRANSACOES_OS", "TRANSACOES_COMPRAS" };
            // Documents 1 to 3 exist in each table, so a write to the wrong table would still find
            // a row to update.
            foreach (string tabela in tabelas)
                for (int documento = 1; documento <= 3; documento++)
                    BancoErp.Executar(conexao, "INSERT INTO " + tabela + " (TRA_DOCUMENTO) VALUES (@p0)", documento);

            // Origin n is paired with document n: 1 writes sale 1, 2 writes OS 2, and 3 writes
            // purchase 3.
            for (int origem = 1; origem <= 3; origem++)
                Assert.Equal("1", nano.retornarSalvarImportar(origem.ToString(), origem, conexao, Fornecedor));

            // Each table must hold the key only in row t+1, which proves each call touched only
            // the table its origin selects.
            for (int t = 0; t < 3; t++)
                Assert.Equal(new object[] { t + 1 }, Linhas(conexao, "SELECT TRA_DOCUMENTO FROM " + tabelas[t] + " WHERE TRA_NFE_CHAVE = @p0", Chave).Select(l => l[0]));
        }

        [Fact]
        public void DocumentoDesconhecidoDaZero()
        {
            string conexao = BancoErp.NovoCatalogo("banco_desconhecido");

            // The catalog is empty, so no purchase 999 exists and the method returns "0".
            Assert.Equal("0", nano.retornarSalvarImportar("999", 3, conexao, Fornecedor));
        }

        [Fact]
        public void ConexaoQuebradaVoltaComoMensagem()
        {
            // The value for Initial Catalog is missing, so parsing this connection string fails.
            string quebrada = "Data Source=127.0.0.1,14330;Initial Catalog";
            // The expected text is taken from SqlConnection itself, which keeps the test
            // independent of the runtime's language.
            string mensagem = Assert.ThrowsAny<ArgumentException>(() => new SqlConnection(quebrada)).Message;

            // The method catches the failure and returns the exception message as its result.
            Assert.Equal(mensagem, nano.retornarXmlNfe("1", 1, quebrada, ""));
        }

        [Fact]
        public void GruposDeIcmsComoORetornarXmlProdutoLe()
        {
            string conexao = BancoErp.NovoCatalogo("banco_icms");

            // nfeIcms.xml has four items, each using a different ICMS group.
            Assert.Equal("1", nano.retornarXmlProduto("dados/nfeIcms.xml", "601", conexao, "1102"));

            // orig + CST, then base, rate and value of ICMS, then ST base and value.
            string[] colunas = { "INV_SITUACAOTRIBUTARIA", "INV_UNITARIO_BASE_ICMS", "INV_UNITARIO_ALIQUOTA_ICMS", "INV_UNITARIO_ICMS", "INV_UNITARIO_BASE_ICMS_ST", "INV_UNITARIO_SUBSTITUICAO" };
            DataRow[] itens = Linhas(conexao, "SELECT * FROM TRANSACOES_INVENTARIO ORDER BY INV_OBSERVACAO");
            object[][] lido = itens.Select(i => colunas.Select(c => i[c]).ToArray()).ToArray();
            // orig 0 + CST 00: base 100 at 18% gives 18, and there is no ST.
            Assert.Equal(new object[] { "000", 100m, 18m, 18m, 0m, 0m }, lido[0]);
            // CST 10 fills both groups: base 100 at 12% gives ICMS 12, plus an ST base of 150 and
            // an ST value of 15.
            Assert.Equal(new object[] { "110", 100m, 12m, 12m, 150m, 15m }, lido[1]);
            // CST 60 leaves every base, rate and value at 0.
            Assert.Equal(new object[] { "060", 0m, 0m, 0m, 0m, 0m }, lido[2]);
            // ICMSSN900 has CSOSN, not CST: the default "00" follows orig.
            Assert.Equal(new object[] { "200", 100m, 7m, 7m, 130m, 16.40m }, lido[3]);
        }
    }
}
