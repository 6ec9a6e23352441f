/*
 * Pairs a page number and its bytes with a nullable written-success flag; only that flag raises
 * change notifications, through SetProperty, and it starts as null.
 */
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Service.Models
{
    public class WriteInfo : ObservableModel
    {
        private bool? writtenSucessfully;

        public int PageNum { get; set; }
        public byte[] Data { get; set; }
        public bool? WrittenSucessfully
        {
            get
            {
                return writtenSucessfully;
            }
            set
            {
                SetProperty(ref writtenSucessfully, value);
            }
        }
    }
}
