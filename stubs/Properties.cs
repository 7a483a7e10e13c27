// The tests read the host's object lists directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
