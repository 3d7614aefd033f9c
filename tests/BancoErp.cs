using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace Testes
{
    /// <summary>
    /// Catálogos do banco do ERP (SQL Server; nos testes, o substituto da porta 14330) criados pelo
    /// SqlClient a partir do esquema alleZo/sql/erp.sql, e comandos diretos para preparar e
    /// conferir linhas.
    /// </summary>
    public static class BancoErp
    {
        public static string Conexao(string catalogo)
        {
            return "Data Source=127.0.0.1,14330;Initial Catalog=" + catalogo + ";User ID=erp;Password=erp";
        }

        /// <summary>Apaga o catálogo (se existir), cria-o vazio com o esquema do ERP e devolve a string de conexão.</summary>
        public static string NovoCatalogo(string nome)
        {
            SqlConnection.ClearAllPools();
            try { Executar(Conexao("master"), "DROP DATABASE [" + nome + "]"); }
            catch (SqlException) { }
            Executar(Conexao("master"), "CREATE DATABASE [" + nome + "]");
            Executar(Conexao(nome), File.ReadAllText("dados/erp.sql"));
            return Conexao(nome);
        }

        /// <summary>Executa um comando com os valores como parâmetros @p0, @p1...; devolve as linhas afetadas.</summary>
        public static int Executar(string conexao, string sql, params object[] valores)
        {
            using (SqlConnection banco = new SqlConnection(conexao))
            {
                banco.Open();
                return Comando(banco, sql, valores).ExecuteNonQuery();
            }
        }

        /// <summary>As linhas de uma consulta (parâmetros @p0, @p1...).</summary>
        public static DataTable Consultar(string conexao, string sql, params object[] valores)
        {
            using (SqlConnection banco = new SqlConnection(conexao))
            {
                DataTable tabela = new DataTable();
                new SqlDataAdapter(Comando(banco, sql, valores)).Fill(tabela);
                return tabela;
            }
        }

        static SqlCommand Comando(SqlConnection banco, string sql, object[] valores)
        {
            SqlCommand comando = new SqlCommand(sql, banco);
            for (int i = 0; i < valores.Length; i++)
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            return comando;
        }
    }
}
