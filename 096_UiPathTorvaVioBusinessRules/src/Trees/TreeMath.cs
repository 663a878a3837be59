/*
 * Computes 2 to the power p through Math.Pow, e.g. Pow2(3) = 8.
 */
using System;

namespace UiPath.TorvaVio.BusinessRules.Trees
{
    public class TreeMath
    {
        public static int Pow2(int p)
        {
            return (int)Math.Pow(2, p);
        }
    }
}
