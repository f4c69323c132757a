[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Admin.Tests")]
