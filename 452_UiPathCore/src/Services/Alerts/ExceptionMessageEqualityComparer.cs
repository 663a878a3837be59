/*
 * Treats exceptions as equal when their messages match, so separate instances with the same text
 * collapse into one in sets or Distinct; two nulls are equal, one null is not.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Core.Services.Alerts
{
    public class ExceptionMessageEqualityComparer : IEqualityComparer<Exception>
    {
        public bool Equals(Exception x, Exception y)
        {
            if (x == null || y == null)
                return x == null && y == null;

            return x.Message.Equals(y.Message);
        }

        public int GetHashCode(Exception obj)
        {
            return obj.Message.GetHashCode();
        }
    }
}
