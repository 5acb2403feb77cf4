/*
 * Builds a disc and a chapter tree by hand, without reading files, and checks that
 * CapituloSiguiente and CapituloAnterior follow depth-first reading order.
 */
using Calderel.BookFormats.Daisy;
using Xunit;

namespace Calderel.Tests
{
    public class DaisyNavegacionTests
    {
        /// <summary>
        /// Setting Padre and adding the chapter to the parent's Capitulos are both needed, one for
        /// climbing the tree and one for walking its children.
        /// </summary>
        static Capitulo Hijo(IContenedorCapitulos padre, string nombre)
        {
            var c = new Capitulo { Nombre = nombre, Padre = padre };
            padre.Capitulos.Add(c);
            return c;
        }

        [Fact]
        public void SiguienteYAnteriorRecorrenElArbolEnOrdenDeLectura()
        {
            var disco = new Disco();
            var uno = Hijo(disco, "1");
            var unoUno = Hijo(uno, "1.1");
            var unoUnoUno = Hijo(unoUno, "1.1.1");
            var dos = Hijo(disco, "2");

            Assert.Same(unoUno, uno.CapituloSiguiente);
            // Past the deepest leaf, navigation climbs two levels to the next top-level chapter.
            Assert.Same(dos, unoUnoUno.CapituloSiguiente);
            Assert.Null(dos.CapituloSiguiente);
            Assert.Same(unoUnoUno, dos.CapituloAnterior);
            Assert.Same(uno, unoUno.CapituloAnterior);
            // The disc is not a chapter, so the first chapter has no previous one.
            Assert.Null(uno.CapituloAnterior);
        }
    }
}
