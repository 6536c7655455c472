/// <summary>
/// Routes application events to whichever screen is on top of the TUScreen stack. Timer ticks are
/// delegated to that screen, whose return value becomes the next interval, and a screen can ask to
/// close by setting TUScreen.s_bClose, which is handled on the following tick. Mouse buttons are
/// recorded in TUBase flags before being forwarded.
/// </summary>
internal class taldelia : IApplication
{
    public static taldelia s_o;
    public ListViewEx createListView(string[] sa, DJFont font)
    {
        ListViewEx listView = null;
        listView = new ListViewEx(font);
        listView.setAdapter(sa);
        // Pushing the list makes it the screen that receives timer and mouse events, so it is
        // already on top when returned.
        setCurrentListView(listView);
        ListViewEx result = listView;
        return result;
    }

    public void setCurrentListView(ListViewEx lv)
    {
        TUScreen.pushCurrent(lv);
    }

    public void terminate()
    {
        unsafe
        {
            Module1.SendMessage(Activity.s_hWnd, 2u, 0u, (void*)0);
        }
    }

    public int wm_timer()
    {
        int interval;
        if (TUScreen.s_vCurrent == null)
        {
            // With no screen on the stack, keep ticking every 100 ms (300 thirds of a millisecond).
            interval = 300;
        }
        else
        {
            int screenInterval = TUScreen.s_vCurrent.wm_timer();
            // Closing is checked only after the screen's own tick, and the flag is reset before
            // popping so the screen beneath does not close too.
            if (TUScreen.s_bClose != 0)
            {
                TUScreen.s_bClose = 0;
                TUScreen.popCurrent();
                // After the pop, s_vCurrent is the screen that was beneath the closed one, and its
                // m_bWaitingPaint is reset.
                TUScreen.s_vCurrent.m_bWaitingPaint = 0;
            }
            interval = screenInterval;
        }
        return interval;
    }

    public void wm_LButtonDown()
    {
        // The flag is set even when no screen is open, since forwarding depends on s_vCurrent.
        TUBase.m_iMouseL = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_LButtonDown();
        }
    }

    public void wm_MButtonDown()
    {
        // The middle button is only recorded and is not forwarded to the screen.
        TUBase.m_iMouseM = 1;
    }

    public void wm_RButtonDown()
    {
        TUBase.m_iMouseR = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_RButtonDown();
        }
    }

    public void wm_MouseMove()
    {
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_MouseMove();
        }
    }

    public ListViewEx m_lvTrainList;

    public ListViewEx m_lvBuyTrain;
}
