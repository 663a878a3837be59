using Xunit;

// Mono's WinForms and its pipe and registry emulation are shared by the whole process: the net48
// tests run one class at a time so that two message loops or pipe hosts never race each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
