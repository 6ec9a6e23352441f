
/*
 * An immutable description of one module card: id, name, description, place count and one or two
 * track groups. The shared Empty instance marks a free slot, and callers compare against it by
 * reference.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers
{
    public class ModuleBufferDisplay
    {
        public string Name { get; }
        public string Description { get; }
        public int Places { get; }
        public TracksGroup[] Groups { get; }
        public int Id { get; }

        public static ModuleBufferDisplay Empty { get; } = new ModuleBufferDisplay(0, "", "", 1, TracksGroup.Empty);

        public ModuleBufferDisplay(int id, string name, string description, int places, TracksGroup firstGroup, TracksGroup secondGroup = null)
        {
            this.Id = id;
            Name = name;
            Description = description;
            Places = places;
            // A null secondGroup is dropped, giving a single group; otherwise both groups are kept
            // in argument order.
            Groups = (secondGroup == null) ? new TracksGroup[] { firstGroup } : new TracksGroup[] { firstGroup, secondGroup };
        }
    }
}
