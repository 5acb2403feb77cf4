/*
 * Stores, updates, reads and deletes named bookmarks for books in the Marcas table. Each call
 * opens its own EbookReaderEntities context and disposes it when the call ends. Entries are keyed
 * by book identifier plus name. The reserved name NOMBRE_ULTIMA_POSICION holds the reading
 * position: it is left out of the list and the count, and is read through GetUltimaPosicion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EbookReader.Clases;
using EbookReader.Exceptions;
using System.Data.Entity;
using Calderel.Data.EbookReader;
using Calderel.BookFormats.Interfaces;

namespace EbookReader {
	public static class BookmarkUtils {
		public const string NOMBRE_ULTIMA_POSICION = "last_position_in_book";

		public static void AddBookmark(Bookmark bm) {
			using (var db = EbookReaderEntities.Create()) {
				// Looking up by book identifier and name makes this an insert-or-update. A
				// matching entry keeps its row and only has its chapter and SourceIndex
				// overwritten.
				Marca m = db.Marcas.FirstOrDefault(im => im.IdentificadorLibro == bm.Identificador && im.Nombre == bm.Name);
				if (m == null) {
					m = bm.ToEntidadMarca();
					db.Marcas.Add(m);
				} else {
					m.Capitulo = bm.Capitulo;
					m.SourceIndex = bm.SourceIndex;
				}
				db.SaveChanges();
			}
		}

		public static List<Bookmark> GetBookmarks(IBook l) {
			using (var db = EbookReaderEntities.Create()) {
				string id = l.GetIdParaBookmark();
				// ToList runs the database query first, so the Bookmark constructor runs in memory
				// rather than being translated into the query.
				var res = (from im in db.Marcas
				           where (im.Nombre != NOMBRE_ULTIMA_POSICION && im.IdentificadorLibro == id)
				           select im).ToList().Select(im => new Bookmark(im));				
				return res.ToList();
			}
		}

		public static Bookmark GetBookmark(IBook l, string name) {
			string id = l.GetIdParaBookmark();
			using (var db = EbookReaderEntities.Create()) {				
				var res = from im in db.Marcas				          
				          where (im.Nombre == name && im.IdentificadorLibro == id)
				          select im;
				// Returns null when no entry matches; otherwise the first matching row is wrapped
				// in a Bookmark.
				if (res.FirstOrDefault() == null)
					return null;
				return new Bookmark(res.First());
			}
		}

		public static Bookmark GetUltimaPosicion(IBook l) {
			return GetBookmark(l, NOMBRE_ULTIMA_POSICION);
		}

		public static void RemoveBookmark(Bookmark bm) {
			using (var db = EbookReaderEntities.Create()) {
				var res = from im in db.Marcas
				          where (im.Nombre == bm.Name && im.IdentificadorLibro == bm.Identificador)
				          select im;
				// Removing a bookmark that does not exist throws BookmarkException rather than
				// doing nothing.
				if (res.FirstOrDefault() == null)
					throw new BookmarkException("No se encontró ninguna marca con los parámetros especificados.");
				db.Marcas.Remove(res.First());
				db.SaveChanges();
			}
		}

		/// <summary>
		/// Devuelve el número total de marcas que tiene el libro hasta el momento.
		/// </summary>
		/// <param name="l">ILibro para el que hay que calcular el número de marcas</param>
		/// <returns>Número de marcas del libro</returns>
		public static int GetNumBookmarks(IBook l) {
			using (var db = EbookReaderEntities.Create()) {
				string id = l.GetIdParaBookmark();
				// Like GetBookmarks, leaves out the last-position entry.
				return (from im in db.Marcas
				        where (im.Nombre != NOMBRE_ULTIMA_POSICION && im.IdentificadorLibro == id)
				        select im).Count();
			}
		}
	}
}
