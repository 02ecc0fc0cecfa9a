/*
 * Declares two three-level settings, wiper sensitivity and detection posture, each ordered from
 * least to most aggressive.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Features;

namespace RansomGuard;

public enum WiperSensitivity { Conservative, Recommended, Aggressive }
public enum DetectionPosture { Conservative, Balanced, Aggressive }
