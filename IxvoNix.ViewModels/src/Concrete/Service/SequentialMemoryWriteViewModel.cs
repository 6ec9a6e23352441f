/*
 * Lists the pages that WriterUtils.GetChanges reports for a FetcherHelper and its WriterBasis, and
 * writes them to the device one row at a time on command. Each row's WrittenSucessfully starts as
 * null and takes the result of its own write attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.Core;
using IxvoNix.ViewModels.Concrete.Service.Models;
using IxvoNix.Core.DataIO;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.Data;
using Common.Library;
using IxvoNix.Core.ConcreteModels.Other;

namespace IxvoNix.ViewModels.Concrete.Service
{
    public class SequentialMemoryWriteViewModel : ViewModelBase
    {
        private List<WriteInfo> configurationPages;
        public List<WriteInfo> ConfigurationPages
        {
            get => configurationPages;
            set => SetProperty(ref configurationPages, value);
        }

        private readonly ConfigurationObject _target;

        public ParameterizedAsyncRelayCommand<WriteInfo> WriteInfoToDeviceCommand { get; }

        public SequentialMemoryWriteViewModel(FetcherHelper target)
        {
            // A null helper is rejected at once, before GetChanges runs.
            _target = target ?? throw new ArgumentNullException(nameof(target));
            ConfigurationPages = WriterUtils
                .GetChanges(target, target.WriterBasis)
                .Select(x => new WriteInfo() { 
                    Data = x.Data, 
                    PageNum = x.PageNum, 
                    WrittenSucessfully = null
                }).ToList();

            WriteInfoToDeviceCommand = new ParameterizedAsyncRelayCommand<WriteInfo>(WriteInfoToDevice, null);
        }

        private async Task WriteInfoToDevice(WriteInfo info)
        {
            // Checked for every row; when writing is not possible, the row's result is left as it
            // was.
            if (!await _target.CanWrite())
            {
                Reporter.StatusError(UserMessages.CannotWriteToDevice);
                return;
            }

            // The page number is cast to a byte, so only its low eight bits go into the frame.
            byte[] frame = _target.Connection.CreateFrame(info.Data, ORDER_TYPE.CONFIGURATION, (byte)info.PageNum, 0);

            // Sends the frame up to three times while waiting for a confirmation frame, and stores
            // the outcome on the row.
            info.WrittenSucessfully = await _target.Connection.ExchangeWriteAsync(frame, x => x.IsConfirmationFrame(), numberOfTries: 3);
        }
    }
}
