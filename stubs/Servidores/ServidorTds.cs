// Stand-in for Microsoft SQL Server (the ERP's database), for development and tests only: a TDS 7.4
// server for System.Data.SqlClient on 127.0.0.1. PRELOGIN (no encryption), LOGIN7 (any user and
// password; the Initial Catalog picks the database), SQL batches and RPC sp_executesql with
// NVARCHAR (also MAX), INT, FLOAT, DATETIME, BIT and NULL parameters. Every statement goes to
// SQLite (Microsoft.Data.Sqlite): one file <catalog>.db per catalog in the data folder; CREATE and
// DROP DATABASE make and remove that file. Results go back as COLMETADATA/ROW/DONE, typed from the
// declared column types; SQLite's error text comes back as the SQL error.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace Servidores;

static class ServidorTds
{
    static string pasta;
    /// <summary>SQL_Latin1_General_CP1_CI_AS, sent with every character column.</summary>
    static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static async Task Iniciar(int porta, string pasta)
    {
        ServidorTds.pasta = pasta;
        if (!File.Exists(Arquivo("master"))) CriarOuApagar(true, "master");
        await Ouvinte.IniciarTcp(porta, Atender);
    }

    static void Atender(TcpClient cliente)
    {
        using var _ = cliente;
        var rede = cliente.GetStream();
        string catalogo = "master";
        int tamanho = 4096;
        try
        {
            while (Ler(rede) is (byte tipo, byte[] dados))
            {
                var s = new Saida();
                try
                {
                    switch (tipo)
                    {
                        case 0x12: PreLogin(s); break;
                        case 0x10: tamanho = Login(s, dados, ref catalogo); break;
                        case 0x01: Executar(s, catalogo, Encoding.Unicode.GetString(dados, Cabecalhos(dados), dados.Length - Cabecalhos(dados)), null); break;
                        case 0x03: Rpc(s, catalogo, dados); break;
                        // Attention gets only the acknowledging DONE (status 0x20). Each message
                        // runs to its end before the next one is read, so nothing is ever
                        // cancelled here. SQL Server, by contrast, stops the request that is still
                        // running.
                        case 0x06: s.Done(0xFD, 0x20, 0, 0); break; // attention
                        default: throw new NotSupportedException($"Pacote TDS não atendido: 0x{tipo:X2}.");
                    }
                }
                catch (Exception ex) when (ex is not IOException)
                {
                    s = new Saida();
                    s.Erro(50000, ex.Message);
                    s.Done(0xFD, 0x02, 0, 0);
                }
                Escrever(rede, s.Bytes(), tamanho);
            }
        }
        catch (IOException) { }
    }

    /// <summary>One message: the packets up to the one marked end-of-message; null at end of stream.</summary>
    static (byte, byte[])? Ler(Stream rede)
    {
        var dados = new MemoryStream();
        byte[] cab = new byte[8];
        while (true)
        {
            if (!LerTudo(rede, cab)) return null;
            byte[] corpo = new byte[(cab[2] << 8 | cab[3]) - 8];
            if (!LerTudo(rede, corpo)) return null;
            dados.Write(corpo);
            if ((cab[1] & 1) != 0) return (cab[0], dados.ToArray());
        }
    }

    static bool LerTudo(Stream rede, byte[] b)
    {
        try { rede.ReadExactly(b); return true; }
        catch (EndOfStreamException) { return false; }
    }

