/*
 * Lists default configurations, either all of them or filtered by numeric identifier or by name,
 * each filter with an optional version.
 */
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.FileHandlers.Services
{
    public interface IDefaultConfigurationSource
    {
        /// <summary>
        /// Each overload returns a sequence, so several matches, such as many versions of one
        /// identifier, can come back together.
        /// </summary>
        IEnumerable<IDefaultConfigurationInfo> List();
        IEnumerable<IDefaultConfigurationInfo> List(Int32 identificator);
        IEnumerable<IDefaultConfigurationInfo> List(Int32 identificator, Int32 version);
        IEnumerable<IDefaultConfigurationInfo> List(String name);
        IEnumerable<IDefaultConfigurationInfo> List(String name, Int32 version);
    }
}
