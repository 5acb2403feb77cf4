/*
 * Book description returned by the audiobook service, with title, author and path marked as
 * DataMembers so WCF serializes all three to clients.
 */
using System.Runtime.Serialization;

namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer
{
    /// <summary>
    /// Any property left null is sent as null, since nothing here sets defaults.
    /// </summary>
    [DataContract]
    public class Libro
    {
        private string titulo;

        [DataMember]
        public string Titulo
        {
            get { return titulo; }
            set { titulo = value; }
        }
        private string autor;

        [DataMember]
        public string Autor
        {
            get { return autor; }
            set { autor = value; }
        }
        private string ruta;

        [DataMember]
        public string Ruta
        {
            get { return ruta; }
            set { ruta = value; }
        }
    }
}
