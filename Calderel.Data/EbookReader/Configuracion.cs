/*
 * Setting row: string key and value under a numeric entry id.
 */
namespace Calderel.Data.EbookReader
{
    public class Configuracion
    {
        public long IdEntrada { get; set; }
        public string Clave    { get; set; }
        public string Valor    { get; set; }
    }
}
