/*
 * A base WPF user control that lets the user pick a source module and one of its tracks, and
 * writes that choice into the InputOutputBinding held in DataContext. Setting Owner subscribes to
 * PropertyChanged on both the configuration object and the binding. It then builds the module list
 * from the configuration's children, adding embedded IO tracks for a CZAZNT_MLG, and selects the
 * entries that match the binding. The combo selection handlers push Module and Track into the
 * binding, and binding changes push the selection back into the combos. In the binding, Module
 * holds the module address plus one, and zero means none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using Common.Library;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other
{
    public abstract class CZAZNTInputOutputBindingBase : UserControl
    {
        #region Protected Fields

        protected InputOutputBinding _binding;
        protected ConfigurationObject _confObj;
        protected IReadOnlyDictionary<byte, string> _moduleNames;
        protected bool _negationVisible;
        /// <summary>
        /// Index 0 is the "Nie wybrano" placeholder. Every module lookup below skips it with
        /// Skip(1) and falls back to it when nothing matches.
        /// </summary>
        protected List<TrackModuleSet> _mostRecentModulesCollection = new List<TrackModuleSet>() { new TrackModuleSet("Nie wybrano") };
        /// <summary>
        /// The placeholder's Prop is null, so track lookups over this list must tolerate a null
        /// Prop.
        /// </summary>
        protected List<NamedBinding<TrackBase>> _mostRecentTracksCollection = new List<NamedBinding<TrackBase>>() { new NamedBinding<TrackBase>("Nie wybrano", null) };

        /// <summary>
        /// A derived class must assign these three controls before Owner, NegationAvailable or
        /// SourceModuleType-driven rebuilds run, because the methods here use them directly.
        /// </summary>
        protected ComboBox _modulesListComboBox;
        protected ComboBox _tracksListComboBox;
        protected CheckBox _negationCheckbox;
        #endregion

        #region Public Constructors
        public CZAZNTInputOutputBindingBase()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The setter rejects null with InvalidOperationException and rebuilds both combo lists
        /// from the new owner.
        /// </summary>
        public ConfigurationObject Owner
        {
            get
            {
                return _confObj;
            }
            set
            {
                ChangeConfigurationObject(value);
            }
        }

        public bool NegationAvailable
        {
            get
            {
                return _negationVisible;
            }
            set
            {
                ChangeNegationVisibility(value);
            }
        }

        /// <summary>
        /// Filters the owner's children by their Type, and a null value accepts all of them. It
        /// also chooses between embedded inputs and outputs, so set it before Owner.
        /// </summary>
        public Type SourceModuleType { get; set; }
        #endregion

        #region Protected Methods

        protected void ChangeConfigurationObject(ConfigurationObject confObj)
        {
            // Detaching from the previous owner first keeps a reassigned Owner from leaving a
            // stale handler behind or subscribing twice.
            if (_confObj != null)
            {
                _confObj.PropertyChanged -= HandleChildrenPropertyChanged;
            }

            _confObj = confObj ?? throw new InvalidOperationException("Configuration object cannot be null");
            _confObj.PropertyChanged += HandleChildrenPropertyChanged;

            // If the new owner does not expose module names, the names from the previous owner
            // stay in use.
            if (_confObj is IContainsModuleNames moduleNames)
            {
                _moduleNames = moduleNames.ModuleNames;
            }

            if (_binding != null)
            {
                _binding.PropertyChanged -= BindingPropertyValueChanged;
            }

            // DataContext must already be an InputOutputBinding when Owner is set, otherwise this
            // throws ArgumentException.
            _binding = DataContext as InputOutputBinding ?? throw new ArgumentException("Invalid data context type.");
            _binding.PropertyChanged += BindingPropertyValueChanged;
            CreateNewModulesItemsCollection(_confObj);
            FillInitialValues();
        }

        protected virtual void ChangeNegationVisibility(bool isVisible)
        {
            _negationVisible = isVisible;
            _negationCheckbox.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        protected void FillInitialValues()
        {
            // Invoke runs the lambda synchronously on the control's UI thread.
            this.Dispatcher.Invoke(() =>
            {
                // Module in the binding is the address plus one, so a binding Module of 5 selects
                // the module with Address 4.
                var module = _mostRecentModulesCollection
                    .Skip(1)
                    .FirstOrDefault(x => x.Address + 1 == _binding.Module) 
                    ?? _mostRecentModulesCollection[0];

                _modulesListComboBox.SelectedItem = module;

                // For the placeholder, the track list is left as it was.
                if (module.Tracks != null)
                {
                    CreateAndSetTracksCollection(module);
                    _tracksListComboBox.SelectedItem = _mostRecentTracksCollection
                        .FirstOrDefault(x => x.Prop.Address == _binding.Track) 
                        ?? _mostRecentTracksCollection.FirstOrDefault();
                }


            });
        }

        protected void BindingPropertyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the binding resyncs both combos, not only Module or Track.
            // Tracks are searched only within the current track list; this method never rebuilds
            // that list.
            this.Dispatcher.Invoke(() =>
            {
                _modulesListComboBox.SelectedItem = _mostRecentModulesCollection
                    .Skip(1)
                    .FirstOrDefault(x => x.Address == _binding.Module - 1) 
                    ?? _mostRecentModulesCollection[0];

                _tracksListComboBox.SelectedItem = _mostRecentTracksCollection
                    .FirstOrDefault(x => x.Prop?.Address == _binding.Track) 
                    ?? _mostRecentTracksCollection.FirstOrDefault();

            });
        }

        protected void HandleChildrenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Children rebuilds the module list. Other owner property changes are
            // ignored.
            if (e.PropertyName == "Children")
            {
                CreateNewModulesItemsCollection(_confObj);
            }
        }

        protected void CreateNewModulesItemsCollection(ConfigurationObject confObj)
        {
            // Children must pass the type filter and also implement IHasTracks. Each one is cast
            // back to ConfigurationObject so it can be named, and its tracks are copied into an
            // array.
            var extractedModules = confObj.Children
                .Where(IsType(SourceModuleType))
                .OfType<IHasTracks>()
                .Select(x => new TrackModuleSet
                {
                    Name = CreateHeaderForSourceModule((ConfigurationObject)x),
                    Address = x.Address,
                    Tracks = x.GetTracks().ToArray()
                })
                .ToList();

            if (confObj is CZAZNT_MLG mlg)
            {
                MWETrack[] embeddedTracksMWE;
                if (SourceModuleType == typeof(CZAZNT_MWE_Model))
                {
                    // The inputs are deep-cloned so the address shift changes only the copies, not
                    // the MLG's own tracks. An input at Address 5 is listed as track 2 under
                    // module 7.
                    embeddedTracksMWE = mlg.EmbeddedIO.Inputs.Where(x => x.IsFunctionConfigurable).Select(x => x.DeepClone()).ToArray();
                    embeddedTracksMWE.ForEach(x => x.Address -= 3);
                    extractedModules.Add(new TrackModuleSet 
                    {
                        Name = _moduleNames.ContainsKey(7) ? _moduleNames[7] : "X1Z", 
                        Address = 7, 
                        Tracks = embeddedTracksMWE
                    });
                }
                else if (SourceModuleType == typeof(CZAZNT_SOLVATIX_Model))
                {
                    // Same scheme for outputs, shifted by 6 under module 24. An output at Address
                    // 10 is listed as track 4.
                    var embeddedTracksSOLVATIX = mlg.EmbeddedIO.Outputs.Where(x => x.IsFunctionConfigurable).Select(x => x.DeepClone()).ToArray();
                    embeddedTracksSOLVATIX.ForEach(x => x.Address -= 6);
                    extractedModules.Add(new TrackModuleSet
                    {
                        Name = _moduleNames.ContainsKey(24) ? _moduleNames[24] : "X2Z",
                        Address = 24,
                        Tracks = embeddedTracksSOLVATIX
                    });
                }
            }

            // Sorts by ascending Address, so the embedded module lands among the child modules by
            // its address.
            extractedModules.Sort((x, y) => {
                return x.Address - y.Address;
            });
            // The placeholder is inserted after sorting so it stays first.
            extractedModules.Insert(0, new TrackModuleSet("Nie wybrano"));

            _modulesListComboBox.ItemsSource = extractedModules;
            // Restores the module that matches the binding before the new list replaces the cached
            // one.
            _modulesListComboBox.SelectedItem = extractedModules.Skip(1).FirstOrDefault(x => x.Address == _binding.Module - 1) ?? extractedModules[0];
            _mostRecentModulesCollection = extractedModules;
        }

        /// <summary>
        /// Builds the filter predicate once. A null type yields a filter that passes every child.
        /// </summary>
        protected Func<ConfigurationObject, bool> IsType(Type sourceModuleType)
        {
            if (sourceModuleType != null)
            {
                return x => x.Type == sourceModuleType;
            }

            return x => true;
        }

        protected void ModulesListComboBox_DropDownOpened(object sender, EventArgs e)
        {
        }

        protected void ModulesListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the placeholder clears both Module and Track to 0 and reduces the track list
            // to its own placeholder. Picking any other module rebuilds the track list.
            if (e.AddedItems.Count > 0)
            {
                var selectedModule = e.AddedItems[0] as TrackModuleSet;
                if (selectedModule != null)
                {
                    if (selectedModule.Tracks == null)
                    {
                        if (_binding != null)
                        {
                            _binding.Module = 0;
                            _binding.Track = 0;
                        }
                        CreateAndSetEmptyTracksCollection();
                    }
                    else
                    {
                        CreateAndSetTracksCollection(selectedModule);
                    }
                }
            }
        }

        protected void CreateAndSetTracksCollection(TrackModuleSet item)
        {
            var extractedTracks = item.Tracks
                .Select(x => new NamedBinding<TrackBase>(CreateHeaderForSourceTrack(x), x))
                .ToList();
            // The match uses the binding's current Track, read before the lines below overwrite
            // it. So switching modules keeps the same track address if the new module has it, and
            // otherwise takes the first track.
            var element = MatchTrackAndReturnOrReturnDefault(extractedTracks);

            // Stores the address plus one, for example Address 7 becomes Module 8. The value is
            // cast to byte.
            _binding.Module = (byte)(item.Address + 1);
            // A module with no tracks leaves element null, so Track becomes 0.
            _binding.Track = element?.Prop.Address ?? 0;
            _tracksListComboBox.ItemsSource = extractedTracks;
            _tracksListComboBox.SelectedItem = element;
            _mostRecentTracksCollection = extractedTracks;
        }

        protected NamedBinding<TrackBase> MatchTrackAndReturnOrReturnDefault(List<NamedBinding<TrackBase>> tracksElements)
        {
            var defaultElement = tracksElements.FirstOrDefault();
            // The first element is the default; when the module has no tracks the result is null.
            return tracksElements.FirstOrDefault(x => x.Prop.Address == _binding.Track) ?? defaultElement;
        }

        protected void CreateAndSetEmptyTracksCollection()
        {
            // The placeholder's Prop is null, which TracksListComboBox_SelectionChanged treats as
            // Track 0.
            var extractedTracks = new List<NamedBinding<TrackBase>> { new NamedBinding<TrackBase>("Nie wybrano", null) };

            _tracksListComboBox.ItemsSource = extractedTracks;
            _tracksListComboBox.SelectedItem = extractedTracks[0];
            _mostRecentTracksCollection = extractedTracks;
        }

        /// <summary>
        /// Name precedence is the owner's module names, then the module Header, then "X" with the
        /// address in two digits, so Address 3 gives "X03".
        /// </summary>
        protected string CreateHeaderForSourceModule(ConfigurationObject module)
        {
            if (_moduleNames != null && _moduleNames.ContainsKey(module.Address))
            {
                return _moduleNames[module.Address];
            }

            if (!string.IsNullOrWhiteSpace(module.Header))
            {
                return module.Header;
            }

            return $"X{module.Address:00}";
        }

        protected string CreateHeaderForSourceTrack(TrackBase track)
        {
            // A blank or whitespace Header falls back to the track Name.
            if (!string.IsNullOrWhiteSpace(track.Header))
            {
                return track.Header;
            }

            return track.Name;
        }

        protected void TracksListComboBox_DropDownOpened(object sender, EventArgs e)
        {
        }

        protected void TracksListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var selectedTrack = e.AddedItems[0] as NamedBinding<TrackBase>;
                if (selectedTrack != null)
                {
                    // The placeholder resets Track to 0 and returns before Prop is dereferenced.
                    if (selectedTrack.Prop == null && _binding != null)
                    {
                        _binding.Track = 0;
                        return;
                    }

                    _binding.Track = selectedTrack.Prop.Address;
                }
            }
        }
        #endregion
    }
}
