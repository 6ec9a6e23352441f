/*
 * Shared base for logic editor view models. It keeps the full symbol array and exposes the symbols
 * with a non-blank Description as AvailableSignals, alongside collections for console output and
 * user variables, while derived editors supply validation and the three file operations.
 */
using System;
using System.Linq;
using Common.Library;
using IxvoNix.Logic.Base;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Models;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.Logic.ViewModels.Base
{
    public abstract class LogicEditorViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Number of header bytes that come before the stored program content.
        /// </summary>
        public const int FILE_PREAMBLE_LENGTH = 24;

        protected readonly Memory[] _symbols;

        public SafeObservableCollection<string> ConsoleMessages { get; protected set; }
        public Memory[] AvailableSignals { get; protected set; }
        public SafeObservableCollection<Variable> AvailableVariables { get; protected set; }

        public abstract bool ValidateProgram();
        public abstract bool WriteToFileBinary(string filepath = null);
        public abstract bool WriteToStoreFile(string filepath = null);
        public abstract bool ReadFromStoreFile(string filepath = null);

        /// <summary>
        /// Field initializers run before the constructor body, so this predicate is ready when
        /// AvailableSignals is filtered, which happens only once.
        /// </summary>
        protected Func<Memory, bool> descriptionIsNotEmpty = s => !string.IsNullOrWhiteSpace(s.Description);

        public LogicEditorViewModelBase(Memory[] symbols)
        {
            _symbols = symbols;
            ConsoleMessages = new SafeObservableCollection<string>();
            AvailableSignals = _symbols.Where(descriptionIsNotEmpty).ToArray();
            AvailableVariables = new SafeObservableCollection<Variable>();
        }
    }
}
