using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.Data;

namespace IxvoNix.Logic.Instructions.Parsers
{
    /// <summary>
    /// This class turns the text after an instruction into an array of ILParam. It reads named
    /// assignments (":=" and "=&gt;") when any are present and plain operands otherwise.
    /// </summary>
    public class ParametersParser : Parser<ILParam[]>
    {
        // Wyrażenie regularne do dopasowania parametrów.
        // Używane do instrukcji wywołania funkcji bistabilnych, detekcji zboczy, timerów i liczników.
        // Parametry wywołania funkcji bistabilnych, detekcji zboczy, timerów i liczników muszą występować w różny sposób.
        // Pierwszy przypadek (assign_in):
        //  Wyrażenie w lewo od symbolu ':=' jest adekwatne do 'nazwy sformatowanej' parametru, która jest używana wewnątrz ciała funkcji.
        //  Wyrażenie w prawo od symbolu ':=' jest adekwatne do dowolnego obiektu reprezentującego dane wewnątrz programu (stałej lub innej zmiennej)
        // Dla przykładu wyrażenie ":CU := StartCounter" tłumaczone jest na "Ustaw CU (zmienna funkcji CTU) na wartość zmiennej 'StartCounter'
        // Drugi przypadek (assign_out):
        //  Wyrażenie w lewo od symbolu ':=' jest adekwatne do 'nazwy sformatowanej' parametru, która jest używana wewnątrz ciała funkcji.
        //  Wyrażenie w prawo od symbolu ':=' musi być obiektem reprezentującym zmienną wewnątrz progamu, TYLKO.
        // Dla przykładu wyrażenie "Q => ResetCounter" tłumaczone jest na "Wyciągnij wartość zmiennej Q (wyjście z funkcji) do zmiennej 'ResetCounter' wewnątrz programu.
        public const string PARAMETERS_PATTERN = @"(?<assign_in>\s?(?<in_variable_name>\S*)\s?:=\s?(?<in_value>\S*?)(\r|\n|\,|$))|(?<assign_out>\s?(?<out_variable_name>\S*)\s?=>\s?(?<out_value>\S*?)(\r|\n|\,|$))";

        // Wyrażenie regularne do dopasowania operandów
        // Używane do instrukcji operacji i wywołania funkcji.
        // Operandy nie mogą wskazywać na wyrażenie 'przypisania', jak w przypadku parametrów case jest po prostu:
        //  stała numeryczna 
        //  adresowanie bezwzględne
        //  odwołanie do zmiennej lub innego ciągu znaków
        // Taki format umożliwia poprawne sparsowanie kodu
        // Dla przykładu wyrażenie "ADD(Pump01, 100);" poprawnie zostanie dopasowane do:
        // - ILFunctionCall
        //   -> name: 'ADD'
        //   -> input_parameters:
        //      -> [0] = String:   'Pump01'
        //      -> [1] = Constant: '100'
        // Operacja "ADD Pump01" zostanie dopasowana jak:
        // - SimpleOperation
        //   -> operator: 'Add'
        //   -> operands:
        //      -> [0] = String:   'Pump01'
        public const string OPERANDS_PATTERN = @"(?:(?<constant>\d+(?![\w#\.\:]))|(?<relative_address>\%(?:I|Q|M)(?<adress_type>[A-Za-z]*)[^\s,\)\]]+)|(?<string_parameter>[\w#\.\-\:]+))(?:\,|$|\s*?)";

