/*
 * Keeps the reader's settings as static properties that are read from and written to a key/value
 * Configuracion table through EbookReaderEntities. LoadConfiguration fills the properties once per
 * process. SaveConfiguration loads first if needed, then writes every key and commits with a
 * single SaveChanges. The recent-files list is held as one escaped string: ItemReciente and
 * ItemRecienteCollection turn it into objects and back, and AddItemReciente reorders it, caps it
 * and saves the whole configuration.
 */
using System;
using System.Linq;
using Calderel.Data.EbookReader;
using System.Collections.Generic;

namespace BribeRa {
    public static class ConfigEbookReader {

        #region Propiedades
        /// <summary>
        /// Backing store for ArchivosRecientes. Items are joined by ';' and fields by '|', in the
        /// format produced by ItemRecienteCollection.ToString.
        /// </summary>
        private static string _archivosRecientes;
        #endregion

        #region Métodos
        #endregion

        #region Configuraciones

        /// <summary>
        /// Set only at the end of LoadConfiguration. SaveConfiguration and AddItemReciente check it
        /// so that stored values are loaded before anything is written back.
        /// </summary>
        private static bool _inicializada = false;

        public static bool RecordarDonacion { get; set; }
        public static string UltimoDirectorioLibro { get; set; }
        public static string Idioma { get; set; }


        /// <summary>
        /// A missing key reads as true, while the beta flag on the next line defaults to false.
        /// </summary>
        public static bool buscarActualizaciones { get; set; }
        public static bool buscarActualizacionesBeta { get; set; }

        /// <summary>
        /// Cuando inicia por primera vez es True, de lo contrario es False.
        /// </summary>
        public static bool InicioPorPrimeraVez { get; set; }

        public static string UltimaVersionAbierta { get; set; }
        /// <summary>
        /// Stays 0 when the key is absent or does not parse as an integer.
        /// </summary>
        public static int PidProcesoAutoupdater { get; set; }

        public static bool MantenerPosicionAlEntrar { get; set; }
        public static bool AbrirUltimoLibroAlEjecutar { get; set; }

        public static string ArchivosRecientes {
            get {
                return _archivosRecientes;
            }
            private set {
                _archivosRecientes = value;
            }
        }

        /// <summary>
        /// Parses the stored string on every call and builds a new collection, so edits to the
        /// result change nothing until it is serialized back into _archivosRecientes.
        /// </summary>
        public static ItemRecienteCollection GetItemsRecientes() {
            return ItemReciente.GetItems(_archivosRecientes);
        }

        public static void AddItemReciente(ItemReciente it ) {
            // The stored list is loaded first, so SaveConfiguration's own load cannot replace it.
            if ( !_inicializada ) LoadConfiguration();
            ItemRecienteCollection rc = GetItemsRecientes();

            // The query is deferred and re-evaluated on each Any and First call, so the loop below
            // removes matches one at a time until none remain.
            var coincidentes = from iit in rc where iit.Archivo == it.Archivo && iit.Titulo == it.Titulo select iit;

            while ( coincidentes.Any() ) {
                rc.Remove( coincidentes.First() );
            }

            // The newest entry goes to index 0, so the list is ordered newest first.
            rc.Insert( 0 , it );

            // Example: 10 stored items plus the insert make 11, and the last (oldest) one is
            // dropped. Only one item is removed per call.
            if( rc.Count() > 10 ) rc.Remove( rc.Last() );

            _archivosRecientes = rc.ToString();

            SaveConfiguration();
        }

        public static string NombreCompleto { get; set; }
        public static string Email { get; set; }

        public static bool PreguntarSiPredeterminar { get; set; }

