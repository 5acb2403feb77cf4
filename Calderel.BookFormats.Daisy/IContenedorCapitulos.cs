using System.Collections.Generic;

namespace Calderel.BookFormats.Daisy
{
    /// <summary>
    /// Lo que contiene capítulos de primer nivel: un disco o un capítulo con subcapítulos.
    /// </summary>
    public interface IContenedorCapitulos
    {
        /// <summary>
        /// Capítulos contenidos directamente en este contenedor.
        /// </summary>
        List<Capitulo> Capitulos { get; set; }
    }
}
