/*
 * Holds one medium and one protocol, both created from a connection request, and turns reads,
 * writes and exchanges into Request objects submitted to CommunicationDataCenter. OpenAsync must
 * run first; until then the status and close methods report false and the submit paths carry a
 * null medium. Protocol operations attach the protocol so framing and validation apply. The direct
 * variants set Protocol to null, so raw bytes go straight to the medium.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Connect.Server
{
    public class DirectConnection : IConnection
    {
        #region Private Members

        private IConnectionMedium _medium;
        private IProtocol _protocol;

        #endregion Private Members

        #region Public Properties

        public IConnectionRequest Specification { get; private set; }

        #endregion Public Properties

        #region Public Methods

        public Task<bool> IsValidAsync()
        {
            if (_medium == null)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(_medium.Viable);
        }

        public Task<bool> IsConnectedAsync()
        {
            if (_medium == null)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(_medium.Connected);
        }

        public Task<bool> OpenAsync(IxvoNix.Connect.Models.ConnectionRequest request)
        {
            Specification = request;
            _medium = MediumFactory.CreateMedium(request);
            _protocol = ProtocolFactory.CreateProtocol(request);

            // A medium that is already connected is reused; otherwise Open runs on the thread pool
            // and its bool becomes the task result. A second OpenAsync replaces the medium and
            // protocol without closing the earlier medium.
            return _medium.Connected ? Task.FromResult(true) : Task.Run(_medium.Open);
        }

        public Task<bool> CloseAsync()
        {
            if (_medium == null)
            {
                return Task.FromResult(false);
            }

            // Close also runs on the thread pool. The medium and protocol fields are kept, so
            // status calls still query the closed medium.
            return Task.Run(_medium.Close);
        }

        #endregion Public Methods

        #region Protocol Operations

        public async Task<Result> ReadAsync(int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM)
        {
            var req = new Request { Type = REQUEST_TYPE.READ, TimeoutMultiplier = timeoutMultiplier, Priority = priority };

            return await RequestDataAsync(req);
        }

        public async Task<Result> WriteAsync(byte[] data, PRIORITY priority = PRIORITY.MEDIUM)
        {
            var req = new Request { Type = REQUEST_TYPE.WRITE, Frame = data, Priority = priority };

            return await RequestDataAsync(req);
        }

        public async Task<Result> ExchangeAsync(byte[] data, int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM)
        {
            var req = new Request { Type = REQUEST_TYPE.EXCHANGE, Frame = data, TimeoutMultiplier = timeoutMultiplier, Priority = priority };

            return await RequestDataAsync(req);
        }

        #endregion Protocol Operations

        #region Direct Communication Operations

        public async Task<Result> ReadDirectAsync(int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM)
        {
            // With Protocol null, the medium's raw Read result is returned with no framing or
            // validation.
            var req = new Request { Type = REQUEST_TYPE.READ, Protocol = null, Medium = _medium, TimeoutMultiplier = timeoutMultiplier, Priority = priority };
            if (ValidateRequest(req))
                return await CommunicationDataCenter.Submit(req);
            else
                throw new ArgumentException();
        }

        public async Task<Result> WriteDirectAsync(byte[] data, PRIORITY priority = PRIORITY.MEDIUM)
        {
            // The data is sent to the medium exactly as given, with no protocol framing added.
            var req = new Request { Type = REQUEST_TYPE.WRITE, Protocol = null, Medium = _medium, Frame = data, Priority = priority };
            if (ValidateRequest(req))
                return await CommunicationDataCenter.Submit(req);
            else
                throw new ArgumentException();
        }

        /// <summary>
        /// Throws ArgumentException for a null request, or for a WRITE or EXCHANGE without a frame;
        /// READ requests need no frame.
        /// </summary>
        private bool ValidateRequest(Request request)
        {
            if (request == null)
            {
                throw new ArgumentException("In DirectConnection, request was null");
            }

            if (request.Type == REQUEST_TYPE.WRITE || request.Type == REQUEST_TYPE.EXCHANGE)
            {
                if (request.Frame == null)
                {
                    throw new ArgumentException("In DirectConnection, frame in write request was null");
                }
            }

            return true;
        }

        #endregion

        private async Task<Result> RequestDataAsync(Request request)
        {
            ValidateRequest(request);
            // The current medium and protocol are copied onto the request just before submission.
            // Requests built before a later OpenAsync therefore keep the objects they were given.
            request.Medium = _medium;
            request.Protocol = _protocol;
            return await CommunicationDataCenter.Submit(request);
        }
    }
}
