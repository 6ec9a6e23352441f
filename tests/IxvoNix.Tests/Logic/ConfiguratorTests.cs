/*
 * Checks that the configurator, once the database is open and the settings are loaded, hands the
 * database's signal table to the instruction-list editor it creates. An output such as Q1.2 must
 * then be offered, and a program storing to it must validate.
 */
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Logic;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.ViewModels;
using Xunit;

namespace IxvoNix.Tests.Logic
{
    public class ConfiguratorTests
    {
        [Fact]
        public void SignalTableFromTheDatabaseReachesTheEditors()
        {
            IxvoNixDatabaseConnection.Open();
            Settings.Load();

            var configurator = new LogicConfiguratorMainViewModel();
            configurator.EditorType = EditorType.InstructionList;
            var editor = Assert.IsType<InstructionListEditorViewModel>(configurator.CurrentEditor);
            editor.UserCode = "PROGRAM main\nLD %I1.2\nST %Q1.2\nEND_PROGRAM\n";

            Assert.Contains(editor.AvailableSignals, s => s.ByteAddr_1 == "Q1.2");
            Assert.True(editor.ValidateProgram(), string.Join("; ", editor.ConsoleMessages));
        }
    }
}
