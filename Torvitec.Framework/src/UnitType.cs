/*
 * Dimension categories; Empty marks dimensionless units treated as plain scalars.
 */
namespace Torvitec.Framework
{
public enum UnitType
{
    Empty,
    Linear, Angular, Time,
    LinearVelocity, AngularVelocity, LinearAcceleration, AngularAcceleration,
    Voltage, Current, Resistance
}
}
