CREATE TABLE Configuracion (
  IdEntrada integer PRIMARY KEY AUTOINCREMENT,
  Clave nvarchar,
  Valor nvarchar
);

CREATE TABLE Marcas (
  IdMarca integer PRIMARY KEY AUTOINCREMENT,
  IdentificadorLibro nvarchar,
  Nombre nvarchar,
  Capitulo nvarchar,
  SourceIndex integer NOT NULL
);
