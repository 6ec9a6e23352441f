  /*
   * Keeps one shared catalogue of prototype configuration objects: module prototypes, device
   * prototypes, a map from type to a one-character identifier, and a map from device type to the
   * module types it may hold. Load builds the single instance, and every static accessor reads
   * that instance directly. Load must therefore run before any accessor, or the field access
   * throws NullReferenceException. The Get* methods find a prototype by type or ID, call Clone on
   * it, call Initialize on the result and return it. The *Prototype, GetAll* and
   * GetAvailableModules methods hand out the stored list entries themselves.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using IxvoNix.Core.ConcreteModels;
  using IxvoNix.Core.ConcreteModels.MPW;
  using IxvoNix.Core.ConcreteModels.MLC.Concrete;
  using IxvoNix.Core.ConcreteModels.MLG;
  using IxvoNix.Core.ConcreteModels.MLG.Concrete;
  using IxvoNix.Core.ConcreteModels.MLG.ASD2;
  using IxvoNix.Core.ConcreteModels.MLG.ARNT;
  using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
  using IxvoNix.Core.ConcreteModels.MLG.MPW;
  using IxvoNix.Core.ConcreteModels.MLG.WS_1UI;
  using IxvoNix.Core.ConcreteModels.MLG.PSN_3D;
  using IxvoNix.Core.ConcreteModels.MLG.OTS;

  namespace IxvoNix.Core
  {
    /// <summary>Provides a database of configuration object models.</summary>
    public class ConfigurationObjectDatabase
    {
      /// <summary>A singleton instance of the ConfigurationObjectDatabase class.</summary>
      private static ConfigurationObjectDatabase instance;
      /// <summary>A list of configuration objects.</summary>
      private List<ConfigurationObject> _modules;
      /// <summary>A list of devices.</summary>
      private List<MLGBase> _devices;
      /// <summary>A dictionary of possible configurations.</summary>
      private Dictionary<Type, Type[]> _possibleConfigurations;
      /// <summary>A dictionary of module identificators.</summary>
      private Dictionary<Type, char> _moduleIdentificators;

      /// <summary>Loads the database.</summary>
      public static void Load()
      {
        // The ??= assignment constructs the database only while instance is null, so a second Load
        // call keeps the first instance and its lists rather than building new ones. The discard
        // only drops the value of the assignment expression.
        _ = instance ??= new ConfigurationObjectDatabase();
      }

      /// <summary>Initializes a new instance of the ConfigurationObjectDatabase class.</summary>
      private ConfigurationObjectDatabase()
      {
        // modules
        _modules = new List<ConfigurationObject>
        {
            new ConcreteModels.MWE.MWE_Model("MWE", 0, null)
            {
                // Each object initializer runs after its constructor, so the Name, Description,
                // TypeIdent, NumConfigurationHalfPages and LabelCount set here override whatever
                // the constructor gave those properties. Entries that omit LabelCount, such as the
                // CZAZNT module models further down, keep the value the constructor or class
                // leaves. List order matters because every lookup below takes the first match.
                Name = "MWE",
                Description = "Moduł wejść",
                TypeIdent = "MWE",
                NumConfigurationHalfPages = 24,
                LabelCount = 18
            },
            new ConcreteModels.MAI.MAI_Model("MAI", 1, null)
            {
                Name = "MAI",
                Description = "Moduł pomiarowy",
                TypeIdent = "MAI",
                NumConfigurationHalfPages = 6,
                LabelCount = 18
            },
            new ConcreteModels.MAI_B.MAI_B_Model("MAI", 3, null)
            {
                Name = "MAI",
                Description = "Moduł pomiarowy",
                TypeIdent = "MAI",
                NumConfigurationHalfPages = 31,
                LabelCount = 18
            },
            new ConcreteModels.WSM.WSM_Model("WSM", 5, null)
            {
                Name = "WSM",
                Description = "Moduł obwodów wyłączających",
                TypeIdent = "WSM",
                NumConfigurationHalfPages = 1,
                LabelCount = 16
            },
            new ConcreteModels.NAD.NAD_Model("NAD", 4, null)
            {
                Name = "NAD",
                Description = "Moduł pomiarowy",
                TypeIdent = "NAD",
                NumConfigurationHalfPages = 16,
                LabelCount = 22
            },
            new ConcreteModels.SOLVATIX.SOLVATIX_Model("SOLVATIX", 10, null)
            {
                Name = "SOLVATIX",
                Description = "Moduł wyjść",
                TypeIdent = "SOLVATIX",
                NumConfigurationHalfPages = 34,
                LabelCount = 18
            },
            new ConcreteModels.MGA.MGA_Model("MGA", 46, null)
            {
                Name = "MGA",
                Description = "Moduł generatora ASD",
                TypeIdent = "MGA",
                NumConfigurationHalfPages = 0,
                LabelCount = 2
            },
            new MPW_Model("MPW", 50, null)
            {
                Name = "MPW",
                Description = "Moduł zasilania",
                TypeIdent = "MPW",
                NumConfigurationHalfPages = 24,
                LabelCount = 18
            },
            new ConcreteModels.MLG.ZSZ.Modules.ZSZ_SOLVATIX_Model("SOLVATIX", 254, null)
            {
                Name = "SOLVATIX",
                Description = "Moduł wyjść",
                TypeIdent = "SOLVATIX",
                NumConfigurationHalfPages = 15,
                LabelCount = 18
            },
            new ConcreteModels.MAN.CZAZNT_MAN_Model("MAC-I5U5", 13)
            {
                Name = "MAN-I5U5",
                Description = "Moduł analogowy",
                TypeIdent = "MAN",
                NumConfigurationHalfPages = 10,
                LabelCount = 0
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MWE_Model("MWE", 3)
            {
                Name = "MWE",
                TypeIdent = "MWE",
                Description = "Moduł wejść",
                NumConfigurationHalfPages = 47,
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MVA_Model("MWE-VAMP", 6, null)
            {
                Name = "MWE-VAMP",
                TypeIdent = "MWE",
                Description = "Moduł wejść typu VAMP",
                NumConfigurationHalfPages = 47,
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_SOLVATIX_Model("SOLVATIX", 4)
            {
                Name = "SOLVATIX",
                TypeIdent = "SOLVATIX",
                Description = "Moduł wyjść",
                NumConfigurationHalfPages = 45,
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MKM_Model("MKM-RS485", 9)
            {
                Name = "MKM-RS485",
                TypeIdent = "MKM",
                Description = "Moduł komunikacyjny",
                NumConfigurationHalfPages = 4
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MAC_6_Model("MAC-20MA", 7)
            {
                Name = "MAC-20MA",
                TypeIdent = "MAC",
                Description = "Moduł pomiarowy",
                NumConfigurationHalfPages = 10,
            },
            new ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MAC_7_Model("MAC-RTD", 8)
            {
                Name = "MAC-RTD",
                TypeIdent = "MAC",
                Description = "Moduł pomiarowy",
                NumConfigurationHalfPages = 10,
            },
            new ARNTFront_Model("ARNT Front", 23, null)
            {
                Name = "ARNTFront",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 44,
                LabelCount = 72
            },
            new ZSZFront_Model("CZAZ-SZ Front", 24, null)
            {
                Name = "ZSZFront",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 44,
                LabelCount = 72
            },
            new MPWFront_Model("MPW Front", 42, null)
            {
                Name = "MPWFront",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 44,
                LabelCount = 72
            },
            new SC64Front_Model("SC-64 Front", 20, null)
            {
                Name = "SC64Front",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 134,
                LabelCount = 74
            },
            new ConcreteModels.MLC.AZRFront.AZRFront_Model("ATS-9 Front", 21, null)
            {
                Name = "ATS9Front",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 134,
                LabelCount = 44
            },
            new ASD2Front_Model("ASD-2 Front", 22, null)
            {
                Name = "ASD2Front",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 134,
                LabelCount = 72
            },
            new ATS3Front_Model("ATS-3 Front", 255, null)
            {
                Name = "ATS3Front",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 134,
                LabelCount = 45
            },
            new SC16Front_Model("SC-16 Front", 255, null)
            {
                Name = "SC16Front",
                Description = "Moduł HMI",
                TypeIdent = "MLC",
                NumConfigurationHalfPages = 134,
                LabelCount = 72
            },
            new UnknownModule("Nieznany moduł", -666, null)
            {
                Name = "-",
                TypeIdent = "UNKN"
            }
        };

        // devices
        _devices = new List<MLGBase>
        {
            new CZAZNT_MLG("CZAZ-NT", 11, null)
            {
                // Device prototypes are kept apart from modules and typed as MLGBase, so
                // GetDevice* never returns a module and GetModule* never returns a device.
                // UnknownDevice, like UnknownModule at the end of the module list, is an ordinary
                // entry: it can be found by type or ID like any other device.
                Name = "CZAZ-NT",
                Description = "Zabezpieczenie średnich napięć",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 2853
            },
            new ATS9_MLG("ATS-9", 25, null)
            {
                Name = "ATS-9",
                Description = "Automatyka załączenia rezerw",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 64,
                LabelCount = 2
            },
            new SC64_MLG("SC-64", 26, null)
            {
                Name = "SC-64",
                Description = "Sygnalizacja centralna",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 64,
                LabelCount = 2
            },
            new ASD2_MLG("ASD-2", 29, null)
            {
                Name = "ASD-2",
                Description = "Automatyka systemu kontroli doziemień",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 74,
                LabelCount = 2
            },
            new ARNT_MLG("ARN-T", 31, null)
            {
                Name = "ARN-T",
                Description = "Automatyka regulacji napięcia transformatora",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 254,
                LabelCount = 2
            },
            new ZSZ_MLG("CZAZ-SZ", 33, null)
            {
                Name = "CZAZ-SZ",
                Description = "Zabezpieczenie szyn zbiorczych",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 160,
                LabelCount = 26
            },
            new MPW_MLG("MPW-1", 40, null)
            {
                Name = "MPW-1",
                Description = "Monitoring potrzeb własnych",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 56,
                LabelCount = 2
            },
            new ConcreteModels.MLG.AWZ.AWZ_MLG("AWZ", 51, null)
            {
                Name = "AWZ",
                Description = "Automatyczny wskaźnik numeru zaczepu transformatora",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 5,
                LabelCount = 1
            },
            new ConcreteModels.MLG.SC16.SC16_MLG("SC-16", 53, null)
            {
                Name = "SC-16",
                Description = "Sygnalizacja centralna",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 6,
                LabelCount = 2
            },
            new ConcreteModels.MLG.ATS3.ATS3_MLG("ATS-3", 54, null)
            {
                Name = "ATS-3",
                Description = "Automatyka załączenia rezerw",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 64,
                LabelCount = 2
            },
            new WS_1UI_MLG("WS_1UI", 80, null)
            {
                Name = "WS_1UI",
                Description = "Walizka serwisowa",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 32,
                LabelCount = 0
            },
            new PSN3D_MLG("PSN-3D",71, null)
            {
                Name = "PSN-3D",
                Description = "Przekaźnik",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 3,
                LabelCount = 1
            },
            new OTS_MLG("OTS", 70, null)
            {
                Name = "OTS",
                Description = "Powiadomienie GSM, Synchronizacja GPS ",
                TypeIdent = "MLG",
                NumConfigurationHalfPages = 7,
                LabelCount = 20
            },
            new UnknownDevice("Nieznane urządzenie", -666, null)
            {
                Name = "-",
                TypeIdent = "UNKN"
            }
        };

        // module identificators
        _moduleIdentificators = new Dictionary<Type, char>
        {
            { typeof(ConcreteModels.MAI.MAI_Model), 'P'},
            { typeof(ConcreteModels.MAI_B.MAI_B_Model), 'P'},
            { typeof(ConcreteModels.MWE.MWE_Model), 'A'},
            { typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model), 'Y'},
            { typeof(ConcreteModels.WSM.WSM_Model), 'W'},
            { typeof(MPW_Model), 'Z'},
            { typeof(ConcreteModels.NAD.NAD_Model), 'P'},
            { typeof(ConcreteModels.MAN.CZAZNT_MAN_Model), 'P'},
            { typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MWE_Model), 'A'},
            { typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_SOLVATIX_Model), 'Y'},
            { typeof(ConcreteModels.MLG.ZSZ.Modules.ZSZ_SOLVATIX_Model), 'Y'},
            { typeof(ConcreteModels.MLG.SC16.SC16_MLG), 'Z' },
            { typeof(ConcreteModels.MLG.ATS3.ATS3_MLG), 'Z' }
        };

        // possible configurations
        _possibleConfigurations = new Dictionary<Type, Type[]>
        {
            {
                typeof(ConcreteModels.MLG.ATS3.ATS3_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.MAI.MAI_Model),
                    typeof(ATS3Front_Model)
                }
            },
            {
                typeof(ConcreteModels.MLG.Concrete.ATS9_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.MAI.MAI_Model),
                    typeof(ConcreteModels.MLC.AZRFront.AZRFront_Model)
                }
            },
            {
                typeof(ConcreteModels.MLG.SC16.SC16_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(SC16Front_Model),
                }
            },
            {
                typeof(ConcreteModels.MLG.Concrete.SC64_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(SC64Front_Model),
                }
            },
            {
                typeof(ConcreteModels.MLG.ARNT.ARNT_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.MAI.MAI_Model),
                    typeof(ARNTFront_Model)
                }
            },
            {
                typeof(ConcreteModels.MLG.ASD2.ASD2_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.MGA.MGA_Model),
                    typeof(ConcreteModels.MAI_B.MAI_B_Model),
                    typeof(ASD2Front_Model)
                }
            },
            {
                typeof(ConcreteModels.MLG.MPW.MPW_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.SOLVATIX.SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.MGA.MGA_Model),
                    typeof(ConcreteModels.MAI_B.MAI_B_Model),
                    typeof(MPWFront_Model),
                }
            },
            {
                typeof(ConcreteModels.MLG.ZSZ.ZSZ_MLG), new[]
                {
                    typeof(ConcreteModels.MWE.MWE_Model),
                    typeof(ConcreteModels.MLG.ZSZ.Modules.ZSZ_SOLVATIX_Model),
                    typeof(ConcreteModels.NAD.NAD_Model),
                    typeof(ConcreteModels.WSM.WSM_Model),
                    typeof(MPW_Model),
                    typeof(ZSZFront_Model),
                }
            },
            {
                typeof(CZAZNT_MLG), new[]
                {
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MWE_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_SOLVATIX_Model),
                    typeof(ConcreteModels.MAN.CZAZNT_MAN_Model),
                    typeof(CZAZNTFront_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MAC_6_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MAC_7_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MKM_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_SOLVATIX_REL_Model),
                    typeof(ConcreteModels.MLG.CZAZNT.Modules.CZAZNT_MVA_Model),
                }
            },
            {
                typeof(ConcreteModels.MLG.AWZ.AWZ_MLG), new Type[] { }
            },
            {
                typeof(OTS_MLG), new Type[] { }
            }
        };
      }

      /// <summary>Gets all modules in the database.</summary>
      /// <returns>An IEnumerable of IReadOnlyConfigurationObject representing all modules in the database.</returns>
      public static IEnumerable<IReadOnlyConfigurationObject> GetAllModules()
      {
        // Return all configuration objects
        foreach (var module in instance._modules)
          yield return module;
      }

      /// <summary>Gets a module of the specified type.</summary>
      /// <typeparam name="T">The type of the module to retrieve.</typeparam>
      /// <returns>A module of the specified type.</returns>
      public static T GetModule<T>() where T : ConfigurationObject
      {
        if (!typeof(ConfigurationObject).IsAssignableFrom(typeof(T)))
          throw new ArgumentException("Provided type is not assignable from ConfigurationObject");

        // OfType<T> matches T and every subclass of T, unlike the exact GetType comparison in
        // GetModule(Type). For example, GetModule<ConfigurationObject>() matches every entry and
        // takes the first one listed, the MWE_Model prototype.
        var module = instance._modules.OfType<T>().FirstOrDefault();
        // FirstOrDefault yields null when no entry is a T, and that case becomes an
        // ArgumentException rather than a null return.
        if (module == null)
          throw new ArgumentException("Provided type is not available in database");

        // The prototype is not returned directly; the object that Clone<T> produces is initialized
        // and returned instead. GetModulePrototype is the accessor that exposes the stored entry
        // itself.
        var newObj = module.Clone<T>();
        // Initialize runs on the cloned object, never on a list entry, so callers receive an
        // initialized object while the prototypes this class holds stay uninitialized by it.
        newObj.Initialize();
        // The caller owns the returned object, and later calls repeat the clone and initialize
        // steps for their own results.
        return newObj;
      }

      /// <summary>Gets a module of the specified type.</summary>
      /// <param name="moduleType">The type of the module to retrieve.</param>
      /// <returns>A module of the specified type.</returns>
      public static ConfigurationObject GetModule(Type moduleType)
      {
        // A Type argument is not checked by the compiler, so it is checked at run time. A null
        // moduleType also lands here, because IsAssignableFrom(null) returns false and the method
        // throws ArgumentException.
        if (!typeof(ConfigurationObject).IsAssignableFrom(moduleType))
          throw new ArgumentException("Provided type is not assignable from ConfigurationObject");

        // The GetType comparison requires exact equality, so neither a base type nor a subclass
        // matches. For example, typeof(ConfigurationObject) passes the check above but matches no
        // entry and throws below, whereas GetModule<ConfigurationObject>() succeeds.
        var module = instance._modules.FirstOrDefault(m => m.GetType() == moduleType);
        // Reaching this point means moduleType derives from ConfigurationObject but has no
        // prototype with exactly that runtime type.
        if (module == null)
          throw new ArgumentException("Provided type is not available in database");

        // Clone is requested as ConfigurationObject because the concrete type is only known at run
        // time; callers cast the result if they need the derived type.
        var newObj = module.Clone<ConfigurationObject>();
        // As with the generic overload, Initialize runs on the clone before the clone is returned.
        newObj.Initialize();
        // The static return type is the base class, but the runtime type equals moduleType.
        return newObj;
      }

      /// <summary>Gets a module with the specified ID.</summary>
      /// <param name="moduleId">The ID of the module to retrieve.</param>
      /// <returns>The module with the specified ID.</returns>
      public static ConfigurationObject GetModule(int moduleId)
      {
        // Any int is accepted, and the first entry in list order whose ID equals moduleId wins, so
        // the order of the module list decides between entries that share an ID.
        var module = instance._modules.FirstOrDefault(m => m.ID == moduleId);
        // An unknown module ID throws here, whereas GetDevice(int) returns null for an unknown
        // device ID, so callers must handle the two lookups differently.
        if (module == null)
          throw new ArgumentException("Module with provided was not found in database");

        // The matched entry is cloned as ConfigurationObject, so the result keeps the runtime type
        // of the matched prototype.
        var newObj = module.Clone<ConfigurationObject>();
        // Initialize runs on the clone before it is returned, so the stored prototype is left as
        // it was.
        newObj.Initialize();
        // The returned object belongs to the caller, and each call repeats the clone and
        // initialize steps.
        return newObj;
      }

      /// <summary>Gets a module prototype with the specified ID.</summary>
      /// <param name="moduleId">The ID of the module prototype to retrieve.</param>
      /// <returns>The module prototype with the specified ID.</returns>
      public static IReadOnlyConfigurationObject GetModulePrototype(int moduleId)
      {
        // Returns the stored prototype itself, with no Clone and no Initialize, typed through the
        // read-only interface. An unknown ID gives null here instead of the exception
        // GetModule(int) throws.
        return instance._modules.FirstOrDefault(d => d.ID == moduleId);
      }

      /// <summary>Gets all device models in the database.</summary>
      /// <returns>An IEnumerable of IReadOnlyConfigurationObject representing all device models in the database.</returns>
      public static IEnumerable<IReadOnlyConfigurationObject> GetAllDevices()
      {
        // Return all device models
        foreach (var device in instance._devices)
          yield return device;
      }

      /// <summary>Gets the device model of the specified type.</summary>
      /// <typeparam name="T">The type of device model to retrieve.</typeparam>
      /// <returns>The device model of the specified type.</returns>
      public static T GetDevice<T>() where T : MLGBase
      {
        if (!typeof(MLGBase).IsAssignableFrom(typeof(T)))
          throw new ArgumentException("Provided type is not assignable from ConfigurationObject");

        // As in GetModule<T>, OfType accepts subclasses of T, so GetDevice<MLGBase>() returns a
        // clone of the first device listed, the CZAZNT_MLG prototype.
        var module = instance._devices.OfType<T>().FirstOrDefault();
        // No device of type T or a subclass of T was found, so the method throws rather than
        // returning null.
        if (module == null)
          throw new ArgumentException("Provided type is not available in database");

        // The device prototype is cloned as T, so the caller receives the requested type without a
        // cast.
        var newObj = module.Clone<T>();
        // Initialize runs on the clone before it is returned, so the stored device prototype is
        // left as it was.
        newObj.Initialize();
        // Each call returns the result of its own Clone call on the prototype.
        return newObj;
      }

      /// <summary>Gets the device object of the specified type.</summary>
      /// <param name="deviceType">The type of device model to retrieve.</param>
      /// <returns>The device object of the specified type.</returns>
      public static MLGBase GetDevice(Type deviceType)
      {
        // IsAssignableFrom returns false for null, so a null deviceType throws ArgumentException
        // here instead of failing later in the lookup.
        if (!typeof(MLGBase).IsAssignableFrom(deviceType))
          throw new ArgumentException("Provided type is not assignable from ConfigurationObject");

        // Exact runtime-type equality, as in GetModule(Type): typeof(MLGBase) passes the check
        // above but matches no entry.
        var device = instance._devices.FirstOrDefault(d => d.GetType() == deviceType);
        // The type derives from MLGBase but no stored device has exactly that runtime type.
        if (device == null)
          throw new ArgumentException("Provided type is not available in database");

        // The device is cloned as MLGBase because its concrete type is only known at run time.
        var newDevice = device.Clone<MLGBase>();
        // Initialize runs on the clone, never on the stored device prototype.
        newDevice.Initialize();
        // The static type is MLGBase, but the runtime type equals deviceType.
        return newDevice;
      }

      /// <summary>Gets the device model with the specified ID.</summary>
      /// <param name="deviceId">The ID of the device model to retrieve.</param>
      /// <returns>The configuration object with the specified ID.</returns>
      public static MLGBase GetDevice(int deviceId)
      {
        // The ?. operator skips Clone when no device has this ID, so a missing ID yields null
        // instead of an exception. The first device in list order with a matching ID is the one
        // cloned.
        var newDevice = instance._devices.FirstOrDefault(d => d.ID == deviceId)?.Clone<MLGBase>();
        // Initialize is called only when a device was found and cloned.
        newDevice?.Initialize();
        // Callers must check for null, because an unknown ID is reported this way rather than by
        // an exception.
        return newDevice;
      }

      /// <summary>Gets a prototype device object with the specified device ID.</summary>
      /// <param name="deviceId">The ID of the device prototype object to retrieve.</param>
      /// <returns>The prototype device object with the specified device ID.</returns>
      public static MLGBase GetDevicePrototype(int deviceId)
      {
        // Returns the stored device entry itself, uncloned and uninitialized, or null for an
        // unknown ID. It is typed as MLGBase rather than the read-only interface
        // GetModulePrototype uses.
        return instance._devices.FirstOrDefault(d => d.ID == deviceId);
      }

      /// <summary>Gets an enumerable collection of available modules based on the specified parent object.</summary>
      /// <param name="parent">The parent object to retrieve available modules for.</param>
      /// <returns>An IEnumerable of ConfigurationObject representing the available modules.</returns>
      public static IEnumerable<ConfigurationObject> GetAvailableModules(ConfigurationObject parent)
      {
        // validate configuration
        if (instance._possibleConfigurations.TryGetValue(parent.Type, out Type[]? childTypesValue))
          foreach (Type type in childTypesValue)
          {
            // Return all possible configurations
            ConfigurationObject? module = instance._modules.FirstOrDefault(m => m.GetType() == type);
            // Types with no prototype in the module list are skipped silently. For example, when
            // parent.Type equals typeof(CZAZNT_MLG), nine types are listed but CZAZNTFront_Model
            // and CZAZNT_SOLVATIX_REL_Model have no entry, so seven prototypes come back in array
            // order. AWZ_MLG and OTS_MLG map to empty arrays, and an unmapped type fails
            // TryGetValue; both give an empty sequence. Results are the stored prototypes, not
            // clones. Because this is an iterator, nothing runs, including the parent.Type access,
            // until enumeration starts.
            if (module != null) yield return module;
          }
      }

      /// <summary>Gets the identifier for the specified type.</summary>
      /// <param name="type">The type to get the identifier for.</param>
      /// <returns>The identifier for the specified type.</returns>
      public static char GetIdentifier(Type type)
      {
        // Rejects types that are not ConfigurationObject, including null, for which
        // IsAssignableFrom returns false.
        if (!typeof(ConfigurationObject).IsAssignableFrom(type))
          throw new ArgumentException("Provided type is not assignable from ConfigurationObject");

        // ContainsKey uses exact Type equality, so a subclass of a mapped type is not found. For
        // example, typeof(CZAZNT_MVA_Model) has no entry and throws here, even though its
        // prototype exists in the module list.
        if (!instance._moduleIdentificators.ContainsKey(type))
          throw new ArgumentException("Identificator for object of specified type has not been found.");

        // Several types share a character: MAI_Model, MAI_B_Model, NAD_Model and CZAZNT_MAN_Model
        // all give 'P', so the result cannot identify a type uniquely. Device types SC16_MLG and
        // ATS3_MLG are also mapped, to 'Z'.
        return instance._moduleIdentificators[type];
      }
    }
  }
