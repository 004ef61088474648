// The tests reach the library's internal classes (encoders, BarcodeRenderer) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
