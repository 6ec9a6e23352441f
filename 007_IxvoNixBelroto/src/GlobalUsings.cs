// The command classes stand in the Logic assembly (006 Base), as for the view models (008).
global using IxvoNix.Logic.Base;
