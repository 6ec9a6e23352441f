/*
 * Keeps the variable lists behind the views in step with user actions: replacing, adding,
 * removing, filtering and validating variables. Adding and validation share one parameter parser
 * and the supported operand list, so AddVariable should be called only after CanAddVariable has
 * returned true. Filtering writes matches into a separate target list and leaves the source
 * untouched.
 */
using Common.Library;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Ladder.Requests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Services
{
    public class VariablesService
    {
        public void SwapVariables(SafeObservableCollection<Variable> targeCollection, IEnumerable<Variable> newVariables)
        {
            // Clearing first means the target ends up holding exactly the new variables, in their
            // enumeration order.
            targeCollection.Clear();
            foreach (var variable in newVariables)
            {
                targeCollection.Add(variable);
            }
        }

        /// <summary>
        /// Assumes CanAddVariable has passed; First() throws if parsing yields nothing.
        /// </summary>
        public void AddVariable(SafeObservableCollection<Variable> variables, AddVariableRequest request)
        {
            // Only the first parsed parameter is used; CanParseValue has ensured there is exactly
            // one.
            var value = _parameterParser.Parse(request.Value).First();
            // A constant operand gives ValueType Constant, and every other accepted operand,
            // including the byte, word and double word address forms, gives RelativeAddress; Type
            // is left empty and scope is always global.
            var variable = new Variable
            {
                Name = request.Name,
                Type = string.Empty,
                Value = value,
                ValueType = value.OperandType == OperandType.Constant ? SetValueType.Constant : SetValueType.RelativeAddress,
                VariableType = VariableType.Global
            };
            variables.Add(variable);
        }

        public void RemoveVariable(SafeObservableCollection<Variable> variables, RemoveVariableRequest request)
        {
            // The result of Remove is ignored, so removing a variable not in the collection has no
            // effect here.
            variables.Remove(request.Target);
        }

        /// <summary>
        /// An empty or null filter copies every variable. Otherwise a variable matches,
        /// case-insensitively, on its name or its value text, and is added at most once.
        /// </summary>
        public void FilterVariables(IEnumerable<Variable> allVariables, IList<Variable> targetCollection, string textToMatch)
        {
            // Cleared before each pass so that repeated calls with different text do not pile up
            // earlier results.
            targetCollection.Clear();

            if (string.IsNullOrEmpty(textToMatch))
            {
                foreach (var v in allVariables)
                {
                    targetCollection.Add(v);
                }
            }
            else
            {
                foreach (var v in allVariables)
                {
                    if (StringUtils.Contains(v.Name, textToMatch, StringComparison.OrdinalIgnoreCase))
                    {
                        targetCollection.Add(v);
                        continue;
                    }
                    if (StringUtils.Contains(v.Value.Value, textToMatch, StringComparison.OrdinalIgnoreCase))
                    {
                        targetCollection.Add(v);
                        continue;
                    }
                }
            }
        }

        public bool CanAddVariable(SafeObservableCollection<Variable> availableVariables, AddVariableRequest request)
        {
            // The checks short-circuit in order, so a null or blank request never reaches the name
            // lookup or the parser.
            return IsRequestValid(request) && IsThereNoVariableWithSameName(availableVariables, request)
                && CanParseValue(request.Value);
        }

        /// <summary>
        /// Only a single parameter whose operand type is a constant or a relative address is
        /// accepted.
        /// </summary>
        public bool CanParseValue(string value)
        {
            ILParam[] parameters;
            // Input that parses into two parameters fails the length check even if both operand
            // types are supported.
            return _parameterParser.TryParse(value, out parameters)
                && parameters.Length == 1
                && Array.Exists(_supportedTypes, p => parameters[0].OperandType == p);
        }

        private bool IsRequestValid(AddVariableRequest request)
        {
            // Names or values made only of whitespace are rejected as well as empty or null ones.
            return request != null && !string.IsNullOrWhiteSpace(request.Name) && !string.IsNullOrWhiteSpace(request.Value);
        }

        private bool IsThereNoVariableWithSameName(IEnumerable<Variable> variables, AddVariableRequest request)
        {
            // Names are compared with case sensitivity, so names that differ only in case count as
            // different.
            return variables.Any(v => string.Equals(v.Name, request.Name)) == false;
        }

        private readonly ParametersParser _parameterParser = new ParametersParser();
        /// <summary>
        /// These five operand types are the only ones CanParseValue accepts.
        /// </summary>
        private readonly OperandType[] _supportedTypes =
        {
            OperandType.Constant, OperandType.RelativeAddress, OperandType.RelativeAddressByte,
            OperandType.RelativeAddressDWord, OperandType.RelativeAddressWord
        };
    }
}
