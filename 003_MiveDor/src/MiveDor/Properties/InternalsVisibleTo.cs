using System.Runtime.CompilerServices;

// the tests reach the internal data path (layers, model, reports)
[assembly: InternalsVisibleTo("GARRALIA.Tests")]
