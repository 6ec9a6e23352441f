/*
 * Carries the per-module comparison results along with the failure, so callers can show which
 * modules paired and which are missing on either side.
 */
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.Resolver
{
    public class ResolverException : Exception
    {
        public ResolverModuleInfo[] Modules { get; private set; }

        public ResolverException(string message, List<ResolverModuleInfo> modulesFromBothConfigurations) : base(message)
        {
            // The list is copied into an array here, so later changes to the caller's list do not
            // affect Modules.
            Modules = modulesFromBothConfigurations.ToArray();
        }
    }
}
