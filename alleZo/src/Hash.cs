using System;
using System.Security.Cryptography;
using System.Text;

namespace alleZo
{
    /// <summary>
    /// SHA-1 do texto em hexadecimal: o cHashQRCode da NFC-e (versão 1).
    /// </summary>
    class Hash
    {
        public string SHA1Hash(string texto)
        {
            using (SHA1 sha1 = SHA1.Create())
                return HexConverter.Hexadecimal(sha1.ComputeHash(Encoding.UTF8.GetBytes(texto)));
        }
    }
}
