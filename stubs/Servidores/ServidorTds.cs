namespace Servidores;

// Stand-in placeholder: not written yet.
static class ServidorTds
{
    public static Task Iniciar(int porta, string pasta) => Task.Delay(Timeout.Infinite);
}
