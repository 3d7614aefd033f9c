namespace Servidores;

// Stand-in placeholder: not written yet.
static class ServidorSmtp
{
    public static Task Iniciar(int porta, string pasta) => Task.Delay(Timeout.Infinite);
}
