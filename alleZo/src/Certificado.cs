/*
 * Looks up and selects X.509 certificates from the current user's personal Windows store.
 * SelecionarCertificado opens a picker of currently valid signing certificates and records the
 * chosen one's serial and expiration strings, exposed through the read-only properties.
 * BuscaCertificado finds an installed certificate by serial number. Failures become messages: the
 * picker returns them as strings, while the lookup throws a generic exception.
 */
using System;
using System.Security.Cryptography.X509Certificates;


namespace alleZo
{
    class Certificado
    {
        private string serieCertificado;
        public string _serieCertificado
        {
            get
            {
                return serieCertificado;
            }
        }

        private string validadeCertificado;
        public string _validadeCertificado
        {
            get
            {
                return validadeCertificado;
            }
        }
        public X509Certificate2 BuscaCertificado(string numeroSerial) // Buscando certificado A1 !!!
        {
            try
            {
                X509Certificate2 selecionado = null;
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                foreach (X509Certificate2 certificado in store.Certificates)
                {
                    // Letter case is ignored. Because the loop never breaks, the last matching
                    // certificate enumerated wins if several share a serial.
                    if (certificado.SerialNumber.ToUpper().Equals(numeroSerial.ToUpper()))
                        selecionado = certificado;
                }

                if (selecionado == null)
                    throw new Exception(String.Format("Certificado digital nº {0} não encontrado.\nÉ necessário fazer a instalação do mesmo.", numeroSerial.ToUpper()));

                return selecionado;
            }
            catch (Exception)
            {
                // Every failure, including the not-found exception thrown just above, is replaced
                // here, so callers only ever see this generic message.
                throw new Exception("Verifique se o Seu Certificado Digital Esta Corretamente Instalado no Windows.");
            }
        }

        public string SelecionarCertificado() // Escolhendo o Certificado Deste Computador!!!
        {
            try
            {
                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certificadosCollections = store.Certificates;
                // With validOnly false, only the dates are checked against now, not the
                // certificate chain.
                X509Certificate2Collection findResult = certificadosCollections.Find(X509FindType.FindByTimeValid, DateTime.Now, false); // Certificado Valido
                // Only time-valid certificates allowed for digital signature are offered to the user.
                X509Certificate2Collection findResultChave = findResult.Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, false);// Certificado de Assinatura!!
                X509Certificate2Collection selecionado = X509Certificate2UI.SelectFromCollection(findResultChave, "Certificado(s) Instalado(s) no Windows", "Selecione o certificado!!!", X509SelectionFlag.SingleSelection);

                // Cancelling the picker gives an empty collection. A non-null return means no
                // selection or an error, while null means success.
                if (selecionado.Count == 0)
                {
                    return "Nenhum certificado foi Selecionado!";
                }
                else
                {
                    X509Certificate2 certificado = selecionado[0];

                    // The fields change only after a successful selection and stay null until
                    // then.
                    validadeCertificado = certificado.GetExpirationDateString();
                    serieCertificado = certificado.GetSerialNumberString();
                    return null;

                }
            }
            catch (Exception erro)
            {
                return erro.Message;
            }
        }
    }
}
