/*
 * Holds a named, addressed array of tracks; Address starts at zero and Tracks stays null until
 * assigned.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class TrackModuleSet
    {
        public string Name { get; set; }
        public int Address { get; set; }
        public TrackBase[] Tracks { get; set; }
        public TrackModuleSet(string name)
        {
            this.Name = name;
        }
        /// <summary>
        /// Unlike the other constructor, this leaves Name null as well.
        /// </summary>
        public TrackModuleSet()
        { }
    }
}
