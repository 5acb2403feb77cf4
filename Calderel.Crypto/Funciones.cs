using System.Security.Cryptography;
using System.Security;

namespace Calderel.Crypto
{
    /// <summary>
    /// Class to provide common functions
    /// </summary>
    public static class Funciones
    {
        /// <summary>
        /// Vacía la zona de memoria del password.
        /// </summary>
        /// <param name="c">Symbolic pointer to the memory with the data to erase</param>
        /// <param name="tam">Number of elements to be erased</param>
        static unsafe public void BorraCadena(char* c, int tam)
        {
            // The caller must make sure tam chars are writable from c, since nothing is checked
            // here; a tam of zero or less writes nothing.
            char* nuevo = c;

            // Sobreescribimos la cadena password en memoria
            for (int i = 0; i < tam; i++, nuevo++)
            {
                *nuevo = 'x';
            }

        }
    }


}
