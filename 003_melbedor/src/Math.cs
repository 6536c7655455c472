/*
 * Java-style Math wrappers over Module1's C functions, in radians. The int and long sqrt overloads
 * add 0.5 to the root, so sqrt(16) returns 4.5, and a caller that truncates to int gets the
 * rounded root. The double and float overloads return the plain root.
 */
using System;

unsafe class Math
{
    public static double PI = 3.141592653589793;


    public static double sqrt(double x)
    {

        double ret;

        ret = Module1.sqrt(x);

        return ret;

    }



    public static double sqrt(float x)
    {

        double ret;

        ret = Module1.sqrt(x);

        return ret;

    }

    public static double sqrt(long x)
    {

        double ret;

        ret = Module1.sqrt((double)x) + 0.5;

        return ret;

    }

    public static double sqrt(int x)
    {

        double ret;

        ret = Module1.sqrt((double)x) + 0.5;

        return ret;

    }

    public static double cos(double a)
    {

        double ret;

        ret = Module1.cos(a);

        return ret;

    }



    public static double sin(double a)
    {

        double ret;

        ret = Module1.sin(a);

        return ret;

    }
}
