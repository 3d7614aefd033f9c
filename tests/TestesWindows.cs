/*
 * Drives NANO_Class's Windows-facing methods and checks each answer. Certificate choice goes
 * through a helper that answers the picker dialog from a background task. The printer is checked
 * by the file the spooler side writes, and e-mail by the .eml files found in the folder named by
 * EMAILS_RECEBIDOS. Failures come back as the .NET exception message in the result string, while
 * success is the empty string. retornarValidade reflects the last retornarCertificado call, so
 * each certificate test calls them in that order.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using alleZo;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Certificate choice, default printer and e-mail, through the stand-ins of the Windows
    /// certificate picker, the print spooler and the SMTP server (port 2525).
    /// </summary>
    public class TestesWindows
    {
        readonly NANO_Class nano = new NANO_Class();

        /// <summary>The rows (subjects) the last certificate dialog offered.</summary>
        static string[] oferecidos;

        /// <summary>
        /// Makes the call while playing the user at the certificate dialog it opens: waits for the
        /// dialog, then, on its thread, chooses the test certificate's row and presses OK, or
        /// presses Cancel.
        /// </summary>
        static string NoDialogo(Func<string> chamada, bool escolher)
        {
            // Set once chamada returns, so the watcher loop stops even if no dialog ever appears;
            // Volatile keeps the flag visible across both threads.
            bool terminou = false;
            Task usuario = Task.Run(() =>
            {
                Form janela = null;
                // Polls every 100 ms for the first visible form; an InvalidOperationException
                // while enumerating OpenForms is swallowed and the poll simply retried.
                while (janela == null && !Volatile.Read(ref terminou))
                {
                    Thread.Sleep(100);
                    try { janela = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible); }
                    catch (InvalidOperationException) { }
                }
                // Invoke runs the clicks on the dialog's own thread, and an exception raised there
                // comes back to this task; with no window found nothing is done.
                janela?.Invoke((Action)(() =>
                {
                    // Single requires exactly one ListView in the dialog, and the choice below
                    // exactly one row naming the test company.
                    ListView lista = janela.Controls.OfType<ListView>().Single();
                    // Recorded before choosing or cancelling, so rows can be checked either way.
                    oferecidos = lista.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    if (escolher)
                    {
                        lista.Items.Cast<ListViewItem>().Single(i => i.Text.Contains("EMPRESA TESTE LTDA")).Selected = true;
                    }
                    ((Button)(escolher ? janela.AcceptButton : janela.CancelButton)).PerformClick();
                }));
            });
            // Runs on the test thread and returns after the click closes the dialog.
            string resposta = chamada();
            Volatile.Write(ref terminou, true);
            // Waiting rethrows any failure from the task, wrapped in an AggregateException, so a
            // broken dialog fails the test.
            usuario.Wait();
            return resposta;
        }

        [Fact]
        public void CertificadoEscolhidoNoDialogoDaSuaSerieEValidade()
        {
            X509Store loja = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            loja.Open(OpenFlags.ReadWrite);
            // Requires the certificate with this serial to already be in the CurrentUser My store;
            // the test never adds it.
            X509Certificate2 teste = loja.Certificates.Find(X509FindType.FindBySerialNumber, "0A1B2C3D4E5F", false)[0];
            // A signing certificate that expired in 2021 is in the store too, and is not offered.
            X509Certificate2 vencido = new X509Certificate2(File.ReadAllBytes("dados/certificadoVencido.der"));
            // Removed in finally, so a failed assertion does not leave it in the store.
            loja.Add(vencido);
            try
            {
                Assert.Equal("0A1B2C3D4E5F", NoDialogo(nano.retornarCertificado, true));
                Assert.Equal(teste.GetExpirationDateString(), nano.retornarValidade());
                Assert.DoesNotContain(oferecidos, assunto => assunto.Contains("EMPRESA VENCIDA LTDA"));
            }
            finally
            {
                loja.Remove(vencido);
            }
        }

        [Fact]
        public void DialogoCanceladoNaoSelecionaCertificado()
        {
            // Cancelling yields a message instead of a serial, and no certificate is kept, so
            // validity is null.
            Assert.Equal("Nenhum certificado foi Selecionado!", NoDialogo(nano.retornarCertificado, false));
            Assert.Null(nano.retornarValidade());
        }

        [Fact]
        public void ShCertificadoRespondeVazio()
        {
            Assert.Equal("", nano.retornarShCertificado());
        }

        [Fact]
        public void ImpressoraPadraoPassaAoSpooler()
        {
            // Deleting first proves the file read below was written by this call.
            File.Delete("winspool-impressora-padrao.txt");
            Assert.Equal("", nano.retornarImpressoraPadrao("HP LaserJet Recepção"));
            Assert.Equal("HP LaserJet Recepção", File.ReadAllText("winspool-impressora-padrao.txt"));
        }

        [Fact]
        public void EmailChegaComAssuntoCorpoEOsDoisAnexos()
        {
            // The fresh GUID lets the test pick its own message among .eml files left by other
            // runs.
            string assunto = "NF-e-1234-" + Guid.NewGuid().ToString("N");
            Assert.Equal("", nano.retornarEnviarEmail("empresa@teste.com.br", "senha", "cliente@teste.com.br", assunto,
                "<p>Segue a NF-e 1234.</p>", "127.0.0.1", "2525", "dados/nfeFornecedor.xml,dados/anexo.txt", false, "Empresa Teste"));

            string eml = Directory.GetFiles(Environment.GetEnvironmentVariable("EMAILS_RECEBIDOS"), "*.eml")
                .Select(File.ReadAllText).Single(t => t.Contains("Subject: " + assunto + "\r\n"));
            Assert.Contains("<p>Segue a NF-e 1234.</p>", eml);
            foreach (string arquivo in new[] { "nfeFornecedor.xml", "anexo.txt" })
            {
                // An attachment's base64 body runs from its filename header line to the next
                // CRLF-- boundary and must decode to the source bytes.
                string parte = eml.Split(new[] { "filename=" + arquivo + "\r\n" }, StringSplitOptions.None)[1];
                Assert.Equal(File.ReadAllBytes("dados/" + arquivo), Convert.FromBase64String(parte.Substring(0, parte.IndexOf("\r\n--"))));
            }
        }

        [Fact]
        public void EmailSemPortaRespondeOErroDaConversao()
        {
            // An empty port fails integer parsing, and the message is returned rather than thrown.
            Assert.Equal("Input string was not in a correct format.", nano.retornarEnviarEmail("empresa@teste.com.br", "senha",
                "cliente@teste.com.br", "NF-e", "corpo", "127.0.0.1", "", "", false, "Empresa Teste"));
        }

        [Fact]
        public void EmailComAnexoInexistenteRespondeOArquivoQueFalta()
        {
            // The missing file is reported by full path, resolved here against the current
            // directory.
            Assert.Equal("Could not find file \"" + Path.GetFullPath("dados/naoexiste.xml") + "\"", nano.retornarEnviarEmail("empresa@teste.com.br",
                "senha", "cliente@teste.com.br", "NF-e", "corpo", "127.0.0.1", "2525", "dados/naoexiste.xml", false, "Empresa Teste"));
        }

        [Fact]
        public void TesteRespondeONomePelaSenha()
        {
            Assert.Equal("Marcos Almeida Rocha", nano.retornarTeste("eu"));
            Assert.Equal("Helena Duarte Campos", nano.retornarTeste("outra"));
        }
    }
}
