namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    /// <summary>
    /// The commands that the debugging peers exchange over the hub; each travels under its member's
    /// name. A reply goes back under the type of the command it answers, with the same id.
    /// </summary>
    public enum ExecutorCommandType
    {
        // From the designer to the executor's agent
        Start,
        StartExecution,
        Stop,
        CancelSuspended,
        Continue,
        Resume,
        Break,
        StepInto,
        StepOver,
        StepOut,
        SetPauseRule,
        SetBreakpoints,
        SetSlowStepping,
        EvaluateExpression,
        EvaluateAssignmentExpression,
        GetLocals,
        GetCallstack,
        RecoverNotifications,

        // From the agent to the designer
        ExecutionStarted,
        LogReceived,
        EventReceived,
        TrackReceived,
        ExceptionReceived,
        ExecutionCompleted,

        // Both ways
        Alive,
        ClientStatus,
        PeerDisconnected,
        PartialCommand
    }
}
