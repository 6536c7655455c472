/// <summary>
/// Trigonometry in degrees over Module1's C math calls. sin and cos take degrees; acos, asin and
/// atan2 return degrees, converting with 180/π. atan2(a, b) calls atan2f(b, a), so a is the x part
/// and b is the y part, and atan2(1, 1) gives 45.
/// </summary>
unsafe class FastMath
{
    public static float abs(float a)
    {
        float r;

        if (a < 0) r = -a;
        else r = a;

        return r;
    }

    public static float acos(float a)
    {
        float r;
        r = (float)(Module1.acosf(a) * 180 / 3.141592653589793);

        return r;
    }

    public static float asin(float a)
    {

        float ret;

        ret = (float)(Module1.asinf(a) * 180 / 3.141592653589793);

        return ret;
    }

    public static float cos(float a)
    {

        float ret;

        ret =
            (float)(Module1.cos(a * 3.141592653589793 / 180));

        return ret;
    }

    public static float sin(float a)
    {

        float ret;

        ret =
            (float)(Module1.sin(a * 3.141592653589793 / 180));

        return ret;
    }

    public static float sqrt(float x)
    {
        float r;
        r = Module1.sqrt(x);

        return r;
    }

    public static float atan2(float a, float b)
    {
        float rad;
        rad = (float)(Module1.atan2f(b, a) * 180 / 3.14159265);

        return rad;
    }
}
