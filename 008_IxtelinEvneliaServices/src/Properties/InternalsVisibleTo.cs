using System.Runtime.CompilerServices;

// The client manager's remote service and its models are internal: the tests reach them.
[assembly: InternalsVisibleTo("Ixtelin.Evnelia.Tests")]
