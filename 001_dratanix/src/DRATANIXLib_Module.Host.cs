using nsj;

namespace dratanix
{
    using TUBase = solvevan.TUBase;
    using TUOGL = solvevan.TUOGL;

    public partial class Image
    {
        /// <summary>
        /// A blank bitmap of the given size, compatible with the window's DC.
        /// </summary>
        public unsafe void _createImage(int width, int height, int bitCount)
        {
            m_iWidth = width;
            m_iHeight = height;
            m_iBitCount = bitCount;
            m_hBMP = global::Module1.CreateCompatibleBitmap((global::HDC__*)TUBase.getHDC(), width, height);
        }

        public int getWidth()
        {
            return m_iWidth;
        }

        public int getHeight()
        {
            return m_iHeight;
        }

        /// <summary>
        /// The image's alpha (mask) bitmap, the same size, made on first use.
        /// </summary>
        public unsafe void* _getHBITMAPAlpha()
        {
            if (m_hBMPAlpha == null)
            {
                m_hBMPAlpha = global::Module1.CreateCompatibleBitmap((global::HDC__*)TUBase.getHDC(), m_iWidth, m_iHeight);
            }
            return m_hBMPAlpha;
        }
    }

    public partial class Graphics
    {
        /// <summary>
        /// rgb is 0xRRGGBB, as Primitive colours are.
        /// </summary>
        public void _m_glColor3f(int rgb)
        {
            TUOGL.setColorRGB(rgb);
        }

        /// <summary>
        /// transparency is in percent (Primitive.setTransparency): 0 is opaque, 100 invisible.
        /// </summary>
        public void _m_glColor4f(int rgb, float transparency)
        {
            TUOGL.setColorRGB(rgb, (int)((100.0f - transparency) * 255 / 100));
        }
    }

    public abstract partial class Canvas
    {
        /// <summary>
        /// The text-input window opened by imeOn.
        /// </summary>
        public unsafe void* m_procIME;
    }

    public partial class Timer
    {
        /// <summary>
        /// Each expiry goes to the listener of the timer that fired, if it has one: a timer's
        /// events carry its index in s_timers (dwUser), given on its first start.
        /// </summary>
        public static global::LPTIMECALLBACK s_lpTimeProc = new global::LPTIMECALLBACK(timeProc);
        private static System.Collections.Generic.List<Timer> s_timers = new System.Collections.Generic.List<Timer>();
        private int m_iUser = -1;

        private uint user()
        {
            if (m_iUser < 0)
            {
                m_iUser = s_timers.Count;
                s_timers.Add(this);
            }
            return (uint)m_iUser;
        }

        private static void timeProc(uint uTimerID, uint uMsg, uint dwUser, uint dw1, uint dw2)
        {
            Timer t = s_timers[(int)dwUser];
            if (t.m_listener != null)
                t.m_listener.timerExpired(t);
        }
    }
}
