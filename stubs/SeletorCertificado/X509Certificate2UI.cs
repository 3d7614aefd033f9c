// Stand-in for the Windows certificate picker (System.Security's
// X509Certificate2UI.SelectFromCollection), which Mono leaves unimplemented; for development and
// tests on this machine only. alleZo.csproj compiles it into alleZo when not building on Windows,
// and this source type then takes precedence over the framework's (warning CS0436). A small
// WinForms dialog lists the certificates it is given (subject, issuer, valid until); OK returns
// the chosen ones, Cancel or closing the window an empty collection.
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            X509Certificate2Collection escolhidos = new X509Certificate2Collection();
            using (Form janela = new Form())
            {
                janela.Text = title;
                janela.ClientSize = new Drawing.Size(640, 260);
                janela.StartPosition = FormStartPosition.CenterScreen;
                janela.MinimizeBox = janela.MaximizeBox = false;
                janela.Padding = new Padding(8);

                ListView lista = new ListView();
                lista.View = View.Details;
                lista.FullRowSelect = true;
                lista.HideSelection = false;
                lista.MultiSelect = selectionFlag == X509SelectionFlag.MultiSelection;
                lista.Dock = DockStyle.Fill;
                lista.Columns.Add("Subject", 300);
                lista.Columns.Add("Issuer", 210);
                lista.Columns.Add("Valid until", 110);
                foreach (X509Certificate2 certificado in certificates)
                {
                    ListViewItem item = new ListViewItem(new[] { certificado.Subject, certificado.Issuer, certificado.NotAfter.ToShortDateString() });
                    item.Tag = certificado;
                    lista.Items.Add(item);
                }

                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                Button cancelar = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel botoes = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                botoes.Controls.Add(cancelar);
                botoes.Controls.Add(ok);
                Label texto = new Label { Text = message, Dock = DockStyle.Top, Height = 26, TextAlign = Drawing.ContentAlignment.MiddleLeft };

                // Docking is laid out from the last control added, so the list takes what is left.
                janela.Controls.Add(lista);
                janela.Controls.Add(botoes);
                janela.Controls.Add(texto);
                janela.AcceptButton = ok;
                janela.CancelButton = cancelar;

                if (janela.ShowDialog() == DialogResult.OK)
                    foreach (ListViewItem item in lista.SelectedItems)
                        escolhidos.Add((X509Certificate2)item.Tag);
            }
            return escolhidos;
        }
    }
}
