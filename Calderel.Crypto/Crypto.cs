using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace Calderel.Crypto
{
    /// <summary>
    /// Clase con métodos estáticos de utilidad de criptografía
    /// </summary>
    /// <remarks>
    /// VERSIÓN ACTUAL: 1.0.0.0
    /// FUNCIONALIDAD: encriptado y desencriptado en arrays binarios y strings.
    /// DISPONIBILIDAD: esta versión no es pública.
    /// </remarks>
    public class Crypto
    {
        // El salt no suele usarse, así que por seguridad se incorpora un valor por defecto para cuando
        // no se usa ningún argumento password.
        static byte[] _salt = Encoding.ASCII.GetBytes("REPLACE_WITH_SALT_VALUE!");

        /// <summary>
        /// Encripta un string para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// Supone que la clave compartida es un string normal, y utiliza el trasvase a un SecureString como mecanismo de seguridad.
        /// </summary>
        /// <param name="plainText">El texto normal a encriptar.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>Un string Base64 con el string encriptado de entrada.</returns>
        public static string EncryptStringAES(string plainText, SecureString sharedSecret)
        {
            var enc = System.Text.Encoding.Unicode;
            var bytes = enc.GetBytes(plainText);
            var encBytes = EncryptBinaryAES(bytes, sharedSecret);

            return Convert.ToBase64String(encBytes);
        }

        /// <summary>
        /// Desencripta un string de entrada para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// Supone que la clave compartida es un string normal, y utiliza el trasvase a un SecureString como mecanismo de seguridad.
        /// </summary>
        /// <param name="cipherText">El texto encriptado en Base64 a desencriptar.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>El string desencriptado.</returns>
        public static string DecryptStringAES(string cipherText, SecureString sharedSecret)
        {
            var encBytes = Convert.FromBase64String(cipherText);
            var bytes = DecryptBinaryAES(encBytes, sharedSecret);

            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Encripta un array de bytes para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// </summary>
        /// <param name="bytes">El array de bytes normal a encriptar.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>El array de entrada encriptado.</returns>
        public unsafe static byte[] EncryptBinaryAES(byte[] bytes, SecureString sharedSecret)
        {
            if (bytes.Length <= 0)
            {
                throw new ArgumentException("El array de bytes está vacío");
            }
            if (sharedSecret.Length < 1)
            {
                throw new ArgumentNullException("sharedSecret");
            }

            byte[] encrypted = null;
            RijndaelManaged Aes = null;

            try
            {

                var passBSTR = Marshal.SecureStringToBSTR(sharedSecret);
                var password = Marshal.PtrToStringBSTR(passBSTR);
                Marshal.ZeroFreeBSTR(passBSTR);
                /*KeySize es la longitud del vector generado por el algoritmo de derivación de claves de Password.
                Lo dividimos entre 8 para obtener el equivalente en Bytes para ese vector, que es la longitud de Key.
                Salt es un array de bytes con datos para usar como sal de la derivación de la clave.
                NO USAMOS UN ALGORITMO DE GENERACIÓN DE NÚMEROS ALEATORIOS PARA O INCORPORAR NINGUN ARGUMENTO DE LA 
                DERIVACIÓN DE CLAVE PARA PODER REPLICAR A UN DESENCRIPTADO POSTERIOR SIN TENER QUE GUARDAR O TRANSMITIR EL SALT*/

                // Si sólo se envía un password de entrada, usamos la sal por defecto.
                var keyGenerator = new Rfc2898DeriveBytes(password, _salt);
                // Sobreescribimos la cadena password en memoria
                fixed (char* ptr = password)
                {
                    BorraCadena(ptr, password.Length);
                }               

                Aes = new RijndaelManaged();
                Aes.KeySize = 256;
                Aes.Key = keyGenerator.GetBytes(Aes.KeySize / 8);
                Aes.IV = keyGenerator.GetBytes(Aes.BlockSize / 8);

                // Create encryptor to perform the stream transform
                var encryptor = Aes.CreateEncryptor(Aes.Key, Aes.IV);

                // Create MemoryStream - API dice que Streams "Dispose" se encarga de cerrar internamente.
                using (var ms = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    using (var binaryWriter = new BinaryWriter(cryptoStream))
                    {
                        // Escribimos los datos del Stream binario de entrada
                        binaryWriter.Write(bytes);
                    }

                    encrypted = ms.ToArray();
                }
            }
            finally
            {
                // Limpieza de recursos
                if (Aes != null) Aes.Clear();
            }

            return encrypted;
        }

        /// <summary>
        /// Desencripta un array de bytes para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// </summary>
        /// <param name="cipherBytes">El array de bytes encriptado, suministrado por el encriptador.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>El array de bytes desencriptado.</returns>
        public unsafe static byte[] DecryptBinaryAES(byte[] cipherBytes, SecureString sharedSecret)
        {
            if (cipherBytes.Length <= 0)
            {
                throw new ArgumentException("cipherBytes");
            }
            if (sharedSecret.Length < 1)
            {
                throw new ArgumentNullException("sharedSecret");
            }

            byte[] bytes = null;
            
            RijndaelManaged Aes = null;

            try
            {

                var passBSTR = Marshal.SecureStringToBSTR(sharedSecret);
                var password = Marshal.PtrToStringBSTR(passBSTR);
                Marshal.ZeroFreeBSTR(passBSTR);                 
                
                var keyGenerator = new Rfc2898DeriveBytes(password, _salt);
                // Sobreescribimos la cadena password en memoria
                fixed (char* ptr = password)
                {
                    BorraCadena(ptr, password.Length);
                }


                Aes = new RijndaelManaged();
                Aes.KeySize = 256;
                Aes.Key = keyGenerator.GetBytes(Aes.KeySize / 8);
                Aes.IV = keyGenerator.GetBytes(Aes.BlockSize / 8);

                // Create a decryptor to perform the stream transform.
                var decryptor = Aes.CreateDecryptor(Aes.Key, Aes.IV);

                // Create the streams used for decryption.                
                // Create MemoryStream for reading the encrypted Binary
                using (var ms = new MemoryStream(cipherBytes))
                // Create CryptoStream for to perform the stream decryption
                using (var cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {                    
                      // Devolvemos los datos del Stream binario de entrada desencriptado
                      bytes = ReadFully(cryptoStream, 0);
                }

            }
            finally
            {
                // Limpieza de recursos
                if (Aes != null) Aes.Clear();
            }            

            return bytes;
        }

        /// <summary>
        /// Sobreescritura de memoria del password.
        /// </summary>
        /// <param name="c">Sybolic pointer to the memory with the data to erase</param>
        /// <param name="tam">Number of elements to be erased</param>
        static unsafe private void BorraCadena(char* c, int tam)
        {
            char* nuevo = c;
            
            for (int i = 0; i < tam; i++,nuevo++)
            {
                *nuevo = 'x';
            }

        }


        /// <summary>
        /// Lee todo el contenido de un Stream hasta el final.
        /// </summary>
        /// <param name="stream">Binary Stream</param>
        /// <param name="initialLength">Initial length of the buffer</param> 
        /// <returns>A byte[] containing the binary Stream</returns>
        public static byte[] ReadFully(Stream stream, int initialLength)
        {
            // If we've been passed an unhelpful initial length, just
            // use 32K.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // If we've reached the end of our buffer, check to see if there's
                // any more information
                if (read == buffer.Length)
                {
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we're done
                    if (nextByte == -1)
                    {
                        return buffer;
                    }

                    // Nope. Resize the buffer, put in the byte we've just
                    // read, and continue
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }
            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);
            return ret;
        }

        /// <summary>
        /// Convierte un System.String en un System.Security.SecureString.
        /// </summary>
        /// <param name="s">La cadena a convertir</param>
        /// <returns>Una System.Security.SecureString</returns>
        public static SecureString GetSecureStringFromString(string s)
        {
            var ss = new SecureString();

            foreach (char c in s)
            {
                ss.AppendChar(c);
            }

            return ss;
        }

        /// <summary>
        /// Encripta un array de bytes para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// </summary>
        /// <param name="bytes">El array de bytes normal a encriptar.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>El array de entrada encriptado.</returns>
        public static byte[] EncryptBinaryAES(byte[] bytes, string sharedSecret)
        {
            var ss = GetSecureStringFromString(sharedSecret);

            return EncryptBinaryAES(bytes, ss);
        }

        /// <summary>
        /// Desencripta un array de bytes para interconexión entre recursos, usando encriptación RijndaelManaged estándar.
        /// </summary>
        /// <param name="cipherBytes">El array de bytes encriptado, suministrado por el encriptador.</param>
        /// <param name="sharedSecret">La parte de la clave que tiene que ser secreta, generada por la aplicación, y normalmente distribuida entre 
        /// las aplicaciones mediante otros mecanismos por fuera de la interfaz. NUNCA SE PASARÁ POR LA RED COMO SERVICIO.</param>
        /// <returns>El array de bytes desencriptado.</returns>
        public static byte[] DecryptBinaryAES(byte[] cipherBytes, string sharedSecret)
        {
            var ss = GetSecureStringFromString(sharedSecret);

            return DecryptBinaryAES(cipherBytes, ss);
        }


    }
}
