/*
 * Rebuilds a safety module from its text configuration, read either from a file or from a string.
 * After the header line is skipped, each following line must carry an expected label and a value
 * ending in ";". The values are packed in a fixed order into a 96-byte buffer. The function
 * identifier stored in that buffer selects the module type from SafetyModuleFactory, and the
 * module is then translated from the buffer. The line order and byte layout mirror
 * SafetyModuleConfigurationWriter, and any parse or read error is logged and turned into a null
 * result.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;

namespace IxvoNix.Core.DataIO.FileHandlers.SafetyModules
{
  public class SafetyModuleConfigurationReader : SafetyModuleConfigurationHandlerBase
  {
    public static SafetyModuleBase ReadFile(string filePath)
    {
      try
      {
        // The file is opened for reading with FileShare.None, so the read fails while another
        // handle has it open.
        using (var sr = new StreamReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None)))
          return CreateSafetyModuleFromConfiguration(ReadConfigurationFromSource(sr));
      }
      catch (Exception ex)
      {
        Reporter.LogError("Could not read safety module configuration from file.", ex);
        return null;
      }
    }

    public static SafetyModuleBase Read(string serializedConfiguration)
    {
      try
      {
        using (var sr = new StringReader(serializedConfiguration))
          return CreateSafetyModuleFromConfiguration(ReadConfigurationFromSource(sr));
      }
      catch (Exception ex)
      {
        Reporter.LogError("Could not read safety module configuration from file.", ex);
        return null;
      }
    }

    private static byte[] ReadConfigurationFromSource(TextReader source)
    {
      // Layout, big-endian except the floats: 0 module id, 2 function id, 4 function count, 6
      // flags, 8 to 15 four settings, 16 to 39 twelve 16-bit track values, 40 to 87 twelve floats;
      // bytes 88 to 95 stay zero.
      byte[] mbBasis = new byte[96];

      // The header line is skipped unread, so its content is not checked here.
      source.ReadLine(); // header line

      ushort moduleId = ushort.Parse(MatchValueWithLabel(source.ReadLine(), ModuleIdentifierText));
      ushort logicId = ushort.Parse(MatchValueWithLabel(source.ReadLine(), FunctionIdentifierText));
      ushort logicCount = ushort.Parse(MatchValueWithLabel(source.ReadLine(), FunctionNumberText));

      Translator.InsertUInt16(moduleId, mbBasis, 0, Endianness.BigEndian);
      Translator.InsertUInt16(logicId, mbBasis, 2, Endianness.BigEndian);
      Translator.InsertUInt16(logicCount, mbBasis, 4, Endianness.BigEndian);

      ushort flags = 0;
      for (int i = 0; i < 16; i++)
      {
        // Each of the 16 flag lines sets one bit: a nonzero value sets bit i and zero clears it;
        // e.g. value 1 on the line for i = 3 adds 0x0008 to the flags word.
        string flagValue = MatchValueWithLabel(source.ReadLine(), string.Format(FlagTextFormat, i));
        BitUtils.ToggleBit(ref flags, i, Convert.ToBoolean(ushort.Parse(flagValue)));
      }
      Translator.InsertUInt16(flags, mbBasis, 6, Endianness.BigEndian);

      ushort criteriumValue = ushort.Parse(MatchValueWithLabel(source.ReadLine(), CriteriumEstimateText));
      ushort phases = ushort.Parse(MatchValueWithLabel(source.ReadLine(), PhasesText));

      ushort characteristicOne = ushort.Parse(MatchValueWithLabel(source.ReadLine(), CharacteristicsOneText));
      ushort characteristicTwo = ushort.Parse(MatchValueWithLabel(source.ReadLine(), CharacteristicsTwoText));

      Translator.InsertUInt16(criteriumValue, mbBasis, 8, Endianness.BigEndian);
      Translator.InsertUInt16(phases, mbBasis, 10, Endianness.BigEndian);
      Translator.InsertUInt16(characteristicOne, mbBasis, 12, Endianness.BigEndian);
      Translator.InsertUInt16(characteristicTwo, mbBasis, 14, Endianness.BigEndian);

      for (int i = 0; i < 12; i++)
      {
        ushort trackValue = ushort.Parse(MatchValueWithLabel(source.ReadLine(), string.Format(TrackTextFormat, i)));
        Translator.InsertUInt16(trackValue, mbBasis, 16 + (2 * i), Endianness.BigEndian);
      }

      for (int i = 0; i < 12; i++)
      {
        // float.Parse uses the current culture, as the writer's formatting does, so the decimal
        // separator must match between the machine that wrote the file and the one that reads it.
        float trackValue = float.Parse(MatchValueWithLabel(source.ReadLine(), string.Format(ParameterTextFormat, i)));
        Translator.InsertFloat(trackValue, mbBasis, 40 + (sizeof(float) * i), Endianness.MixedEndian);
      }

      return mbBasis;
    }

    private static SafetyModuleBase CreateSafetyModuleFromConfiguration(byte[] data)
    {
      // The module type is chosen from the function identifier at offset 2.
      SafetyModuleBase sm = SafetyModuleFactory.Create(
        data.ToUInt16(2, Endianness.BigEndian));

      sm.Translate(data.ToTalmerenFormat(22));

      return sm;
    }

    /// <summary>
    /// Returns the text between "label: " and a ";" that ends the line. A missing label, a missing
    /// final ";" or a null line at the end of input throws, and Read and ReadFile turn that into
    /// null.
    /// </summary>
    private static string MatchValueWithLabel(string text, string label)
    {
      Match match = Regex.Match(text, "(?<=" + label + ": ).*(?=;$)");

      if (!match.Success)
        throw new FormatException("No label '" + label + "' found in line: '" + text + "'");

      return match.Value;
    }
  }
}
