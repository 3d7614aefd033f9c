// Stand-in for the e-mail provider's SMTP server, for development and tests only: plain SMTP
// (RFC 5321) on 127.0.0.1, no TLS, with AUTH LOGIN and PLAIN (RFC 4954; any non-empty user and
// password are taken). EHLO/HELO, AUTH, MAIL, RCPT, DATA, RSET, NOOP, QUIT; MAIL needs AUTH first.
// Each message received is saved as it came (dot-stuffing undone, a Return-Path line added) as
// an .eml file in the folder "emails" under the data folder.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Servidores;

static class ServidorSmtp
{
    static long sequencia;

    public static async Task Iniciar(int porta, string pasta)
    {
        string caixa = Path.Combine(pasta, "emails");
        Directory.CreateDirectory(caixa);
        await Ouvinte.IniciarTcp(porta, cliente => _ = Atender(cliente, caixa));
    }

    static async Task Atender(TcpClient cliente, string caixa)
    {
        using var conexao = cliente;
        var fluxo = cliente.GetStream();
        // Latin-1 maps each byte to one char and back, so 8-bit messages are saved unchanged.
        var leitor = new StreamReader(fluxo, Encoding.Latin1);
        var escritor = new StreamWriter(fluxo, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
        string usuario = null, remetente = null;
        var destinatarios = new List<string>();
        await escritor.WriteLineAsync("220 127.0.0.1 ESMTP");
        string linha;
        while ((linha = await leitor.ReadLineAsync()) != null)
        {
            int espaco = linha.IndexOf(' ');
            string comando = (espaco < 0 ? linha : linha[..espaco]).ToUpperInvariant();
            string argumento = espaco < 0 ? "" : linha[(espaco + 1)..].Trim();
            string resposta;
            switch (comando)
            {
                case "EHLO":
                    resposta = "250-127.0.0.1\r\n250-AUTH LOGIN PLAIN\r\n250 8BITMIME";
                    remetente = null;
                    destinatarios.Clear();
                    break;
                // Unlike EHLO here, HELO leaves the sender and recipients in place, whereas RFC
                // 5321 has both commands clear the transaction as RSET does.
                case "HELO":
                    resposta = "250 127.0.0.1";
                    break;
                case "AUTH":
                    if (usuario != null)
                        resposta = "503 5.5.1 Already authenticated";
                    else
                        (usuario, resposta) = await Autenticar(argumento, leitor, escritor);
                    break;
                case "MAIL":
                    if (usuario == null)
                        resposta = "530 5.7.0 Authentication required";
                    else if (!argumento.StartsWith("FROM:", StringComparison.OrdinalIgnoreCase))
                        resposta = "501 5.5.4 Syntax: MAIL FROM:<address>";
                    else
                    {
                        remetente = Endereco(argumento[5..]);
                        destinatarios.Clear();
                        resposta = "250 2.1.0 OK";
                    }
                    break;
                case "RCPT":
                    if (remetente == null)
                        resposta = "503 5.5.1 Need MAIL command";
                    else if (!argumento.StartsWith("TO:", StringComparison.OrdinalIgnoreCase) || Endereco(argumento[3..]) == "")
                        resposta = "501 5.5.4 Syntax: RCPT TO:<address>";
                    else
                    {
                        destinatarios.Add(Endereco(argumento[3..]));
                        resposta = "250 2.1.5 OK";
                    }
                    break;
                case "DATA":
                    if (destinatarios.Count == 0)
                    {
                        resposta = "503 5.5.1 Need RCPT command";
                        break;
                    }
                    await escritor.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var mensagem = new StringBuilder("Return-Path: <" + remetente + ">\r\n");
                    while ((linha = await leitor.ReadLineAsync()) != null && linha != ".")
                        mensagem.Append(linha.StartsWith('.') ? linha[1..] : linha).Append("\r\n");
                    if (linha == null)
                        return;
                    string nome = $"{DateTime.Now:yyyyMMdd-HHmmss}-{Interlocked.Increment(ref sequencia)}.eml";
                    await File.WriteAllTextAsync(Path.Combine(caixa, nome), mensagem.ToString(), Encoding.Latin1);
                    remetente = null;
                    destinatarios.Clear();
                    resposta = "250 2.0.0 OK queued as " + nome;
                    break;
                case "RSET":
                    remetente = null;
                    destinatarios.Clear();
                    resposta = "250 2.0.0 OK";
                    break;
                case "NOOP":
                    resposta = "250 2.0.0 OK";
                    break;
                case "QUIT":
                    await escritor.WriteLineAsync("221 2.0.0 Bye");
                    return;
                // VRFY falls through to here and gets 500, whereas RFC 5321 requires servers to
                // implement it, if only to answer 252.
                default:
                    resposta = "500 5.5.2 Command not recognized";
                    break;
            }
            await escritor.WriteLineAsync(resposta);
        }
    }

    /// <summary>AUTH LOGIN or PLAIN, with or without the initial response: the user (null if
    /// refused) and the reply.</summary>
    static async Task<(string, string)> Autenticar(string argumento, StreamReader leitor, StreamWriter escritor)
    {
        string[] partes = argumento.Split(' ', 2);
        string mecanismo = partes[0].ToUpperInvariant();
        if (mecanismo != "LOGIN" && mecanismo != "PLAIN")
            return (null, "504 5.5.4 Unrecognized authentication type");
        // An initial response of "=" is the RFC 4954 form of an empty one, but
        // Convert.FromBase64String rejects it, so it gets 501 instead of being taken as empty.
        string inicial = partes.Length > 1 ? partes[1] : null;
        async Task<string> Pedir(string desafio)
        {
            await escritor.WriteLineAsync("334 " + desafio);
            return await leitor.ReadLineAsync();
        }
        string usuario, senha;
        try
        {
            if (mecanismo == "LOGIN")
            {
                string u = inicial ?? await Pedir(Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
                if (u == "*")
                    return (null, "501 5.7.0 Authentication cancelled");
                usuario = Decodificar(u);
                string s = await Pedir(Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
                if (s == "*")
                    return (null, "501 5.7.0 Authentication cancelled");
                senha = Decodificar(s);
            }
            else
            {
                string p = inicial ?? await Pedir("");
                if (p == "*")
                    return (null, "501 5.7.0 Authentication cancelled");
                // authorization identity NUL user NUL password
                string[] campos = Decodificar(p).Split('\0');
                if (campos.Length != 3)
                    return (null, "501 5.5.2 Malformed PLAIN response");
                usuario = campos[1];
                senha = campos[2];
            }
        }
        catch (FormatException)
        {
            return (null, "501 5.5.2 Cannot decode response");
        }
        if (usuario.Length == 0 || senha.Length == 0)
            return (null, "535 5.7.8 Authentication credentials invalid");
        return (usuario, "235 2.7.0 Authentication successful");
    }

    static string Decodificar(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? ""));

    /// <summary>The address inside &lt;...&gt; (parameters after it are ignored).</summary>
    static string Endereco(string texto)
    {
        texto = texto.Trim();
        int abre = texto.IndexOf('<'), fecha = texto.IndexOf('>');
        return abre >= 0 && fecha > abre ? texto[(abre + 1)..fecha] : texto.Split(' ')[0];
    }
}
