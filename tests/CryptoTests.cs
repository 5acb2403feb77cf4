/*
 * Checks the AES helpers in Crypto.Crypto. Text is round-tripped with a SecureString secret, and a
 * random buffer is round-tripped with a string secret and decrypted with both forms of it. A
 * different secret must not give the plaintext back. Empty data or an empty secret must throw.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Calderel.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void CifraYDescifraConSecretoSeguroYConTexto()
        {
            // This one SecureString serves both the string calls and the last binary decryption,
            // so both forms of the secret are checked against each other.
            var secreto = Crypto.Crypto.GetSecureStringFromString("clave compartida");
            string cifrado = Crypto.Crypto.EncryptStringAES("Texto con eñes y tildes: áéí", secreto);
            Assert.Equal("Texto con eñes y tildes: áéí", Crypto.Crypto.DecryptStringAES(cifrado, secreto));

            // At 70000 bytes the buffer covers thousands of 16-byte AES blocks, not a single short
            // block.
            var datos = new byte[70000];
            // Seed 7 makes the buffer the same on every run, so a failure can be reproduced.
            new Random(7).NextBytes(datos);
            byte[] cifrados = Crypto.Crypto.EncryptBinaryAES(datos, "clave compartida");
            Assert.NotEqual(datos, cifrados);
            Assert.Equal(datos, Crypto.Crypto.DecryptBinaryAES(cifrados, "clave compartida"));
            // Las dos formas del secreto dan la misma clave.
            Assert.Equal(datos, Crypto.Crypto.DecryptBinaryAES(cifrados, secreto));
        }

        [Fact]
        public void OtroSecretoConLaMismaInicialNoDescifra()
        {
            byte[] cifrados = Crypto.Crypto.EncryptBinaryAES(Encoding.UTF8.GetBytes("texto en claro"), "secreto");
            byte[] descifrados = null;
            // A wrong secret may throw CryptographicException or may return garbage. Either
            // outcome passes; only getting the original text back fails. Both secrets start with
            // the same letter.
            try { descifrados = Crypto.Crypto.DecryptBinaryAES(cifrados, "sal"); }
            catch (CryptographicException) { }
            // A null result is mapped to a null string so that NotEqual always compares strings.
            Assert.NotEqual("texto en claro", descifrados == null ? null : Encoding.UTF8.GetString(descifrados));
        }

        [Fact]
        public void ArrayVacioYSecretoVacioSonErrores()
        {
            // Empty data must raise ArgumentException, both when encrypting and when decrypting.
            Assert.Throws<ArgumentException>(() => Crypto.Crypto.EncryptBinaryAES(new byte[0], "secreto"));
            Assert.Throws<ArgumentException>(() => Crypto.Crypto.DecryptBinaryAES(new byte[0], "secreto"));
            // An empty secret must raise ArgumentNullException, whether it is an empty string or a
            // new, empty SecureString.
            Assert.Throws<ArgumentNullException>(() => Crypto.Crypto.EncryptBinaryAES(new byte[] { 1 }, ""));
            Assert.Throws<ArgumentNullException>(() => Crypto.Crypto.DecryptStringAES("AAAA", new System.Security.SecureString()));
        }
    }
}
