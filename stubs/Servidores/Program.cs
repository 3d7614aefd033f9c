// Stand-ins, only for development and tests on this machine (not the real services): one program
// that listens on 127.0.0.1 for the bank's collection API (8081), the NF-e/NFC-e/NFS-e web
// services (8082), SQL Server (14330) and the e-mail provider's SMTP server (2525).
// Usage: Servidores [data folder]  (SQLite catalogs and received e-mails go there).
using Servidores;

string pasta = Path.GetFullPath(args.Length > 0 ? args[0] : "dados-servidores");
Directory.CreateDirectory(pasta);

await Task.WhenAll(
    ApiBanco.Iniciar(8081),
    ServicoNFe.Iniciar(8082),
    ServidorTds.Iniciar(14330, pasta),
    ServidorSmtp.Iniciar(2525, pasta));

/// <summary>The stand-ins' listeners: 127.0.0.1 only, each request or connection handed to atender on its own task.</summary>
static class Ouvinte
{
    public static async Task Iniciar(int porta, Action<System.Net.HttpListenerContext> atender)
    {
        var ouvinte = new System.Net.HttpListener();
        ouvinte.Prefixes.Add($"http://127.0.0.1:{porta}/");
        ouvinte.Start();
        while (true)
        {
            var contexto = await ouvinte.GetContextAsync();
            _ = Task.Run(() => atender(contexto));
        }
    }

    public static async Task IniciarTcp(int porta, Action<System.Net.Sockets.TcpClient> atender)
    {
        var ouvinte = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, porta);
        ouvinte.Start();
        while (true)
        {
            var cliente = await ouvinte.AcceptTcpClientAsync();
            _ = Task.Run(() => atender(cliente));
        }
    }
}
