// EnumType is the namespace MovieMaker.Models.Model.EnumType; files reach its enums as
// EnumType.X, which this alias serves in every file of the program.
global using EnumType = MovieMaker.Models.Model.EnumType;
