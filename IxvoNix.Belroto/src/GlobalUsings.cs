// The command classes stand in the Logic assembly (IxvoNix.Logic Base), as for the view models (IxvoNix.ViewModels).
global using IxvoNix.Logic.Base;
