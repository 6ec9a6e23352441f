/*
 * Maps a numbered, described recorder signal through the database column attributes.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    [DatabaseObject]
    public class RecorderSignal
    {
        [DatabaseColumn("Number")]
        public int Number { get; set; }

        [DatabaseColumn("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Leaves Number at 0 and Description null.
        /// </summary>
        public RecorderSignal(){}
    
        public RecorderSignal(int number)
        {
            Number = number;
        }
    }
}
