CREATE TABLE Estados (
  IdEstado integer PRIMARY KEY,
  Nombre nvarchar
);

CREATE TABLE Formatos (
  IdFormato integer PRIMARY KEY,
  Nombre nvarchar
);

CREATE TABLE FormatosONCE (
  IdFormato nvarchar PRIMARY KEY,
  Nombre nvarchar
);

CREATE TABLE Idiomas (
  IdIdioma integer PRIMARY KEY AUTOINCREMENT,
  Nombre nvarchar
);

CREATE TABLE IdiomasONCE (
  IdIdioma nvarchar PRIMARY KEY,
  Nombre nvarchar
);

CREATE TABLE Libros (
  IdLibro integer PRIMARY KEY AUTOINCREMENT,
  Titulo nvarchar,
  Autor nvarchar,
  IdEstado integer NOT NULL REFERENCES Estados (IdEstado),
  IdFormato integer NOT NULL REFERENCES Formatos (IdFormato),
  RutaFichero nvarchar,
  EnlaceDetalleDescarga nvarchar,
  IdIdioma integer REFERENCES Idiomas (IdIdioma),
  Editorial nvarchar,
  Coleccion nvarchar,
  ISBNOrEAN nvarchar,
  NumEdicion integer,
  FechaEdicion datetime,
  FechaDescarga datetime,
  NumEstrellas integer,
  NumLecturas integer,
  Sinopsis nvarchar,
  NumCds integer,
  NumCd integer,
  NumReintentos integer NOT NULL DEFAULT 0,
  FechaUltimoIntento datetime
);

CREATE TABLE Materias (
  IdMateria integer PRIMARY KEY AUTOINCREMENT,
  Nivel integer NOT NULL,
  Nombre nvarchar,
  IdMateriaPadre integer REFERENCES Materias (IdMateria)
);

CREATE TABLE MateriasONCE (
  IdMateria nvarchar PRIMARY KEY,
  Nombre nvarchar
);

CREATE TABLE LibrosMaterias (
  IdLibro integer NOT NULL REFERENCES Libros (IdLibro),
  IdMateria integer NOT NULL REFERENCES Materias (IdMateria),
  PRIMARY KEY (IdLibro, IdMateria)
);

-- Ids must match the ID_ESTADO_* and ID_FORMATO_* constants of Constantes.
INSERT INTO Estados (IdEstado, Nombre) VALUES
  (1, 'En cola'),
  (2, 'Descargando'),
  (3, 'Descargado'),
  (4, 'Detenido'),
  (5, 'Error'),
  (6, 'Reintentando'),
  (7, 'Descomprimiendo');

INSERT INTO Formatos (IdFormato, Nombre) VALUES
  (1, 'Daisy'),
  (2, 'TLO');
