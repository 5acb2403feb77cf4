/*
 * Holds a reading bookmark and converts it to and from the Marca data entity, copying chapter,
 * book identifier, name and source index in both directions.
 */
namespace EbookReader.Clases
{
    public class Bookmark
    {
        string name;
        public string Name { get => name; set => name = value; }

        string identificador;
        public string Identificador { get => identificador; set => identificador = value; }

        public string Capitulo;

        public long SourceIndex;

        public Bookmark() { }

        /// <summary>
        /// Maps IdentificadorLibro to Identificador and Nombre to Name; Capitulo and SourceIndex
        /// keep their names.
        /// </summary>
        public Bookmark(Calderel.Data.EbookReader.Marca m)
        {
            Capitulo = m.Capitulo;
            Identificador = m.IdentificadorLibro;
            Name = m.Nombre;
            SourceIndex = m.SourceIndex;
        }

        /// <summary>
        /// Builds a new Marca with the same mapping reversed.
        /// </summary>
        public Calderel.Data.EbookReader.Marca ToEntidadMarca()
        {
            return new Calderel.Data.EbookReader.Marca()
            {
                Capitulo = Capitulo,
                IdentificadorLibro = Identificador,
                Nombre = Name,
                SourceIndex = SourceIndex
            };
        }
    }
}
