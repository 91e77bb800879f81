/*
 * Bit flags for the kinds of object a service connection can conflict with; each base value owns
 * one bit, so statuses combine with OR, and the extra names alias those same bits.
 */
using System;

namespace SCSettings.Enums
{
    /// <summary>
    /// Enumerates the available service connection conflict status
    /// </summary>
    [Flags]
    public enum ServiceConnectionConflictStatus
    {
        None = 0b_0000_0000,
        ConflictGravity = 0b_0000_0001,
        ConflictPressure = 0b_0000_0010,
        ConflictFeatureLine = 0b_0000_0100,
        ConflictPolyline3d = 0b_0000_1000,
        Gravity = ConflictGravity, GravityNetworkPart = ConflictGravity,
        Pressure = ConflictPressure, PressureNetworkPart = ConflictPressure,
        FeatureLine = ConflictFeatureLine, Polyline3d = ConflictPolyline3d, Polyline3D = ConflictPolyline3d
    }
}
