using System;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;

namespace IxvoNix.ViewModels.Recorders.Controllers
{
    /// <summary>
    /// Recorder controls of a CZAZ-NT device: the manual start of the recorders chosen by a bit mask
    /// (recorder 1 in bit 0). The sources name no device order for the manual start, so the command
    /// checks the mask and the write rights and then reports the function as not available.
    /// </summary>
    public class CZAZNTRecorderController : ObservableModel
    {
        private readonly CZAZNTViewModel _viewModel;

        public ParameterizedAsyncRelayCommand<byte> StartRecorderManuallyCommand { get; }

        public CZAZNTRecorderController(CZAZNTViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            StartRecorderManuallyCommand = new ParameterizedAsyncRelayCommand<byte>(StartRecorderManually);
        }

        private async Task StartRecorderManually(byte recordersMask)
        {
            if (recordersMask == 0)
            {
                Reporter.StatusError("Nie wybrano rejestratora");
                return;
            }

            if (!await _viewModel.ConfObj.CanWrite())
            {
                return;
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, $"Manual start of CZAZ-NT recorders (mask 0x{recordersMask:X2}) has no device order");
            Reporter.StatusError(UserMessages.FeatureNotImplemented);
        }
    }
}