        /// <summary>
        /// Returns the row's Valor whenever the key exists, even if that value is empty. The
        /// default is used only when no row matches.
        /// </summary>
        private static string GetValor( EbookReaderEntities ctx , string clave , string defecto = null ) {
             Configuracion c = ctx.Configuracion.FirstOrDefault( icf => icf.Clave == clave );

             return c == null ? defecto : c.Valor;
        }
        public static void LoadConfiguration() {
            using( EbookReaderEntities ctx = EbookReaderEntities.Create() ) {
                // The check happens after the context is created. A second call returns here, so
                // values already changed in memory are not replaced by stored ones.
                if( _inicializada ) return;

                bool decision;

                // True only when the table has no rows at all, not when just some keys are
                // missing.
                InicioPorPrimeraVez = !ctx.Configuracion.Any();

                string data = GetValor( ctx , "recordarDonacion" , "true" );
                // If the stored text is not a boolean, the property keeps its previous value.
                if( Boolean.TryParse( data , out decision ) ) RecordarDonacion = decision;

                UltimoDirectorioLibro = GetValor( ctx , "ultimoDirectorioLibro" );
                Idioma = GetValor( ctx , "idioma" );

                data = GetValor( ctx , "buscarActualizaciones" , "true" );
                if( !String.IsNullOrWhiteSpace( data ) && Boolean.TryParse( data , out decision ) ) buscarActualizaciones = decision;

                data = GetValor( ctx , "buscarActualizacionesBeta" , "false" );
                if( !String.IsNullOrWhiteSpace( data ) && Boolean.TryParse( data , out decision ) ) buscarActualizacionesBeta = decision;

                UltimaVersionAbierta = GetValor( ctx , "ultimaVersionAbierta" );

                int pid;
                data = GetValor( ctx , "pidProcesoAutoupdater" );
                if( !String.IsNullOrWhiteSpace( data ) && Int32.TryParse( data , out pid ) ) PidProcesoAutoupdater = pid;

                data = GetValor( ctx , "mantenerPosicionAlEntrar" , "true" );
                if( !String.IsNullOrWhiteSpace( data ) && Boolean.TryParse( data , out decision ) ) MantenerPosicionAlEntrar = decision;

                data = GetValor( ctx , "abrirUltimoLibroAlEjecutar" , "false" );
                // Unlike the flags above, an empty or unparsable value forces false here.
                if( !String.IsNullOrWhiteSpace( data ) && Boolean.TryParse( data , out decision ) ) AbrirUltimoLibroAlEjecutar = decision; else AbrirUltimoLibroAlEjecutar = false;

                // Stored as raw text. Parsing waits until GetItemsRecientes is called.
                ArchivosRecientes = GetValor( ctx , "archivosRecientes" );

                NombreCompleto = GetValor( ctx , "nombreCompleto" );
                Email = GetValor( ctx , "email" );

                data = GetValor( ctx , "preguntarSiPredeterminar" , "true" );
                // An unparsable value, including the empty string that a saved null becomes, falls
                // back to true.
                if( Boolean.TryParse( data , out decision ) ) PreguntarSiPredeterminar = decision; else PreguntarSiPredeterminar = true;

                _inicializada = true;
            }
        }

        /// <summary>
        /// Upsert for one key: it changes Valor on the matching row or adds a new row. Nothing is
        /// written until the caller calls SaveChanges. A null value becomes an empty string, and
        /// that empty string is what GetValor returns on the next load.
        /// </summary>
        private static void ActualizaValor( EbookReaderEntities ctx , string clave , string valor ) {
            bool nueva = false;
            Configuracion cfg = ctx.Configuracion.FirstOrDefault( icfg => icfg.Clave == clave );

            if ( cfg == null ) {
                nueva = true;
                cfg = new Configuracion { Clave = clave };
            }

            if( valor == null ) valor = String.Empty;

            cfg.Valor = valor;

            if( nueva ) ctx.Configuracion.Add( cfg );
        }

