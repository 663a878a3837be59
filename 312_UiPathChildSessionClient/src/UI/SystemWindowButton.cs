/*
 * Draws a window caption button as one Marlett glyph and applies its role (minimize,
 * maximize/restore or close) to an attached form. The role, the parent form and the form's
 * maximized flag are kept together in one private struct. Every change goes through Alter, which
 * copies the struct, mutates the copy and writes it back; the State setter re-renders only when
 * the new value differs. Re-rendering moves the ClientSizeChanged subscription to the current form
 * and picks the glyph and tooltip through the helper extensions at the bottom. Clicks read the
 * same state to act on the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using UiPath.Robot.Core.Properties;

namespace UiPath.ChildSession.Client.UI
{
    internal class SystemWindowButton : HotLabel
    {
        /// <summary>
        /// One static font instance is shared by every button for drawing the glyphs.
        /// </summary>
        private static readonly Font FontMarlett = new Font("Marlett", 12);

        #region State-relative interface

        private InternalState   _state;

        private readonly ToolTip _toolTip = new ToolTip();

        public SystemWindowButton()
        {
            this.Font = FontMarlett;

            ColdForeColor   = Color.FromArgb(138, 151, 160);
            HotForeColor    = Color.FromArgb(158, 171, 180);

            // Clicks are routed to HandleClick, which acts on the form held in State.
            this.Click += HandleClick;
        }


        public SystemWindowButtonRole   Role
        {
            get { return State.Role; }
            // Goes through Alter so the glyph and tooltip refresh when the role actually changes.
            set { Alter((ref InternalState state) => state.Role = value); }
        }

        public Form ParentForm
        {
            get { return State.ParentForm; }
            // Assigning a different form moves the size-change subscription from the old form to
            // the new one inside ManifestState.
            set { Alter((ref InternalState state) => state.ParentForm = value); }
        }

        #endregion

        #region InternalState

        private InternalState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Uses the struct's equality over role, form and maximized flag, so assigning an
                // equal state causes no re-render and no event rewiring.
                if (_state != value)
                {
                    var oldState = _state;
                    _state = value;

                    // The old state is passed so ManifestState can unsubscribe from the previous
                    // form.
                    ManifestState(ref oldState, ref value);
                }
            }
        }

        /// <summary>
        /// Copy, mutate, write back is needed because State returns a copy of the struct; changing
        /// that copy alone would not reach _state, and writing through the setter is what triggers
        /// ManifestState.
        /// </summary>
        private void Alter(InternalState.AlterAction action)
        {
            var state = State;
            action(ref state);
            State = state;
        }

        private void ManifestState(ref InternalState oldState, ref InternalState newState)
        {
            // Compares by reference so handlers move only when the form object itself changes;
            // either side may be null.
            if (!ReferenceEquals(oldState.ParentForm, newState.ParentForm))
            {
                if (oldState.ParentForm != null)
                    oldState.ParentForm.ClientSizeChanged -= ParentForm_ClientSizeChanged;

                if (newState.ParentForm != null)
                    newState.ParentForm.ClientSizeChanged += ParentForm_ClientSizeChanged;
            }

            // For MaximizeOrRestore the action depends on Maximized: false gives Maximize (glyph
            // "1") and true gives Restore (glyph "2"). An unlisted role throws here.
            var action = newState.Role.GetAction(newState.Maximized);

            Text = action.GetMarlettCharacter();

            _toolTip.SetToolTip(this, action.GetToolTipText());
        }

        private struct InternalState : IEquatable<InternalState>
        {
            /// <summary>
            /// Lets Alter give a lambda a ref to its local copy, so the lambda can assign the
            /// struct's properties.
            /// </summary>
            public delegate void AlterAction(ref InternalState state);

            public SystemWindowButtonRole   Role       { get; set; }
            public Form                     ParentForm { get; set; }

            public bool                     Maximized  { get; set; }

            /// <summary>
            /// Compares the three fields as tuples, element by element; the form is compared as an
            /// object reference.
            /// </summary>
            public bool Equals(InternalState other)
            {
                var vManaged   = (Role, ParentForm, Maximized            );
                var vUnmanaged = (other.Role, other.ParentForm, other.Maximized);

                return vManaged == vUnmanaged;
            }

            public override bool Equals(object obj)
            {
                return (obj is InternalState) && Equals((InternalState)obj);
            }

            public override int GetHashCode()
            {
                return 0;
            }

            public static bool operator ==(InternalState a, InternalState b) => a.Equals(b);

            public static bool operator !=(InternalState a, InternalState b) => !(a == b);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs when the form's client size changes, which includes maximizing and restoring. It
        /// recomputes Maximized, and a null form yields false. A changed value flips the maximize
        /// button between its two glyphs.
        /// </summary>
        private void ParentForm_ClientSizeChanged(object sender, EventArgs e)
            => Alter((ref InternalState state) => state.Maximized = state.ParentForm?.WindowState
                                                                 == FormWindowState.Maximized);

        private void HandleClick(object sender, EventArgs e)
        {
            var myState = State;

            if (myState.ParentForm == null)
                return;

            // Works on a snapshot of State; a null form has already returned above.
            switch (myState.Role)
            {
                case SystemWindowButtonRole.MaximizeOrRestore:
                    // Toggles only between Normal and Maximized; a minimized form keeps its state.
                    myState.ParentForm.WindowState = myState.ParentForm.WindowState switch
                    {
                        FormWindowState.Normal => FormWindowState.Maximized,
                        FormWindowState.Maximized => FormWindowState.Normal,
                        _ => myState.ParentForm.WindowState,
                    };
                    break;

                case SystemWindowButtonRole.Minimize:
                    myState.ParentForm.WindowState = FormWindowState.Minimized;
                    break;

                case SystemWindowButtonRole.Close:
                    myState.ParentForm.Close();
                    break;
            }
        }

        #endregion
    }

    internal static class SystemWindowButtonHelpers
    {
        /// <summary>
        /// Maps the role and the current maximized flag to the action shown; any role not listed
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static SystemWindowButtonAction GetAction(this SystemWindowButtonRole role, bool maximized)
        {
            switch (role)
            {
                default: throw new ArgumentOutOfRangeException(nameof(role));
                case SystemWindowButtonRole.MaximizeOrRestore: return maximized ? SystemWindowButtonAction.Restore : SystemWindowButtonAction.Maximize;
                case SystemWindowButtonRole.Minimize: return SystemWindowButtonAction.Minimize;
                case SystemWindowButtonRole.Close: return SystemWindowButtonAction.Close;
            }
        }

        /// <summary>
        /// Gives each action its Marlett glyph; these match the initial Text values set in
        /// TitleBarControl's layout code.
        /// </summary>
        public static string GetMarlettCharacter(this SystemWindowButtonAction action)
        {
            switch (action)
            {
                default: throw new ArgumentOutOfRangeException(nameof(action));
                case SystemWindowButtonAction.Minimize: return "0";
                case SystemWindowButtonAction.Close: return "r";
                case SystemWindowButtonAction.Maximize: return "1";
                case SystemWindowButtonAction.Restore: return "2";
            }
        }

        /// <summary>
        /// Tooltip text comes from localized resources; unlisted actions throw.
        /// </summary>
        public static string GetToolTipText(this SystemWindowButtonAction action)
        {
            switch (action)
            {
                default: throw new ArgumentOutOfRangeException(nameof(action));
                case SystemWindowButtonAction.Minimize: return Resources.ChildSession_Button_Minimize;
                case SystemWindowButtonAction.Close: return Resources.ChildSession_Button_Close;
                case SystemWindowButtonAction.Maximize: return Resources.ChildSession_Button_Maximize;
                case SystemWindowButtonAction.Restore: return Resources.ChildSession_Button_Restore;
            }
        }

    }
}
