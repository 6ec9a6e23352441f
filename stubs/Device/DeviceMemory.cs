// Stand-in for the device (stubs/Device): the register, coil and identification memory, loaded from a JSON data file; not a real device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// Sparse device memory. Only addresses listed in the data file exist; any other address is
    /// "out of range" (Modbus exception 02). Writes change the memory only, never the file.
    ///
    /// DATA FILE LAYOUT (JSON; // comments and trailing commas are tolerated):
    ///
    ///   {
    ///     "unitId": 1,
    ///     "holding": { "0": [1, 2, 3], "1000": { "count": 64, "value": 0 } },
    ///     "input":   { "0x0100": [17, -1, "0xBEEF"] },
    ///     "coils":   { "0": [true, false, 1, 0] },
    ///     "identification": { "0": "vendor", "1": "product code", "2": "1.00", "0x80": "extra" }
    ///   }
    ///
    /// - "unitId": the Modbus unit id answered (0..255). Requests for another unit id get no reply,
    ///   like a device that is not addressed. Leave it out (or null) to answer every unit id.
    /// - "holding" (functions 03, 06, 10, 17) and "input" (function 04): blocks of 16-bit registers.
    ///   Each key is the start address (decimal or "0x" hex); the value is either an array (one
    ///   entry per register, from the start address upwards) or { "count": n, "value": v } for n
    ///   equal registers. A register value is a number 0..65535, a negative number -32768..-1
    ///   (stored as two's complement), or a string "0x1234".
    /// - "coils" (functions 01, 05): blocks of bits, same keys; entries true/false or 1/0, or
    ///   { "count": n, "value": false }.
    /// - "identification" (function 2B/0E): object id (decimal or "0x" hex, 0..255) to string;
    ///   0 vendor name, 1 product code, 2 major/minor revision, 3.. regular, 0x80.. extended.
    ///   Strings are sent as UTF-8 (plain ASCII recommended), at most 240 bytes each.
    /// Every section is optional. Blocks of one table must not overlap.
    /// </summary>
    internal sealed class DeviceMemory
    {
        public const int MaxIdentificationLength = 240;

        private readonly Dictionary<int, ushort> _holding = new Dictionary<int, ushort>();
        private readonly Dictionary<int, ushort> _input = new Dictionary<int, ushort>();
        private readonly Dictionary<int, bool> _coils = new Dictionary<int, bool>();
        private readonly SortedDictionary<int, byte[]> _identification = new SortedDictionary<int, byte[]>();

        /// <summary>Lock taken around each whole request, so a 0x17 write+read is atomic.</summary>
        public object Sync { get; } = new object();

        /// <summary>Answered unit id, or null for any.</summary>
        public int? UnitId { get; private set; }

        public IReadOnlyDictionary<int, byte[]> Identification => _identification;

        public int HoldingCount => _holding.Count;

        public int InputCount => _input.Count;

        public int CoilCount => _coils.Count;

        public bool AcceptsUnit(byte unit)
        {
            return UnitId == null || UnitId.Value == unit;
        }

        public static DeviceMemory Load(string path)
        {
            var options = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            };
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path), options))
            {
                var memory = new DeviceMemory();
                JsonElement root = document.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    throw new FormatException("the data file must hold one JSON object");
                }
                foreach (JsonProperty section in root.EnumerateObject())
                {
                    switch (section.Name)
                    {
                        case "unitId":
                            if (section.Value.ValueKind != JsonValueKind.Null)
                            {
                                int unit = section.Value.GetInt32();
                                if (unit < 0 || unit > 255)
                                {
                                    throw new FormatException("unitId must be 0..255");
                                }
                                memory.UnitId = unit;
                            }
                            break;
                        case "holding":
                            LoadBlocks(section, memory._holding, ParseRegister);
                            break;
                        case "input":
                            LoadBlocks(section, memory._input, ParseRegister);
                            break;
                        case "coils":
                            LoadBlocks(section, memory._coils, ParseCoil);
                            break;
                        case "identification":
                            LoadIdentification(section, memory._identification);
                            break;
                        default:
                            throw new FormatException("unknown section \"" + section.Name + "\"");
                    }
                }
                return memory;
            }
        }

        public bool HasHolding(int address, int count)
        {
            return HasAll(_holding, address, count);
        }

        public bool HasInput(int address, int count)
        {
            return HasAll(_input, address, count);
        }

        public bool HasCoils(int address, int count)
        {
            return HasAll(_coils, address, count);
        }

        public ushort GetHolding(int address)
        {
            return _holding[address];
        }

        public void SetHolding(int address, ushort value)
        {
            _holding[address] = value;
        }

        public ushort GetInput(int address)
        {
            return _input[address];
        }

        public bool GetCoil(int address)
        {
            return _coils[address];
        }

        public void SetCoil(int address, bool value)
        {
            _coils[address] = value;
        }

        private static bool HasAll<T>(Dictionary<int, T> table, int address, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!table.ContainsKey(address + i))
                {
                    return false;
                }
            }
            return true;
        }

        private static void LoadBlocks<T>(JsonProperty section, Dictionary<int, T> table, Func<JsonElement, T> parse)
        {
            if (section.Value.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("\"" + section.Name + "\" must be an object of blocks");
            }
            foreach (JsonProperty block in section.Value.EnumerateObject())
            {
                int start = ParseKey(block.Name, 0xFFFF, section.Name);
                var values = new List<T>();
                if (block.Value.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in block.Value.EnumerateArray())
                    {
                        values.Add(parse(item));
                    }
                }
                else if (block.Value.ValueKind == JsonValueKind.Object)
                {
                    int count = block.Value.GetProperty("count").GetInt32();
                    T value = block.Value.TryGetProperty("value", out JsonElement v) ? parse(v) : default(T);
                    for (int i = 0; i < count; i++)
                    {
                        values.Add(value);
                    }
                }
                else
                {
                    throw new FormatException(section.Name + "/" + block.Name + ": expected an array or { \"count\", \"value\" }");
                }
                for (int i = 0; i < values.Count; i++)
                {
                    int address = start + i;
                    if (address > 0xFFFF)
                    {
                        throw new FormatException(section.Name + "/" + block.Name + ": block runs past address 65535");
                    }
                    if (table.ContainsKey(address))
                    {
                        throw new FormatException(section.Name + "/" + block.Name + ": address " + address + " is defined twice");
                    }
                    table[address] = values[i];
                }
            }
        }

        private static void LoadIdentification(JsonProperty section, SortedDictionary<int, byte[]> table)
        {
            foreach (JsonProperty item in section.Value.EnumerateObject())
            {
                int id = ParseKey(item.Name, 0xFF, section.Name);
                byte[] text = System.Text.Encoding.UTF8.GetBytes(item.Value.GetString() ?? "");
                if (text.Length > MaxIdentificationLength)
                {
                    throw new FormatException("identification/" + item.Name + ": longer than " + MaxIdentificationLength + " bytes");
                }
                table[id] = text;
            }
        }

        private static int ParseKey(string key, int max, string section)
        {
            if (TryParseInt(key, out int value) && value >= 0 && value <= max)
            {
                return value;
            }
            throw new FormatException(section + ": bad key \"" + key + "\" (decimal or 0x hex, 0.." + max + ")");
        }

        private static bool TryParseInt(string text, out int value)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
            }
            return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        private static ushort ParseRegister(JsonElement item)
        {
            int value;
            if (item.ValueKind == JsonValueKind.Number)
            {
                value = item.GetInt32();
            }
            else if (item.ValueKind == JsonValueKind.String && TryParseInt(item.GetString(), out int parsed))
            {
                value = parsed;
            }
            else
            {
                throw new FormatException("bad register value " + item.GetRawText());
            }
            if (value < -32768 || value > 0xFFFF)
            {
                throw new FormatException("register value out of 16 bits: " + value);
            }
            return unchecked((ushort)value);
        }

        private static bool ParseCoil(JsonElement item)
        {
            switch (item.ValueKind)
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    return item.GetInt32() != 0;
                default:
                    throw new FormatException("bad coil value " + item.GetRawText());
            }
        }
    }
}
