/*
 * Maps each device configuration model type to the view-model type that presents it, using a
 * dictionary built in the constructor. The first instance constructed stores itself in the static
 * instance field and fills the map with fifteen pairs. Any later construction returns early,
 * leaving that object's deviceViewModels null. Callers should therefore read the map through
 * instance or GetInstance.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.ConcreteModels.MLC.AZRFront;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MPW;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels
{
    public class ViewModelRepository
    {
        public static ViewModelRepository instance;
        public Dictionary<Type, Type> deviceViewModels;

        public ViewModelRepository()
        {
            // Only the first construction builds the map; every later one returns before
            // deviceViewModels is assigned.
            if (instance != null) return;
            instance = this;

            // Lookups match the exact runtime Type, so a subclass of a listed model has no entry
            // unless it is added itself. The initializer throws if the same key appears twice.
            deviceViewModels = new Dictionary<Type, Type>()
            {
                 { typeof(MWE_Model),           typeof(MWEViewModel)             },
                 { typeof(SOLVATIX_Model),           typeof(SOLVATIXViewModel)             },
                 { typeof(MPW_Model),           typeof(MPWViewModel)             },
                 { typeof(ATS9_MLG),            typeof(ATS9ViewModel)            },
                 { typeof(SC64_MLG),            typeof(SC64ViewModel)            },
                 { typeof(ASD2_MLG),            typeof(ASD2ViewModel)            },
                 { typeof(NAD_Model),           typeof(NADViewModel)             },
                 { typeof(AZRFront_Model),      typeof(AZRFrontViewModel)        },
                 { typeof(SC64Front_Model),     typeof(SC64Front_ViewModel)      },
                 { typeof(ARNT_MLG),            typeof(ARNTViewModel)            },
                 { typeof(ZSZ_MLG),             typeof(ZSZViewModel)             },
                 { typeof(SC16_MLG),            typeof(SC16ViewModel)            },
                 { typeof(ATS3_MLG),            typeof(ATS3ViewModel)            },
                 { typeof(ATS3Front_Model),     typeof(ATS3Front_ViewModel)      },
                 { typeof(SC16Front_Model),     typeof(SC16Front_ViewModel)      },
            };
        }

        /// <summary>
        /// An instance method that returns the static instance, so it needs an existing object to
        /// be called on, and it yields the first repository built even when called on a later one.
        /// </summary>
        public ViewModelRepository GetInstance() { return instance; }
    }
}
