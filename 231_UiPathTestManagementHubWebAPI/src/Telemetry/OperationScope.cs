// The hub's telemetry names part 102's operation scope OperationScope (Inherit, New).
global using OperationScope = UiPath.Platform.Telemetry.Abstractions.TelemetryOperationScope;
