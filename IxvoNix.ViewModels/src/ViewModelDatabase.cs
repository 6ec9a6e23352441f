using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.ConcreteModels.MAI_B;
using IxvoNix.Core.ConcreteModels.MGA;
using IxvoNix.Core.ConcreteModels.MLC.AZRFront;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.Core.ConcreteModels.MLG.AWZ;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MLG.WS_1UI;
using IxvoNix.Core.ConcreteModels.MLG.OTS;
using IxvoNix.Core.ConcreteModels.MLG.MPW;
using IxvoNix.Core.ConcreteModels.MLG.PSN_3D;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConcreteModels.MRE;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.ViewModels.Concrete.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using IxvoNix.ViewModels.Concrete.Modules.MAI_B;
using IxvoNix.ViewModels.Concrete.Modules.MGA;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Modules.MAN;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;
using IxvoNix.ViewModels.Concrete.Modules.MLG.OTS;
using IxvoNix.ViewModels.Concrete.Modules.MLG.WS_1UI;
using IxvoNix.ViewModels.Concrete.Modules.MPW;
using IxvoNix.ViewModels.Concrete.Modules.MRE;
using IxvoNix.ViewModels.Concrete.Modules.WSM;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels
{
    /// <summary>
    /// Database for matching <see cref="ConfigurationObject"/> types to <see cref="ModuleBaseViewModel"/> types
    /// </summary>
    public class ViewModelDatabase
    {
        #region Types
        private static ViewModelDatabase _instance;
        #endregion Types

        #region Fields
        Dictionary<Type, Type> _configurationObjectsViewModels;
        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Load the singleton instance of the database.
        /// </summary>
        public static void Load()
        {
            // Lazy one-time initialization. Repeated calls keep the first instance, and the check
            // is not locked.
            if (_instance == null)
                _instance = new ViewModelDatabase();
        }

        /// <summary>
        /// Method returning the <see cref="ModuleBaseViewModel"/> <see cref="Type"/> linked to the given <see cref="ConfigurationObject"/>.
        /// </summary>
        /// <param name="confObj"><see cref="ConfigurationObject"/> that has a linked <see cref="ModuleBaseViewModel"/> associated with it.</param>
        /// <exception cref="InvalidOperationException">Thrown when the database is not initiated</exception>
        /// <exception cref="ArgumentException">Thrown when given an incorrect argument</exception>
        /// <returns>Type that inherits from <see cref="ModuleBaseViewModel"/> and is associated with the given <see cref="ConfigurationObject"/>.</returns>
        public static Type GetViewModelType(ConfigurationObject confObj)
        {
            if (_instance == null)
                throw new InvalidOperationException("ViewModelDatabase has not been initialized");

            if (confObj == null)
                throw new ArgumentException("confObj is null");

            // The lookup uses the exact runtime type, so a subclass resolves only if it has its
            // own entry. The MLGBase entry does not match derived MLG types unless they are also
            // registered.
            if (_instance._configurationObjectsViewModels.ContainsKey(confObj.GetType()))
                return _instance._configurationObjectsViewModels[confObj.GetType()];
            else
            {
                // An unregistered type is logged and falls back to UnknownViewModel, so the caller
                // always receives a usable type.
                Reporter.LogError($"Could not find key for {confObj.GetType().FullName}, returning {typeof(UnknownViewModel)}");
                return typeof(UnknownViewModel);
            }
        }

        #endregion Public Methods

        #region Constructors

        private ViewModelDatabase()
        {
            // Every ConfigurationObject type that needs an editing screen must be added here.
            // Duplicate keys would make the initializer throw when Load runs.
            _configurationObjectsViewModels = new Dictionary<Type, Type>
            {
                // MWE
                {typeof(MWE_Model), typeof(MWEViewModel) },

                // SOLVATIX
                {typeof(SOLVATIX_Model), typeof(SOLVATIXViewModel) },

                // MAI
                {typeof(MAI_Model), typeof(MAIViewModel) },

                // MPW
                {typeof(MPW_Model), typeof(MPWViewModel) },

                // ATS9 front plate
                {typeof(ATS9_MLG), typeof(ATS9ViewModel) },

                // SC64 front plate
                {typeof(SC64_MLG), typeof(SC64ViewModel) },

                // ASD2 front plate
                {typeof(ASD2_MLG), typeof(ASD2ViewModel) },

                // MAI-B front plate
                {typeof(MAI_B_Model), typeof(MAI_B_ViewModel) },

                // NAD front plate
                {typeof(NAD_Model), typeof(NADViewModel) },

                // MLC AZR front plate
                {typeof(AZRFront_Model), typeof(AZRFrontViewModel) },

                // MLC SC64 front plate
                {typeof(SC64Front_Model), typeof(SC64Front_ViewModel)},

                // ARNT MLG front plate
                {typeof(ARNT_MLG), typeof(ARNTViewModel) },

                // ARNT MLC front plate
                {typeof(ARNTFront_Model), typeof(ARNTFrontViewModel) },

                // ZSZ MLG front plate
                {typeof(ZSZ_MLG), typeof(ZSZViewModel) },

                // ZSZ SOLVATIX module
                {typeof(ZSZ_SOLVATIX_Model), typeof(ZSZ_SOLVATIXViewModel) },

                // SC16 MLG front plate
                {typeof(SC16_MLG), typeof(SC16ViewModel) },

                // ATS3 MLG front plate
                {typeof(ATS3_MLG), typeof(ATS3ViewModel) },

                // ATS3 MLC front plate
                {typeof(ATS3Front_Model), typeof(ATS3Front_ViewModel)},

                // SC16 MLC front plate
                {typeof(SC16Front_Model), typeof(SC16Front_ViewModel)},

                // AWZ MLG front plate
                {typeof(AWZ_MLG), typeof(AWZViewModel) },

                // CZAZ MLG front plate
                {typeof(CZAZNT_MLG), typeof(CZAZNTViewModel)},

                // CZAZNT7/CZAZST7 MLC front plate
                {typeof(CZAZNTFront_Model), typeof(CZAZNTFront_ViewModel)},

                // MRE
                {typeof(MRE_Model), typeof(MREViewModel) },

                // WSM
                {typeof(WSM_Model), typeof(WSMViewModel) },

                // ZSZ MLC front plate
                {typeof(ZSZFront_Model), typeof(ZSZFrontViewModel) },

                // ASD2 MLC front plate
                {typeof(ASD2Front_Model), typeof(ASDFrontViewModel) },

                // MGA
                {typeof(MGA_Model), typeof(MGAViewModel) },

                // MAN
                {typeof(CZAZNT_MAN_Model), typeof(MANViewModel) },

                // CZAZ/CZAZST MLG SOLVATIX
                {typeof(CZAZNT_SOLVATIX_Model), typeof(CZAZNT_SOLVATIXViewModel) },

                // CZAZ/CZAZST MLG MWE
                {typeof(CZAZNT_MWE_Model), typeof(CZAZNT_MWEViewModel) },

                // CZAZ/CZAZST MLG MVA
                {typeof(CZAZNT_MVA_Model), typeof(CZAZNT_MVAViewModel) },

                // CZAZ/CZAZST MLG MKM
                {typeof(CZAZNT_MKM_Model), typeof(CZAZNT_MKMViewModel) },

                // CZAZ/CZAZST MLG MAC-6
                {typeof(CZAZNT_MAC_6_Model), typeof(CZAZNT_MAC_6ViewModel) },

                // CZAZ/CZAZST MLG MAC-7
                {typeof(CZAZNT_MAC_7_Model), typeof(CZAZNT_MAC_7ViewModel) },

                // MPW MLC front plate
                {typeof(MPWFront_Model), typeof(MPWFrontViewModel) },

                // MPW MLG front plate
                {typeof(MPW_MLG), typeof(MPW_MLGViewModel) },

                // OTS MLG front plate
                {typeof(OTS_MLG), typeof(OTSViewModel) },

                // WS-1UI MLG front plate
                {typeof(WS_1UI_MLG), typeof(WS1UIViewModel )},

                // PSN-3D MLG 
                {typeof(PSN3D_MLG), typeof(PSN3DViewModel) },

                // In case we can't find the device or module, just show something and let the user know
                {typeof(UnknownDevice), typeof(UnknownViewModel) },
                {typeof(UnknownModule), typeof(UnknownViewModel) },


                // Generic MLG-*
                {typeof(MLGBase), typeof(MLGViewModel) }
            };
        }
        #endregion Constructors
    }
}
