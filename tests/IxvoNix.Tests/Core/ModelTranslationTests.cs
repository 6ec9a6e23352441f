/*
 * Checks that models survive translation into device pages and back. An IDE_51 with non-default
 * settings is round-tripped both through pages and through an exported file. MWE delays, a Polish
 * module name and a negated SOLVATIX logic-point duplication go through pages to show delay
 * scaling, byte cutting and kept flags.
 */
using System.IO;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.DataIO.FileHandlers.SafetyModules;
using Xunit;

namespace IxvoNix.Tests.Core
{
    /// <summary>
    /// Device pages translated into models and back, and one safety module exported and imported.
    /// </summary>
    public class ModelTranslationTests
    {
        /// <summary>
        /// The catalogue must be loaded before GetModule or GetDevice is called.
        /// </summary>
        static ModelTranslationTests() => ConfigurationObjectDatabase.Load();

        private static IDE_51 ConfiguredOvercurrentFunction()
        {
            // The cast fails if the factory builds any type other than IDE_51 for number 5. The
            // import test's FunctionIdentificator of 5 ties the number to the type.
            var module = (IDE_51)SafetyModuleFactory.Create(5);
            module.FunctionIndex = 2;
            module.IsEnabled = true;
            module.Criterium = 3;
            module.MinimumNumberOfEnergizedPhases = 2;
            module.DependentTimeProfile = 4;
            module.StartingCurrent = 1.5f;
            return module;
        }

        [Fact]
        public void SafetyModulePagesTranslateIntoTheModelAndBack()
        {
            var pages = ConfiguredOvercurrentFunction().Translate();

            var read = (IDE_51)SafetyModuleFactory.Create(5);
            // A fresh module fills itself from the configured module's pages, so every checked
            // value can only have come through them.
            read.Translate(pages);

            Assert.Equal(3, read.Criterium);
            Assert.Equal(2, read.MinimumNumberOfEnergizedPhases);
            Assert.Equal(4, read.DependentTimeProfile);
            Assert.Equal(1.5f, read.StartingCurrent);
            Assert.True(read.IsEnabled);
            // Translating again must give identical pages, so no field is lost or altered in
            // either direction.
            Assert.Equal(pages, read.Translate());
        }

        [Fact]
        public void ExportedSafetyModuleIsImportedAsTheSameFunction()
        {
            string path = Path.GetTempFileName();
            Assert.True(SafetyModuleConfigurationWriter.Write(path, ConfiguredOvercurrentFunction()));

            // The file alone must say which type to build. IsType fails on null or on any other
            // type.
            var imported = Assert.IsType<IDE_51>(SafetyModuleConfigurationReader.ReadFile(path));

            Assert.Equal(5, imported.FunctionIdentificator);
            Assert.Equal(2, imported.FunctionIndex);
            Assert.Equal(3, imported.Criterium);
            Assert.True(imported.IsEnabled);
        }

        [Fact]
        public void ModuleDelaysKeepTheirScaleThroughThePages()
        {
            var module = ConfigurationObjectDatabase.GetModule<MWE_Model>();
            // 1234 comes back as 1230, in steps of ten. 3456 comes back as 3400 rather than 3500,
            // so the hundreds step drops the remainder instead of rounding.
            module.Tracks[0].ExcitementDelay = 1234;
            module.Tracks[1].ExcitementDelay = 3456;
            // An enum value that must come through the pages unchanged next to the delays.
            module.Tracks[2].ActionType = ACTION_TYPE.ACOUSTICS_UNSET;

            var read = ConfigurationObjectDatabase.GetModule<MWE_Model>();
            read.Translate(module.Translate());

            // Up to 2550 ms in tens, above it in hundreds.
            Assert.Equal(1230, read.Tracks[0].ExcitementDelay);
            Assert.Equal(3400, read.Tracks[1].ExcitementDelay);
            Assert.Equal(ACTION_TYPE.ACOUSTICS_UNSET, read.Tracks[2].ActionType);
        }

        [Fact]
        public void ModuleNameWithPolishLettersIsCutToItsField()
        {
            var device = ConfigurationObjectDatabase.GetDevice<CZAZNT_MLG>();
            device.ModulesNames[0].Prop = "Wyłącznik";

            // The cut keeps whole characters, so the field's fifth byte stays unused rather than
            // holding half of "ą".
            device.Translate(device.Translate());

            // The field holds five bytes of UTF-8, and "Wyłą" would take six.
            Assert.Equal("Wył", device.ModulesNames[0].Prop);
        }

        [Fact]
        public void NegatedLogicPointDuplicationKeepsItsNegationThroughThePages()
        {
            var module = ConfigurationObjectDatabase.GetModule<SOLVATIX_Model>();
            // Track 0 starts the test with no duplications.
            module.Tracks[0].LogicalPointDuplications.Add(new LogicalPointDuplication { Number = 12, IsNegation = true });

            var read = ConfigurationObjectDatabase.GetModule<SOLVATIX_Model>();
            read.Translate(module.Translate());

            // Assert.Single also checks that the round trip adds no second duplication.
            var duplication = Assert.Single(read.Tracks[0].LogicalPointDuplications);
            Assert.Equal(12, duplication.Number);
            Assert.True(duplication.IsNegation);
        }
    }
}
