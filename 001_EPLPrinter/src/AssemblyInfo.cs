// Lets the test project reach the library's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
