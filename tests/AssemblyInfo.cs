using Xunit;

// The jobs share process-wide state (the host's document, plug-in settings, the telemetry port).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