        /// <summary>
        /// Writes every setting from the in-memory properties, not only the changed ones, and
        /// commits them together.
        /// </summary>
        public static void SaveConfiguration() {
            try {
                if ( !_inicializada )
                    LoadConfiguration();

                using ( EbookReaderEntities ctx = EbookReaderEntities.Create() ) {
                    ActualizaValor( ctx , "recordarDonacion" , RecordarDonacion.ToString() );
                    ActualizaValor( ctx , "ultimoDirectorioLibro" , UltimoDirectorioLibro );
                    ActualizaValor( ctx , "idioma" , Idioma );
                    ActualizaValor( ctx , "buscarActualizaciones" , buscarActualizaciones.ToString() );
                    ActualizaValor( ctx , "buscarActualizacionesBeta" , buscarActualizacionesBeta.ToString() );
                    ActualizaValor( ctx , "ultimaVersionAbierta" , UltimaVersionAbierta );
                    // An unset PID is stored as "0".
                    ActualizaValor( ctx , "pidProcesoAutoupdater" , PidProcesoAutoupdater.ToString() );
                    ActualizaValor( ctx , "mantenerPosicionAlEntrar" , MantenerPosicionAlEntrar.ToString() );
                    ActualizaValor( ctx , "abrirUltimoLibroAlEjecutar" , AbrirUltimoLibroAlEjecutar.ToString() );
                    ActualizaValor( ctx , "archivosRecientes" , ArchivosRecientes );
                    ActualizaValor( ctx , "nombreCompleto" , NombreCompleto );
                    ActualizaValor( ctx , "email" , Email );
                    ActualizaValor( ctx , "preguntarSiPredeterminar" , PreguntarSiPredeterminar.ToString() );

                    ctx.SaveChanges();
                }
            } catch ( System.Data.Entity.Validation.DbEntityValidationException xA ) {
                // Reads the first message of the first failing entity, then the exception is
                // rethrown to the caller.
                var fi = xA.EntityValidationErrors.First();
                String error = fi.ValidationErrors.First().ErrorMessage;

                throw xA;
            } catch ( Exception xB ) {
                throw xB;
            }
        }
        #endregion

        public class ItemReciente {
            public string Titulo { get; set; }
            public string Autor { get; set; }
            public string Archivo { get; set; }

            public ItemReciente( String titulo , String archivo , String autor ) {
                this.Titulo = titulo; this.Archivo = archivo; this.Autor = autor;
            }

            /// <summary>
            /// Parses one entry in the format ToString writes. The ';' markers are restored across
            /// the whole string before splitting, and the '|' markers are restored per field
            /// afterwards, so an escaped '|' never splits a field.
            /// </summary>
            public ItemReciente( String it ) {
                it = it.Replace( "@@ptyc@@" , ";" );

                // Empty fields are kept, so a blank title does not shift the file into index 0;
                // fewer than two fields throws IndexOutOfRangeException.
                String [] its = it.Split( new Char [] { '|' } , StringSplitOptions.None );

                for ( int i = 0 ; i < its.Length ; i++ ) its[i] = its[i].Replace( "@@brv@@" , "|" );

                this.Titulo = its[0]; this.Archivo = its[1];

                // Autor is null for a two-field entry.
                if ( its.Length >= 3 ) this.Autor = its[2];
                else this.Autor = null;
            }

            public ItemReciente() {
            }

            public override string ToString() {
                // Example: title "A;B", file "c|d.epub" and no author give
                // "A@@ptyc@@B|c@@brv@@d.epub|Anónimo". A blank author is always written as
                // "Anónimo".
                return Titulo.Replace( ";" , "@@ptyc@@" ).Replace( "|" , "@@brv@@" ) + "|" + Archivo.Replace( ";" , "@@ptyc@@" ).Replace( "|" , "@@brv@@" ) + "|" + ( !String.IsNullOrWhiteSpace( Autor ) ? Autor.Replace( ";" , "@@ptyc@@" ).Replace( "|" , "@@brv@@" ) : "Anónimo" );
            }

            /// <summary>
            /// Entries are read in stored order, and a later entry whose Archivo was already seen
            /// is skipped. With newest-first storage the newest entry per file wins. Titles are not
            /// compared here, unlike in AddItemReciente.
            /// </summary>
            public static ItemRecienteCollection GetItems( String items ) {
                ItemRecienteCollection rc = new ItemRecienteCollection( );

                List<String> archivos = new List<string>( );

                // Null or whitespace input yields an empty collection.
                if ( String.IsNullOrWhiteSpace( items ) ) return rc;

                // Empty entries are dropped, so a trailing or doubled ';' adds no items.
                String [] itms = items.Split( new Char [] { ';' } , StringSplitOptions.RemoveEmptyEntries );

                foreach ( String it in itms ) {
                    ItemReciente item = new ItemReciente( it );

                    if ( archivos.Contains( item.Archivo ) ) continue;
                    
                    rc.Add( item );
                    archivos.Add( item.Archivo );
                }

                return rc;
            }
        }

        public class ItemRecienteCollection : List<ItemReciente> {
            public override string ToString() {
                // Joins the escaped items with ';'. GetItems splits the result back into the same
                // items.
                return String.Join( ";" , this.Select( it => it.ToString() ).ToArray( ) );
            }
        }
    }
}
