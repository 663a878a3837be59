/*
 * Property-only marker attribute; CoreSettingBase.EncryptedSettings collects every property that
 * carries it.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Settings
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EncryptedSettingAttribute : Attribute
    {
    }
}
