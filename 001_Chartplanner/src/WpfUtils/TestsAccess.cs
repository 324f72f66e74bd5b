using System.Runtime.CompilerServices;

// The tests reach the program's internal types (theme handlers, view models, modules).
[assembly: InternalsVisibleTo("Chartplanner.Tests")]
