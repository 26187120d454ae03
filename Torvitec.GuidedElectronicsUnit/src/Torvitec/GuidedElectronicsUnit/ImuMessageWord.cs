/*
 * Names twelve IMU message words in order, numbered 0 to 11 by default: velocity and angle deltas,
 * status and mux fields, raw gyro counts.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public enum ImuMessageWord
    {
        VelocityDeltaX,
        VelocityDeltaY,
        VelocityDeltaZ,
        AngleDeltaX,
        AngleDeltaY,
        AngleDeltaZ,
        StatusSummaryWord,
        ModeMuxId,
        MuxDataWord,
        RawGyroCountX,
        RawGyroCountY,
        RawGyroCountZ,
    }
}
