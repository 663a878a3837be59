/*
 * Mutable registry shared between PluginBuilder, which fills it during plugin initialization, and
 * PluginManager, which reads it afterwards.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebAPI.Plugins
{
    public class PluginData
    {
        public Dictionary<Type, List<Type>> EventHandlers = new Dictionary<Type, List<Type>>();
        public Dictionary<Type, Dictionary<string, Type>> CommandHandlers = new Dictionary<Type, Dictionary<string, Type>>();
        public List<Type> MapperProfiles = new List<Type>();
    }
}
