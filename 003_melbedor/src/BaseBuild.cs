/// <summary>
/// Base class for building definitions.
///
/// Original class: taldelia/BaseBuild
/// </summary>
abstract class BaseBuild : JObject {

    /// <summary>
    /// Angle in radians.
    /// </summary>
    public abstract double getAngle();

    public abstract int getRCY();

    public abstract int getRCX();
}
