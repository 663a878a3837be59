/*
 * Moves a tap offset loaded through the legacy TapOffset property into the Target. Both setters
 * call TransferTapOffset, so the move happens whichever property is set last during loading. The
 * offset is copied only while the target has no offset of its own, and the pending value is then
 * cleared.
 */
using System;
using System.Activities;
using System.ComponentModel;

using UiPath.MobileAutomation.Activities.Extensions;
using UiPath.MobileAutomation.Activities.Runtime;
using UiPath.MobileAutomation.Contracts.Actions;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Telemetry;
using UiPath.MobileAutomation.Telemetry.Operations;

namespace UiPath.MobileAutomation.Activities
{
    public abstract class TargetOffsetable : TargetBase, ITargetOffsetable, ITargetModel
    {
        private TapOffset _tapOffset;
        private Target _target;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("The TapOffset was moved in the Target property. Kept for backwards compatibility when loading older workflows")]
        public TapOffset TapOffset
        {
            // Always reads as null, so the legacy value never appears as set on this property.
            get => null;
            set
            {
                if (!ReferenceEquals(_tapOffset, value))
                {
                    _tapOffset = value;
                    TransferTapOffset();
                }
            }
        }

        public override ITarget Target
        {
            get => _target;
            set
            {
                if (!ReferenceEquals(_target, value))
                {
                    // The value must be a Target or null; any other ITarget implementation throws
                    // InvalidCastException here.
                    _target = (Target)value;
                    TransferTapOffset();
                }
            }
        }

        private void TransferTapOffset()
        {
            // When the target already has an offset, the legacy value stays pending and is not
            // applied.
            if (_tapOffset is null || Target is null || Target.TapOffset is not null)
            {
                return;
            }
            
            Target.TapOffset = new TapOffset
            {
                Position = _tapOffset.Position,
                OffsetX = _tapOffset.OffsetX,
                OffsetY = _tapOffset.OffsetY,
            };
            
            _tapOffset = null;
        }
    }
}
