/*
 * Chooses the resolver for a configuration's exact runtime type. Only CZAZNT_MLG has its own
 * resolver; every other type, subclasses included, gets the standard one, and null throws. Both
 * resolvers are single static instances shared by all callers.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.Resolver
{
    public static class ConfigurationResolverBank
    {
        private static Dictionary<Type, IConfigurationResolver> _bank = new Dictionary<Type, IConfigurationResolver>
        {
            { typeof(CZAZNT_MLG), new CZAZNTConfigurationResolver() }
        };

        private static IConfigurationResolver _default = new StandardConfigurationResolver();

        public static IConfigurationResolver Get(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (_bank.ContainsKey(type))
                return _bank[type];

            return _default;
        }
    }
}
