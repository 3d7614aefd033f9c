using System;
using System.Collections.Generic;
using MySqlConnector;

namespace alleZo
{
    /// <summary>
    /// Banco central (MySQL/MariaDB em localhost): cadastro das empresas clientes e as tabelas
    /// IBPT e CEST que são copiadas para o banco do ERP. O esquema está em sql/central.sql.
    /// </summary>
    class DBConnect
    {
        private string conexao;

        public DBConnect(string senhaBD)
        {
            MySqlConnectionStringBuilder dados = new MySqlConnectionStringBuilder();
            dados.Server = "localhost";
            dados.Database = "nanocentral";
            dados.UserID = "nano";
            dados.Password = senhaBD;
            conexao = dados.ConnectionString;
        }

        //situação da empresa cadastrada, 0 quando o CNPJ não está cadastrado
        public int consultarCadastro(string cnpj)
        {
            using (MySqlConnection banco = new MySqlConnection(conexao))
            {
                MySqlCommand comando = new MySqlCommand("SELECT SITUACAO FROM EMPRESAS WHERE CNPJ=@CNPJ", banco);
                comando.Parameters.AddWithValue("@CNPJ", cnpj);
                banco.Open();
                object situacao = comando.ExecuteScalar();
                return situacao == null ? 0 : Convert.ToInt32(situacao);
            }
        }

        //cadastra a empresa e retorna as linhas inseridas
        public int inserirCnpj(string razaoSocial, string cnpj)
        {
            using (MySqlConnection banco = new MySqlConnection(conexao))
            {
                MySqlCommand comando = new MySqlCommand("INSERT INTO EMPRESAS (CNPJ, RAZAO_SOCIAL, SITUACAO) VALUES (@CNPJ, @RAZAO_SOCIAL, 1)", banco);
                comando.Parameters.AddWithValue("@CNPJ", cnpj);
                comando.Parameters.AddWithValue("@RAZAO_SOCIAL", razaoSocial);
                banco.Open();
                return comando.ExecuteNonQuery();
            }
        }

        //copia a tabela IBPT para o banco do ERP
        public string carregarIBPT(string conectar)
        {
            Armazenar salvar = new Armazenar();
            return copiar("SELECT NCM, EX, TIPO, DESCRICAO, NACIONAL, IMPORTADOS, ESTADUAL, MUNICIPAL, VIGENCIAINICIO, VIGENCIAFIM, VERSAO, FONTE FROM IBPT",
                c => salvar.inserirIBPT(conectar, c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8], c[9], c[10], c[11]));
        }

        //copia a tabela CEST para o banco do ERP
        public string carregarCEST(string conectar)
        {
            Armazenar salvar = new Armazenar();
            return copiar("SELECT CEST, NCM, DESCRICAO FROM CEST", c => salvar.inserirCEST(conectar, c[0], c[1], c[2]));
        }

        /// <summary>
        /// Insere cada linha lida; retorna o número de linhas copiadas ou a mensagem do primeiro
        /// insert que falhar.
        /// </summary>
        private string copiar(string consulta, Func<string[], string> inserir)
        {
            List<string[]> linhas = new List<string[]>();
            using (MySqlConnection banco = new MySqlConnection(conexao))
            {
                banco.Open();
                using (MySqlDataReader leitor = new MySqlCommand(consulta, banco).ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        string[] campos = new string[leitor.FieldCount];
                        for (int i = 0; i < campos.Length; i++)
                            campos[i] = Convert.ToString(leitor.GetValue(i));
                        linhas.Add(campos);
                    }
                }
            }

            foreach (string[] campos in linhas)
            {
                string resultado = inserir(campos);
                if (resultado != "1")
                    return resultado;
            }
            return linhas.Count.ToString();
        }
    }
}
