/*
 * Edits a ladder diagram held in Program, a 35-row by 25-column grid of Binding<LadderElement>
 * cells whose first and last columns hold rails. Element edits pass Program and a request to a
 * service that changes cells in place, and both element and description edits first ask
 * _redoUndoService for a restore point. Compilation copies the grid into a plain two-dimensional
 * array, verifies it, resolves it into LadderTree subtrees and compiles these with a symbol table
 * built from the signal database plus the user variables. Store files hold a 24-byte preamble (an
 * MD5 of the serialized project plus a flag byte) followed by the protobuf project, and binary
 * export passes this kind of preamble to BinaryFileWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Common.Library;
using IxvoNix.Core.DataIO;
using IxvoNix.Logic.Base;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Files;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Ladder;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Compiling;
using IxvoNix.Logic.Ladder.Configuration;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Interfaces;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.Ladder.Resolving;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Ladder.Services;
using IxvoNix.Logic.Ladder.Verification;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.ViewModels.Base;

namespace IxvoNix.Logic.ViewModels
{
    public class LadderDiagramEditorViewModel : LogicEditorViewModelBase
    {
        /// <summary>
        /// NUMBER_OF_ROWS is the outer array length and NUMBER_OF_COLUMNS is the length of each
        /// row, so the right rail sits in column 24.
        /// </summary>
        public const int NUMBER_OF_COLUMNS = 25;
        public const int NUMBER_OF_ROWS = 35;

        private readonly ILadderCompiler _translator;
        private readonly ILadderVerifier _verifier;

        private readonly LadderItemAddService _addService;
        private readonly LadderItemRemoveService _removeService;
        private readonly LadderConnectorService _connectorService;
        private readonly VariablesService _variablesService;
        private readonly LadderRedoUndoService _redoUndoService;
        private readonly LadderDiagramSwapService _diagramSwapService;

        /// <summary>
        /// Indexed [row][column]. ClearProgram changes the Content of the existing cells, and undo,
        /// redo, loading and the edit services are all handed this same array rather than returning
        /// a new one.
        /// </summary>
        public Binding<LadderElement>[][] Program { get; set; }
        public LadderElement[] AvailableElements { get; }

        public ParameterizedRelayCommand<AddItemRequest> AddElementCommand { get; }
        public ParameterizedRelayCommand<RemoveItemRequest> RemoveElementCommand { get; }
        public ParameterizedRelayCommand<ConnectorIncrementRequest> IncrementConnectorTypeCommand { get; }
        public ParameterizedRelayCommand<AddVariableRequest> AddVariableCommand { get; }
        public ParameterizedRelayCommand<RemoveVariableRequest> RemoveVariableCommand { get; }
        public ParameterizedRelayCommand<ChangeDescriptionRequest> ChangeElementDescritpionCommand { get; }
        public RelayCommand UndoChangeCommand { get; }
        public RelayCommand RedoChangeCommand { get; }
        public RelayCommand ClearProgramCommand { get; }

        public ParameterizedRelayCommand<string> MatchSignalsWithSearchTextCommand { get; }
        public ParameterizedRelayCommand<string> MatchVariablesWithSearchTextCommand { get; }

        public SafeObservableCollection<Memory> MatchedSignals { get; protected set; }
        public SafeObservableCollection<Variable> MatchedVariables { get; protected set; }

        /// <summary>
        /// Search text passed to FilterVariables when AddVariable refreshes MatchedVariables.
        /// </summary>
        private string _variablesMatchText = "";

        public LadderDiagramEditorViewModel(Memory[] signalsDatabase) : base(signalsDatabase)
        {
            // The palette holds one instance of each element kind offered to the editor; the
            // counter is created with the name CTU.
            AvailableElements = new LadderElement[]
            {
                new NormallyOpenContact(),
                new NormallyClosedContact(),
                new Coil(),
                new NegatedCoil(),
                new SetCoil(),
                new ResetCoil(),
                new Counter("CTU"),
                new Connector()
            };

            Program = CreateStartProgramGrid();

            _translator = new MazeAlgorithmLadderTranslator();
            _verifier = new GeneralLadderVerifier();

            _addService = new LadderItemAddService();
            _removeService = new LadderItemRemoveService(); 
            _connectorService = new LadderConnectorService();
            _variablesService = new VariablesService();
            _redoUndoService = new LadderRedoUndoService();
            _diagramSwapService = new LadderDiagramSwapService();

            // Each Can* predicate gets an untyped parameter and returns false unless it is a
            // request of the matching type; only then does it ask the service whether the change
            // fits the current grid.
            AddElementCommand = new ParameterizedRelayCommand<AddItemRequest>(AddElement, CanAddElement);
            RemoveElementCommand = new ParameterizedRelayCommand<RemoveItemRequest>(RemoveElement, CanRemoveElement);
            IncrementConnectorTypeCommand = new ParameterizedRelayCommand<ConnectorIncrementRequest>(IncrementConnectorType, CanIncrementConnectorType);
            AddVariableCommand = new ParameterizedRelayCommand<AddVariableRequest>(AddVariable, CanAddVariable);
            RemoveVariableCommand = new ParameterizedRelayCommand<RemoveVariableRequest>(RemoveVariable, null);
            ChangeElementDescritpionCommand = new ParameterizedRelayCommand<ChangeDescriptionRequest>(ChangeDescription, null);
            ClearProgramCommand = new RelayCommand(ClearProgram, null);
            RedoChangeCommand = new RelayCommand(RedoChange, null);
            UndoChangeCommand = new RelayCommand(UndoChange, null);

            AvailableVariables = new SafeObservableCollection<Variable>();
            MatchSignalsWithSearchTextCommand = new ParameterizedRelayCommand<string>(MatchSignalsWithSearchText, null);
            MatchVariablesWithSearchTextCommand = new ParameterizedRelayCommand<string>(MatchVariablesWithSearchText, null);
            // Starts as a copy of every described signal, so the list is complete before any
            // search text is entered.
            MatchedSignals = new SafeObservableCollection<Memory>(AvailableSignals);
            MatchedVariables = new SafeObservableCollection<Variable>();
        }

        /// <summary>
        /// Resets each cell by assigning its Content: a rail in the first and last column and
        /// LadderElement.Empty elsewhere. With 25 columns, the rails go to columns 0 and 24.
        /// </summary>
        private void ClearProgram()
        {
            var railLeftIndex = 0;
            var railRightIndex = Program[0].Length - 1;

            for (int row = 0; row < Program.Length; row++)
            {
                for (int column = 0; column < Program[0].Length; column++)
                {
                    var element = column == railLeftIndex || column == railRightIndex
                        ? Rail.CreateDefault()
                        : LadderElement.Empty;

                    Program[row][column].Content = element;
                }
            }
        }
        private void UndoChange()
        {
            _redoUndoService.Undo(Program);
        }
        private void RedoChange()
        {
            _redoUndoService.Redo(Program);
        }
        private void RemoveVariable(RemoveVariableRequest request)
        {
            _variablesService.RemoveVariable(AvailableVariables, request);
        }
        /// <summary>
        /// Builds the initial grid of 35 rows, each holding 25 new Binding cells, laid out the same
        /// way ClearProgram resets them.
        /// </summary>
        private Binding<LadderElement>[][] CreateStartProgramGrid()
        {
            var rows = Enumerable.Range(0, NUMBER_OF_ROWS)
                .Select(_ => new Binding<LadderElement>[NUMBER_OF_COLUMNS]).ToArray();

            var railLeftIndex = 0;
            var railRightIndex = rows[0].Length - 1;

            for (int row = 0; row < rows.Length; row++)
            {
                for (int column = 0; column < rows[0].Length; column++)
                {
                    var element = column == railLeftIndex || column == railRightIndex
                        ? Rail.CreateDefault() 
                        : LadderElement.Empty;

                    rows[row][column] = new Binding<LadderElement>(element);
                }
            }

            return rows;
        }
        /// <summary>
        /// The restore point is taken before the value changes, so undo brings back the previous
        /// text. A Type other than Header or Signal still records a restore point but changes
        /// nothing.
        /// </summary>
        private void ChangeDescription(ChangeDescriptionRequest request)
        {
            _redoUndoService.CreateRestorePoint(Program);

            if (request.Type == DescriptionType.Header)
            {
                request.Target.Header = request.Value;
            }
            else if (request.Type == DescriptionType.Signal)
            {
                request.Target.Signal = request.Value;
            }
        }
        /// <summary>
        /// The restore point is taken before the removal, so undo returns the grid to how it was
        /// before this element was removed.
        /// </summary>
        private void RemoveElement(RemoveItemRequest request)
        {
            _redoUndoService.CreateRestorePoint(Program);
            _removeService.RemoveElement(Program, request);
        }
        /// <summary>
        /// A null or differently typed parameter yields false.
        /// </summary>
        private bool CanRemoveElement(object parameter)
        {
            return parameter is RemoveItemRequest request &&
                   _removeService.CanRemoveElement(Program, request);
        }
        private void IncrementConnectorType(ConnectorIncrementRequest request)
        {
            _redoUndoService.CreateRestorePoint(Program);
            _connectorService.IncrementType(Program, request);
        }
        private bool CanIncrementConnectorType(object parameter)
        {
            return parameter is ConnectorIncrementRequest request &&
                   _connectorService.CanIncrementType(Program, request);
        }
        private void AddElement(AddItemRequest request)
        {
            _redoUndoService.CreateRestorePoint(Program);
            _addService.InsertElement(Program, request);
        }
        private bool CanAddElement(object parameter)
        {
            return parameter is AddItemRequest request &&
                   _addService.CanInsertElement(Program, request);
        }
        /// <summary>
        /// After adding, MatchedVariables is filtered again so the new variable can appear in the
        /// shown list. Variables get no restore point, because only Program is passed to
        /// CreateRestorePoint.
        /// </summary>
        private void AddVariable(AddVariableRequest request)
        {
            _variablesService.AddVariable(AvailableVariables, request);
            _variablesService.FilterVariables(AvailableVariables, MatchedVariables, _variablesMatchText);
        }
        private bool CanAddVariable(object parameter)
        {
            return parameter is AddVariableRequest request &&
                   _variablesService.CanAddVariable(AvailableVariables, request);
        }
        /// <summary>
        /// A non-blank filepath is used as given; otherwise the open dialog supplies one, and
        /// cancelling it returns false. Any failure while reading, deserializing or loading is
        /// written to ConsoleMessages and also returns false.
        /// </summary>
        public override bool ReadFromStoreFile(string filepath = null)
        {
            ConsoleMessages.Clear();

            if (!string.IsNullOrWhiteSpace(filepath) || FileDialogService.OpenLadderProgram(out filepath))
            {
                try
                {
                    // The first FILE_PREAMBLE_LENGTH bytes hold the hash and flags written by
                    // WriteToStoreFile. For a shorter file the span constructor throws, and the
                    // catch below reports it.
                    var bits = File.ReadAllBytes(filepath);

                    // remove preabmle with headers, we need just the content
                    var project = ProjectSerializer.Deserialize(
                        ProtoBuf.Serializer.Deserialize<LadderProject>(
                            new ReadOnlySpan<byte>(bits, FILE_PREAMBLE_LENGTH, bits.Length - FILE_PREAMBLE_LENGTH)));

                    LoadReadProjectIntoProperties(project);

                    return true;
                }
                catch (Exception error)
                {
                    ConsoleMessages.Add("Błąd odczytu z pliku. " + error.Message);
                }
            }

            return false;
        }
        /// <summary>
        /// Rejects a diagram whose upper bounds exceed the grid, then moves its cells and variables
        /// into the existing Program and AvailableVariables. The ArgumentException is caught by
        /// ReadFromStoreFile.
        /// </summary>
        private void LoadReadProjectIntoProperties(ConstructionData constructionData)
        {
            // GetUpperBound gives the last index, so a 35 by 25 diagram has bounds 34 and 24 and
            // passes against this grid.
            if (Program.Length < constructionData.Diagram.GetUpperBound(0) ||
                Program[0].Length < constructionData.Diagram.GetUpperBound(1))
            {
                throw new ArgumentException("Wczytany program ma nieodpowiedni format.");
            }

            _diagramSwapService.SwapDiagram(Program, constructionData.Diagram);
            _variablesService.SwapVariables(AvailableVariables, constructionData.Variables);
        }
        /// <summary>
        /// True when compilation succeeds; as a side effect ConsoleMessages is replaced with the
        /// instruction listing or the error.
        /// </summary>
        public override bool ValidateProgram() => TryCompileLadderDiagram(Program) != null;
        /// <summary>
        /// Runs verification, resolving and compiling in that order on a plain copy of the grid.
        /// Errors leave this method only as exceptions, which TryCompileLadderDiagram turns into a
        /// console message.
        /// </summary>
        private IInstruction[] CompileLadderProgram(Binding<LadderElement>[][] program)
        {
            // change binding into plain object collection to suppress translation overhead
            var editor = ChangeProgramCollectionRepresentation(program);

            // check if the program does not break any rules
            // we don't want any structural contradictions to be visible in the  contact diagram
            // we want them to be formed correctly
           _verifier.Verify(editor);

            var resolver = new Resolver();
            LadderTree[] subtrees = resolver.Resolve(editor);

            // create symbol table for compilation
            var table = new SymbolTable(_symbols);
            // The table is rebuilt on every compile from the signal database and then each current
            // user variable, so changes to variables are picked up.
            AvailableVariables.ForEach(v => table.Insert(v));

            // create instructions from resolved subtrees
            var compiler = new LadderCompiler(table);

            // compile the code
            return compiler.Compile(subtrees);
        }
        /// <summary>
        /// Uses filepath when one is given, otherwise the save dialog; cancelling the dialog
        /// returns false. The writer is opened before compiling, and a failed compilation returns
        /// false from inside the using block, which still disposes the writer.
        /// </summary>
        public override bool WriteToFileBinary(string filepath = null)
        {
            ConsoleMessages.Clear();
            var path = filepath;

            if (string.IsNullOrEmpty(path))
            {
                if (FileDialogService.SaveBinaryProgram(out var savePath))
                {
                    path = savePath;
                }
                else
                {
                    return false;
                }
            }

            try
            {
                using (var writer = BinaryFileWriter.Create(path))
                {
                    var instructions = TryCompileLadderDiagram(Program);

                    if (instructions == null)
                    {
                        return false;
                    }

                    using (var serializedProgram = new MemoryStream())
                    {
                        // The source project is serialized here only so it can be hashed; the
                        // writer gets the compiled instructions and the 24-byte preamble built
                        // from that hash.
                        SerializeAndWriteProgramToFile(serializedProgram, Program, AvailableVariables);

                        // write result to the target
                        writer.Write(instructions, GetHashCodeFromSourceContent(serializedProgram));
                    }

                    ConsoleMessages.Add("Program został zapisany do pliku.");
                }

                return true;
            }
            catch (Exception error)
            {
                ConsoleMessages.Add("Błąd zapisu do pliku. " + error.Message);
            }

            return false;
        }
        /// <summary>
        /// Clears the console, compiles, and logs one fixed-width line per instruction followed by
        /// a success line. Any exception is logged instead and null is returned, so callers test
        /// for null rather than catching.
        /// </summary>
        private IInstruction[] TryCompileLadderDiagram(Binding<LadderElement>[][] program)
        {
            try
            {
                ConsoleMessages.Clear();

                var instructions = CompileLadderProgram(Program);

                foreach (var ilObject in instructions)
                {
                    ConsoleMessages.Add(
                        $"Zapis instrukcji {ilObject.Name.PrintWithConstantLength(4)}, " +
                        $"Negacja {System.Convert.ToInt32(ilObject.Negated)}, " +
                        $"Start nawiasu/C {System.Convert.ToInt32(ilObject.Bracket)}, " +
                        $"Kod {((double)ilObject.Code).PrintWithConstantLength(2)}, " +
                        $"Etykieta {System.Convert.ToInt32(ilObject.HasLabel)}, " +
                        $"Const {System.Convert.ToInt32(ilObject.Const)}, " +
                        $"Typ {((double)ilObject.Type).PrintWithConstantLength(2)}, " +
                        $"Argument {System.Convert.ToInt32(ilObject.Argument).ToString().PrintWithConstantLength(5)}, " +
                        $"Index {ilObject.Index}");
                }

                ConsoleMessages.Add("Kod poprawny");
                return instructions;
            }
            catch (Exception error)
            {
                ConsoleMessages.Add("Błąd w czasie kompilacji. " + error.Message);
            }

            return null;
        }
        /// <summary>
        /// Writes the store file that ReadFromStoreFile reads: first the 24-byte preamble, then the
        /// protobuf project. FileMode.Create truncates any existing file.
        /// </summary>
        public override bool WriteToStoreFile(string targetFilePath = null)
        {
            if (string.IsNullOrEmpty(targetFilePath))
            {
                if (FileDialogService.SaveLadderProgram(out var filepath))
                {
                    targetFilePath = filepath;
                }
                else
                {
                    return false;
                }
            }

            try
            {
                using (var output = new FileStream(targetFilePath, FileMode.Create))
                using (var buffer = new MemoryStream())
                {
                    // The project is serialized into memory first because the hash of its bytes
                    // has to be written ahead of them.
                    SerializeAndWriteProgramToFile(buffer, Program, AvailableVariables);

                    // compute hash code to make sure the file is not modified by user-interaction
                    var hash = GetHashCodeFromSourceContent(buffer);
                    output.Write(hash, 0, hash.Length);

                    // reset stream cursor
                    buffer.Seek(0, SeekOrigin.Begin);
                    // Hashing leaves the buffer positioned at its end, so without the seek above
                    // CopyTo would write nothing after the preamble.
                    buffer.CopyTo(output);
                }

                return true;
            }
            catch (Exception error)
            {
                ConsoleMessages.Add("Błąd zapisu do pliku. " + error.Message);
            }

            return false;
        }
        /// <summary>
        /// Serializes the plain-array copy of the grid together with the variables, writing the
        /// protobuf bytes at the stream's current position.
        /// </summary>
        private void SerializeAndWriteProgramToFile(Stream stream, Binding<LadderElement>[][] program, IEnumerable<Variable> availableVariables)
        {
            var project = ProjectSerializer.Serialize(ChangeProgramCollectionRepresentation(program), availableVariables);
            ProtoBuf.Serializer.Serialize(stream, project);
        }
        /// <summary>
        /// Copies each cell's Content reference into a [row, column] array whose width comes from
        /// the first row, so every row must be as long as row 0.
        /// </summary>
        private LadderElement[,] ChangeProgramCollectionRepresentation(Binding<LadderElement>[][] program)
        {
            var numberOfRowsInProgram = program.Length;
            var numberOfColumnssInProgam = program[0].Length;
            var converted = new LadderElement[numberOfRowsInProgram, numberOfColumnssInProgam];

            for (int row = 0; row < numberOfRowsInProgram; row++)
            {
                for (int column = 0; column < numberOfColumnssInProgam; column++)
                {
                    converted[row, column] = program[row][column].Content;
                }
            }

            return converted;
        }
        private void MatchVariablesWithSearchText(string text) =>
            _variablesService.FilterVariables(AvailableVariables, MatchedVariables, text);
        /// <summary>
        /// Null or empty text shows every available signal. Otherwise a signal matches when its
        /// Description contains the text, ignoring case; AvailableSignals was filtered to non-blank
        /// descriptions when it was built.
        /// </summary>
        private void MatchSignalsWithSearchText(string text)
        {
            MatchedSignals.Clear();

            if (string.IsNullOrEmpty(text))
            {
                foreach (var signal in AvailableSignals)
                {
                    MatchedSignals.Add(signal);
                }
            }
            else
            {
                foreach (var signal in AvailableSignals)
                {
                    if (signal.Description.Contains(text, StringComparison.OrdinalIgnoreCase))
                    {
                        MatchedSignals.Add(signal);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the 24-byte preamble. MD5 gives 16 bytes, which are copied to the end of the
        /// buffer at offset 24 - 16 = 8, leaving bytes 1 to 7 zero and byte 0 for flags.
        /// </summary>
        private byte[] GetHashCodeFromSourceContent(MemoryStream serializedProgram)
        {
            using (var md5 = MD5.Create())
            {
                var buffer = new byte[FILE_PREAMBLE_LENGTH];
                // After serializing, the caller's stream is positioned at its end, and ComputeHash
                // reads from the current position, so this seek is needed for the hash to cover
                // the whole project.
                serializedProgram.Seek(0, SeekOrigin.Begin);
                var hash = md5.ComputeHash(serializedProgram);

                Array.Copy(hash, 0, buffer, FILE_PREAMBLE_LENGTH - hash.Length, hash.Length);

                // set change logic flag
                var flags = (byte)1;

                // Each of the two ladder-source flag bits of byte 0 is passed to ToggleBit
                // together with the state that bit has in flags, whose value is 1.
                buffer[0].ToggleBit(BinaryFileWriter.LADDER_SOURCE_FLAGS_BIT_I, flags.IsBitSet(BinaryFileWriter.LADDER_SOURCE_FLAGS_BIT_I));
                buffer[0].ToggleBit(BinaryFileWriter.LADDER_SOURCE_FLAGS_BIT_II, flags.IsBitSet(BinaryFileWriter.LADDER_SOURCE_FLAGS_BIT_II));

                return buffer;
            }
        }
    }
}
