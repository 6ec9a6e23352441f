/*
 * Cycles a connector cell through the shapes its occupied neighbours allow, and reports whether a
 * request may do so. IncrementType finds the connector's cell, reads which of its four sides touch
 * non-empty cells, and asks the base class for the next type. CanIncrementType rejects null
 * requests and rails, so it should be checked first.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.ViewModels;
using System;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderConnectorService : LadderItemServiceBase
    {
        public void IncrementType(Binding<LadderElement>[][] program, ConnectorIncrementRequest request)
        {
            var connector = request.Item;
            var currentLocation = LocateElement(program, connector);
            var activeConnectors = GetActiveConnectorsBits(program, currentLocation.Row, currentLocation.Column);
            var newType = CalculateNextConnectorType((int)connector.Type, activeConnectors);
            connector.Type = newType;
        }

        public bool CanIncrementType(Binding<LadderElement>[][] program, ConnectorIncrementRequest request)
        {
            return IsRequestValid(request) && IsNotRail(request.Item);
        }

        private bool IsNotRail(Connector item)
        {
            return (item is Rail) == false;
        }

        private bool IsRequestValid(ConnectorIncrementRequest request)
        {
            return request != null && request.Item != null;
        }
    }
}
