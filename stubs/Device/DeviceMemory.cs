// Stand-in for the device (stubs/Device): the register, coil, identification, window, sector and TALMEREN memory, loaded from a JSON data file; not a real device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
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
    ///     "identification": { "0": "vendor", "1": "product code", "2": "1.00", "0x80": "extra" },
    ///     "windows": { "0xEA60": { "header": 4, "key": 3, "size": 117, "pages": { "2/0/1": [..] } } },
    ///     "sectors": { "erased": "0xFF", "blocks": [ { "sector": 0, "bytes": "00 01 .." } ] },
    ///     "talmeren": { ... }   (see TalmerenMap)
    ///   }
    ///
    /// - "unitId": the Modbus unit id answered (0..255). Requests for another unit id get no reply,
    ///   like a device that is not addressed. Leave it out (or null) to answer every unit id.
    /// - "holding" (functions 03, 06, 10, 17) and "input" (function 04): blocks of 16-bit registers.
    ///   Each key is the start address (decimal or "0x" hex); the value is a register list:
    ///   either an array or a single object. An array entry is a number 0..65535, a negative
    ///   number -32768..-1 (two's complement), a string "0x1234", or one of these objects, which
    ///   may also stand alone as the whole block:
    ///     { "count": n, "value": v }        n equal registers
    ///     { "float": 1.5 }                   2 registers, IEEE-754 single, high word first
    ///     { "u32": 70000 }                   2 registers, high word first
    ///     { "text": "abc", "count": n, "swap": false }
    ///                                        UTF-8 bytes, two per register, the first byte in the
    ///                                        high half ("swap": true puts it in the low half),
    ///                                        zero-padded to n registers (default: just enough)
    ///     { "bytes": "0B 00 05", "count": n } bytes (hex, spaces allowed), two per register, high
    ///                                        half first, zero-padded to n registers
    ///     { "repeat": n, "items": [ .. ] }   the register list "items", n times over
    /// - "coils" (functions 01, 05): blocks of bits, same keys; entries true/false or 1/0, or
    ///   { "count": n, "value": false }.
    /// - "identification" (function 2B/0E): object id (decimal or "0x" hex, 0..255) to string;
    ///   0 vendor name, 1 product code, 2 major/minor revision, 3.. regular, 0x80.. extended.
    ///   Strings are sent as UTF-8 (plain ASCII recommended), at most 240 bytes each.
    /// - "windows": holding-register areas whose contents depend on a selector, as the device's
    ///   function sectors do (a 0x17 request writes the selector and reads the data in one go).
    ///   Key: the start address. "header": number of selector registers at the start (plain
    ///   registers, initially 0). "size": number of data registers after them. "key": how many of
    ///   the first selector registers pick the page (default "header"; the others are stored but
    ///   ignored). "swapHeader": true when the selector is written little-endian (each register
    ///   is byte-swapped before matching). "pages": page key to register list; a page key is the
    ///   selector values joined by "/" (decimal or 0x hex), and a part may be a range "a..b" for
    ///   several pages with the same start contents. Reading data registers while no page matches
    ///   the selector gives exception 04 (the device's "no data"); reading past the page's length
    ///   gives 02. Writing data registers creates or lengthens the selected page.
    /// - "sectors": the recorder flash, 512-byte sectors outside the register space. "erased" is
    ///   the byte of a sector never described or written (default 0xFF). Each block: "sector"
    ///   (first sector), "count" (sectors, default 1), then the contents, in this order: "bytes"
    ///   (hex, from the block's first byte on), "sine" ({ "amplitude": a, "period": p }: big-endian
    ///   Int16 samples a*sin(2*pi*k/p), k counted from the block start) or nothing; the rest of the
    ///   block is "fill" (a byte, default "erased").
    /// - "talmeren": how TALMEREN frames map onto this memory (see TalmerenMap).
    /// Every section is optional. Blocks of one table must not overlap, nor may windows overlap
    /// holding blocks or each other.
    /// </summary>
    internal sealed class DeviceMemory
    {
        public const int MaxIdentificationLength = 240;
        public const int SectorSize = 512;

        public const byte Ok = 0x00;
        public const byte IllegalDataAddress = 0x02;
        public const byte DeviceFailure = 0x04;

        private readonly Dictionary<int, ushort> _holding = new Dictionary<int, ushort>();
        private readonly Dictionary<int, ushort> _input = new Dictionary<int, ushort>();
        private readonly Dictionary<int, bool> _coils = new Dictionary<int, bool>();
        private readonly SortedDictionary<int, byte[]> _identification = new SortedDictionary<int, byte[]>();
        private readonly List<Window> _windows = new List<Window>();
        private readonly Dictionary<int, byte[]> _sectors = new Dictionary<int, byte[]>();
        private byte _erased = 0xFF;

        /// <summary>Lock taken around each whole request, so a 0x17 write+read is atomic.</summary>
        public object Sync { get; } = new object();

        /// <summary>Answered unit id, or null for any.</summary>
        public int? UnitId { get; private set; }

        public IReadOnlyDictionary<int, byte[]> Identification => _identification;

        /// <summary>The TALMEREN frame map, or null when the file has no "talmeren" section.</summary>
        public TalmerenMap Talmeren { get; private set; }

        /// <summary>The recorder sector chosen by the last TALMEREN sector-select order.</summary>
        public int SelectedSector { get; set; }

        public int HoldingCount => _holding.Count;

        public int InputCount => _input.Count;

        public int CoilCount => _coils.Count;

        public int WindowCount => _windows.Count;

        public int SectorCount => _sectors.Count;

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
                                memory.UnitId = ParseNumber(section.Value, 0, 0xFF, "unitId");
                            }
                            break;
                        case "holding":
                            LoadRegisterBlocks(section, memory._holding);
                            break;
                        case "input":
                            LoadRegisterBlocks(section, memory._input);
                            break;
                        case "coils":
                            LoadCoilBlocks(section, memory._coils);
                            break;
                        case "identification":
                            LoadIdentification(section, memory._identification);
                            break;
                        case "windows":
                            LoadWindows(section, memory._windows);
                            break;
                        case "sectors":
                            memory.LoadSectors(section.Value);
                            break;
                        case "talmeren":
                            memory.Talmeren = TalmerenMap.Parse(section.Value);
                            break;
                        default:
                            throw new FormatException("unknown section \"" + section.Name + "\"");
                    }
                }
                memory.CheckWindowsOverlap();
                return memory;
            }
        }

        public bool HasInput(int address, int count)
        {
            return HasAll(_input, address, count);
        }

        public bool HasCoils(int address, int count)
        {
            return HasAll(_coils, address, count);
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

        /// <summary>True when every address is a holding register or lies in a window.</summary>
        public bool IsHoldingAddressable(int address, int count)
        {
            for (int a = address; a < address + count; a++)
            {
                if (!_holding.ContainsKey(a) && FindWindow(a) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads holding registers (windows included) into values; returns Ok, IllegalDataAddress
        /// or DeviceFailure (a window with no page for its selector).
        /// </summary>
        public byte ReadHolding(int address, int count, ushort[] values)
        {
            for (int i = 0; i < count; i++)
            {
                int a = address + i;
                if (_holding.TryGetValue(a, out ushort plain))
                {
                    values[i] = plain;
                    continue;
                }
                Window window = FindWindow(a);
                if (window == null)
                {
                    return IllegalDataAddress;
                }
                int offset = a - window.Start;
                if (offset < window.HeaderCount)
                {
                    values[i] = window.Header[offset];
                    continue;
                }
                if (!window.Pages.TryGetValue(window.CurrentKey(), out List<ushort> page))
                {
                    return DeviceFailure;
                }
                if (offset - window.HeaderCount >= page.Count)
                {
                    return IllegalDataAddress;
                }
                values[i] = page[offset - window.HeaderCount];
            }
            return Ok;
        }

        /// <summary>
        /// Writes holding registers in address order (so a selector written first picks the page
        /// the following data goes to); nothing is written unless every address is addressable.
        /// </summary>
        public byte WriteHolding(int address, IList<ushort> values)
        {
            if (!IsHoldingAddressable(address, values.Count))
            {
                return IllegalDataAddress;
            }
            for (int i = 0; i < values.Count; i++)
            {
                int a = address + i;
                if (_holding.ContainsKey(a))
                {
                    _holding[a] = values[i];
                    continue;
                }
                Window window = FindWindow(a);
                int offset = a - window.Start;
                if (offset < window.HeaderCount)
                {
                    window.Header[offset] = values[i];
                    continue;
                }
                string key = window.CurrentKey();
                if (!window.Pages.TryGetValue(key, out List<ushort> page))
                {
                    page = new List<ushort>();
                    window.Pages[key] = page;
                }
                int index = offset - window.HeaderCount;
                while (page.Count <= index)
                {
                    page.Add(0);
                }
                page[index] = values[i];
            }
            return Ok;
        }

        /// <summary>Reads count bytes from holding registers, high byte first; false if any is missing.</summary>
        public bool ReadBytes(int register, int count, byte[] target, int targetIndex)
        {
            var values = new ushort[(count + 1) / 2];
            if (ReadHolding(register, values.Length, values) != Ok)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                ushort v = values[i / 2];
                target[targetIndex + i] = (byte)(i % 2 == 0 ? v >> 8 : v);
            }
            return true;
        }

        /// <summary>Writes bytes into holding registers starting at a byte offset; false if any is missing.</summary>
        public bool WriteBytes(int register, int byteOffset, byte[] source, int sourceIndex, int count)
        {
            if (count <= 0)
            {
                return true;
            }
            int first = register + byteOffset / 2;
            int last = register + (byteOffset + count - 1) / 2;
            var values = new ushort[last - first + 1];
            if (ReadHolding(first, values.Length, values) != Ok)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                int b = byteOffset + i - (first - register) * 2;
                ushort v = values[b / 2];
                values[b / 2] = b % 2 == 0
                    ? (ushort)((source[sourceIndex + i] << 8) | (v & 0xFF))
                    : (ushort)((v & 0xFF00) | source[sourceIndex + i]);
            }
            return WriteHolding(first, values) == Ok;
        }

        /// <summary>A copy of a recorder sector (the erased byte where nothing was stored).</summary>
        public byte[] GetSector(int sector)
        {
            if (_sectors.TryGetValue(sector, out byte[] data))
            {
                return (byte[])data.Clone();
            }
            var erased = new byte[SectorSize];
            for (int i = 0; i < erased.Length; i++)
            {
                erased[i] = _erased;
            }
            return erased;
        }

        private Window FindWindow(int address)
        {
            foreach (Window window in _windows)
            {
                if (address >= window.Start && address < window.Start + window.HeaderCount + window.Size)
                {
                    return window;
                }
            }
            return null;
        }

        private void CheckWindowsOverlap()
        {
            for (int i = 0; i < _windows.Count; i++)
            {
                Window w = _windows[i];
                for (int a = w.Start; a < w.Start + w.HeaderCount + w.Size; a++)
                {
                    if (_holding.ContainsKey(a))
                    {
                        throw new FormatException("window 0x" + w.Start.ToString("X4") + " overlaps holding register " + a);
                    }
                }
                for (int j = i + 1; j < _windows.Count; j++)
                {
                    Window v = _windows[j];
                    if (w.Start < v.Start + v.HeaderCount + v.Size && v.Start < w.Start + w.HeaderCount + w.Size)
                    {
                        throw new FormatException("windows 0x" + w.Start.ToString("X4") + " and 0x" + v.Start.ToString("X4") + " overlap");
                    }
                }
            }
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

        private static void LoadRegisterBlocks(JsonProperty section, Dictionary<int, ushort> table)
        {
            if (section.Value.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("\"" + section.Name + "\" must be an object of blocks");
            }
            foreach (JsonProperty block in section.Value.EnumerateObject())
            {
                int start = ParseKey(block.Name, 0xFFFF, section.Name);
                List<ushort> values = ParseRegisterList(block.Value, section.Name + "/" + block.Name);
                Store(table, start, values, section.Name + "/" + block.Name);
            }
        }

        private static void LoadCoilBlocks(JsonProperty section, Dictionary<int, bool> table)
        {
            if (section.Value.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("\"" + section.Name + "\" must be an object of blocks");
            }
            foreach (JsonProperty block in section.Value.EnumerateObject())
            {
                int start = ParseKey(block.Name, 0xFFFF, section.Name);
                var values = new List<bool>();
                if (block.Value.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in block.Value.EnumerateArray())
                    {
                        values.Add(ParseCoil(item));
                    }
                }
                else if (block.Value.ValueKind == JsonValueKind.Object)
                {
                    int count = block.Value.GetProperty("count").GetInt32();
                    bool value = block.Value.TryGetProperty("value", out JsonElement v) && ParseCoil(v);
                    for (int i = 0; i < count; i++)
                    {
                        values.Add(value);
                    }
                }
                else
                {
                    throw new FormatException(section.Name + "/" + block.Name + ": expected an array or { \"count\", \"value\" }");
                }
                Store(table, start, values, section.Name + "/" + block.Name);
            }
        }

        private static void Store<T>(Dictionary<int, T> table, int start, List<T> values, string where)
        {
            for (int i = 0; i < values.Count; i++)
            {
                int address = start + i;
                if (address > 0xFFFF)
                {
                    throw new FormatException(where + ": block runs past address 65535");
                }
                if (table.ContainsKey(address))
                {
                    throw new FormatException(where + ": address " + address + " is defined twice");
                }
                table[address] = values[i];
            }
        }

        private static void LoadWindows(JsonProperty section, List<Window> windows)
        {
            foreach (JsonProperty item in section.Value.EnumerateObject())
            {
                string where = "windows/" + item.Name;
                var window = new Window
                {
                    Start = ParseKey(item.Name, 0xFFFF, "windows"),
                    HeaderCount = item.Value.GetProperty("header").GetInt32(),
                    Size = item.Value.GetProperty("size").GetInt32()
                };
                window.KeyCount = item.Value.TryGetProperty("key", out JsonElement key) ? key.GetInt32() : window.HeaderCount;
                window.SwapHeader = item.Value.TryGetProperty("swapHeader", out JsonElement swap) && swap.GetBoolean();
                if (window.HeaderCount < 1 || window.KeyCount < 1 || window.KeyCount > window.HeaderCount || window.Size < 1
                    || window.Start + window.HeaderCount + window.Size > 0x10000)
                {
                    throw new FormatException(where + ": bad header/key/size");
                }
                window.Header = new ushort[window.HeaderCount];
                if (item.Value.TryGetProperty("pages", out JsonElement pages))
                {
                    foreach (JsonProperty page in pages.EnumerateObject())
                    {
                        List<ushort> contents = ParseRegisterList(page.Value, where + "/" + page.Name);
                        if (contents.Count > window.Size)
                        {
                            throw new FormatException(where + "/" + page.Name + ": page longer than the window");
                        }
                        foreach (string pageKey in ExpandPageKey(page.Name, window.KeyCount, where))
                        {
                            if (window.Pages.ContainsKey(pageKey))
                            {
                                throw new FormatException(where + ": page " + pageKey + " is defined twice");
                            }
                            window.Pages[pageKey] = new List<ushort>(contents);
                        }
                    }
                }
                windows.Add(window);
            }
        }

        /// <summary>"2/1/0..12" gives "2/1/0" .. "2/1/12"; every part is normalised to decimal.</summary>
        private static List<string> ExpandPageKey(string text, int parts, string where)
        {
            string[] split = text.Split('/');
            if (split.Length != parts)
            {
                throw new FormatException(where + ": page key \"" + text + "\" must have " + parts + " parts");
            }
            var keys = new List<string> { "" };
            foreach (string part in split)
            {
                int from;
                int to;
                int dots = part.IndexOf("..", StringComparison.Ordinal);
                if (dots >= 0)
                {
                    from = ParseKey(part.Substring(0, dots), 0xFFFF, where);
                    to = ParseKey(part.Substring(dots + 2), 0xFFFF, where);
                }
                else
                {
                    from = to = ParseKey(part, 0xFFFF, where);
                }
                var next = new List<string>();
                foreach (string prefix in keys)
                {
                    for (int v = from; v <= to; v++)
                    {
                        next.Add(prefix.Length == 0 ? v.ToString(CultureInfo.InvariantCulture) : prefix + "/" + v.ToString(CultureInfo.InvariantCulture));
                    }
                }
                keys = next;
            }
            return keys;
        }

        private void LoadSectors(JsonElement section)
        {
            if (section.TryGetProperty("erased", out JsonElement erased))
            {
                _erased = (byte)ParseNumber(erased, 0, 0xFF, "sectors/erased");
            }
            if (!section.TryGetProperty("blocks", out JsonElement blocks))
            {
                return;
            }
            foreach (JsonElement block in blocks.EnumerateArray())
            {
                int first = block.GetProperty("sector").GetInt32();
                int count = block.TryGetProperty("count", out JsonElement c) ? c.GetInt32() : 1;
                byte fill = block.TryGetProperty("fill", out JsonElement f) ? (byte)ParseNumber(f, 0, 0xFF, "sectors/fill") : _erased;
                var data = new byte[count * SectorSize];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = fill;
                }
                if (block.TryGetProperty("bytes", out JsonElement bytes))
                {
                    byte[] raw = ParseHex(bytes.GetString(), "sectors/" + first);
                    Array.Copy(raw, data, Math.Min(raw.Length, data.Length));
                }
                else if (block.TryGetProperty("sine", out JsonElement sine))
                {
                    double amplitude = sine.GetProperty("amplitude").GetDouble();
                    double period = sine.GetProperty("period").GetDouble();
                    for (int k = 0; k < data.Length / 2; k++)
                    {
                        short sample = (short)Math.Round(amplitude * Math.Sin(2 * Math.PI * k / period));
                        data[2 * k] = (byte)(sample >> 8);
                        data[2 * k + 1] = (byte)sample;
                    }
                }
                for (int s = 0; s < count; s++)
                {
                    if (_sectors.ContainsKey(first + s))
                    {
                        throw new FormatException("sectors: sector " + (first + s) + " is defined twice");
                    }
                    var sector = new byte[SectorSize];
                    Array.Copy(data, s * SectorSize, sector, 0, SectorSize);
                    _sectors[first + s] = sector;
                }
            }
        }

        private static void LoadIdentification(JsonProperty section, SortedDictionary<int, byte[]> table)
        {
            foreach (JsonProperty item in section.Value.EnumerateObject())
            {
                int id = ParseKey(item.Name, 0xFF, section.Name);
                byte[] text = Encoding.UTF8.GetBytes(item.Value.GetString() ?? "");
                if (text.Length > MaxIdentificationLength)
                {
                    throw new FormatException("identification/" + item.Name + ": longer than " + MaxIdentificationLength + " bytes");
                }
                table[id] = text;
            }
        }

        /// <summary>A register list: an array of entries, or one entry object (see the class comment).</summary>
        public static List<ushort> ParseRegisterList(JsonElement element, string where)
        {
            var values = new List<ushort>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    AddRegisterEntry(item, values, where);
                }
            }
            else if (element.ValueKind == JsonValueKind.Object)
            {
                AddRegisterEntry(element, values, where);
            }
            else
            {
                throw new FormatException(where + ": expected an array or an object");
            }
            return values;
        }

        private static void AddRegisterEntry(JsonElement item, List<ushort> values, string where)
        {
            if (item.ValueKind != JsonValueKind.Object)
            {
                values.Add(unchecked((ushort)ParseNumber(item, -32768, 0xFFFF, where)));
                return;
            }
            int? count = item.TryGetProperty("count", out JsonElement c) ? c.GetInt32() : (int?)null;
            if (item.TryGetProperty("repeat", out JsonElement repeat))
            {
                List<ushort> items = ParseRegisterList(item.GetProperty("items"), where);
                for (int i = 0; i < repeat.GetInt32(); i++)
                {
                    values.AddRange(items);
                }
            }
            else if (item.TryGetProperty("float", out JsonElement f))
            {
                uint bits = BitConverter.SingleToUInt32Bits((float)f.GetDouble());
                values.Add((ushort)(bits >> 16));
                values.Add((ushort)bits);
            }
            else if (item.TryGetProperty("u32", out JsonElement u))
            {
                uint v = u.GetUInt32();
                values.Add((ushort)(v >> 16));
                values.Add((ushort)v);
            }
            else if (item.TryGetProperty("text", out JsonElement t))
            {
                bool swap = item.TryGetProperty("swap", out JsonElement s) && s.GetBoolean();
                AddBytes(Encoding.UTF8.GetBytes(t.GetString() ?? ""), count, swap, values, where);
            }
            else if (item.TryGetProperty("bytes", out JsonElement b))
            {
                AddBytes(ParseHex(b.GetString(), where), count, false, values, where);
            }
            else if (count != null)
            {
                ushort value = item.TryGetProperty("value", out JsonElement v) ? unchecked((ushort)ParseNumber(v, -32768, 0xFFFF, where)) : (ushort)0;
                for (int i = 0; i < count.Value; i++)
                {
                    values.Add(value);
                }
            }
            else
            {
                throw new FormatException(where + ": unknown register entry " + item.GetRawText());
            }
        }

        private static void AddBytes(byte[] bytes, int? count, bool swap, List<ushort> values, string where)
        {
            int registers = count ?? (bytes.Length + 1) / 2;
            if (bytes.Length > registers * 2)
            {
                throw new FormatException(where + ": " + bytes.Length + " bytes do not fit in " + registers + " registers");
            }
            for (int r = 0; r < registers; r++)
            {
                byte first = 2 * r < bytes.Length ? bytes[2 * r] : (byte)0;
                byte second = 2 * r + 1 < bytes.Length ? bytes[2 * r + 1] : (byte)0;
                values.Add(swap ? (ushort)((second << 8) | first) : (ushort)((first << 8) | second));
            }
        }

        public static byte[] ParseHex(string text, string where)
        {
            string digits = (text ?? "").Replace(" ", "").Replace("-", "");
            if (digits.Length % 2 != 0)
            {
                throw new FormatException(where + ": odd number of hex digits");
            }
            var bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(digits.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    throw new FormatException(where + ": bad hex \"" + digits.Substring(2 * i, 2) + "\"");
                }
            }
            return bytes;
        }

        /// <summary>A number, or a string holding a decimal or "0x" hex number, within min..max.</summary>
        public static int ParseNumber(JsonElement item, int min, int max, string where)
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
                throw new FormatException(where + ": bad number " + item.GetRawText());
            }
            if (value < min || value > max)
            {
                throw new FormatException(where + ": " + value + " is out of " + min + ".." + max);
            }
            return value;
        }

        public static int ParseKey(string key, int max, string section)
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

        /// <summary>A selector-addressed holding area (see "windows").</summary>
        private sealed class Window
        {
            public int Start;
            public int HeaderCount;
            public int Size;
            public int KeyCount;
            public bool SwapHeader;
            public ushort[] Header;
            public readonly Dictionary<string, List<ushort>> Pages = new Dictionary<string, List<ushort>>();

            public string CurrentKey()
            {
                var key = new StringBuilder();
                for (int i = 0; i < KeyCount; i++)
                {
                    ushort v = SwapHeader ? (ushort)((Header[i] << 8) | (Header[i] >> 8)) : Header[i];
                    if (i > 0)
                    {
                        key.Append('/');
                    }
                    key.Append(v.ToString(CultureInfo.InvariantCulture));
                }
                return key.ToString();
            }
        }
    }
}
