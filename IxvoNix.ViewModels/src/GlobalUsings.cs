// The command classes stand in the Logic assembly (IxvoNix.Logic Base), below the view models, so that the
// editors there and the view models here share them; every view model file sees them.
global using IxvoNix.Logic.Base;
global using IxvoNix.ViewModels.Command.Base;

// The tests drive the tools' release lookup, which the window reaches only through dialogs.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxvoNix.Tests")]
