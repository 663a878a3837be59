/*
 * Carries the URI being checked out to checks that run before a checkout.
 */
using System;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces.UI
{
    public class BeforeCheckoutCheckArgs
    {
        public Uri CheckoutUri { get; set; }
    }
}
