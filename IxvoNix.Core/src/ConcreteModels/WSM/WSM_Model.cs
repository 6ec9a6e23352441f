/*
 * Converts a three-track setup to and from byte pages: one 16-bit delay per track on page 0, plus
 * labels for the model and each track. Initialize creates the tracks. Translate() deep-copies
 * Basis and writes into it, while Translate(raw) runs the base handling and then decodes the same
 * positions. Both directions index Tracks[0..2] directly, so the list needs three entries.
 */
using Common.Library;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.WSM
{
  public class WSM_Model : ConfigurationObject, IHasTracks
  {

    #region Properties

    private List<Track> tracks;
    public List<Track> Tracks
    {
      get { return tracks; }
      set { SetProperty(ref tracks, value); }
    }

    #endregion

    #region Constructors

    [JsonConstructor]
    private WSM_Model() : base() { }

    public WSM_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
    #endregion

    #region Methods
    public override void Initialize()
    {
      base.Initialize();
      // Addresses are 1 to 3; each track's label page offset is its first pin number plus one (+2,
      // +8, +14).
      Tracks = new List<Track>() {
        new Track(this, "Piny 1-2", 1),
        new Track(this, "Piny 7-8", 2),
        new Track(this, "Piny 13-14", 3),
      };
    }


    #endregion

    #region Overrides

    public override void Translate(List<byte[]> rawData)
    {
      base.Translate(rawData);
      // The delays sit at bytes 1, 3 and 5 of page 0, two bytes each.
      Tracks[0].Delay = Translator.ToUInt16(rawData[0], 1);
      Tracks[1].Delay = Translator.ToUInt16(rawData[0], 3);
      Tracks[2].Delay = Translator.ToUInt16(rawData[0], 5);

      // Track labels use the page pairs NumConfigurationHalfPages+2/+3, +8/+9 and +14/+15, and the
      // model header uses the first pair.
      Tracks[0].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 2], rawData[NumConfigurationHalfPages + 3], 16, 1);
      Tracks[1].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 8], rawData[NumConfigurationHalfPages + 9], 16, 1);
      Tracks[2].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 14], rawData[NumConfigurationHalfPages + 15], 16, 1);
      Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);
    }

    public override List<byte[]> Translate()
    {
      // The deep copy keeps Basis unchanged for later calls.
      var setupPages = Cloner.DeepClone(Basis);

      Translator.InsertUInt16(Tracks[0].Delay, setupPages[0], 1);
      Translator.InsertUInt16(Tracks[1].Delay, setupPages[0], 3);
      Translator.InsertUInt16(Tracks[2].Delay, setupPages[0], 5);

      StandardLabelTranslator.TranslateCopy(Tracks[0].Header, 16, 1, new byte[][] { setupPages[NumConfigurationHalfPages + 2], setupPages[NumConfigurationHalfPages + 3] });
      StandardLabelTranslator.TranslateCopy(Tracks[1].Header, 16, 1, new byte[][] { setupPages[NumConfigurationHalfPages + 8], setupPages[NumConfigurationHalfPages + 9] });
      StandardLabelTranslator.TranslateCopy(Tracks[2].Header, 16, 1, new byte[][] { setupPages[NumConfigurationHalfPages + 14], setupPages[NumConfigurationHalfPages + 15] });
      StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { setupPages[NumConfigurationHalfPages], setupPages[NumConfigurationHalfPages + 1] });

      return setupPages;
    }

    public int GetAddress()
    {
      return Address;
    }

    /// <summary>
    /// Returns a new list, so changing it does not change Tracks.
    /// </summary>
    public List<TrackBase> GetTracks() => Tracks.Cast<TrackBase>().ToList();
    #endregion
  }
}