        private readonly Regex _parametersRegex = new Regex(PARAMETERS_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _operandsRegex = new Regex(OPERANDS_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        
        private readonly ConstantValueParser _constantValueParser = new ConstantValueParser();
        private readonly CounterParametersParser _countersParameterParser = new CounterParametersParser();
        private readonly TimerParametersParser _timersParameterParser = new TimerParametersParser();
        private readonly FlipFlopParser _flipFlopParser = new FlipFlopParser();
        private readonly EdgeDetectionParser _edgeDetectionParser = new EdgeDetectionParser();
        
        protected override ILParam[] InternalParse(string text, bool throwsException)
        {
            var parametersMatches = _parametersRegex.Matches(text);

            // Assignment matches take precedence. As soon as any ":=" or "=>" appears, the whole
            // text is treated as a list of named parameters and no operand parsing is done.
            if (parametersMatches.Count > 0)
            {
                return ExtractParametersForFunctionCalls(parametersMatches);
            }

            var operandsMatches = _operandsRegex.Matches(text);

            // The operand pattern can match even empty positions, so for most inputs the exception
            // below is never reached.
            if (operandsMatches.Count > 0)
            {
                return ExtractOperandsForInstructions(operandsMatches);
            }

            if (throwsException)
            {
                throw new FormatException("Nie udało się wczytać kodu " + text + " jako paramaterów.");
            }
            return null;
        }

        private ILParam[] ExtractOperandsForInstructions(MatchCollection operandsMatches)
        {
            var operands = new List<ILParam>();

            foreach (Match match in operandsMatches)
            {
                if (match.Groups["constant"].Success)
                {
                    var value = match.Groups["constant"].Value;

                    Constant constant;
                    // The constant group captures only digits, so the constant parser reads it as
                    // an integer, or as BOOL when it is "1" or "0".
                    if (_constantValueParser.TryParse(value, out constant))
                    {
                        operands.Add(new ILParam(constant, "", ParameterType.Operand, OperandType.Constant));
                    }
                    else
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.Variable));
                    }
                }
                else if (match.Groups["relative_address"].Success)
                {
                    var value = match.Groups["relative_address"].Value;
                    // The letter run after I, Q or M selects the access width. A lone B, W or D
                    // gives a sized address, and anything else, including an empty run, gives a
                    // plain relative address.
                    var addressType = match.Groups["adress_type"].Value;

                    OperandType operandType = GetOperandTypeFromAddressTypeString(addressType);

                    operands.Add(new ILParam(value, "", ParameterType.Operand, operandType));
                }
                else if (match.Groups["string_parameter"].Success)
                {
                    var value = match.Groups["string_parameter"].Value;

                    Constant constant;
                    // Typed literals such as "T#5s" or "TRUE" are tried as constants first. Only
                    // text that is not a literal is checked against the function block parsers.
                    if (_constantValueParser.TryParse(value, out constant))
                    {
                        operands.Add(new ILParam(constant, "", ParameterType.Operand, OperandType.Constant));
                        continue;
                    }

                    ParameterTuple tuple;
                    // The order of checks decides the operand type when a name matches more than
                    // one parser. Counters are tested before timers, flip-flops and edge
                    // detectors.
                    if (_countersParameterParser.TryParse(value, out tuple))
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.Counter));
                    }
                    else if (_timersParameterParser.TryParse(value, out tuple))
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.Timer));
                    }
                    else if (_flipFlopParser.TryParse(value, out tuple))
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.FlipFlop));
                    }
                    else if (_edgeDetectionParser.TryParse(value, out tuple))
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.EdgeDetectionFunction));
                    }
                    else
                    {
                        operands.Add(new ILParam(value, "", ParameterType.Operand, OperandType.Variable));
                    }
                }
            }

            return operands.ToArray();
        }

        private static ILParam[] ExtractParametersForFunctionCalls(MatchCollection parametersMatches)
        {
            var parameters = new List<ILParam>();

            foreach (Match match in parametersMatches)
            {
                if (match.Groups["assign_in"].Success)
                {
                    string formal_param_name = match.Groups["in_variable_name"].Value;
                    string value = match.Groups["in_value"].Value;

                    // Assigned values are always marked as variables. A constant on the right of
                    // ":=" is not parsed at this point.
                    parameters.Add(new ILParam(value, formal_param_name, ParameterType.InAssign, OperandType.Variable));

                }
                else if (match.Groups["assign_out"].Success)
                {
                    string formal_param_name = match.Groups["out_variable_name"].Value;
                    string value = match.Groups["out_value"].Value;

                    parameters.Add(new ILParam(value, formal_param_name, ParameterType.OutAssign, OperandType.Variable));
                }
            }

            return parameters.ToArray();
        }

        private OperandType GetOperandTypeFromAddressTypeString(string addressType)
        {
            switch (addressType)
            {
                case "B":
                    return OperandType.RelativeAddressByte;
                case "W":
                    return OperandType.RelativeAddressWord;
                case "D":
                    return OperandType.RelativeAddressDWord;
                default:
                    return OperandType.RelativeAddress;
            }
        }
    }
}
