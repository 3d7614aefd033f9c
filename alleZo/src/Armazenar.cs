/*
 * Stores electronic invoice XML documents, protocol numbers and imported invoice data in SQL
 * Server tables, and writes stored XML back to disk as files. Every public method builds its own
 * SqlConnection from the connection string it receives, runs its statement (the period export runs
 * three in turn), and closes the connection in a finally block, so no connection outlives a call
 * and the methods can be called in any order. The only state kept between calls is the strSQL
 * field, which each method overwrites before building its command. Results always come back as
 * strings: a row count or a value read on success, an exception message on failure, so callers
 * must tell the two apart by content.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Xml;
using alleZo;
using System.Text;

namespace alleZo
{
    /// <summary>
    /// Holds no data between calls apart from strSQL. Because every method writes strSQL and then
    /// reads it back into its command, one instance should be used by one thread at a time;
    /// separate instances share nothing.
    /// </summary>
    class Armazenar
    {
        /// <summary>
        /// SQL text of the statement being prepared. Each method assigns it and then passes it to
        /// the SqlCommand constructor, and since strings are immutable the command keeps that text
        /// even if strSQL is assigned again afterwards.
        /// </summary>
        string strSQL;

        #region [ salvarXMLNFe ]
        /// <summary>
        /// Saves an authorized invoice on the transaction row whose TRA_DOCUMENTO equals Documento:
        /// processed XML, authorization XML, key, protocol, send form, send type, purpose and
        /// version. Origem picks the table: 1 sales, 2 TRANSACOES_OS, 3 purchases. The result is
        /// the number of rows updated as text, for example "1" when the row exists and "0" when no
        /// row matches, so "0" is a success with no effect rather than an error.
        /// </summary>
        public string salvarXMLNFe(string Documento, int Origem, string conectar, XmlDocument xmlNFe, XmlDocument xmlAutorizacao, string nProt, string chNFe, string forma, string tipo, string finalidade, string versao)
        {
            try
            {
                // Origem must be 1, 2 or 3, the only values that assign strSQL in this method; the
                // three statements differ only in the table name, and every later step is shared.
                if (Origem == 1)
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_FORMA_ENVIO=@TRA_NFE_FORMA_ENVIO, TRA_NFE_TIPO_ENVIO=@TRA_NFE_TIPO_ENVIO, TRA_NFE_FINALIDADE=@TRA_NFE_FINALIDADE, TRA_NFE_XML_AUTO=@TRA_NFE_XML_AUTO, TRA_NFE_VER=@TRA_NFE_VER WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 2)
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_FORMA_ENVIO=@TRA_NFE_FORMA_ENVIO, TRA_NFE_TIPO_ENVIO=@TRA_NFE_TIPO_ENVIO, TRA_NFE_FINALIDADE=@TRA_NFE_FINALIDADE, TRA_NFE_XML_AUTO=@TRA_NFE_XML_AUTO, TRA_NFE_VER=@TRA_NFE_VER WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 3)
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_FORMA_ENVIO=@TRA_NFE_FORMA_ENVIO, TRA_NFE_TIPO_ENVIO=@TRA_NFE_TIPO_ENVIO, TRA_NFE_FINALIDADE=@TRA_NFE_FINALIDADE, TRA_NFE_XML_AUTO=@TRA_NFE_XML_AUTO, TRA_NFE_VER=@TRA_NFE_VER WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                // Constructing the connection does not open it. A malformed connection string
                // throws here and reaches the outer catch, which returns the bare message without
                // the class-name suffix the inner catch adds.
                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // InnerXml serializes the markup of all the document's child nodes into one
                // string. A null XmlDocument throws NullReferenceException here, before anything
                // is opened, so the outer catch returns its message and nothing is written.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_PROC", xmlNFe.InnerXml);
                // A null string passed as a value leaves the parameter with no value at all, and
                // SQL Server then rejects the statement because the parameter was not supplied;
                // the inner catch returns that message. Passing an empty string stores an empty
                // value instead.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", chNFe);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_PROT_AUTO", nProt);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_FORMA_ENVIO", forma);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_TIPO_ENVIO", tipo);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_FINALIDADE", finalidade);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_AUTO", xmlAutorizacao.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_VER", versao);
                // SqlClient binds parameters by name, so the order of these calls does not matter,
                // but each name must match a placeholder in strSQL exactly.
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;
                
                // The inner try covers Open and execution. Its catch appends " - " and
                // this.ToString(); the class does not override ToString, so that yields the type's
                // full name "alleZo.Armazenar", which marks the message as coming from the
                // database step.
                try
                {
                    conectarBanco.Open();
                    // ExecuteNonQuery returns the count of rows the UPDATE touched; if
                    // TRA_DOCUMENTO is not unique in the table, every matching row is updated and
                    // the count is above 1.
                    registro = comandoBanco.ExecuteNonQuery();

                    // Returning from inside the try still runs the finally block, so the
                    // connection is closed after the count is converted to text and before the
                    // caller receives it.
                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    // Runs on success and failure alike; Close on a connection that never opened
                    // does nothing, so a failed Open reaches here without a second exception.
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                // Catches failures that happen before Open, such as a null XmlDocument or a bad
                // connection string, and returns only the message.
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarImpNFe ]
        /// <summary>
        /// Updates only the key, protocol and processed XML columns of the selected row, leaving
        /// send form, type, purpose, version and authorization XML as they were, which is the
        /// narrower counterpart of salvarXMLNFe.
        /// </summary>
        public string salvarImpNFe(string Documento, int Origem, string conectar, XmlDocument xmlNFe, string iChave, string iProtocolo)
        {
            try
            {
                // Same Origem mapping as salvarXMLNFe: 1 sales, 2 TRANSACOES_OS, 3 purchases; only
                // these values assign strSQL.
                if (Origem == 1)
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 2)
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 3)
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO, TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // iChave and iProtocolo are stored exactly as given, with no check of length or
                // format.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", iChave);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_PROT_AUTO", iProtocolo);
                // The processed XML text is what subirXMLNFe, subirXMLNFePeriodo and puxarXMLNFe
                // later read back from TRA_NFE_XML_PROC.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_PROC", xmlNFe.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    // The returned count is the only sign of whether Documento matched a row; "0"
                    // means nothing was stored.
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLCancel ]
        /// <summary>
        /// Stores a cancellation on the selected transaction row: the event XML, the processed
        /// cancellation XML and the cancellation protocol. TRA_NFE_XML_CANC is the column that
        /// subirXMLNFe and subirXMLNFePeriodo write out as the "_01-procCancelNFe.xml" file, and
        /// TRA_NFE_PROT_CANC is what subirProtCancel returns.
        /// </summary>
        public string salvarXMLCancel(string Documento, int Origem, string conectar, string protCancel, XmlDocument xmlProc, XmlDocument xmlEvento)
        {
            try
            {
                // Origem selects sales (1), TRANSACOES_OS (2) or purchases (3); the invoice
                // columns on that row are not touched by this statement.
                if (Origem == 1)
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_EVEN=@TRA_NFE_XML_EVEN, TRA_NFE_XML_CANC=@TRA_NFE_XML_CANC, TRA_NFE_PROT_CANC=@TRA_NFE_PROT_CANC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 2)
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_EVEN=@TRA_NFE_XML_EVEN, TRA_NFE_XML_CANC=@TRA_NFE_XML_CANC, TRA_NFE_PROT_CANC=@TRA_NFE_PROT_CANC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 3)
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_XML_EVEN=@TRA_NFE_XML_EVEN, TRA_NFE_XML_CANC=@TRA_NFE_XML_CANC, TRA_NFE_PROT_CANC=@TRA_NFE_PROT_CANC WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // xmlEvento goes to TRA_NFE_XML_EVEN and xmlProc to TRA_NFE_XML_CANC; passing the
                // two documents in the other order would make the exported cancellation file
                // contain the event XML.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_EVEN", xmlEvento.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_CANC", xmlProc.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_PROT_CANC", protCancel);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLCarta ]
        /// <summary>
        /// Updates one CARTA_CORRECAO row chosen by CAR_CODIGO, which is given in Documento. There
        /// is no Origem here because only one table is involved; CAR_XML_PROC and CAR_CHAVE are the
        /// columns subirXMLCarta later uses to write and name the file.
        /// </summary>
        public string salvarXMLCarta(string Documento, string Protocolo, string Chave, string conectar, XmlDocument xmlProc, XmlDocument xmlCarta)
        {
            try
            {
                strSQL = @"UPDATE CARTA_CORRECAO SET CAR_XML_AUTO=@CAR_XML_AUTO, CAR_XML_PROC=@CAR_XML_PROC, CAR_PROTOCOLO=@CAR_PROTOCOLO, CAR_CHAVE=@CAR_CHAVE WHERE CAR_CODIGO=@CAR_CODIGO";

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // xmlCarta fills CAR_XML_AUTO and xmlProc fills CAR_XML_PROC; only CAR_XML_PROC is
                // written to disk by subirXMLCarta.
                comandoBanco.Parameters.AddWithValue("@CAR_XML_AUTO", xmlCarta.InnerXml);
                comandoBanco.Parameters.AddWithValue("@CAR_XML_PROC", xmlProc.InnerXml);
                comandoBanco.Parameters.AddWithValue("@CAR_PROTOCOLO", Protocolo);
                comandoBanco.Parameters.AddWithValue("@CAR_CHAVE", Chave);
                comandoBanco.Parameters.AddWithValue("@CAR_CODIGO", Documento);

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    // "0" comes back when no row has that CAR_CODIGO, so the row must have been
                    // inserted before this update can store anything.
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ Download de XML da NFe - Entradas e Saidas Separados ]
        /// <summary>
        /// Reads the processed and cancellation XML and the key of one transaction and writes them
        /// as files in endereco, returning the key on success. The path is built by plain
        /// concatenation, so endereco must end with a directory separator: with endereco "out\" and
        /// key K the file is "out\K-procNFe.xml". Other results are the not-found message, a
        /// database error with the class name, or a bare message when writing the file fails.
        /// </summary>
        public string subirXMLNFe(string Documento, int Origem, string conectar, string endereco)
        {
            try
            {
                 // Origem picks sales (1), TRANSACOES_OS (2) or purchases (3); all three queries
                 // return the columns read below.
                 if (Origem == 1)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE FROM TRANSACOES_VENDAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == 2)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE, TRA_NFE_MODELO FROM TRANSACOES_OS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == 3)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE FROM TRANSACOES_COMPRAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);
                SqlDataReader resultadoComando;

                // null here means no row was read. When a row exists but a column is NULL, the
                // reader yields DBNull, whose ToString is an empty string, so both cases fail the
                // check below and end at the not-found message.
                string salvarXml = null;
                string salvarXmlE = null;
                string salvarChave = null;

                try
                {
                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    // If several rows share the document number, the loop keeps the values of the
                    // last row read; with no rows all three variables stay null.
                    while (resultadoComando.Read())
                    {
                        salvarXml = resultadoComando["TRA_NFE_XML_PROC"].ToString();
                        salvarXmlE = resultadoComando["TRA_NFE_XML_CANC"].ToString();
                        salvarChave = resultadoComando["TRA_NFE_CHAVE"].ToString();
                    }

                    // The reader is closed before the finally closes the connection, and the file
                    // writing below happens only after the connection is closed, so no database
                    // resource is held during disk I/O.
                    resultadoComando.Close();
                }
                catch (Exception comandoSql)
                {
                    return comandoSql.Message + " " + this.ToString();
                }
                finally
                {
                    conectarBanco.Close();
                }

                // Both null and empty count as missing, so a row without processed XML produces no
                // file at all, not even the cancellation file.
                if (salvarXml != null && salvarXml != "")
                {                    
                    StreamWriter sw = null;
                    // File.CreateText creates the file or overwrites an existing one with the same
                    // name, so exporting the same key twice replaces the first file. A missing
                    // directory or denied access throws, and the outer catch returns just the
                    // message.
                    sw = File.CreateText(endereco + salvarChave + "-procNFe.xml");
                    sw.Write(salvarXml);
                    sw.Close();

                    // The cancellation file is written only inside this branch, so it exists only
                    // when the processed XML was also present.
                    if (salvarXmlE != null && salvarXmlE != "")
                    {
                        StreamWriter sw1 = null;
                        // The "_01" in the name is fixed: the cancellation is always written as
                        // the first event of the key, e.g. "out\K_01-procCancelNFe.xml".
                        sw1 = File.CreateText(endereco + salvarChave + "_01-procCancelNFe.xml");
                        sw1.Write(salvarXmlE);
                        sw1.Close();
                    }
                    
                }
                else
                {
                    return "XML da NFe não Encontrado!";
                }

                // The key is returned as read; if TRA_NFE_CHAVE is NULL while the XML exists, the
                // result is an empty string and the file name starts directly with "-procNFe".
                return salvarChave;
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ Download de XML da CCe e de Eventos ]
        /// <summary>
        /// Writes the processed XML of one correction letter or event to endereco. Documento "0"
        /// means look it up by the transaction id in IDtransacao; any other value is taken as
        /// CAR_CODIGO. origem filters CAR_ORIGEM in both cases. With tipoRetorno 1 the saved file
        /// name is returned; with any other value the result is null, which is also the result when
        /// no XML was found, so only an error message differs.
        /// </summary>
        public string subirXMLCarta(string Documento, string conectar, string endereco, int tipoRetorno, string IDtransacao, int origem)
        {
            try
            {
                // The "0" test is an exact string comparison: "00" or " 0" are treated as codes
                // and searched in CAR_CODIGO.
                if (Documento == "0")
                {
                    // origem is an int, so its text is only digits with an optional minus sign
                    // before it is joined into the statement; the transaction id and the code are
                    // bound as parameters.
                    strSQL = "SELECT CAR_CODIGO, CAR_XML_PROC, CAR_XML_AUTO, CAR_CHAVE, CAR_SEQUENCIA, CAR_TRANSACAO, CAR_ORIGEM FROM CARTA_CORRECAO WHERE (CAR_ORIGEM =" + origem.ToString() + ") AND (CAR_TRANSACAO = @CAR_TRANSACAO)";
                }
                else
                {
                    strSQL = "SELECT CAR_CODIGO, CAR_XML_PROC, CAR_XML_AUTO, CAR_CHAVE, CAR_SEQUENCIA, CAR_ORIGEM FROM CARTA_CORRECAO WHERE (CAR_ORIGEM =" + origem.ToString() + ") AND (CAR_CODIGO = @CAR_CODIGO)";
                }                
                
                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);
                // This test must agree with the one that chose the statement above, because each
                // statement declares only one placeholder and the other name would not be used.
                if (Documento == "0")
                {
                    comandoBanco.Parameters.AddWithValue("@CAR_TRANSACAO", IDtransacao);
                }
                else
                {
                    comandoBanco.Parameters.AddWithValue("@CAR_CODIGO", Documento);
                }
                SqlDataReader resultadoComando;

                string nomeArquivo = "";
                string salvarXml = null;
                string salvarChave = null;
                int sequencia = 0;

                try
                {
                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    // A transaction can have several letters; the loop keeps the last row read and
                    // only that one is written. The query has no ORDER BY, so which row comes last
                    // is decided by SQL Server.
                    while (resultadoComando.Read())
                    {
                        salvarXml = resultadoComando["CAR_XML_PROC"].ToString();
                        salvarChave = resultadoComando["CAR_CHAVE"].ToString();
                        // CAR_SEQUENCIA goes through ToString and Convert.ToInt32; a NULL becomes
                        // an empty string and throws FormatException, which the inner catch turns
                        // into a message with the class name, and no file is written.
                        sequencia = Convert.ToInt32(resultadoComando["CAR_SEQUENCIA"].ToString());
                    }

                    resultadoComando.Close();
                }
                catch (Exception comandoSql)
                {
                    return comandoSql.Message + " " + this.ToString();
                }
                finally
                {
                    conectarBanco.Close();
                }

                if (salvarXml != null && salvarXml != "")
                {
                    // The "00" format pads to at least two digits: sequence 3 gives
                    // "K_03-procEventoNFe.xml", 12 gives "K_12-...", and 123 stays "K_123-...".
                    nomeArquivo = (salvarChave + "_" + sequencia.ToString("00") + "-procEventoNFe.xml");
                            
                    StreamWriter sw = null;
                    // As in subirXMLNFe, an existing file with the same key and sequence is
                    // overwritten, and endereco must end with a separator.
                    sw = File.CreateText(endereco + nomeArquivo);
                    sw.Write(salvarXml);
                    sw.Close();
                }
                else
                {
                    // null when the row is missing or its CAR_XML_PROC is NULL or empty; nothing
                    // is written to disk in that case.
                    return null;
                }
                // The file is already written at this point, so tipoRetorno only changes what is
                // returned, not what is saved.
                if (tipoRetorno == 1) // RETORNA O NOME DO ARQUIVO QUE FOI SALVO
                {
                    return nomeArquivo;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ Download de XML de Cancelamento ]

        /// <summary>
        /// Returns the cancellation protocol that salvarXMLCancel stored: the protocol text, an
        /// empty string when the row exists but the column is NULL, null when no row matches, or an
        /// error message.
        /// </summary>
        public string subirProtCancel(string Documento, int Origem, string conectar)
        {
            try
            {
                // Origem 1, 2 or 3 picks the table, as in the other transaction methods.
                if (Origem == 1)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_PROT_CANC FROM TRANSACOES_VENDAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == 2)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_PROT_CANC FROM TRANSACOES_OS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == 3)
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_PROT_CANC FROM TRANSACOES_COMPRAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);
                SqlDataReader resultadoComando;

                string salvarProtocolo = null;

                try
                {
                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    while (resultadoComando.Read())
                    {
                        // With several matching rows the last one read wins.
                        salvarProtocolo = resultadoComando["TRA_NFE_PROT_CANC"].ToString();
                    }

                    resultadoComando.Close();
                }
                catch (Exception comandoSql)
                {
                    return comandoSql.Message + " " + this.ToString();
                }
                finally
                {
                    conectarBanco.Close();
                }

                return salvarProtocolo;
            }
            catch (Exception verInicioErro)
            {
                return verInicioErro.Message;
            }
        }

        #endregion

        #region [ salvarXMLInutil ]
        /// <summary>
        /// Stores two XML documents on the transaction row whose TRA_DOCUMENTO equals DocumentoI:
        /// xmlInutil goes to TRA_NFE_XML_INUP and xmlProc to TRA_NFE_XML_INUD. Origem picks the
        /// table as in the other methods, and the count of updated rows is returned.
        /// </summary>
        public string salvarXMLInutil(string DocumentoI, string DocumentoF, int Origem, string conectar, XmlDocument xmlProc, XmlDocument xmlInutil)
        {
            try
            {
                if (Origem == 1)
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_INUP=@TRA_NFE_XML_INUP, TRA_NFE_XML_INUD=@TRA_NFE_XML_INUD WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 2)
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_INUP=@TRA_NFE_XML_INUP, TRA_NFE_XML_INUD=@TRA_NFE_XML_INUD WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == 3)
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_XML_INUP=@TRA_NFE_XML_INUP, TRA_NFE_XML_INUD=@TRA_NFE_XML_INUD WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_INUP", xmlInutil.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_INUD", xmlProc.InnerXml);
                // Only DocumentoI is used to find the row, so only the transaction at the start of
                // the range receives the XML.
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", DocumentoI);

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLInutilizados ]
        /// <summary>
        /// Inserts one row into INUTILIZACOES holding the start and end numbers, the date and both
        /// XML documents. The statement does no duplicate check, so calling it twice with the same
        /// numbers adds two rows unless the table itself rejects the second.
        /// </summary>
        public string salvarXMLInutilizados(string DocumentoI, string DocumentoF, string Data, string conectar, XmlDocument xmlProc, XmlDocument xmlInutil)
        {
            try
            {
                strSQL = @"INSERT INTO INUTILIZACOES(INU_FISCAL_INI, INU_FISCAL_FIN, INU_DATA, INU_XML_PROC, INU_XML_AUTO) VALUES (@INU_FISCAL_INI, @INU_FISCAL_FIN, @INU_DATA, @INU_XML_PROC, @INU_XML_AUTO)";
                
                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // The start and end numbers are stored as the strings given; no check is made that
                // the start is not above the end.
                comandoBanco.Parameters.AddWithValue("@INU_FISCAL_INI", DocumentoI);
                comandoBanco.Parameters.AddWithValue("@INU_FISCAL_FIN", DocumentoF);
                comandoBanco.Parameters.AddWithValue("@INU_XML_AUTO", xmlInutil.InnerXml);
                comandoBanco.Parameters.AddWithValue("@INU_XML_PROC", xmlProc.InnerXml);
                // Convert.ToDateTime parses Data with the current culture, so "05/03" means 5
                // March under pt-BR settings and 3 May under en-US. An empty or unparsable string
                // throws FormatException before the connection opens, and nothing is inserted.
                comandoBanco.Parameters.AddWithValue("@INU_DATA", Convert.ToDateTime(Data));
                
                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ Baixar Xml De Todos Os Documentos Durante O Periodo ]

        /// <summary>
        /// Exports every stored XML in a date range into two subfolders of endereco: XmlSaida for
        /// sales and TRANSACOES_OS, XmlEntrada for purchases. Each table is filtered on its own
        /// date column: sales on TRA_DATA_DOCUMENTO, TRANSACOES_OS on TRA_DATA_NOTAFISCAL,
        /// purchases on TRA_DATA_ENTRADA. The three passes run in that order; null is returned when
        /// all finish, otherwise the first error message, with files written before the error left
        /// on disk.
        /// </summary>
        public string subirXMLNFePeriodo(string DataI, string DataF, string conectar, string endereco)
        {
            try
            {
                SqlConnection conectarBanco = new SqlConnection(conectar);
                SqlCommand comandoBanco;

                SqlDataReader resultadoComando;

                string salvarXml = null;
                string salvarXmlE = null;
                string salvarChave = null;
                // Prefix for output file names. The sales pass always uses "NFe_"; the
                // TRANSACOES_OS pass resets it for each row from TRA_NFE_MODELO, and the purchases
                // pass uses no prefix.
                string versao = "NFe_";

                try
                {
                    #region [ TRANSACOES_VENDAS ]

                    strSQL = @"SELECT TRA_DOCUMENTO, TRA_DATA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_CHAVE, TRA_NFE_XML_CANC FROM TRANSACOES_VENDAS WHERE (TRA_DATA_DOCUMENTO BETWEEN @DATAI AND @DATAF)";
                    comandoBanco = new SqlCommand(strSQL, conectarBanco);
                    // The dates are sent as strings and SQL Server converts them to the column's
                    // type, so the format must be one the server accepts. The ?? "" keeps a value
                    // on the parameter when a date is null, which would otherwise leave it
                    // unsupplied and make the server reject the query.
                    comandoBanco.Parameters.AddWithValue("@DATAI", DataI ?? "");
                    // BETWEEN includes both ends. If the date column also stores times, a DataF
                    // with no time part matches only rows at midnight of that last day.
                    comandoBanco.Parameters.AddWithValue("@DATAF", DataF ?? "");

                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    // Unlike subirXMLNFe, each row writes its cancellation file on its own,
                    // whether or not the processed XML is present.
                    while (resultadoComando.Read())
                    {
                        salvarXml = resultadoComando["TRA_NFE_XML_PROC"].ToString();
                        salvarChave = resultadoComando["TRA_NFE_CHAVE"].ToString();
                        salvarXmlE = resultadoComando["TRA_NFE_XML_CANC"].ToString();

                        if (salvarXml != null && salvarXml != "")
                        {
                            StreamWriter sw = null;
                            // For key K this writes "endereco\XmlSaida\NFe_K-procNFe.xml".
                            // File.CreateText does not create directories, so XmlSaida must exist;
                            // otherwise DirectoryNotFoundException ends the whole export through
                            // the inner catch.
                            sw = File.CreateText(endereco + "XmlSaida\\" + versao + salvarChave + "-procNFe.xml");
                            sw.Write(salvarXml);
                            sw.Close();
                        }

                        if (salvarXmlE != null && salvarXmlE != "")
                        {
                            StreamWriter sw1 = null;
                            // Same folder and prefix as the processed file, with the fixed "_01"
                            // event number: "NFe_K_01-procCancelNFe.xml".
                            sw1 = File.CreateText(endereco + "XmlSaida\\" + versao + salvarChave + "_01-procCancelNFe.xml");
                            sw1.Write(salvarXmlE);
                            sw1.Close();
                        }

                    }

                    // This ends the sales pass; the connection is still open here and is closed
                    // when the next pass replaces it.
                    comandoBanco.Dispose();
                    resultadoComando.Dispose();

                    #endregion

                    #region [ TRANSACOES_OS ]

                    strSQL = @"SELECT TRA_DOCUMENTO, TRA_DATA_NOTAFISCAL, TRA_NFE_XML_PROC, TRA_NFE_CHAVE, TRA_NFE_XML_CANC, TRA_NFE_MODELO FROM TRANSACOES_OS WHERE (TRA_DATA_NOTAFISCAL BETWEEN @DATAI AND @DATAF)";
                    // Closing before replacing releases the sales connection; the finally below
                    // closes only the object conectarBanco refers to when it runs, so without this
                    // call the first connection would stay open.
                    conectarBanco.Close();
                    conectarBanco = new SqlConnection(conectar);
                    comandoBanco = new SqlCommand(strSQL, conectarBanco);
                    comandoBanco.Parameters.AddWithValue("@DATAI", DataI ?? "");
                    comandoBanco.Parameters.AddWithValue("@DATAF", DataF ?? "");

                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    while (resultadoComando.Read())
                    {
                        salvarXml = resultadoComando["TRA_NFE_XML_PROC"].ToString();
                        salvarChave = resultadoComando["TRA_NFE_CHAVE"].ToString();
                        salvarXmlE = resultadoComando["TRA_NFE_XML_CANC"].ToString();
                        // TRA_NFE_MODELO sets the prefix: NULL or empty gives "NFe_", "55" gives
                        // "NFe_", "65" gives "NFCe_", and any other value is used unchanged, e.g.
                        // "57" gives "57K-procNFe.xml". The checks run in sequence, and since
                        // "NFe_" matches neither later test, each row ends with exactly one
                        // mapping.
                        versao = resultadoComando["TRA_NFE_MODELO"].ToString();

                        if (versao == null || versao == "")
                        {
                            versao = "NFe_";
                        }

                        if (versao == "55")
                        {
                            versao = "NFe_";
                        }

                        if (versao == "65")
                        {
                            versao = "NFCe_";
                        }

                        // Same rule as the sales pass: empty XML is skipped, and files with the
                        // same name are overwritten.
                        if (salvarXml != null && salvarXml != "")
                        {
                            StreamWriter sw = null;
                            sw = File.CreateText(endereco + "XmlSaida\\" + versao + salvarChave + "-procNFe.xml");
                            sw.Write(salvarXml);
                            sw.Close();
                        }

                        if (salvarXmlE != null && salvarXmlE != "")
                        {
                            StreamWriter sw1 = null;
                            sw1 = File.CreateText(endereco + "XmlSaida\\" + versao + salvarChave + "_01-procCancelNFe.xml");
                            sw1.Write(salvarXmlE);
                            sw1.Close();
                        }

                    }

                    // Closing the reader and disposing the command end this pass; the connection
                    // is replaced at the start of the purchases pass.
                    resultadoComando.Close();
                    comandoBanco.Dispose();

                    #endregion

                    #region [ TRANSACOES_COMPRAS ]

                    // Purchases go to XmlEntrada with no prefix, for example
                    // "endereco\XmlEntrada\K-procNFe.xml"; that folder must exist as well.
                    strSQL = @"SELECT TRA_DOCUMENTO, TRA_DATA_ENTRADA, TRA_NFE_XML_PROC, TRA_NFE_CHAVE, TRA_NFE_XML_CANC, TRA_DOCUMENTO_EMITENTE FROM TRANSACOES_COMPRAS WHERE (TRA_DATA_ENTRADA BETWEEN @DATAI AND @DATAF)";
                    conectarBanco.Close();
                    // A new connection per pass, opened only after the previous one is closed, so
                    // at most one is open at any time.
                    conectarBanco = new SqlConnection(conectar);
                    comandoBanco = new SqlCommand(strSQL, conectarBanco);
                    comandoBanco.Parameters.AddWithValue("@DATAI", DataI ?? "");
                    comandoBanco.Parameters.AddWithValue("@DATAF", DataF ?? "");

                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    while (resultadoComando.Read())
                    {
                        salvarXml = resultadoComando["TRA_NFE_XML_PROC"].ToString();
                        salvarChave = resultadoComando["TRA_NFE_CHAVE"].ToString();
                        salvarXmlE = resultadoComando["TRA_NFE_XML_CANC"].ToString();

                        if (salvarXml != null && salvarXml != "")
                        {
                            StreamWriter sw = null;
                            sw = File.CreateText(endereco + "XmlEntrada\\" + salvarChave + "-procNFe.xml");
                            sw.Write(salvarXml);
                            sw.Close();
                        }

                        if (salvarXmlE != null && salvarXmlE != "")
                        {
                            StreamWriter sw1 = null;
                            sw1 = File.CreateText(endereco + "XmlEntrada\\" + salvarChave + "_01-procCancelNFe.xml");
                            sw1.Write(salvarXmlE);
                            sw1.Close();
                        }

                    }

                    resultadoComando.Close();
                    comandoBanco.Dispose();

                    #endregion
                }
                catch (Exception comandoSql)
                {
                    return comandoSql.Message + " " + this.ToString();
                }
                finally
                {
                    // Closes whichever connection is current, i.e. the one for the pass that
                    // finished or failed last.
                    conectarBanco.Close();
                }

                // null means all three passes ran; callers detect failure only by getting a
                // non-null string back.
                return null;
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }

        #endregion

        #region [ Armazenar Varredura de NFe Destinadas ]
        /// <summary>
        /// Inserts one row into NFDESTINADAS for a received document, with xmlDest's markup in
        /// xmlRet and the other values stored as strings. dEmi is parsed with the current culture
        /// before the connection opens, so an empty or invalid date stops the insert. The statement
        /// does not check whether chNFe already exists; excluirDestinadas removes rows by that key.
        /// </summary>
        public string salvarXMLDestinadas(string conectar, XmlDocument xmlDest, string ultNSU, string chNFe, string CNPJ, string xNome, string dEmi, string cSitNFe, string cSitConf, string vNF)
        {
            try
            {
                strSQL = @"INSERT INTO NFDESTINADAS(ultNSU, chNFe, CNPJ, xNome, dEmi, cSitNFe, cSitConf, xmlRet, vNF) VALUES (@ultNSU, @chNFe, @CNPJ, @xNome, @dEmi, @cSitNFe, @cSitConf, @xmlRet, @vNF)";

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                comandoBanco.Parameters.AddWithValue("@ultNSU", ultNSU);
                comandoBanco.Parameters.AddWithValue("@chNFe", chNFe);
                comandoBanco.Parameters.AddWithValue("@CNPJ", CNPJ);
                comandoBanco.Parameters.AddWithValue("@xNome", xNome);
                // The same culture rule as elsewhere applies: the text of dEmi must be in a date
                // format the machine's settings accept.
                comandoBanco.Parameters.AddWithValue("@dEmi", Convert.ToDateTime(dEmi));
                comandoBanco.Parameters.AddWithValue("@cSitNFe", cSitNFe);
                comandoBanco.Parameters.AddWithValue("@cSitConf", cSitConf);
                // vNF is sent as text, so any conversion to a numeric column type happens on SQL
                // Server, using its rules for decimal separators.
                comandoBanco.Parameters.AddWithValue("@vNF", vNF);
                comandoBanco.Parameters.AddWithValue("@xmlRet", xmlDest.InnerXml);

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ excluir Varredura de NFe Destinadas ]
        /// <summary>
        /// Deletes every NFDESTINADAS row whose chNFe equals Documento and returns how many went:
        /// "2" if two rows shared the key, "0" if none matched. The database error here is joined
        /// to the class name with a space instead of " - ".
        /// </summary>
        public string excluirDestinadas(string Documento, string conectar)
        {
            // Declared outside the try so the count can be returned after the finally has closed
            // the connection.
            int registro = 0;
            try
            {
                strSQL = @"DELETE FROM NFDESTINADAS WHERE chNFe=@chNFe";

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);


                comandoBanco.Parameters.AddWithValue("@chNFe", Documento);
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }

                return Convert.ToString(registro);
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion
        
        #region [ salvarXMLNFeDados ]
        /// <summary>
        /// Copies the header and totals of an invoice into the TRANSACOES_COMPRAS row chosen by
        /// Documento. The mapping is not by name: vNF goes to TRA_DOCUMENTO_TOTAL, vProd to
        /// TRA_DOCUMENTO_TOTAL_PRODUTOS, vOutro to TRA_VALOR_DESPESAS, vBC to
        /// TRA_TOTAL_CALCULO_ICMS, vBCST to TRA_TOTAL_CALCULO_SUBSTITUICAO and vST to
        /// TRA_VALOR_SUBSTITUICAO. Values other than the date are sent as strings for the server to
        /// convert.
        /// </summary>
        public string salvarXMLNFeDados(string Documento, string conectar, string nNF, string serie, string dEmi, string chNFe, string vBC, string vICMS, string vBCST, string vST, string vProd, string vFrete, string vSeg, string vDesc, string vIPI, string vPIS, string vCOFINS, string vOutro, string vNF)
        {
            try
            {
                // Always the purchases table; this method has no Origem.
                strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_DOCUMENTO_NUMERO=@TRA_DOCUMENTO_NUMERO, TRA_DATA_NOTAFISCAL=@TRA_DATA_NOTAFISCAL, TRA_DOCUMENTO_SERIE=@TRA_DOCUMENTO_SERIE, TRA_DOCUMENTO_TOTAL=@TRA_DOCUMENTO_TOTAL, TRA_DOCUMENTO_TOTAL_PRODUTOS=@TRA_DOCUMENTO_TOTAL_PRODUTOS, TRA_VALOR_IPI=@TRA_VALOR_IPI, TRA_VALOR_DESPESAS=@TRA_VALOR_DESPESAS, TRA_VALOR_FRETE=@TRA_VALOR_FRETE, TRA_VALOR_SEGURO=@TRA_VALOR_SEGURO, TRA_DESCONTO_PRODUTOS=@TRA_DESCONTO_PRODUTOS, TRA_TOTAL_CALCULO_ICMS=@TRA_TOTAL_CALCULO_ICMS, TRA_VALOR_ICMS=@TRA_VALOR_ICMS, TRA_TOTAL_CALCULO_SUBSTITUICAO=@TRA_TOTAL_CALCULO_SUBSTITUICAO, TRA_VALOR_SUBSTITUICAO=@TRA_VALOR_SUBSTITUICAO, TRA_NFE_CHAVE=@TRA_NFE_CHAVE WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO_NUMERO", nNF);
                // dEmi is parsed with the current culture; an empty or invalid string throws
                // before Open and the outer catch returns the message with nothing updated.
                comandoBanco.Parameters.AddWithValue("@TRA_DATA_NOTAFISCAL", Convert.ToDateTime(dEmi));
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO_SERIE ", serie);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO_TOTAL", vNF);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO_TOTAL_PRODUTOS", vProd);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_DESPESAS", vOutro);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_FRETE", vFrete);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_SEGURO ", vSeg);
                comandoBanco.Parameters.AddWithValue("@TRA_DESCONTO_PRODUTOS", vDesc);
                comandoBanco.Parameters.AddWithValue("@TRA_TOTAL_CALCULO_ICMS", vBC);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_ICMS", vICMS);
                comandoBanco.Parameters.AddWithValue("@TRA_TOTAL_CALCULO_SUBSTITUICAO", vBCST);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_SUBSTITUICAO", vST);
                comandoBanco.Parameters.AddWithValue("@TRA_VALOR_IPI", vIPI);
                // The key is written here too, so this call also sets TRA_NFE_CHAVE, the column
                // later used to name exported files.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", chNFe);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLNFeProInserir ]
        /// <summary>
        /// Inserts one item of a purchase into TRANSACOES_INVENTARIO, one call per item.
        /// IDTransacao goes to INV_TRANSACOES and Documento to INV_DOCUMENTO_FISCAL; cProd is
        /// stored in INV_OBSERVACAO while INV_CODIGOPRODUTO is fixed to "0"; INV_ORIGEM is "3", the
        /// same number used for purchases by the Origem parameters in this class. CFOPentrada goes
        /// to INV_CFOP and the invoice's CFOP to INV_CFOP_XML.
        /// </summary>
        public string salvarXMLNFeProInserir(string Documento, string conectar, string cProd, string xProd, string qCom, string vUnCom, string nFunc, string CST, 
            string vBC, string pICMS, string vICMS, string NCM, string vIPI, string uCom, string nLote, string qLote, string dFab, string dVal,
            string pMVAST, string pRedBCST, string vBCST, string pICMSST, string vICMSST, string vDesc, string CFOPentrada, string cEAN, string IDTransacao,
            string vOutro, string CFOP, string CEST)
        {
            try
            {
                // The column list and the VALUES list are built in the same order; a column added
                // to one must be added at the same position in the other and given an
                // AddWithValue, or SQL Server rejects the insert.
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO TRANSACOES_INVENTARIO(");
                SQL.Append("INV_TRANSACOES,");
                SQL.Append("INV_CODIGOPRODUTO,");
                SQL.Append("INV_OBSERVACAO,");
                SQL.Append("INV_PRODUTO_UNIDADES,");
                SQL.Append("INV_UNITARIO_VALOR,");
                SQL.Append("INV_DESCRICAO_PRODUTO,");
                SQL.Append("INV_FUNCIONARIO,");
                SQL.Append("INV_SITUACAOTRIBUTARIA,");
                SQL.Append("INV_ALIQUOTA_IPI,");
                SQL.Append("INV_CODIGO_NCM,");
                SQL.Append("INV_UNITARIO_DESCONTO,");
                SQL.Append("INV_UNITARIO_FRETE,");
                SQL.Append("INV_UNITARIO_DESPESAS,");
                SQL.Append("INV_UNITARIO_SEGURO,");
                SQL.Append("INV_UNITARIO_IPI,");
                SQL.Append("INV_UNITARIO_ABATIMENTO,");
                SQL.Append("INV_UNITARIO_ICMS,");
                SQL.Append("INV_UNITARIO_ALIQUOTA_ICMS,");
                SQL.Append("INV_UNITARIO_REDUCAO_ICMS,");
                SQL.Append("INV_UNITARIO_BASE_ICMS_ST,");
                SQL.Append("INV_UNITARIO_SUBSTITUICAO,");
                SQL.Append("INV_UNITARIO_BASE_ICMS,");
                SQL.Append("INV_UNITARIO_CUSTO,");
                SQL.Append("INV_PERCENTUAL_ITEM,");
                SQL.Append("INV_USUARIO,");
                SQL.Append("INV_CUSTOMEDIO,");
                SQL.Append("INV_CUSTOULTIMO,");
                SQL.Append("INV_DOCUMENTO_FISCAL,");
                SQL.Append("INV_UNIDADE,");
                SQL.Append("INV_LOTE,");
                SQL.Append("INV_LOTE_QDE,");
                SQL.Append("INV_PRODUTO_DATAVCTO,");
                SQL.Append("INV_PRODUTO_DATAFAB,");
                SQL.Append("INV_ORIGEM,");
                SQL.Append("INV_CFOP,");
                SQL.Append("INV_FOR_BARRA,");
                SQL.Append("INV_vOutro,");
                SQL.Append("INV_CFOP_XML,");
                SQL.Append("INV_CEST_XML)");
                SQL.Append(" VALUES(");
                SQL.Append("@INV_TRANSACOES,");
                SQL.Append("@INV_CODIGOPRODUTO,");
                SQL.Append("@INV_OBSERVACAO,");
                SQL.Append("@INV_PRODUTO_UNIDADES,");
                SQL.Append("@INV_UNITARIO_VALOR,");
                SQL.Append("@INV_DESCRICAO_PRODUTO,");
                SQL.Append("@INV_FUNCIONARIO,");
                SQL.Append("@INV_SITUACAOTRIBUTARIA,");
                SQL.Append("@INV_ALIQUOTA_IPI,");
                SQL.Append("@INV_CODIGO_NCM,");
                SQL.Append("@INV_UNITARIO_DESCONTO,");
                SQL.Append("@INV_UNITARIO_FRETE,");
                SQL.Append("@INV_UNITARIO_DESPESAS,");
                SQL.Append("@INV_UNITARIO_SEGURO,");
                SQL.Append("@INV_UNITARIO_IPI,");
                SQL.Append("@INV_UNITARIO_ABATIMENTO,");
                SQL.Append("@INV_UNITARIO_ICMS,");
                SQL.Append("@INV_UNITARIO_ALIQUOTA_ICMS,");
                SQL.Append("@INV_UNITARIO_REDUCAO_ICMS,");
                SQL.Append("@INV_UNITARIO_BASE_ICMS_ST,");
                SQL.Append("@INV_UNITARIO_SUBSTITUICAO,");
                SQL.Append("@INV_UNITARIO_BASE_ICMS,");
                SQL.Append("@INV_UNITARIO_CUSTO,");
                SQL.Append("@INV_PERCENTUAL_ITEM,");
                SQL.Append("@INV_USUARIO,");
                SQL.Append("@INV_CUSTOMEDIO,");
                SQL.Append("@INV_CUSTOULTIMO,");
                SQL.Append("@INV_DOCUMENTO_FISCAL,");
                SQL.Append("@INV_UNIDADE,");
                SQL.Append("@INV_LOTE,");
                SQL.Append("@INV_LOTE_QDE,");
                SQL.Append("@INV_PRODUTO_DATAVCTO,");
                SQL.Append("@INV_PRODUTO_DATAFAB,");
                SQL.Append("@INV_ORIGEM,");
                SQL.Append("@INV_CFOP,");
                SQL.Append("@INV_FOR_BARRA,");
                SQL.Append("@INV_vOutro,");
                SQL.Append("@INV_CFOP_XML,");
                SQL.Append("@INV_CEST_XML)");

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(SQL.ToString(), conectarBanco);

                #region []

                comandoBanco.Parameters.AddWithValue("@INV_TRANSACOES", IDTransacao);
                // Fixed values: product code "0", user "0", and "0.00" for IPI rate, unit freight,
                // expenses, insurance, abatement, ICMS reduction, cost, item percentage, average
                // cost and last cost. All are sent as strings and converted by the server.
                comandoBanco.Parameters.AddWithValue("@INV_CODIGOPRODUTO", "0");
                comandoBanco.Parameters.AddWithValue("@INV_OBSERVACAO", cProd);
                comandoBanco.Parameters.AddWithValue("@INV_PRODUTO_UNIDADES", qCom);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_VALOR", vUnCom);
                comandoBanco.Parameters.AddWithValue("@INV_DESCRICAO_PRODUTO", xProd);
                comandoBanco.Parameters.AddWithValue("@INV_FUNCIONARIO", nFunc);
                comandoBanco.Parameters.AddWithValue("@INV_SITUACAOTRIBUTARIA", CST);
                comandoBanco.Parameters.AddWithValue("@INV_ALIQUOTA_IPI", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_CODIGO_NCM", NCM);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_DESCONTO", vDesc);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_FRETE", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_DESPESAS", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_SEGURO", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_IPI", vIPI);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_ABATIMENTO", "0.00");
                // vICMS, pICMS, vBCST, vICMSST and vBC are stored as given; no per-unit division
                // is done here, whatever the column names suggest.
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_ICMS", vICMS);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_ALIQUOTA_ICMS", pICMS);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_REDUCAO_ICMS", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_BASE_ICMS_ST", vBCST);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_SUBSTITUICAO", vICMSST);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_BASE_ICMS", vBC);
                comandoBanco.Parameters.AddWithValue("@INV_UNITARIO_CUSTO", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_PERCENTUAL_ITEM", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_USUARIO", "0");
                comandoBanco.Parameters.AddWithValue("@INV_CUSTOMEDIO", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_CUSTOULTIMO", "0.00");
                comandoBanco.Parameters.AddWithValue("@INV_DOCUMENTO_FISCAL", Documento);
                comandoBanco.Parameters.AddWithValue("@INV_UNIDADE", uCom);
                comandoBanco.Parameters.AddWithValue("@INV_LOTE", nLote);
                comandoBanco.Parameters.AddWithValue("@INV_LOTE_QDE", qLote);
                // Both dates are required: Convert.ToDateTime("") throws FormatException, which
                // reaches the outer catch before Open, so nothing is inserted. A null string
                // converts to DateTime.MinValue, which is outside the SQL datetime range that
                // AddWithValue infers, so execution fails and the inner catch returns the message.
                comandoBanco.Parameters.AddWithValue("@INV_PRODUTO_DATAVCTO", Convert.ToDateTime(dVal));
                comandoBanco.Parameters.AddWithValue("@INV_PRODUTO_DATAFAB", Convert.ToDateTime(dFab));
                comandoBanco.Parameters.AddWithValue("@INV_ORIGEM", "3");
                comandoBanco.Parameters.AddWithValue("@INV_CFOP", CFOPentrada);
                comandoBanco.Parameters.AddWithValue("@INV_FOR_BARRA", cEAN);
                comandoBanco.Parameters.AddWithValue("@INV_vOutro", vOutro);
                comandoBanco.Parameters.AddWithValue("@INV_CFOP_XML", CFOP);
                comandoBanco.Parameters.AddWithValue("@INV_CEST_XML", CEST);
                #endregion

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLNFeLoteInserir ]
        /// <summary>
        /// Inserts one lot row into TRANSACOES_LOTE using the same INV_ column names as the item
        /// insert: IDTransacao in INV_TRANSACOES, cProd in INV_OBSERVACAO, product code fixed to
        /// "0" and origin "3". The date rules of salvarXMLNFeProInserir apply to dVal and dFab.
        /// </summary>
        public string salvarXMLNFeLoteInserir(string Documento, string conectar, string IDTransacao, string cProd, string xProd, string nLote, string qLote, string dFab, string dVal)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                // As in the item insert, the column and VALUES lists must stay in the same order
                // and each placeholder needs a parameter below.
                SQL.Append("INSERT INTO TRANSACOES_LOTE(");
                SQL.Append("INV_TRANSACOES,");
                SQL.Append("INV_OBSERVACAO,");
                SQL.Append("INV_CODIGOPRODUTO,");
                SQL.Append("INV_DESCRICAO_PRODUTO,");
                SQL.Append("INV_LOTE,");
                SQL.Append("INV_LOTE_QDE,");
                SQL.Append("INV_PRODUTO_DATAVCTO,");
                SQL.Append("INV_PRODUTO_DATAFAB,");
                SQL.Append("INV_ORIGEM)");
                SQL.Append(" VALUES(");
                SQL.Append("@INV_TRANSACOES,");
                SQL.Append("@INV_OBSERVACAO,");
                SQL.Append("@INV_CODIGOPRODUTO,");
                SQL.Append("@INV_DESCRICAO_PRODUTO,");
                SQL.Append("@INV_LOTE,");
                SQL.Append("@INV_LOTE_QDE,");
                SQL.Append("@INV_PRODUTO_DATAVCTO,");
                SQL.Append("@INV_PRODUTO_DATAFAB,");
                SQL.Append("@INV_ORIGEM)");

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(SQL.ToString(), conectarBanco);

                #region []

                comandoBanco.Parameters.AddWithValue("@INV_TRANSACOES", IDTransacao);
                comandoBanco.Parameters.AddWithValue("@INV_OBSERVACAO", cProd);
                comandoBanco.Parameters.AddWithValue("@INV_CODIGOPRODUTO", "0");
                comandoBanco.Parameters.AddWithValue("@INV_DESCRICAO_PRODUTO", xProd);
                comandoBanco.Parameters.AddWithValue("@INV_LOTE", nLote);
                comandoBanco.Parameters.AddWithValue("@INV_LOTE_QDE", qLote);
                // An empty expiry or manufacture date stops the insert through a FormatException
                // before the connection opens.
                comandoBanco.Parameters.AddWithValue("@INV_PRODUTO_DATAVCTO", Convert.ToDateTime(dVal));
                comandoBanco.Parameters.AddWithValue("@INV_PRODUTO_DATAFAB", Convert.ToDateTime(dFab));
                comandoBanco.Parameters.AddWithValue("@INV_ORIGEM", "3");
                #endregion

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLNFeDupInserir ]
        /// <summary>
        /// Inserts one installment into TRANSACOES_FINANCEIRO for the transaction in Documento, one
        /// call per installment. vDup fills both FIN_VALORTITULO and FIN_VALORTOTAL, nDup is the
        /// title number, and level, entry status and origin are fixed to "1", "1" and "3".
        /// </summary>
        public string salvarXMLNFeDupInserir(string Documento, string conectar, string nDup, string dVenc, string vDup)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO TRANSACOES_FINANCEIRO(");
                SQL.Append("FIN_TRANSACOES,");
                SQL.Append("FIN_VALORTITULO,");
                SQL.Append("FIN_VALORTOTAL,");
                SQL.Append("FIN_DATAVCTO,");
                SQL.Append("FIN_NUMEROTITULO,");
                SQL.Append("FIN_SITUACAO_LANCAMENTO,");
                SQL.Append("FIN_NIVEL,");
                SQL.Append("FIN_ORIGEM)");
                SQL.Append(" VALUES(");
                SQL.Append("@FIN_TRANSACOES,");
                SQL.Append("@FIN_VALORTITULO,");
                SQL.Append("@FIN_VALORTOTAL,");
                SQL.Append("@FIN_DATAVCTO,");
                SQL.Append("@FIN_NUMEROTITULO,");
                SQL.Append("@FIN_SITUACAO_LANCAMENTO,");
                SQL.Append("@FIN_NIVEL,");
                SQL.Append("@FIN_ORIGEM)");

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(SQL.ToString(), conectarBanco);

                #region []

                // The parameters are added in a different order from the column list, which works
                // because SqlClient binds by name, not by position.
                comandoBanco.Parameters.AddWithValue("@FIN_VALORTITULO", vDup);
                comandoBanco.Parameters.AddWithValue("@FIN_VALORTOTAL", vDup);
                comandoBanco.Parameters.AddWithValue("@FIN_NUMEROTITULO", nDup);
                // dVenc is parsed with the current culture; an empty or invalid due date throws
                // before Open and no installment is saved.
                comandoBanco.Parameters.AddWithValue("@FIN_DATAVCTO", Convert.ToDateTime(dVenc));
                comandoBanco.Parameters.AddWithValue("@FIN_ORIGEM", "3");
                comandoBanco.Parameters.AddWithValue("@FIN_NIVEL", "1");
                comandoBanco.Parameters.AddWithValue("@FIN_SITUACAO_LANCAMENTO", "1");
                comandoBanco.Parameters.AddWithValue("@FIN_TRANSACOES", Documento);
                #endregion

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ INICIO DOS PONTOS NFCE ]

        #region [ salvarXMLNFCe ]
        /// <summary>
        /// Saves an NFC-e on the TRANSACOES_OS row: this method has no Origem and always uses that
        /// table. The same markup of xmlNFe is written to both TRA_NFE_XML_PROC and
        /// TRA_NFE_XML_ASSINADO, and no protocol is set; salvarXMLProc or salvarProtocolo with
        /// Origem "2" are the methods here that fill TRA_NFE_PROT_AUTO for this table.
        /// </summary>
        public string salvarXMLNFCe(string Documento, string conectar, XmlDocument xmlNFe, string chNFe, string forma, string tipo, string finalidade, string versao)
        {
            try
            {
                strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_XML_ASSINADO=@TRA_NFE_XML_ASSINADO, TRA_NFE_FORMA_ENVIO=@TRA_NFE_FORMA_ENVIO, TRA_NFE_TIPO_ENVIO=@TRA_NFE_TIPO_ENVIO, TRA_NFE_FINALIDADE=@TRA_NFE_FINALIDADE, TRA_NFE_VER=@TRA_NFE_VER WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // Both XML columns receive the same string, so right after this call they hold
                // identical text until one of them is updated by another method.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_PROC", xmlNFe.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", chNFe);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_ASSINADO", xmlNFe.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_FORMA_ENVIO", forma);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_TIPO_ENVIO", tipo);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_FINALIDADE", finalidade);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_VER", versao);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarXMLNFCeCOPIA ]
        /// <summary>
        /// Writes only TRA_NFE_XML_ASSINADO on the selected row. Origem is a string here, compared
        /// exactly with "1", "2" and "3", so values such as " 1" or "01" match none of them.
        /// </summary>
        public string salvarXMLNFCeCOPIA(string Documento, string Origem, string conectar, XmlDocument xmlNFe)
        {
            try
            {
                if (Origem == "1")
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_ASSINADO=@TRA_NFE_XML_ASSINADO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "2")
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_ASSINADO=@TRA_NFE_XML_ASSINADO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "3")
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_XML_ASSINADO=@TRA_NFE_XML_ASSINADO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }


                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_ASSINADO", xmlNFe.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ inserirIBPT ]
        /// <summary>
        /// Inserts one row of the tax reference table. nacional to municipal are parsed as doubles
        /// and vigenciaInicio and vigenciaFim as dates, all with the current culture, so a "," or
        /// "." decimal must match the machine's settings. A value that does not parse stops the
        /// insert.
        /// </summary>
        public string inserirIBPT(string conectar, string ncm, string ex, string tipo, string descricao, string nacional, string importados, string estadual, string municipal, string vigenciaInicio, string vigenciaFim, string versao, string fonte)
        {
            // Builds the INSERT for the NCM table; the column and VALUES lists must keep the same
            // order, with one parameter per placeholder.
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO NCM(");
                SQL.Append("NCM,");
                SQL.Append("EX,");
                SQL.Append("TIPO,");
                SQL.Append("DESCRICAO,");
                SQL.Append("NACIONAL,");
                SQL.Append("IMPORTADOS,");
                SQL.Append("ESTADUAL,");
                SQL.Append("MUNICIPAL,");
                SQL.Append("VIGENCIAINICIO,");
                SQL.Append("VIGENCIAFIM,");
                SQL.Append("VERSAO,");
                SQL.Append("FONTE)");
                SQL.Append(" VALUES(");
                SQL.Append("@NCM,");
                SQL.Append("@EX,");
                SQL.Append("@TIPO,");
                SQL.Append("@DESCRICAO,");
                SQL.Append("@NACIONAL,");
                SQL.Append("@IMPORTADOS,");
                SQL.Append("@ESTADUAL,");
                SQL.Append("@MUNICIPAL,");
                SQL.Append("@VIGENCIAINICIO,");
                SQL.Append("@VIGENCIAFIM,");
                SQL.Append("@VERSAO,");
                SQL.Append("@FONTE)");

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(SQL.ToString(), conectarBanco);

                #region []

                comandoBanco.Parameters.AddWithValue("@NCM", ncm);
                comandoBanco.Parameters.AddWithValue("@EX", ex);
                comandoBanco.Parameters.AddWithValue("@TIPO", tipo);
                comandoBanco.Parameters.AddWithValue("@DESCRICAO", descricao);
                comandoBanco.Parameters.AddWithValue("@NACIONAL", Convert.ToDouble(nacional));
                comandoBanco.Parameters.AddWithValue("@IMPORTADOS", Convert.ToDouble(importados));
                comandoBanco.Parameters.AddWithValue("@ESTADUAL", Convert.ToDouble(estadual));
                comandoBanco.Parameters.AddWithValue("@MUNICIPAL", Convert.ToDouble(municipal));
                // Convert.ToDateTime also returns DateTime.MinValue for a null string, and that
                // value is outside the SQL datetime range AddWithValue infers, so the insert then
                // fails in the inner catch.
                comandoBanco.Parameters.AddWithValue("@VIGENCIAINICIO", Convert.ToDateTime(vigenciaInicio));
                comandoBanco.Parameters.AddWithValue("@VIGENCIAFIM", Convert.ToDateTime(vigenciaFim));
                comandoBanco.Parameters.AddWithValue("@VERSAO", versao);
                comandoBanco.Parameters.AddWithValue("@FONTE", fonte);
                #endregion

                int registro = 0;
                
                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ inserirCEST ]
        /// <summary>
        /// Inserts one CEST row with its NCM and description, all as strings. The statement does no
        /// duplicate check, so repeated calls with the same code add repeated rows unless the table
        /// rejects them.
        /// </summary>
        public string inserirCEST(string conectar, string cest, string ncm, string descricao)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO CEST(");
                SQL.Append("CEST,");
                SQL.Append("NCM,");
                SQL.Append("DESCRICAO)");
                SQL.Append(" VALUES(");
                SQL.Append("@CEST,");
                SQL.Append("@NCM,");
                SQL.Append("@DESCRICAO)");

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(SQL.ToString(), conectarBanco);

                #region []

                comandoBanco.Parameters.AddWithValue("@CEST", cest);
                comandoBanco.Parameters.AddWithValue("@NCM", ncm);
                comandoBanco.Parameters.AddWithValue("@DESCRICAO", descricao);
                #endregion

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ Carregar NFe SQL Direto ]

        /// <summary>
        /// Returns the processed XML text of one transaction without touching disk. Origem is a
        /// string: "1" sales, "2" TRANSACOES_OS, "3" purchases. The result is the XML, an empty
        /// string when the row exists but the column is NULL, null when no row matches, or an error
        /// message.
        /// </summary>
        public string puxarXMLNFe(string Documento, string Origem, string conectar)
        {
            try
            {
                if (Origem == "1")
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE FROM TRANSACOES_VENDAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == "2")
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE, TRA_NFE_MODELO FROM TRANSACOES_OS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }
                else if (Origem == "3")
                {
                    strSQL = "SELECT TRA_DOCUMENTO, TRA_NFE_XML_PROC, TRA_NFE_XML_CANC, TRA_NFE_CHAVE FROM TRANSACOES_COMPRAS WHERE (TRA_DOCUMENTO = @TRA_DOCUMENTO)";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);
                SqlDataReader resultadoComando;

                string puxarXml = null;

                #region [Buscar o arquivo no banco de dados eBuscar NomeArquivo]

                try
                {
                    conectarBanco.Open();
                    resultadoComando = comandoBanco.ExecuteReader();

                    // With several matching rows the XML of the last one read is returned.
                    while (resultadoComando.Read())
                    {
                        puxarXml = resultadoComando["TRA_NFE_XML_PROC"].ToString();
                    }

                    resultadoComando.Close();
                }
                catch (Exception comandoSql)
                {
                    // The error text comes back in the same string slot as the XML, so a caller
                    // that parses the result as XML must first tell the two apart.
                    return comandoSql.Message + " " + this.ToString();
                }
                finally
                {
                    conectarBanco.Close();
                }
                #endregion

                if (puxarXml != null)
                {                   
                    return puxarXml;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }            
        }

        #endregion
               
        #region [ salvarXMLProc ]
        /// <summary>
        /// Updates processed XML, key and authorization protocol of the selected row, with Origem
        /// as the strings "1", "2" or "3"; it writes the same three columns as salvarImpNFe, which
        /// takes an int instead.
        /// </summary>
        public string salvarXMLProc(string Documento, string Origem, string conectar, XmlDocument xmlNFe, string nProtocolo, string nChave)
        {
            try
            {
                if (Origem == "1")
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "2")
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "3")
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_XML_PROC=@TRA_NFE_XML_PROC, TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                // xmlNFe must not be null; the NullReferenceException would be thrown before Open
                // and returned by the outer catch.
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_XML_PROC", xmlNFe.InnerXml);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_PROT_AUTO", nProtocolo);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", nChave);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }

            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #region [ salvarProtocolo ]
        /// <summary>
        /// Updates only the key and the authorization protocol, leaving every XML column unchanged.
        /// Origem uses the same string values as salvarXMLProc, and the result is the number of
        /// rows updated as text.
        /// </summary>
        public string salvarProtocolo(string Documento, string Origem, string conectar, string nProtocolo, string nChave)
        {
            try
            {
                if (Origem == "1")
                {
                    strSQL = @"UPDATE TRANSACOES_VENDAS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "2")
                {
                    strSQL = @"UPDATE TRANSACOES_OS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }
                else if (Origem == "3")
                {
                    strSQL = @"UPDATE TRANSACOES_COMPRAS SET TRA_NFE_CHAVE=@TRA_NFE_CHAVE, TRA_NFE_PROT_AUTO=@TRA_NFE_PROT_AUTO WHERE TRA_DOCUMENTO=@TRA_DOCUMENTO";
                }

                SqlConnection conectarBanco = new SqlConnection(conectar); //conecta com o banco de dados

                SqlCommand comandoBanco = new SqlCommand(strSQL, conectarBanco);

                comandoBanco.Parameters.AddWithValue("@TRA_NFE_PROT_AUTO", nProtocolo);
                comandoBanco.Parameters.AddWithValue("@TRA_NFE_CHAVE", nChave);
                comandoBanco.Parameters.AddWithValue("@TRA_DOCUMENTO", Documento);

                int registro = 0;

                try
                {
                    conectarBanco.Open();
                    // "0" means no row has that TRA_DOCUMENTO in the chosen table, or Origem
                    // matched none of the three strings.
                    registro = comandoBanco.ExecuteNonQuery();

                    return registro.ToString();
                }
                catch (Exception erroModificar)
                {//capta o erro caso ocorra
                    return erroModificar.Message + " - " + this.ToString();
                }
                finally
                { //fecha a conexão com o banco de dados na memória
                    conectarBanco.Close();
                }

            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
        #endregion

        #endregion

    }
}
