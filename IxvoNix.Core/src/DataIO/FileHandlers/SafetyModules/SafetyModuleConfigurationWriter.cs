/*
 * Saves a safety module in the labelled text format that SafetyModuleConfigurationReader reads
 * back. The module's basis, or a freshly translated one, is flattened into bytes. Each field is
 * then read from a fixed offset and written as "label: value;" after a header line. The line order
 * and offsets must stay in step with the reader.
 */
using System;
using System.IO;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.DataIO.FileHandlers.Writing;

namespace IxvoNix.Core.DataIO.FileHandlers.SafetyModules
{
  public class SafetyModuleConfigurationWriter : SafetyModuleConfigurationHandlerBase
  {
    public static bool Write(string filePath, SafetyModuleBase safetyModule, bool useBasisAsIs = false, int version = 0)
    {
      try
      {
        // The bytes are produced before the file is opened, so a failure here returns false and
        // leaves any existing file unchanged.
        byte[] data = GetModuleFlooredBasisData(safetyModule, useBasisAsIs);

        // FileMode.Create truncates an existing file, so an exception while writing leaves a
        // partial file behind.
        using (var sw = new StreamWriter(File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)))
        {
          // Write adds no line break here; the reader skips exactly one line before it reads the
          // module identifier.
          sw.Write(CreateFileHeader(safetyModule, version));

          sw.WriteLine($"{ModuleIdentifierText}: {data.ToUInt16(0, Endianness.BigEndian)};");
          sw.WriteLine($"{FunctionIdentifierText}: {data.ToUInt16(2, Endianness.BigEndian)};");
          sw.WriteLine($"{FunctionNumberText}: {data.ToUInt16(4, Endianness.BigEndian)};");
          
          ushort flags = data.ToUInt16(6, Endianness.BigEndian);

          for (int i = 0; i < 16; i++)
          {
            // Flags are written as 0 or 1 per bit, bit 0 first, which is the order in which the
            // reader rebuilds them.
            sw.WriteLine($"{string.Format(FlagTextFormat, i)}: {Convert.ToInt32(flags.IsBitSet(i))};");
          }

          sw.WriteLine($"{CriteriumEstimateText}: {data.ToUInt16(8, Endianness.BigEndian)};");
          sw.WriteLine($"{PhasesText}: {data.ToUInt16(10, Endianness.BigEndian)};");

          sw.WriteLine($"{CharacteristicsOneText}: {data.ToUInt16(12, Endianness.BigEndian)};");
          sw.WriteLine($"{CharacteristicsTwoText}: {data.ToUInt16(14, Endianness.BigEndian)};");

          for (int i=0;i<12;i++)
          {
            sw.WriteLine($"{string.Format(TrackTextFormat, i)}: {data.ToUInt16(16+(2*i), Endianness.BigEndian)};");
          }

          for (int i=0;i<12;i++)
          {
            // Parameters are rounded to two decimals in the current culture; e.g. 1.2345 is saved
            // as 1.23, and reading it back does not restore the full value.
            sw.WriteLine($"{string.Format(ParameterTextFormat, i)}: {data.ToFloat(40 + sizeof(float)*i, Endianness.MixedEndian):0.00};");
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        Reporter.LogError("Could not save safety module configuration to file.", ex);
        return false;
      }
    }

    private static string CreateFileHeader(SafetyModuleBase safetyModule, int version)
    {
      return FileHeaderWriter.CreateHeaderLine<SafetyModuleBase>(
        string.Empty,
        string.Empty,
        safetyModule.FunctionIdentificator.ToString(),
        version,
        0,
        safetyModule.Ident,
        string.Empty);
    }

    /// <summary>
    /// Each element of the basis adds GetActualData(1, 16) to the flat array, and the offsets used
    /// in Write index into that concatenation.
    /// </summary>
    private static byte[] GetModuleFlooredBasisData(SafetyModuleBase safetyModule, bool useBasisAsIs)
    {
      return (useBasisAsIs ? safetyModule.Basis : safetyModule.Translate()).
        SelectMany(d => d.GetActualData(1, 16)).ToArray();
    }
  }
}
