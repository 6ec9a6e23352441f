/*
 * Groups a header with an array of observable parameters of one type.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class ParametersSet<T> : ObservableModel where T : ObservableModel
    {
        private string header;
        private T[] parameters;
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public T[] Parameters
        {
            get => parameters;
            set => SetProperty(ref parameters, value);
        }

        public ParametersSet(string header, IEnumerable<T> paramsObjects)
        {
            this.Header = header;
            // ToArray copies the sequence once, so later changes to the source sequence do not
            // appear here. A null sequence throws ArgumentNullException.
            this.Parameters = paramsObjects.ToArray(); 
        }
    }
}
