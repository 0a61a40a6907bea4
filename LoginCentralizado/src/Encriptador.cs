using System;
using System.Security.Cryptography;
using System.Text;

namespace Seguridad.Encriptación
{
    /// <summary>
    /// Encripta con Rijndael en modo CBC; el texto encriptado va en Base64.
    /// </summary>
    public class Encriptador
    {
        private RijndaelManaged _rijndael;

        /// <summary>
        /// La clave, de keySize bits, se deriva de la frase y el salt.
        /// </summary>
        public Encriptador(string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
        {
            PasswordDeriveBytes clave = new PasswordDeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), hashAlgorithm, iterations);
            _rijndael = new RijndaelManaged { Mode = CipherMode.CBC, Key = clave.GetBytes(keySize / 8), IV = Encoding.ASCII.GetBytes(initVector) };
        }

        public string Encriptar(string texto)
        {
            byte[] datos = Encoding.UTF8.GetBytes(texto);
            return Convert.ToBase64String(_rijndael.CreateEncryptor().TransformFinalBlock(datos, 0, datos.Length));
        }

        public string Desencriptar(string texto)
        {
            byte[] datos = Convert.FromBase64String(texto);
            return Encoding.UTF8.GetString(_rijndael.CreateDecryptor().TransformFinalBlock(datos, 0, datos.Length));
        }
    }
}
