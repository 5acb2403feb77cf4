/*
 * Database-first context for settings and marks, stored in a SQLite file opened through the Devart
 * provider.
 */
namespace Calderel.Data.EbookReader
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class EbookReaderEntities : DbContext
    {
        public EbookReaderEntities()
            : base("name=EbookReaderEntities")
        {
        }
    
        /// <summary>
        /// Throwing blocks code-first model building, so the embedded model metadata is used
        /// instead.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Configuracion> Configuracion { get; set; }
        public DbSet<Marca> Marcas { get; set; }

        public EbookReaderEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads EbookReader.s3db from the application base directory, not a per-user folder; the
        /// metadata names must match the embedded model resources.
        /// </summary>
        public static EbookReaderEntities Create()
        {
            string rutaBaseDatos = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EbookReader.s3db");
            return new EbookReaderEntities("metadata=res://*/EbookReader.EbookReaderEntities.csdl|res://*/EbookReader.EbookReaderEntities.ssdl|res://*/EbookReader.EbookReaderEntities.msl;provider=Devart.Data.SQLite;provider connection string=\"data source=" + rutaBaseDatos + "\"");
        }
    }

}
