namespace Calderel.Data.Calderel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// Context for the local library and catalogue lookups, mapped from an EDMX model.
    /// </summary>
    public class CalderelEntities : DbContext
    {
        public CalderelEntities()
            : base("name=CalderelEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Code First is refused because the mapping comes from the embedded model files.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Estado> Estados { get; set; }
        public DbSet<Formato> Formatos { get; set; }
        public DbSet<FormatoONCE> FormatosONCE { get; set; }
        public DbSet<Idioma> Idiomas { get; set; }
        public DbSet<IdiomaONCE> IdiomasONCE { get; set; }
        public DbSet<Libro> Libros { get; set; }
        public DbSet<Materia> Materias { get; set; }
        public DbSet<MateriaONCE> MateriasONCE { get; set; }

        public CalderelEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// The library lives in the user's local application data, under the calderel folder, so it
        /// is kept per user and not beside the executable.
        /// </summary>
        public static CalderelEntities Crear()
        {
            string rutaBaseDatos = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "calderel", "biblioteca.s3db");
            // The metadata paths must match the embedded Calderel model resource names.
            string cs = "metadata=res://*/Calderel.CalderelEntities.csdl|res://*/Calderel.CalderelEntities.ssdl|res://*/Calderel.CalderelEntities.msl;provider=Devart.Data.SQLite;provider connection string=\"data source=" + rutaBaseDatos + "\"";
            return new CalderelEntities(cs);
        }
    }

}
