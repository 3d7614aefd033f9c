namespace Servidores;

// Stand-in placeholder: not written yet.
static class ServicoNFe
{
    public static Task Iniciar(int porta) => Task.Delay(Timeout.Infinite);
}
