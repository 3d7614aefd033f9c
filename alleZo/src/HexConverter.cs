using System;
using System.Text;

namespace alleZo
{
    /// <summary>
    /// Texto em hexadecimal para o QR Code da NFC-e (versão 1): cada byte do texto vira dois
    /// dígitos hexadecimais.
    /// </summary>
    class HexConverter
    {
        public string StringToHexadecimal(string texto)
        {
            return Hexadecimal(Encoding.UTF8.GetBytes(texto));
        }

        public static string Hexadecimal(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in bytes)
                hex.Append(b.ToString("x2"));
            return hex.ToString();
        }
    }
}