    static void Escrever(Stream rede, byte[] dados, int tamanho)
    {
        int pos = 0, id = 1;
        do
        {
            int n = Math.Min(tamanho - 8, dados.Length - pos);
            bool ultimo = pos + n == dados.Length;
            rede.Write(new byte[] { 0x04, (byte)(ultimo ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x34, (byte)id++, 0 });
            rede.Write(dados, pos, n);
            pos += n;
        } while (pos < dados.Length);
    }

    /// <summary>Size of ALL_HEADERS at the start of a batch or RPC (its first DWORD).</summary>
    static int Cabecalhos(byte[] d) => BitConverter.ToInt32(d, 0);

    static void PreLogin(Saida s)
    {
        // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then the terminator.
        byte[][] opcoes = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int pos = opcoes.Length * 5 + 1;
        for (int i = 0; i < opcoes.Length; i++)
        {
            s.W.Write((byte)i);
            s.W.Write(new[] { (byte)(pos >> 8), (byte)pos, (byte)0, (byte)opcoes[i].Length });
            pos += opcoes[i].Length;
        }
        s.W.Write((byte)0xFF);
        foreach (var o in opcoes) s.W.Write(o);
    }

    static int Login(Saida s, byte[] d, ref string catalogo)
    {
        int tamanho = BitConverter.ToInt32(d, 8);
        string banco = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
        string usuario = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 40), BitConverter.ToUInt16(d, 42) * 2);
        if (banco == "") banco = "master";
        if (!File.Exists(Arquivo(banco)))
        {
            s.Erro(4060, $"Cannot open database \"{banco}\" requested by the login. The login failed.", 11);
            s.Erro(18456, $"Login failed for user '{usuario}'.", 14);
            s.Done(0xFD, 0x02, 0, 0);
            return 4096;
        }
        catalogo = banco;
        s.EnvChange(1, Encoding.Unicode.GetBytes(banco), Encoding.Unicode.GetBytes("master"), true);
        s.EnvChange(7, collation, Array.Empty<byte>(), false);
        // The packet size the client asks for is granted exactly as sent and is then used to split
        // every reply. SQL Server keeps it within 512 to 32767 bytes instead.
        s.EnvChange(4, Encoding.Unicode.GetBytes(tamanho.ToString()), Encoding.Unicode.GetBytes("4096"), true);
        byte[] nome = Encoding.Unicode.GetBytes("Servidores TDS");
        s.W.Write((byte)0xAD);
        s.W.Write((ushort)(1 + 4 + 1 + nome.Length + 4));
        s.W.Write(new byte[] { 1, 0x74, 0, 0, 0x04, (byte)(nome.Length / 2) });
        s.W.Write(nome);
        s.W.Write(new byte[] { 16, 0, 0x07, 0xD0 });
        s.Done(0xFD, 0, 0, 0);
        return tamanho;
    }

    static string Arquivo(string catalogo)
    {
        if (!Regex.IsMatch(catalogo, @"^\w+$")) throw new ArgumentException($"Nome de catálogo inválido: '{catalogo}'.");
        return Path.Combine(pasta, catalogo.ToLowerInvariant() + ".db");
    }

    /// <summary>RPC: only sp_executesql (procedure id 10), which is what SqlClient sends for a
    /// command with parameters.</summary>
    static void Rpc(Saida s, string catalogo, byte[] d)
    {
        int p = Cabecalhos(d);
        ushort n = BitConverter.ToUInt16(d, p); p += 2;
        string proc = n == 0xFFFF ? "#" + BitConverter.ToUInt16(d, p) : Encoding.Unicode.GetString(d, p, n * 2);
        p += n == 0xFFFF ? 2 : n * 2;
        p += 2; // option flags
        var valores = new List<(string, object)>();
        while (p < d.Length)
        {
            string nome = Encoding.Unicode.GetString(d, p + 1, d[p] * 2);
            p += 1 + d[p] * 2 + 1; // name, status flags
            valores.Add((nome.Trim(), Valor(d, ref p)));
        }
        // Only sp_executesql runs here. Every other procedure name gets error 2812, whereas SQL
        // Server would run any procedure defined in the database.
        if ((proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) || valores.Count == 0)
        {
            s.Erro(2812, $"Could not find stored procedure '{proc}'.");
            s.Done(0xFE, 0x02, 0, 0);
            return;
        }
        Executar(s, catalogo, (string)valores[0].Item2, valores.Skip(2).ToList());
    }

    /// <summary>Reads one parameter's TYPE_INFO and value.</summary>
    static object Valor(byte[] d, ref int p)
    {
        byte tipo = d[p++];
        switch (tipo)
        {
            case 0x26: case 0x6D: case 0x6F: case 0x68: // INTN, FLTN, DATETIMN, BITN
                int len = d[p + 1]; p += 2;
                int i = p; p += len;
                if (len == 0) return null;
                return (tipo, len) switch
                {
                    (0x26, 1) or (0x68, _) => (long)d[i],
                    (0x26, 2) => (long)BitConverter.ToInt16(d, i),
                    (0x26, 4) => (long)BitConverter.ToInt32(d, i),
                    (0x26, _) => BitConverter.ToInt64(d, i),
                    (0x6D, 4) => (double)BitConverter.ToSingle(d, i),
                    (0x6D, _) => BitConverter.ToDouble(d, i),
                    _ => Data(new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, i)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, i + 4) / 0.3))),
                };
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
                ushort max = BitConverter.ToUInt16(d, p); p += 2 + 5;
                byte[] b = max == 0xFFFF ? Plp(d, ref p) : Curto(d, ref p);
                return b == null ? null : tipo >= 0xE7 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            case 0x63: case 0x23: // NTEXT, TEXT
                p += 4 + 5;
                int tam = BitConverter.ToInt32(d, p); p += 4;
                if (tam < 0) return null;
                p += tam;
                return tipo == 0x63 ? Encoding.Unicode.GetString(d, p - tam, tam) : Encoding.Latin1.GetString(d, p - tam, tam);
            default:
                throw new NotSupportedException($"Tipo de parâmetro TDS não atendido: 0x{tipo:X2}.");
        }
    }

    /// <summary>ISO text that sorts like the dates, midnight as the bare date, so that a column
    /// compares with a date given as text ('2026-01-31') as SQL Server compares them.</summary>
    static string Data(DateTime t) => t.ToString(t.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", inv);

    static byte[] Curto(byte[] d, ref int p)
    {
        ushort n = BitConverter.ToUInt16(d, p); p += 2;
        if (n == 0xFFFF) return null;
        p += n;
        return d[(p - n)..p];
    }

    static byte[] Plp(byte[] d, ref int p)
    {
        ulong total = BitConverter.ToUInt64(d, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var m = new MemoryStream();
        for (int n; (n = BitConverter.ToInt32(d, p)) != 0; p += n) { p += 4; m.Write(d, p, n); }
        p += 4;
        return m.ToArray();
    }

    /// <summary>Runs a batch (valores null) or the statement of an sp_executesql on the catalog's
    /// SQLite file and writes its results.</summary>
    static void Executar(Saida s, string catalogo, string sql, List<(string, object)> valores)
    {
        byte fim = valores == null ? (byte)0xFD : (byte)0xFE; // DONE or DONEPROC
        byte meio = valores == null ? (byte)0xFD : (byte)0xFF; // DONE or DONEINPROC
        try
        {
            var banco = Regex.Match(sql, @"^\s*(CREATE|DROP)\s+DATABASE\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
            if (banco.Success)
            {
                CriarOuApagar(banco.Groups[1].Value.ToUpperInvariant() == "CREATE", banco.Groups[2].Value);
                s.Done(fim, 0, 0, 0);
                return;
            }
            // Each batch opens its own SQLite connection and closes it at the end. Session state
            // such as an open transaction or a temporary table therefore does not carry over to
            // the next batch, unlike SQL Server, where it lasts as long as the connection.
            using var conexao = new SqliteConnection($"Data Source={Arquivo(catalogo)};Mode=ReadWrite;Pooling=False");
            conexao.Open();
            using var comando = conexao.CreateCommand();
            // T-SQL's NVARCHAR(MAX)/VARCHAR(MAX) is plain text for SQLite.
            comando.CommandText = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
            foreach (var (nome, valor) in valores ?? new())
                comando.Parameters.AddWithValue(nome, valor ?? DBNull.Value);
            using var leitor = comando.ExecuteReader();
            do
            {
                if (leitor.FieldCount > 0) Resultado(s, conexao, leitor, meio);
            } while (leitor.NextResult());
            // DONE carries the row count of INSERT, UPDATE and DELETE (ExecuteNonQuery's answer).
            string verbo = Regex.Match(sql, @"^[\s(]*(\w+)").Groups[1].Value.ToUpperInvariant();
            ushort cmd = verbo switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
            if (valores != null && cmd != 0) s.Done(meio, 0x11, cmd, leitor.RecordsAffected);
            if (valores != null) { s.W.Write((byte)0x79); s.W.Write(0); } // RETURNSTATUS
            s.Done(fim, (ushort)(valores == null && cmd != 0 ? 0x10 : 0), cmd, leitor.RecordsAffected);
        }
        catch (Exception ex)
        {
            // Error numbers are 50000 plus SQLite's result code (50001 for a generic
            // SQLITE_ERROR), so they do not match SQL Server's own numbers, such as 208 for an
            // unknown table.
            s.Erro(ex is SqliteException e ? 50000 + e.SqliteErrorCode : 50000, ex.Message);
            s.Done(fim, 0x02, 0, 0);
        }
    }

    static void CriarOuApagar(bool criar, string nome)
    {
        string arquivo = Arquivo(nome);
        if (criar && File.Exists(arquivo)) throw new InvalidOperationException($"Database '{nome}' already exists. Choose a different database name.");
        if (!criar && !File.Exists(arquivo)) throw new InvalidOperationException($"Cannot drop the database '{nome}', because it does not exist or you do not have permission.");
        if (criar) using (var c = new SqliteConnection($"Data Source={arquivo};Pooling=False")) c.Open();
        else File.Delete(arquivo);
    }

    /// <summary>One result set: column types from the declared types (the value's type for an
    /// expression), then every row, then DONE with the row count.</summary>
    static void Resultado(Saida s, SqliteConnection conexao, SqliteDataReader leitor, byte done)
    {
        // The declared type as written (DECIMAL(15,2)) comes from the column's table; an
        // expression takes the type of its first value.
        var esquema = leitor.GetSchemaTable();
        string[] tipos = new string[leitor.FieldCount];
        for (int i = 0; i < tipos.Length; i++)
            if (esquema.Rows[i]["BaseTableName"] is string tabela && tabela != "")
                raw.sqlite3_table_column_metadata(conexao.Handle, "main", tabela, (string)esquema.Rows[i]["BaseColumnName"], out tipos[i], out _, out _, out _, out _);
        var linhas = new List<object[]>();
        while (leitor.Read())
        {
            for (int i = 0; i < tipos.Length; i++) tipos[i] ??= leitor.GetDataTypeName(i);
            var linha = new object[leitor.FieldCount];
            leitor.GetValues(linha);
            linhas.Add(linha);
        }
        var colunas = tipos.Select(Coluna.De).ToArray();
        var corpo = new Saida();
        foreach (var linha in linhas)
        {
            corpo.W.Write((byte)0xD1);
            for (int i = 0; i < colunas.Length; i++) colunas[i].Escrever(corpo.W, linha[i]);
        }
        s.W.Write((byte)0x81);
        s.W.Write((ushort)colunas.Length);
        for (int i = 0; i < colunas.Length; i++)
        {
            s.W.Write(0); // user type
            // Every column is described as nullable, whatever its table declares; SQL Server
            // reports each column's real nullability.
            s.W.Write((ushort)0x0009); // nullable, updateable unknown
            colunas[i].Tipo(s.W);
            s.BVarChar(leitor.GetName(i));
        }
        s.W.Write(corpo.Bytes());
        s.Done(done, 0x11, 0xC1, linhas.Count);
    }

    /// <summary>How a column goes on the wire: INTN, FLTN, DECIMALN, DATETIMN, BITN or NVARCHAR(MAX).</summary>
    record Coluna(char Tipo_, byte Precisao = 0, byte Escala = 0)
    {
        public static Coluna De(string declarado)
        {
            string t = (declarado ?? "").ToUpperInvariant();
            // Every type containing INT except BIGINT, including TINYINT and SMALLINT, goes out as
            // a 4-byte INTN. SQL Server sends those two with lengths 1 and 2.
            if (t.Contains("INT")) return new Coluna(t.Contains("BIGINT") ? 'l' : 'i');
            if (t.Contains("DATE") || t.Contains("TIME")) return new Coluna('d');
            if (t.Contains("BIT")) return new Coluna('b');
            if (t.Contains("FLOAT") || t.Contains("REAL") || t.Contains("DOUBLE")) return new Coluna('f');
            if (t.Contains("DEC") || t.Contains("NUMERIC") || t.Contains("MONEY"))
            {
                var m = Regex.Match(t, @"\((\d+)\s*(?:,\s*(\d+))?\)");
                return new Coluna('n', m.Success ? byte.Parse(m.Groups[1].Value) : (byte)18,
                    m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : t.Contains("MONEY") ? (byte)4 : (byte)0);
            }
            // A declared type that none of the tests above fit, such as TEXT, VARCHAR(20) or a
            // blank type, goes out as NVARCHAR(MAX). The client therefore sees a MAX length where
            // SQL Server would report the declared one.
            return new Coluna('s');
        }

        public void Tipo(BinaryWriter w)
        {
            switch (Tipo_)
            {
                case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                case 'n': w.Write(new byte[] { 0x6A, 17, Precisao, Escala }); break;
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(collation); break;
            }
        }

        public void Escrever(BinaryWriter w, object v)
        {
            bool nulo = v == null || v is DBNull;
            switch (Tipo_)
            {
                case 's':
                    if (nulo) { w.Write(ulong.MaxValue); return; }
                    byte[] b = Encoding.Unicode.GetBytes(Convert.ToString(v, inv));
                    w.Write((ulong)b.Length);
                    if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                    w.Write(0);
                    return;
                case 'n' when !nulo:
                    decimal d = Math.Round(Convert.ToDecimal(v, inv), Escala);
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, Escala)));
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1));
                    w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    return;
                case 'd' when !nulo:
                    DateTime t = v is string texto ? DateTime.Parse(texto, inv) : Convert.ToDateTime(v, inv);
                    w.Write((byte)8);
                    w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                    return;
                case 'i' when !nulo: w.Write((byte)4); w.Write(Convert.ToInt32(v, inv)); return;
                case 'l' when !nulo: w.Write((byte)8); w.Write(Convert.ToInt64(v, inv)); return;
                case 'f' when !nulo: w.Write((byte)8); w.Write(Convert.ToDouble(v, inv)); return;
                case 'b' when !nulo: w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v, inv) != 0 ? 1 : 0)); return;
                default: w.Write((byte)0); return;
            }
        }
    }

    /// <summary>A response being built: the token stream of one message.</summary>
    class Saida
    {
        readonly MemoryStream m = new();
        public readonly BinaryWriter W;
        public Saida() => W = new BinaryWriter(m);
        public byte[] Bytes() { W.Flush(); return m.ToArray(); }

        public void BVarChar(string t) { W.Write((byte)t.Length); W.Write(Encoding.Unicode.GetBytes(t)); }

        public void Done(byte token, ushort status, ushort cmd, long linhas)
        {
            W.Write(token); W.Write(status); W.Write(cmd); W.Write(Math.Max(linhas, 0));
        }

        public void EnvChange(byte tipo, byte[] novo, byte[] antigo, bool texto)
        {
            int f = texto ? 2 : 1; // B_VARCHAR lengths count characters, B_VARBYTE bytes
            W.Write((byte)0xE3); W.Write((ushort)(3 + novo.Length + antigo.Length));
            W.Write(tipo); W.Write((byte)(novo.Length / f)); W.Write(novo); W.Write((byte)(antigo.Length / f)); W.Write(antigo);
        }

        public void Erro(int numero, string mensagem, byte classe = 16)
        {
            byte[] msg = Encoding.Unicode.GetBytes(mensagem), servidor = Encoding.Unicode.GetBytes("Servidores");
            W.Write((byte)0xAA);
            W.Write((ushort)(4 + 1 + 1 + 2 + msg.Length + 1 + servidor.Length + 1 + 4));
            W.Write(numero); W.Write((byte)1); W.Write(classe);
            W.Write((ushort)(msg.Length / 2)); W.Write(msg);
            W.Write((byte)(servidor.Length / 2)); W.Write(servidor);
            W.Write((byte)0); W.Write(1);
        }
    }
}
