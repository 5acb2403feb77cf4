/*
 * Models one chapter in a tree whose root container is a Disco, holding child chapters and the
 * audio clips that belong to it. Two navigation properties walk this tree in reading order, parent
 * before children. CapituloSiguiente goes down to the first child or else climbs the Padre links
 * to a later sibling. CapituloAnterior goes to the deepest last descendant of the previous
 * sibling, or else to the parent chapter. Both rely on Padre being set and on each chapter
 * appearing in its parent's Capitulos list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calderel.BookFormats.Daisy
{
    public class Capitulo : IContenedorCapitulos
    {
        private int _numeroCapitulo;
        private int _nivel;
        private string _nombre;
        private string _ficheroMp3;
        private string _ficheroSmil;
        private double _duracion;
        /// <summary>
        /// The parent is either the Disco or another Capitulo.
        /// </summary>
        private IContenedorCapitulos _padre;
        private List<Capitulo> _capitulos;
        private List<Clip> _clips;
        private Disco _disco;
        private Libro _libro;


        public int Num
        {
            get { return _numeroCapitulo; }
            set { _numeroCapitulo = value; }
        }

        public int Nivel
        {
            get { return _nivel; }
            set { _nivel = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public string FicheroMp3
        {
            get { return _ficheroMp3; }
            set { _ficheroMp3 = value; }
        }

        public string FicheroSmil
        {
            get { return _ficheroSmil; }
            set { _ficheroSmil = value; }
        }

        public double Duracion
        {
            get { return _duracion; }
            set { _duracion = value; }
        }

        public IContenedorCapitulos Padre
        {
            get { return _padre; }
            set { _padre = value; }
        }

        public List<Capitulo> Capitulos
        {
            get { return _capitulos; }
            set { _capitulos = value; }
        }

        public List<Clip> Clips
        {
            get { return _clips; }
            set { _clips = value; }
        }

        public Disco Disco
        {
            get { return _disco; }
            set { _disco = value; }
        }

        public Libro Libro
        {
            get { return _libro; }
            set { _libro = value; }
        }


        /// <summary>
        /// Returns the next chapter in reading order, or null at the end of the disc. Example: if A
        /// has children A1 and A2, the next after A is A1. From A2 it climbs to A and returns A's
        /// next sibling B.
        /// </summary>
        public Capitulo CapituloSiguiente
        {
            get
            {
                Capitulo retorno = null;
                Capitulo icapitulo = this;

                //Primero miramos si tiene capitulos hijos. 
                //Si es así, el siguiente es el primer hijo
                if (this.Capitulos != null && this.Capitulos.Count > 0)
                {
                    retorno = this.Capitulos[0];
                }
                else  //No tiene hijos
                {
                    // Requires Padre to be set on every chapter visited, since this loop does not
                    // check it for null.
                    while (icapitulo != null)
                    {
                        IContenedorCapitulos padre = icapitulo.Padre;
                        int indice = padre.Capitulos.IndexOf(icapitulo);

                        // If there is no later sibling, the search moves up a level. Reaching the
                        // Disco ends it with null. Any other parent is cast to Capitulo.
                        if (padre.Capitulos.Count > indice + 1)
                        {
                            retorno = padre.Capitulos[indice + 1];

                            break;
                        }
                        else
                        {
                            //Hay que seguir buscando en los padres
                            if (padre is Disco)
                                icapitulo = null;
                            else
                                icapitulo = (Capitulo)padre;
                        }

                    }
                }

                return retorno;
            }
        }

        /// <summary>
        /// Mirrors CapituloSiguiente. Example: with siblings A and B, where A's last child A2 has
        /// its own child A2a, the chapter before B is A2a.
        /// </summary>
        public Capitulo CapituloAnterior
        {
            get
            {
                IContenedorCapitulos padre = this.Padre;
                if (padre == null)
                    return null;

                int indice = padre.Capitulos.IndexOf(this);

                // The first child's predecessor is its parent. When that parent is the Disco, the
                // as cast returns null.
                if (indice == 0)
                {
                    //Es el primero, retornamos el padre que es un capitulo
                    return padre as Capitulo;
                }
                else
                {
                    Capitulo retorno = padre.Capitulos[indice - 1];

                    // Moves down through last children until it reaches a chapter with none.
                    while (retorno.Capitulos != null && retorno.Capitulos.Count > 0)
                    {
                        retorno = retorno.Capitulos.LastOrDefault();
                    }

                    return retorno;
                }
            }
        }

        /// <summary>
        /// Starts with empty, non-null lists. The setters can still replace them with null, which
        /// is why the navigation code checks for null.
        /// </summary>
        public Capitulo()
        {
            this.Capitulos = new List<Capitulo>();
            this.Clips = new List<Clip>();
        }
    }
}
