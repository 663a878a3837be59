/*
 * Exception for a ledger entry that could not become an event: Message is the failure reason's
 * name, and Data is rebuilt from the entry's telemetry on each read.
 */
using System;
using System.Collections;
using DataAccess.Ledger.Interfaces;

namespace UiPath.WebhookService.Domain
{
    internal class CouldNotCreateEventException : Exception
    {
        private readonly EventCreationFailure _reason;
        private readonly ILedger _entity;

        public CouldNotCreateEventException(EventCreationFailure reason, ILedger ledgerEntity)
        {
            _reason = reason;
            _entity = ledgerEntity;
        }

        public override string Message => _reason.ToString();
        public override IDictionary Data => _entity.Telemetry();
    }
}
