// The command classes stand in the Logic assembly (006 Base), below the view models, so that the
// editors there and the view models here share them; every view model file sees them.
global using IxvoNix.Logic.Base;
global using IxvoNix.ViewModels.Command.Base;
