/*
 * Request that wraps the Connector to increment. Create throws ArgumentNullException for a null
 * connector, but setting Item directly skips that check.
 */
using IxvoNix.Logic.Ladder.Elements;
using System;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class ConnectorIncrementRequest
    {
        public Connector Item { get; set; }

        public static ConnectorIncrementRequest Create(Connector connector)
        {

            if (connector == null)
            {
                throw new ArgumentNullException("Conector to request increment cannot be null.");
            }

            return new ConnectorIncrementRequest()
            {                
                Item = connector,
            };
        }
    }
}
