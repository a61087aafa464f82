using Welrenia.Avalon.Client.View.Character;
using Xunit;

namespace Welrenia.Tests.Tools;

public class MacroTests
{
    [Fact]
    public void RenamingALoadedSequence_AsksForItToBeSaved_FillingItDoesNot()
    {
        var saveRequests = new List<MacroSequenceItemModel>();
        void OnSave(MacroSequenceItemModel s) => saveRequests.Add(s);
        MacroSequenceItemModel.MacroSequenceSaveRequested += OnSave;
        try
        {
            // Filled as CharacterMacroViewModel does after ListMacros: tracking comes last.
            var sequence = new MacroSequenceItemModel { Name = "MACRO (1)", MacroId = Guid.NewGuid(), IsTrackingEnabled = true };
            Assert.Empty(saveRequests);

            sequence.Name = "Opener";
            Assert.Same(sequence, Assert.Single(saveRequests));
        }
        finally
        {
            MacroSequenceItemModel.MacroSequenceSaveRequested -= OnSave;
        }
    }
}
