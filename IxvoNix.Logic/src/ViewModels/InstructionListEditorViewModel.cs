/*
 * Edits an instruction-list program as plain text and converts it into the forms the main view
 * model uploads. Before each check or write it pulls the current text from the view, then parses
 * it into instructions and reports each one, or the first error, to the console. The binary and
 * the store file both begin with a 24-byte preamble built from an MD5 hash of the same code, which
 * lets the device transfer confirm that the two files belong together. Separately, the view sends
 * the editor text to a command that re-parses the global variable block when it changes and
 * replaces the list of variables offered for completion.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO;
using IxvoNix.Logic.Base;
using IxvoNix.Logic.Files;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Managers;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.ViewModels.Base;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxvoNix.Logic.ViewModels
{
    public class InstructionListEditorViewModel : LogicEditorViewModelBase
    {
        private string userCode;

        public string UserCode { get => userCode; set => SetProperty(ref userCode, value); }

        /// <summary>
        /// Set by the view; each is invoked null-safely, so with no view attached the methods work
        /// on the last stored UserCode.
        /// </summary>
        public Action UpdateCodeFromView { get; set; }
        public Action UpdateCodeInView { get; set; }

        public ParameterizedRelayCommand<string> CheckForNewVariablesCommand { get; }

        private readonly ParsingManager _parsingManager;
        private readonly VariableBlockParser _variableParser;
        private readonly GlobalVariablesChecker _variablesBlockChecker;

        /// <summary>
        /// Starts at the hash of the empty string, so an empty variable block is not parsed until
        /// the block changes.
        /// </summary>
        private int _variablesBlockStringHash = string.Empty.GetHashCode();

        public InstructionListEditorViewModel(Memory[] symbols) : base(symbols)
        {
            _parsingManager = new ParsingManager(_symbols);
            _variableParser = new VariableBlockParser();
            _variablesBlockChecker = new GlobalVariablesChecker();

            CheckForNewVariablesCommand = new ParameterizedRelayCommand<string>(CheckForVariables);
        }

        public override bool ValidateProgram()
        {
            // Pulls the latest text from the view before checking, so validation sees what the
            // user typed, not the last synced value.
            UpdateCodeFromView?.Invoke();
            ConsoleMessages.Clear();

            if (string.IsNullOrEmpty(UserCode))
            {
                ConsoleMessages.Add("Nie wprowadzono kodu do sprawdzenia");
                return false;
            }

            return TryParseInstructions(UserCode) != null;
        }

        public override bool WriteToFileBinary(string filepath = null)
        {
            UpdateCodeFromView?.Invoke();
            ConsoleMessages.Clear();

            if (string.IsNullOrEmpty(UserCode))
            {
                ConsoleMessages.Add("Nie wprowadzono kodu do skompilowania");
                return false;
            }

            try
            {
                // An explicit path skips the save dialog; with no path, cancelling the dialog
                // returns false.
                if (string.IsNullOrEmpty(filepath) == false || FileDialogService.SaveBinaryProgram(out filepath))
                {
                    using (BinaryFileWriter writer = BinaryFileWriter.Create(filepath))
                    {
                        IInstruction[] instructions = TryParseInstructions(UserCode);

                        if (instructions == null)
                        {
                            return false;
                        }

                        // The preamble comes from the same function as the store file's, so both
                        // files carry identical preambles for matching code.
                        writer.Write(instructions, GetHashAndFlagsFromSourceContent(UserCode));

                        ConsoleMessages.Add("Program został zapisany do pliku.");
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleMessages.Add("Błąd zapisu do pliku. " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Has no empty-code check; a null UserCode makes hashing throw, which is caught and
        /// reported, and false is returned.
        /// </summary>
        public override bool WriteToStoreFile(string filepath = null)
        {
            UpdateCodeFromView?.Invoke();
            ConsoleMessages.Clear();

            try
            {
                if (string.IsNullOrEmpty(filepath) == false || FileDialogService.SaveInstructionList(out filepath))
                {
                    using (TextFileWriter writer = TextFileWriter.Create(filepath))
                    {
                        writer.WriteHash(GetHashAndFlagsFromSourceContent(UserCode));
                        writer.WriteContents(UserCode);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ConsoleMessages.Add("Błąd zapisu do pliku. " + ex.Message);
            }

            return false;
        }

        public override bool ReadFromStoreFile(string filepath = null)
        {
            ConsoleMessages.Clear();

            // Whitespace-only paths also open the dialog here, while the write methods test only
            // for null or empty.
            if (string.IsNullOrWhiteSpace(filepath) == false || FileDialogService.OpenInstructionListProgram(out filepath))
            {
                try
                {
                    using (TextFileReader reader = TextFileReader.Create(filepath))
                    {
                        // The reader is given the base class's preamble length; the resulting text
                        // replaces UserCode and is pushed to the view on the next line.
                        UserCode = reader.ReadContents(FILE_PREAMBLE_LENGTH);
                    }

                    UpdateCodeInView?.Invoke();

                    return true;
                }
                catch (Exception ex)
                {
                    ConsoleMessages.Add("Błąd odczytu z pliku. " + ex.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Any parse exception is reported to the console and turned into null, so callers test for
        /// null instead of catching.
        /// </summary>
        private IInstruction[] TryParseInstructions(string code)
        {
            try
            {
                IInstruction[] instructions = _parsingManager.Parse(code).ToArray();

                foreach (var instruction in instructions)
                {
                    // Writes one console line per parsed instruction with its flags, code, type,
                    // argument and index in fixed widths.
                    ConsoleMessages.Add(
                          "Zapis instrukcji " + instruction.Name.PrintWithConstantLength(4) + ", "
                        + $"Negacja {Convert.ToInt32(instruction.Negated)}, "
                        + $"Start nawiasu/C {Convert.ToInt32(instruction.Bracket)}, "
                        + "Kod " + ((double)instruction.Code).PrintWithConstantLength(2) + ", "
                        + $"Etykieta {Convert.ToInt32(instruction.HasLabel)}, "
                        + $"Const {Convert.ToInt32(instruction.Const)}, "
                        + "Typ " + ((double)instruction.Type).PrintWithConstantLength(2)
                        + ", Argument " + Convert.ToInt32(instruction.Argument).ToString().PrintWithConstantLength(5)
                        + $", Index {instruction.Index}");
                }

                ConsoleMessages.Add("Kod poprawny");

                return instructions;
            }
            catch (Exception ex)
            {
                ConsoleMessages.Add("Błąd w czasie kompilacji. " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Builds the 24-byte preamble: the 16-byte MD5 hash is copied to offset 24 - 16 = 8, bytes
        /// 1 to 7 stay zero, and bits 0 and 1 of byte 0 carry the program type flags that
        /// ExtractStoreFileTypeFromCompiledFile masks out on download.
        /// </summary>
        private byte[] GetHashAndFlagsFromSourceContent(string userCode)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] preamble = new byte[24];
                // ASCII encoding turns each non-ASCII character into '?' before hashing.
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(userCode));

                Array.Copy(hash, 0, preamble, preamble.Length - hash.Length, hash.Length);

                // The flags value is zero here, and it sets bits 0 and 1 of preamble byte 0
                // through ToggleBit.
                byte programTypeFlags = 0;
                BitUtils.ToggleBit(ref preamble[0], 0, BitUtils.IsBitSet(programTypeFlags, 0));
                BitUtils.ToggleBit(ref preamble[0], 1, BitUtils.IsBitSet(programTypeFlags, 1));

                return preamble;
            }
        }

        /// <summary>
        /// Tries checking if variables block has been modified. If it has been, it tries to parse it and fetch available variables.
        /// </summary>
        /// <param name="value">The <see cref="string"/> representation of current code in editor</param>
        void CheckForVariables(string value)
        {
            string variablesBlock = _variablesBlockChecker.Match(value);
            // The hash is updated only after a successful parse, so a block that fails to parse is
            // tried again on the next call; only the first parsed block supplies the variables.
            if (variablesBlock.GetHashCode() != _variablesBlockStringHash
                && _variableParser.TryParse(variablesBlock, out ILVariableBlock[] variableBlock))
            {
                _variablesBlockStringHash = variablesBlock.GetHashCode();
                AvailableVariables = new SafeObservableCollection<Variable>(variableBlock[0].Variables);
            }
        }
    }
}
