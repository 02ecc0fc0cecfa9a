#nullable enable

namespace RansomGuard
{
    using global::System.Text.Json.Serialization;

    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        UseStringEnumConverter = true)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::RansomGuard.RansomGuardConfig))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::App.Alerts.WindowPlacement))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::App.Alerts.WindowBounds))]
    internal partial class RansomGuardJsonContext
        : JsonSerializerContext
    {
    }
}
