/*
 * Runs a repeating watch loop: wait for the Before condition, run Body, then wait for the After
 * condition, and start again while RepeatForever is true and no step has failed. Derived classes
 * supply the two wait steps through WaitBeforeActivity and WaitAfterActivity, and the constructor
 * builds the workflow around them. The loop state lives in two workflow variables: noException,
 * which any failure clears to end the loop, and repeat, which holds the RepeatForever result.
 * ContinueOnError decides whether a failure is rethrown or just ends the loop quietly.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Expressions;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Base class for an Application Event block. Contains Before, Do, and After sections. During
    /// execution, it waits for the Before condition to be met. After that, it executes the Do
    /// section. Once Do completes, it waits for the After condition to be met.
    /// </summary>
    public abstract class OnWaitActivity : Activity, ITargetActivity
    {
        /// <summary>
        /// Continue activity execution in the event of a non-critical error.
        /// </summary>
        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        /// <summary>
        /// The activities to be executed after the Before condition is met.
        /// </summary>
        [Browsable(false)]
        public Activity Body { get; set; }

        /// <summary>
        /// After the Body section is completed, restarts monitoring for the Before condition.
        /// </summary>
        [Category("Options")]
        public Activity<bool> RepeatForever { get; set; }
        
        /// <inheritdoc />
        [Category("Input")]
        public Target Target { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            // Body and RepeatForever are set by the user but are also placed inside the
            // implementation tree, so they are registered here as imported children.
            metadata.AddImportedChild(Body);
            metadata.AddImportedChild(RepeatForever);
            base.CacheMetadata(metadata);
            if (this.Target == null)
            {
                // Returning here keeps Target.CacheMetadata from being called on a null Target.
                metadata.AddValidationError(new PropertyNotSetException(nameof(this.Target)));
                return;
            }
            this.Target.CacheMetadata(metadata);
        }

        /// <inheritdoc />
        public OnWaitActivity()
        {
            Target = new Target();
            // Casting true to Activity<bool> gives a constant expression, so by default the loop
            // keeps going until an error ends it.
            RepeatForever = (Activity<bool>)true;
            Body = new Sequence
            {
                DisplayName = "Do"
            };

            // This is declared on the DoWhile, not on each pass, so it starts true only once.
            // After any failure it stays false, and the loop ends even when ContinueOnError hides
            // the error.
            var noException = new Variable<bool>("noException", true);
            // Holds the RepeatForever result of the current pass, read by After and the loop condition.
            var repeat = new Variable<bool>("repeat");
            // Each catch handler binds the caught exception to its own argument, so the Throw in
            // that handler can rethrow exactly that exception.
            var beforeException = new DelegateInArgument<Exception>("exception");
            var afterException = new DelegateInArgument<Exception>("exception");
            var bodyException = new DelegateInArgument<Exception>("exception");

            // we use a function to delay the Implementation in case the user changes the Condition in
            // the Visual Designer. Otherwise, only the initial Condition is used.
            Func<Activity> createImplementation =
                () => new DoWhile
                {
                    Variables = { noException, repeat },
                    Condition =
                        new And<bool, bool, bool>
                        {
                            Left = repeat,
                            Right = noException
                        },

                    // Outer wrapper try body
                    Body = new Sequence
                    {
                        Activities =
                        {
                            // Try for Appear
                            new TryCatch
                            {
                                // WaitBeforeActivity runs when the implementation lambda runs, not
                                // during this constructor. By then a derived constructor has
                                // already set its own state, such as OnImageVanish's Image.
                                Try = WaitBeforeActivity(),
                                Catches =
                                {
                                    new Catch<Exception>
                                    {
                                        // Clears noException and then rethrows unless
                                        // ContinueOnError is true. Either way, Body and the After
                                        // wait are skipped for this pass, and the loop condition
                                        // fails.
                                        Action = new ActivityAction<Exception>
                                        {
                                            Argument = beforeException,
                                            Handler = new Sequence
                                            {
                                                Activities =
                                                {
                                                    new Assign<bool>
                                                    {
                                                        // Because this is false, the If around Body fails,
                                                        // so Body is skipped. The After wait is skipped too,
                                                        // and the DoWhile exits after this pass.
                                                        To = noException,
                                                        Value = false
                                                    },
                                                    // ContinueOnError must be an expression because its
                                                    // ArgumentDirection is In. Implement with expression
                                                    new If
                                                    {
                                                        Condition = ExpressionServices.Convert(context => ContinueOnError.Get(context)),
                                                        Else = new Throw
                                                        {
                                                            Exception = beforeException,
                                                            DisplayName = DisplayName
                                                        }
                                                    },
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                            // Try for Activity Body
                            new If
                            {
                                Condition = noException,
                                Then = new TryCatch
                                {
                                    Try = Body,
                                    Catches =
                                    {
                                        new Catch<Exception>
                                        {
                                            // A failure in Body is handled like a Before failure:
                                            // noException is cleared, the After wait is skipped,
                                            // and the error is rethrown only when ContinueOnError
                                            // is false.
                                            Action = new ActivityAction<Exception>
                                            {
                                                Argument = bodyException,
                                                Handler = new Sequence
                                                {
                                                    Activities =
                                                    {
                                                        new Assign<bool>
                                                        {
                                                            // This clears noException before the repeat
                                                            // assignment runs, so the After wait, which checks
                                                            // repeat and noException, cannot run after a failed
                                                            // Body.
                                                            To = noException,
                                                            Value = false
                                                        },
                                                        // ContinueOnError must be an expression because its
                                                        // ArgumentDirection is In. Implement with expression
                                                        new If
                                                        {
                                                            Condition = ExpressionServices.Convert(context => ContinueOnError.Get(context)),
                                                            Else = new Throw
                                                            {
                                                                Exception = bodyException,
                                                                DisplayName = DisplayName
                                                            }
                                                        },
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                            new Assign<bool>
                            {
                                To = repeat,
                                Value = RepeatForever
                            },
                            // Try for Vanish
                            new If
                            {
                                Condition =
                                    new And<bool, bool, bool>
                                    {
                                        Left = repeat,
                                        Right = noException
                                    },
                                Then = new TryCatch
                                {
                                    Try = WaitAfterActivity(),
                                    Catches =
                                    {
                                        new Catch<Exception>
                                        {
                                            // The After wait runs only when repeat is true. With
                                            // RepeatForever false, one pass is Before, then Body,
                                            // then exit, and the After condition is never waited
                                            // on.
                                            Action = new ActivityAction<Exception>
                                            {
                                                Argument = afterException,
                                                Handler = new Sequence
                                                {
                                                    Activities =
                                                    {
                                                        new Assign<bool>
                                                        {
                                                            // By now repeat has already been assigned for this
                                                            // pass, so clearing noException is what makes the
                                                            // DoWhile condition false.
                                                            To = noException,
                                                            Value = false
                                                        },
                                                        // ContinueOnError must be an expression because its
                                                        // ArgumentDirection is In. Implement with expression
                                                        new If
                                                        {
                                                            Condition = ExpressionServices.Convert(context => ContinueOnError.Get(context)),
                                                            Else = new Throw
                                                            {
                                                                Exception = afterException,
                                                                DisplayName = DisplayName
                                                            }
                                                        },
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                };

            // Each time the runtime asks for the implementation, the lambda builds a new tree. The
            // same variable and argument objects from this constructor are reused in every tree
            // built.
            Implementation = createImplementation;
        }

        /// <summary>
        /// Monitors for the Before condition.
        /// </summary>
        /// <returns></returns>
        protected abstract Activity WaitBeforeActivity();

        /// <summary>
        /// Monitors for the After condition.
        /// </summary>
        /// <returns></returns>
        protected abstract Activity WaitAfterActivity();
    }
}
