/*
 * Defines the Customer and System hosting values and their string forms, each identical to the
 * member name.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using System;
    /// <summary>
    /// Defines values for Hosting.
    /// </summary>
    public enum Hosting
    {
        /// <summary>
        /// Enum member Customer
        /// </summary>
        Customer,
        /// <summary>
        /// Enum member System
        /// </summary>
        System,
    }
    internal static class HostingEnumExtension
    {
        /// <summary>
        /// Null maps to null; other values are serialized by the next overload.
        /// </summary>
        internal static string ToSerializedValue(this Hosting? value)  =>     value == null ? null : ((Hosting)value).ToSerializedValue();
        internal static string ToSerializedValue(this Hosting value)
        {
            switch( value )
            {
                case Hosting.Customer:
                    return "Customer";
                case Hosting.System: 
                    return "System";
            }
            // Only undefined numbers such as (Hosting)2 reach this line, and they return null.
            return null;
        }
        internal static Hosting? ParseHosting(this string value)
        {
            switch( value )
            {
                case "Customer": 
                    return Hosting.Customer;
                case "System": 
                    return Hosting.System;
                default: 
                    // Here default means default(Hosting?), which is null, not Hosting.Customer.
                    // An unknown or differently cased string such as "customer" therefore parses
                    // to null.
                    return default;
            }
        }
    }
}
